// Stands in for part of the Unity engine: Transform and RectTransform (a 2D hierarchy turning about Z).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		private Vector3 position_ = Vector3.zero;
		private Quaternion rotation_ = Quaternion.identity;
		private Vector3 scale_ = Vector3.one;

		public Vector3 localPosition { get { return position_; } set { position_ = value; } }
		public Quaternion localRotation { get { return rotation_; } set { rotation_ = value; } }
		public Vector3 localScale { get { return scale_; } set { scale_ = value; } }

		public Vector3 position
		{
			get { return parentTransform == null ? position_ : parentTransform.TransformPoint(position_); }
			set { position_ = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? rotation_ : parentTransform.rotation * rotation_; }
			set { rotation_ = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 lossyScale
		{
			get { return parentTransform == null ? scale_ : Vector3.Scale(parentTransform.lossyScale, scale_); }
		}

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
		/// throws a UnityException saying the transform child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }

		/// <summary>Moves under p (null: a scene root), last among its children; keeps the world placement when asked.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p != null && (p == this || p.IsChildOf(this))) return;
			Vector3 world_position = position, world_scale = lossyScale;
			Quaternion world_rotation = rotation;
			detach();
			parentTransform = p;
			if (p == null)
			{
				World.roots.Add(gameObject);
			}
			else
			{
				p.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = world_position;
				rotation = world_rotation;
				var parent_scale = p == null ? Vector3.one : p.lossyScale;
				scale_ = divide(world_scale, parent_scale);
			}
			World.refresh(gameObject);
		}

		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.parentTransform)
			{
				if (t == p) return true;
			}
			return false;
		}

		public int GetSiblingIndex() { return siblings().IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			var list = siblings();
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = position_ + rotation_ * Vector3.Scale(scale_, p);
			return parentTransform == null ? v : parentTransform.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var v = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			return divide(Quaternion.Inverse(rotation_) * (v - position_), scale_);
		}
		public Vector3 TransformVector(Vector3 v)
		{
			v = rotation_ * Vector3.Scale(scale_, v);
			return parentTransform == null ? v : parentTransform.TransformVector(v);
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>Copies the placement of another transform (used by Instantiate).</summary>
		internal void copyLocal(Transform source)
		{
			position_ = source.position_;
			rotation_ = source.rotation_;
			scale_ = source.scale_;
		}

		/// <summary>Leaves the parent's children (or the scene roots).</summary>
		internal void detach()
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			else
			{
				World.roots.Remove(gameObject);
			}
			parentTransform = null;
		}

		private List<Transform> siblings()
		{
			if (parentTransform != null) return parentTransform.children;
			// For a scene root this builds a fresh list, so SetSiblingIndex and SetAsFirstSibling
			// on a root leave World.roots in the same order here, while Unity reorders the scene's
			// roots.
			var list = new List<Transform>();
			foreach (var go in World.roots) list.Add(go.transform);
			return list;
		}

		/// <summary>Each part of a divided by that of b; 0 where b's is 0.</summary>
		private static Vector3 divide(Vector3 a, Vector3 b)
		{
			return new Vector3(divide(a.x, b.x), divide(a.y, b.y), divide(a.z, b.z));
		}

		private static float divide(float a, float b) { return b == 0f ? 0f : a / b; }
	}

	/// <summary>
	/// Every GameObject's transform. Anchors are not modelled: the rect is sizeDelta centred on the pivot in
	/// local space, and anchoredPosition is the local position.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Rect rect
		{
			get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
		}
	}
}
