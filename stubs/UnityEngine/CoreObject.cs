// Stand-in for UnityEngine.Object (null rules, Instantiate, Destroy, Find), the core attributes, enums and exceptions.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		int _id;
		internal string _name = "";
		internal bool _destroyed;

		public HideFlags hideFlags { get; set; }

		public string name
		{
			get { var c = this as Component; return c != null && (object)c._go != null ? c._go._name : _name; }
			set { var c = this as Component; if (c != null && (object)c._go != null) c._go._name = value; else _name = value; }
		}

		public int GetInstanceID() { return _id != 0 ? _id : (_id = ++s_NextId); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Destroys at once; GameObject and Component add the life-cycle messages.
		internal virtual void DestroyNow() { _destroyed = true; }

		public static Object Instantiate(Object original) { return Spawn(original, null, false, null, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Spawn(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Spawn(original, null, false, position, rotation); }

		static Object Spawn(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?._go;
			if ((object)src == null)
			{
				Object copy = Serial.CloneObject(original);
				copy._name = original._name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			EngineHost.s_Suspend++;
			try
			{
				clone = Serial.CloneTree(src, map);
				clone._name = src._name + "(Clone)";
				if (parent) clone._transform.SetParent(parent, worldStays);
				if (position.HasValue) clone._transform.position = position.Value;
				if (rotation.HasValue) clone._transform.rotation = rotation.Value;
			}
			finally { EngineHost.s_Suspend--; }
			GameObject.Refresh(clone);
			return original is GameObject ? clone : (Object)map[original];
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj) EngineHost.s_Destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) { if (obj) obj.DestroyNow(); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?._go;
			// A child GameObject marks its root to be kept, whereas Unity applies
			// DontDestroyOnLoad only to root GameObjects and warns for a child.
			if ((object)go != null) go._transform.root._go._keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			var r = new T[all.Length];
			for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
			return r;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in GameObject.s_All.ToArray())
			{
				if (go._destroyed || !go.activeInHierarchy || !go.IsLive) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go._components) if (!c._destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
	}

	[Flags]
	public enum HideFlags { HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Quad = 5 }

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute(float height) { this.height = height; } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public string componentMenu { get; private set; }
		public int componentOrder { get; private set; }
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
		public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
