// Stands in for part of the Unity engine: UnityEngine.Events (UnityAction, UnityEvent) and the script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>A list of listeners; Instantiate gives each copy its own list.</summary>
	[Serializable]
	public class UnityEvent
	{
		internal List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke()
		{
			foreach (var call in listeners.ToArray()) call();
		}

		/// <summary>Listeners on objects of the cloned hierarchy are pointed at their clones, as Unity does.</summary>
		internal UnityEvent copy(IDictionary<Object, Object> map)
		{
			var e = (UnityEvent)MemberwiseClone();
			e.listeners = listeners.ConvertAll(d => d.Target is Object o && map.TryGetValue(o, out var m) ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), m, d.Method) : d);
			return e;
		}
	}
}

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {}

	/// <summary>A component's menu item; the player runs it by name.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName) {}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute {}
}
