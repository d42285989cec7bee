// Stand-in for what Unity's player loop, EventSystem and the touch screen do: runs frames and turns taps, drags and keys into UI events.
using System;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class Player
	{
		static PointerEventData pointer;	// the finger while it is down

		//--------------------------------------------------
		// Frames
		//--------------------------------------------------
		public static void Frame(int count = 1)
		{
			for (int i = 0; i < count; i++) {
				if (pointer != null) Input.touchCount = 1;
				try {
					World.Step();
				} finally {
					Input.EndFrame();
				}
			}
		}

		public static void Wait(float seconds)
		{
			Frame(Math.Max(1, (int)Math.Ceiling(seconds / Time.deltaTime - 0.001f)));
		}

		public static void Back()
		{
			Input.PressKey(KeyCode.Escape);
			Frame();
		}

		//--------------------------------------------------
		// Touch
		//--------------------------------------------------
		public static GameObject Tap(Vector2 screenPoint)
		{
			var hit = Press(screenPoint);
			Release();
			return hit;
		}

		public static GameObject Tap(string name) { return Tap(Find(name)); }

		public static void Drag(Vector2 from, Vector2 to, int steps = 10)
		{
			Press(from);
			for (int i = 1; i <= steps; i++) {
				Move(from + (to - from) * ((float)i / steps));
			}
			Release();
		}

		public static void Drag(string fromName, string toName)
		{
			Vector2 from = Find(fromName), to = Find(toName);
			Drag(from, to);
		}

		// Puts the finger down and keeps it there (one frame); returns the object hit.
		public static GameObject Press(Vector2 screenPoint)
		{
			if (pointer != null) Release();
			// Only pointer-down (or the click handler) is looked up on press here; Unity's input
			// module also sends pointer-enter to the hit object and initialize-potential-drag to
			// the drag handler.
			var data = new PointerEventData(eventSystem()) {
				position = screenPoint, pressPosition = screenPoint, eligibleForClick = true,
			};
			var hit = Raycast(screenPoint);
			pointer = data;
			Input.mousePosition = screenPoint;
			Input.touchCount = 1;
			if (hit != null) {
				data.pointerPress = UiEvents.ExecuteHierarchy<IPointerDownHandler>(hit, data, (h, d) => h.OnPointerDown(d))
					?? UiEvents.GetHandler<IPointerClickHandler>(hit);
				data.pointerDrag = UiEvents.GetHandler<IDragHandler>(hit);
			}
			Frame();
			return hit;
		}

		public static GameObject Press(string name) { return Press(Find(name)); }

		// Moves the held finger (one frame): begin-drag past the drag threshold, then drag.
		public static void Move(Vector2 screenPoint)
		{
			var data = held();
			data.delta = screenPoint - data.position;
			data.position = screenPoint;
			Input.mousePosition = screenPoint;
			if (data.pointerDrag != null && data.IsPointerMoving()) {
				if (!data.dragging) {
					float threshold = eventSystem().pixelDragThreshold;
					if ((data.pressPosition - screenPoint).sqrMagnitude >= threshold * threshold) {
						UiEvents.Execute<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag(d));
						// When the drag starts, Unity also sends pointer-up to a press target that
						// differs from the drag target and clears it; here that target gets its
						// pointer-up only in Release.
						data.dragging = true;
						data.eligibleForClick = false;
					}
				}
				if (data.dragging) {
					UiEvents.Execute<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag(d));
				}
			}
			Frame();
		}

		// Lifts the held finger (one frame): pointer up, then a click when nothing was dragged,
		// or a drop on what lies under the finger and end-drag.
		public static void Release()
		{
			var data = held();
			pointer = null;
			var hit = Raycast(data.position);
			Input.touchCount = 1;
			UiEvents.Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
			if (data.eligibleForClick && data.pointerPress != null && data.pointerPress == UiEvents.GetHandler<IPointerClickHandler>(hit)) {
				UiEvents.Execute<IPointerClickHandler>(data.pointerPress, data, (h, d) => h.OnPointerClick(d));
			} else if (data.dragging) {
				UiEvents.ExecuteHierarchy<IDropHandler>(hit, data, (h, d) => h.OnDrop(d));
			}
			if (data.dragging) {
				UiEvents.Execute<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag(d));
			}
			Frame();
		}

		static PointerEventData held()
		{
			if (pointer == null) throw new InvalidOperationException("the finger is not down (press first)");
			return pointer;
		}

		static EventSystem eventSystem()
		{
			var es = EventSystem.current;
			if (es == null || !es.isActiveAndEnabled) throw new InvalidOperationException("no active EventSystem in the scene: UI input goes nowhere");
			return es;
		}

		//--------------------------------------------------
		// What is on the screen
		//--------------------------------------------------

		// The topmost raycast target under the point, or null.
		public static GameObject Raycast(Vector2 screenPoint)
		{
			GameObject top = null;
			walk((go, alpha, blocked) => {
				if (blocked) return;
				foreach (var g in go.GetComponents<Graphic>()) {
					if (g.enabled && g.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, screenPoint)) {
						top = go;
					}
				}
			});
			return top;
		}

		// The centre of the topmost active, visible object whose hierarchy path ends with the name.
		public static Vector2 Find(string name)
		{
			Vector2? found = null;
			walk((go, alpha, blocked) => {
				var path = Path(go);
				if (alpha <= 0.0f || (path != name && !path.EndsWith("/" + name, StringComparison.Ordinal))) return;
				var r = screenRect(go);
				if (onScreen(r)) found = r.center;
			});
			if (found == null) throw new ArgumentException("nothing active and visible is named \"" + name + "\"");
			return found.Value;
		}

		public static string Path(GameObject go)
		{
			var path = go.name;
			for (var t = go.transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
			return path;
		}

		// Each visible graphic or text of an active object, in draw order, then this frame's GUI labels.
		public static string PrintScreen()
		{
			var sb = new StringBuilder();
			walk((go, alpha, blocked) => {
				foreach (var g in go.GetComponents<Graphic>()) {
					if (!g.enabled || alpha * g.color.a <= 0.0f || !g.DrawsSomething()) continue;
					var r = screenRect(go);
					if (!onScreen(r)) continue;
					sb.AppendFormat("{0} [{1:0},{2:0} {3:0}x{4:0}]", Path(go), r.x, r.y, r.width, r.height);
					var text = g as Text;
					var image = g as Image;
					if (text != null) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
					else if (image != null && image.sprite != null) sb.Append(" sprite ").Append(image.sprite.name);
					sb.AppendLine();
				}
			});
			foreach (var label in GUI.Labels.Where(l => l.Length > 0)) sb.Append("GUI \"").Append(label.Replace("\n", "\\n")).AppendLine("\"");
			return sb.ToString();
		}

		static Rect screenRect(GameObject go)
		{
			var rt = (RectTransform)go.transform;
			var r = rt.rect;
			var a = rt.TransformPoint(new Vector3(r.xMin, r.yMin));
			var b = rt.TransformPoint(new Vector3(r.xMax, r.yMax));
			var c = rt.TransformPoint(new Vector3(r.xMin, r.yMax));
			var d = rt.TransformPoint(new Vector3(r.xMax, r.yMin));
			float x0 = Math.Min(Math.Min(a.x, b.x), Math.Min(c.x, d.x)), x1 = Math.Max(Math.Max(a.x, b.x), Math.Max(c.x, d.x));
			float y0 = Math.Min(Math.Min(a.y, b.y), Math.Min(c.y, d.y)), y1 = Math.Max(Math.Max(a.y, b.y), Math.Max(c.y, d.y));
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		static bool onScreen(Rect r)
		{
			return r.width > 0.0f && r.height > 0.0f && r.xMax > 0.0f && r.yMax > 0.0f && r.xMin < Screen.width && r.yMin < Screen.height;
		}

		// Active objects in draw order, with the alpha and raycast blocking of their CanvasGroups.
		static void walk(Action<GameObject, float, bool> visit)
		{
			foreach (var root in World.Roots.ToArray()) walk(root, 1.0f, false, visit);
		}

		static void walk(GameObject go, float alpha, bool blocked, Action<GameObject, float, bool> visit)
		{
			if (go == null || !go.activeSelf) return;
			var group = go.GetComponent<CanvasGroup>();
			if (group != null && group.enabled) {
				alpha *= group.alpha;
				blocked |= !group.blocksRaycasts;
			}
			visit(go, alpha, blocked);
			var t = go.transform;
			for (int i = 0; i < t.childCount; i++) walk(t.GetChild(i).gameObject, alpha, blocked, visit);
		}

		//--------------------------------------------------
		// The editor's context menu
		//--------------------------------------------------
		public static void ContextMenu(string componentType, string methodName)
		{
			var target = World.Roots.ToArray().SelectMany(root => root.GetComponentsInChildren<Component>(true))
				.FirstOrDefault(c => c.GetType().Name == componentType);
			if (target == null) throw new ArgumentException("no live component " + componentType);
			var method = World.findMethod(target.GetType(), methodName);
			if (method == null || !method.IsDefined(typeof(UnityEngine.ContextMenu), true)) {
				throw new ArgumentException(componentType + " has no context menu item " + methodName);
			}
			World.call(target, method);
		}
	}
}
