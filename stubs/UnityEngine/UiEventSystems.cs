// Stand-in for Unity's UnityEngine.EventSystems: pointer event data, handler interfaces, the EventSystem and the delivery up the parent chain.
using System;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }

		public Vector2 position;
		public Vector2 pressPosition;
		public Vector2 delta;
		public GameObject pointerPress;
		public GameObject pointerDrag;
		public bool dragging;
		public bool eligibleForClick;
		public bool IsPointerMoving() { return delta.sqrMagnitude > 0.0f; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		[SerializeField] protected int m_DragThreshold = 10;
		public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

		void OnEnable()
		{
			if (current == null) current = this;
		}

		void OnDisable()
		{
			if (current == this) current = null;
		}
	}

	// Delivers an event as Unity's ExecuteEvents does: to the enabled components of one object
	// that implement the handler, or to the first such object up the parent chain.
	internal static class UiEvents
	{
		static bool handles<T>(Component c) where T : class
		{
			var b = c as Behaviour;
			return c is T && (b == null || b.isActiveAndEnabled);
		}

		public static GameObject GetHandler<T>(GameObject go) where T : class
		{
			for (var t = go != null ? go.transform : null; t != null; t = t.parent) {
				foreach (var c in t.gameObject.GetComponents<Component>()) {
					if (handles<T>(c)) return t.gameObject;
				}
			}
			return null;
		}

		public static bool Execute<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
		{
			if (go == null) return false;
			bool any = false;
			foreach (var c in go.GetComponents<Component>()) {
				if (!handles<T>(c)) continue;
				any = true;
				try {
					call(c as T, data);
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}
			return any;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
		{
			var target = GetHandler<T>(go);
			Execute(target, data, call);
			return target;
		}
	}
}
