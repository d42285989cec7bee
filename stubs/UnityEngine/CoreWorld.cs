// Stands in for part of the Unity engine: the player loop (World: messages, frames, Invoke, coroutines, Destroy, Instantiate) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Time
	{
		public const float cFrameStep = 1f / 30f;

		/// <summary>
		/// deltaTime is a fixed 1/30 second whatever real time passes, and Time.time is frameCount
		/// times it, while Unity measures both from real elapsed time.
		/// </summary>
		public static float deltaTime { get { return cFrameStep; } }
		/// <summary>
		/// Only stored in this stub: no FixedUpdate is ever sent, while Unity runs FixedUpdate at
		/// this interval.
		/// </summary>
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	/// <summary>
	/// The scene and its frames. Objects made with new GameObject are scene roots; World.CreatePrefab makes
	/// objects kept out of the scene. A component comes alive (Awake, then OnEnable when enabled) once its
	/// object is active in the scene; Step runs one frame.
	/// </summary>
	public static class World
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly List<Component> components = new List<Component>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Timer> timers = new List<Timer>();
		private static readonly List<Object> doomed = new List<Object>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		private sealed class Timer
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float time;
			internal int frame;
		}

		public static IReadOnlyList<GameObject> Roots { get { return roots; } }
		public static List<string> Log { get; } = new List<string>();
		public static bool IsQuit { get; internal set; }

		/// <summary>Destroys everything and starts again: time, random seed, log and quit flag; PlayerPrefs reread from the data path.</summary>
		public static void Reset()
		{
			foreach (var c in components)
			{
				c.isDestroyed = true;
				c.gameObject.isDestroyed = true;
			}
			components.Clear();
			roots.Clear();
			coroutines.Clear();
			timers.Clear();
			doomed.Clear();
			GUI.Labels.Clear();
			Log.Clear();
			IsQuit = false;
			Time.time = 0f;
			Time.frameCount = 0;
			Random.InitState(Random.cDefaultSeed);
			PlayerPrefs.Load();
		}

		/// <summary>
		/// One frame: Start for components not yet started, Update, Invoke timers and coroutines, OnGUI,
		/// coroutines waiting for the end of the frame, then Destroy; Time then moves on by deltaTime.
		/// </summary>
		public static void Step()
		{
			Time.frameCount++;
			for (int i = 0; i < components.Count; i++)
			{
				var c = components[i];
				if (!c.started && c.enableSent && isRunning(c))
				{
					c.started = true;
					send(c, "Start");
				}
			}
			// Update and OnGUI are the only per-frame messages here; LateUpdate, which Unity sends
			// after Update, is never sent.
			for (int i = 0; i < components.Count; i++)
			{
				var c = components[i];
				if (c.started && isRunning(c)) send(c, "Update");
			}
			foreach (var timer in timers.ToArray())
			{
				if (timer.time <= Time.time && timer.frame < Time.frameCount && timers.Remove(timer) && !timer.owner.isDestroyed)
				{
					call(timer.owner, findMethod(timer.owner.GetType(), timer.method));
				}
			}
			foreach (var routine in coroutines.ToArray())
			{
				if (!routine.atEndOfFrame && routine.lastFrame < Time.frameCount && (routine.waitFor == null || routine.waitFor.done)
					&& routine.resumeTime <= Time.time)
				{
					resume(routine);
				}
			}
			GUI.Labels.Clear();
			for (int i = 0; i < components.Count; i++)
			{
				var c = components[i];
				// OnGUI is sent once per frame here, while Unity calls it at least twice a frame
				// (layout and repaint) and again for input events.
				if (c.started && isRunning(c)) send(c, "OnGUI");
			}
			foreach (var routine in coroutines.Where(r => r.atEndOfFrame).ToArray())
			{
				resume(routine);
			}
			destroyDoomed();
			Time.time = Time.frameCount * Time.deltaTime;
		}

		/// <summary>A GameObject kept out of the scene: it gets no messages and is not found; Instantiate makes live copies.</summary>
		public static GameObject CreatePrefab(string name)
		{
			return new GameObject(name, false) { isPrefabRoot = true };
		}

		//------------------------------------------------------------
		// Messages and the life of components
		//------------------------------------------------------------

		internal static Component createComponent(GameObject owner, Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.owner = owner;
			fillSerialized(component);
			owner.components.Add(component);
			components.Add(component);
			return component;
		}

		/// <summary>As Unity's serializer does, a serialized field left null gets an empty value (an event, a list, "").</summary>
		private static void fillSerialized(Component component)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = component.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType)
			{
				foreach (var field in type.GetFields(flags))
				{
					var t = field.FieldType;
					if (field.GetValue(component) != null || !isSerialized(field) || t.IsAbstract || typeof(Object).IsAssignableFrom(t)) continue;
					field.SetValue(component, t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : newInstance(t));
				}
			}
		}

		/// <summary>In the scene, active and not destroyed.</summary>
		internal static bool isLive(GameObject go)
		{
			if (go.isDestroyed || !go.activeInHierarchy) return false;
			return !go.transform.root.gameObject.isPrefabRoot;
		}

		private static bool isRunning(Component c)
		{
			return !c.isDestroyed && isLive(c.gameObject) && !(c is Behaviour b && !b.enabled);
		}

		internal static IEnumerable<Component> liveComponents()
		{
			return components.Where(c => !c.isDestroyed && isLive(c.gameObject));
		}

		internal static IEnumerable<GameObject> liveObjects()
		{
			return liveComponents().OfType<Transform>().Select(t => t.gameObject);
		}

		/// <summary>Brings every component under go in line with its object's state: Awake, OnEnable or OnDisable.</summary>
		internal static void refresh(GameObject go)
		{
			foreach (var c in go.components.ToArray()) refreshComponent(c);
			foreach (Transform child in go.transform) refresh(child.gameObject);
		}

		internal static void refreshComponent(Component c)
		{
			if (c.isDestroyed) return;
			bool live = isLive(c.gameObject);
			if (live && !c.awoken)
			{
				c.awoken = true;
				send(c, "Awake");
			}
			bool enable = c.awoken && isRunning(c);
			if (enable && !c.enableSent)
			{
				c.enableSent = true;
				send(c, "OnEnable");
			}
			else if (!enable && c.enableSent)
			{
				c.enableSent = false;
				send(c, "OnDisable");
			}
			if (!isLive(c.gameObject) && c is MonoBehaviour m)
			{
				stopCoroutines(m, r => true);
			}
		}

		/// <summary>A method by name (no parameters), the most derived declaration, private ones too.</summary>
		internal static MethodInfo findMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null && found == null; t = t.BaseType)
			{
				found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
			}
			methods[(type, name)] = found;
			return found;
		}

		internal static void send(Component c, string message)
		{
			var method = findMethod(c.GetType(), message);
			if (method != null)
			{
				var result = call(c, method);
				if (result is IEnumerator routine && c is MonoBehaviour m) startCoroutine(m, routine);
			}
		}

		/// <summary>Sends OnApplicationQuit to every live component.</summary>
		internal static void sendQuit()
		{
			foreach (var c in liveComponents().ToArray()) send(c, "OnApplicationQuit");
		}

		/// <summary>Calls a message; an exception is logged and the frame goes on, as in Unity.</summary>
		internal static object call(object target, MethodInfo method)
		{
			if (method == null) return null;
			try
			{
				return method.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		//------------------------------------------------------------
		// Invoke and coroutines
		//------------------------------------------------------------

		internal static void invoke(MonoBehaviour owner, string method, float time)
		{
			timers.Add(new Timer { owner = owner, method = method, time = Time.time + time, frame = Time.frameCount });
		}

		internal static void cancelInvoke(MonoBehaviour owner, string method)
		{
			timers.RemoveAll(t => t.owner == owner && (method == null || t.method == method));
		}

		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!isLive(owner.gameObject))
			{
				Log.Add("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(owner, routine);
			coroutines.Add(coroutine);
			resume(coroutine);
			return coroutine;
		}

		internal static void stopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var c in coroutines.Where(c => c.owner == owner && match(c)).ToArray())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		private static void resume(Coroutine routine)
		{
			if (routine.done || !coroutines.Contains(routine)) return;
			if (routine.owner.isDestroyed || !isLive(routine.owner.gameObject))
			{
				routine.done = true;
			}
			else
			{
				try
				{
					routine.MoveNext();
				}
				catch (Exception e)
				{
					routine.done = true;
					Debug.LogException(e);
				}
			}
			if (routine.done) coroutines.Remove(routine);
		}

		//------------------------------------------------------------
		// Destroy
		//------------------------------------------------------------

		internal static void destroy(Object obj)
		{
			if (obj && !doomed.Contains(obj)) doomed.Add(obj);
		}

		private static void destroyDoomed()
		{
			while (doomed.Count > 0)
			{
				var obj = doomed[0];
				doomed.RemoveAt(0);
				if (obj.isDestroyed) continue;
				if (obj is GameObject go)
				{
					go.transform.detach();
					destroyTree(go);
				}
				else if (obj is Transform)
				{
					// Destroying a Transform is skipped silently in this stub; Unity refuses it
					// too, but logs an error.
					continue;
				}
				else if (obj is Component c)
				{
					destroyComponent(c);
					c.gameObject.components.Remove(c);
				}
				else
				{
					obj.isDestroyed = true;
				}
			}
		}

		private static void destroyTree(GameObject go)
		{
			foreach (var c in go.components.ToArray()) destroyComponent(c);
			foreach (Transform child in go.transform) destroyTree(child.gameObject);
			go.isDestroyed = true;
		}

		private static void destroyComponent(Component c)
		{
			if (c.enableSent)
			{
				c.enableSent = false;
				send(c, "OnDisable");
			}
			if (c.awoken) send(c, "OnDestroy");
			c.isDestroyed = true;
			components.Remove(c);
			if (c is MonoBehaviour m)
			{
				stopCoroutines(m, r => true);
				cancelInvoke(m, null);
			}
		}

		//------------------------------------------------------------
		// Instantiate
		//------------------------------------------------------------

		internal static Object instantiate(Object original, Transform parent)
		{
			if (original is Component component)
			{
				var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				cloneGameObject(component.gameObject, parent, map);
				return map[component];
			}
			if (original is GameObject go)
			{
				return cloneGameObject(go, parent, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
			}
			var copy = original.CloneAsset();
			copy.isDestroyed = false;
			copy.name = original.name + "(Clone)";
			return copy;
		}

		/// <summary>
		/// Copies a hierarchy as Unity does: new components (field initializers run), then every serialized field
		/// copied, with references into the hierarchy pointing at the copies. The copy comes alive where it is placed.
		/// </summary>
		private static GameObject cloneGameObject(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = createCopies(original, map);
			copy.isPrefabRoot = true;
			foreach (var pair in map.ToArray())
			{
				if (pair.Key is Component source) copyComponent(source, (Component)pair.Value, map);
			}
			copy.name = original.name + "(Clone)";
			copy.isPrefabRoot = false;
			var t = copy.transform;
			if (parent == null)
			{
				t.localPosition = original.transform.position;
				t.localRotation = original.transform.rotation;
			}
			t.SetParent(parent, false);
			return copy;
		}

		private static GameObject createCopies(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(original.name, false) { tag = original.tag };
			if (!original.activeSelf) copy.SetActive(false);
			map[original] = copy;
			foreach (var c in original.components)
			{
				if (c.isDestroyed) continue;
				map[c] = c is Transform ? copy.transform : createComponent(copy, c.GetType());
			}
			foreach (Transform child in original.transform)
			{
				var child_copy = createCopies(child.gameObject, map).transform;
				child_copy.parentTransform = copy.transform;
				copy.transform.children.Add(child_copy);
			}
			return copy;
		}

		private static void copyComponent(Component source, Component target, Dictionary<Object, Object> map)
		{
			if (source is Transform t)
			{
				((Transform)target).copyLocal(t);
			}
			if (source is Behaviour b && !b.enabled)
			{
				((Behaviour)target).enabled = false;
			}
			copyFields(source, target, map);
		}

		/// <summary>Copies the serialized fields (all fields of the stand-in's own types) up to the engine's base classes.</summary>
		private static void copyFields(object source, object target, Dictionary<Object, Object> map)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = source.GetType(); !isBaseType(type); type = type.BaseType)
			{
				bool engine = type.Assembly == typeof(Object).Assembly;
				foreach (var field in type.GetFields(flags))
				{
					if (engine || isSerialized(field))
					{
						field.SetValue(target, copyValue(field.GetValue(source), map));
					}
				}
			}
		}

		private static bool isBaseType(Type type)
		{
			return type == typeof(Transform) || type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Component)
				|| type == typeof(object) || type == typeof(ValueType);
		}

		/// <summary>What Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.</summary>
		private static bool isSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute))) return false;
			if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) return false;
			return isSerializable(field.FieldType, true);
		}

		private static bool isSerializable(Type type, bool allowCollection)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(type) || typeof(UnityEvent).IsAssignableFrom(type)) return true;
			if (type.IsArray) return allowCollection && type.GetArrayRank() == 1 && isSerializable(type.GetElementType(), false);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return allowCollection && isSerializable(type.GetGenericArguments()[0], false);
			}
			if (typeof(Delegate).IsAssignableFrom(type) || type.Assembly == typeof(object).Assembly) return false;
			return type.IsDefined(typeof(SerializableAttribute), false);
		}

		private static object copyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
			case null:
				return null;
			case Object obj:
				return map.TryGetValue(obj, out var mapped) ? mapped : obj;
			case UnityEvent e:
				return e.copy(map);
			case string _:
				return value;
			case Array array:
				var array_copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) array_copy.SetValue(copyValue(array.GetValue(i), map), i);
				return array_copy;
			case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
				var list_copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list) list_copy.Add(copyValue(item, map));
				return list_copy;
			}
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || !isSerializable(type, false) || (type.IsValueType && type.Assembly == typeof(Object).Assembly))
			{
				return value;
			}
			var copy = newInstance(type);
			copyFields(value, copy, map);
			return copy;
		}

		/// <summary>A new object through its parameterless constructor, or bare when it has none.</summary>
		private static object newInstance(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			return type.GetConstructor(flags, Type.EmptyTypes) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
