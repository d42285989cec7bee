// Stand-in for Unity's UI controls and layout (UnityEngine.UI Selectable, Button, GridLayoutGroup) and CanvasGroup, RectTransformUtility.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		[SerializeField] protected float m_Alpha = 1.0f;
		[SerializeField] protected bool m_Interactable = true;
		[SerializeField] protected bool m_BlocksRaycasts = true;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Math.Clamp(value, 0.0f, 1.0f); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			var scale = rect.lossyScale;
			if (scale.x == 0f || scale.y == 0f) return false;	// a rect flattened to nothing (scale 0) is hit nowhere
			var local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			var r = rect.rect;
			return r.xMin <= local.x && local.x <= r.xMax && r.yMin <= local.y && local.y <= r.yMax;
		}
	}
}

namespace UnityEngine.UI
{
	// Takes presses; while not interactable (itself or through a parent CanvasGroup) it does nothing.
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] protected bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public virtual bool IsInteractable()
		{
			for (var t = transform; t != null; t = t.parent) {
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.interactable) return false;
			}
			return m_Interactable;
		}

		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] protected ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	// Sets its active children to cellSize and places them in rows from the top left.
	public class GridLayoutGroup : UIBehaviour
	{
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100.0f, 100.0f);
		[SerializeField] protected Vector2 m_Spacing = Vector2.zero;
		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
		public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }

		void Update()
		{
			var r = ((RectTransform)transform).rect;
			var step = m_CellSize + m_Spacing;
			int columns = Math.Max(1, (int)Math.Floor((r.width + m_Spacing.x) / step.x));
			int n = 0;
			for (int i = 0; i < transform.childCount; i++) {
				var child = (RectTransform)transform.GetChild(i);
				if (!child.gameObject.activeSelf) continue;
				child.sizeDelta = m_CellSize;
				child.localPosition = new Vector3(r.xMin + (n % columns) * step.x + m_CellSize.x * 0.5f,
					r.yMax - (n / columns) * step.y - m_CellSize.y * 0.5f, child.localPosition.z);
				n++;
			}
		}
	}
}
