// Stands in for part of the Unity engine: Object (with Unity's null), GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool isDestroyed;
		private string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>Unity's null: a destroyed object counts as null.</summary>
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.isDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool a_null = ReferenceEquals(a, null) || a.isDestroyed;
			bool b_null = ReferenceEquals(b, null) || b.isDestroyed;
			return a_null || b_null ? a_null && b_null : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && isDestroyed); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Copies a plain asset (not a GameObject or Component); Material overrides it.</summary>
		internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)World.instantiate(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)World.instantiate(original, parent); }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) { World.destroy(obj); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return World.liveComponents().OfType<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefabRoot;
		private bool active = true;
		private Transform ownTransform;

		public GameObject() : this("New Game Object", true) {}
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var type in components)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					AddComponent(type);
				}
			}
		}

		/// <summary>A new object; a scene root unless made for a clone or a prefab.</summary>
		internal GameObject(string name, bool sceneRoot)
		{
			this.name = name;
			// Every object gets a RectTransform in this stub, while Unity's new GameObject gets a
			// plain Transform.
			ownTransform = (Transform)World.createComponent(this, typeof(RectTransform));
			if (sceneRoot)
			{
				World.roots.Add(this);
			}
		}

		/// <summary>
		/// Any string is accepted as a tag in this stub; Unity throws when the tag is not defined
		/// in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			World.refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			// Only m_Type0 is read here, so a second or third type named in RequireComponent is
			// not added, unlike Unity, which adds all of them.
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(require.m_Type0) == null)
				{
					AddComponent(require.m_Type0);
				}
			}
			var component = World.createComponent(this, type);
			World.refresh(this);
			return component;
		}

		public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.isDestroyed && type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return components.Where(c => !c.isDestroyed).OfType<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			collect(this, includeInactive, found);
			return found.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				if (t.gameObject.activeInHierarchy)
				{
					var found = t.gameObject.GetComponent<T>();
					if (found != null) return found;
				}
			}
			return default(T);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return World.liveObjects().Where(go => go.tag == tag).ToArray();
		}

		private static void collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform)
			{
				collect(child.gameObject, includeInactive, found);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;
		internal bool enableSent;
		internal bool started;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		private bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				World.refreshComponent(this);
			}
		}

		public bool isActiveAndEnabled { get { return enabledFlag && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { World.invoke(this, methodName, time); }
		public void CancelInvoke() { World.cancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { World.cancelInvoke(this, methodName); }

		/// <summary>Runs the routine at once up to its first yield, then once a frame as the yield asks.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return World.startCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			var method = World.findMethod(GetType(), methodName);
			// A name with no parameterless method gives null here with nothing logged, while Unity
			// logs an error that the coroutine couldn't be started.
			return method == null ? null : World.startCoroutine(this, (IEnumerator)method.Invoke(this, null));
		}
		public void StopCoroutine(Coroutine routine) { World.stopCoroutines(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { World.stopCoroutines(this, c => c.Runs(routine)); }
	}

	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {}

	/// <summary>A running routine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float resumeTime;
		internal bool atEndOfFrame;
		internal Coroutine waitFor;
		internal int lastFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

		/// <summary>Resumes the routine until it yields or ends.</summary>
		internal void MoveNext()
		{
			lastFrame = Time.frameCount;
			resumeTime = 0f;
			atEndOfFrame = false;
			waitFor = null;
			while (!done)
			{
				var top = stack.Peek();
				if (!top.MoveNext())
				{
					stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				switch (top.Current)
				{
				case IEnumerator nested:
					stack.Push(nested);
					continue;
				case Coroutine other:
					if (other.done) continue;
					waitFor = other;
					return;
				case WaitForSeconds wait:
					resumeTime = Time.time + wait.seconds;
					return;
				case WaitForEndOfFrame _:
					atEndOfFrame = true;
					return;
				default:
					resumeTime = 0f;
					return;
				}
			}
		}
	}
}
