// Stand-in for UnityEngine.GameObject, Component and Behaviour: hierarchy, active state, components, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_All = new List<GameObject>();
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _active = true, _asset, _keep;
		internal string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			_name = name;
			_transform = new Transform();
			Attach(_transform);
			s_All.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name) { foreach (Type t in components) AddComponent(t); }

		public Transform transform { get { return _transform; } }
		/// <summary>
		/// Any value is stored in this stub; Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		/// <summary>
		/// Any string is accepted and compared in this stub; Unity raises an error for a tag that
		/// is not defined, both when setting it and in CompareTag.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }
		public bool CompareTag(string tag) { return _tag == tag; }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && ((object)_transform._parent == null || _transform._parent._go.activeInHierarchy); } }
		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			Refresh(this);
		}

		// Live = in the scene (not an asset from Resources, not a clone being built).
		internal bool IsLive { get { return !_destroyed && !_transform.root._go._asset; } }

		internal void Attach(Component c) { c._go = this; _components.Add(c); }

		// Runs Awake/OnEnable/OnDisable for the object and its children after a change of state.
		internal static void Refresh(GameObject go)
		{
			if (go._destroyed || EngineHost.s_Suspend > 0) return;
			foreach (Component c in go._components.ToArray()) c.UpdateState();
			foreach (Transform t in go._transform._children.ToArray()) Refresh(t._go);
		}

		internal RectTransform ToRect()
		{
			var r = _transform as RectTransform;
			if ((object)r != null) return r;
			Transform old = _transform;
			r = new RectTransform { _go = this, _lr = old._lr, _ls = old._ls, _parent = old._parent };
			if ((object)old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = r;
			foreach (Transform ch in old._children) ch._parent = r;
			r._children.AddRange(old._children);
			r.localPosition = old._lp;
			_components[0] = r;
			_transform = r;
			old._destroyed = true;
			return r;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && (object)GetComponent(t) == null) AddComponent(t);
			if (componentType == typeof(RectTransform)) return ToRect();
			if (typeof(Transform).IsAssignableFrom(componentType)) return _transform;
			var c = (Component)Serial.Create(componentType);
			Attach(c);
			c.UpdateState();
			return c;
		}

		public T GetComponent<T>() { return GetComponent(typeof(T)) is T t ? t : default(T); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentInChildren(typeof(T), includeInactive) is T t ? t : default(T); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			var l = new List<Component>();
			Collect(type, includeInactive, true, l);
			return l.Count > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			var l = new List<Component>();
			Collect(typeof(T), includeInactive, true, l);
			results.Clear();
			foreach (Component c in l) results.Add((T)(object)c);
		}

		public T GetComponentInParent<T>() { return GetComponentInParent(typeof(T)) is T t ? t : default(T); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; (object)t != null; t = t._parent)
				if (t._go.activeInHierarchy) { Component c = t._go.GetComponent(type); if ((object)c != null) return c; }
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			for (Transform t = _transform; (object)t != null; t = t._parent)
				if (includeInactive || t._go.activeInHierarchy) foreach (Component c in t._go._components) if (!c._destroyed && c is T x) l.Add(x);
			return l.ToArray();
		}

		void Collect(Type type, bool includeInactive, bool children, List<Component> into)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) into.Add(c);
			if (children) foreach (Transform t in _transform._children) t._go.Collect(type, includeInactive, true, into);
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = activeInHierarchy && Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			var gos = new List<GameObject>();
			foreach (Transform t in GetComponentsInChildren<Transform>()) gos.Add(t._go);
			bool any = false;
			foreach (GameObject go in gos) if (!go._destroyed && go.activeInHierarchy) any |= go.Deliver(methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Deliver(string methodName, object value)
		{
			bool any = false;
			foreach (Component c in _components.ToArray()) if (!c._destroyed) any |= Messages.Send(c, methodName, value, 1);
			return any;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			switch (type)
			{
				case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule: case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
				case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
				default: go.AddComponent<MeshCollider>(); break;
			}
			return go;
		}

		internal override void DestroyNow()
		{
			if (_destroyed) return;
			var all = new List<GameObject>();
			foreach (Transform t in GetComponentsInChildren<Transform>(true)) all.Add(t._go);
			foreach (GameObject go in all)
				foreach (Component c in go._components.ToArray())
					if (c._enabledState) { c._enabledState = false; Messages.Send(c, "OnDisable", null, 0); }
			foreach (GameObject go in all)
				foreach (Component c in go._components.ToArray())
				{
					EngineHost.StopAll(c);
					if (c._awoken) Messages.Send(c, "OnDestroy", null, 0);
				}
			foreach (GameObject go in all)
			{
				foreach (Component c in go._components) c._destroyed = true;
				go._destroyed = true;
			}
			if ((object)_transform._parent != null) _transform._parent._children.Remove(_transform);
		}
	}

	public class Component : Object
	{
		internal GameObject _go;
		internal bool _awoken, _enabledState, _started;

		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go._transform; } }
		public string tag { get { return _go.tag; } set { _go.tag = value; } }
		public bool CompareTag(string tag) { return _go.CompareTag(tag); }

		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _go.GetComponentsInParent<T>(includeInactive); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { _go.BroadcastMessage(methodName, parameter, options); }

		internal virtual bool ShouldEnable { get { return true; } }

		// Awake once the object is live and active; OnEnable/OnDisable as the state changes.
		internal void UpdateState()
		{
			if (_destroyed || (object)_go == null || EngineHost.s_Suspend > 0) return;
			bool on = _go.activeInHierarchy && _go.IsLive;
			if (on && !_awoken)
			{
				_awoken = true;
				EngineHost.s_Live.Add(this);
				Messages.Send(this, "Awake", null, 0);
				if (_destroyed) return;
				on = _go.activeInHierarchy && _go.IsLive;
			}
			bool en = on && _awoken && ShouldEnable;
			if (en && !_enabledState) { _enabledState = true; Messages.Send(this, "OnEnable", null, 0); }
			else if (!en && _enabledState)
			{
				_enabledState = false;
				Messages.Send(this, "OnDisable", null, 0);
				if (!on) EngineHost.StopAll(this);
			}
		}

		internal override void DestroyNow()
		{
			if (_destroyed) return;
			if (this is Transform) { Debug.LogError("Can't destroy Transform component of '" + name + "'."); return; }
			if (_enabledState) { _enabledState = false; Messages.Send(this, "OnDisable", null, 0); }
			EngineHost.StopAll(this);
			if (_awoken) Messages.Send(this, "OnDestroy", null, 0);
			_destroyed = true;
			_go._components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; UpdateState(); }
		}
		public bool isActiveAndEnabled { get { return _enabled && (object)_go != null && _go.activeInHierarchy; } }
		internal override bool ShouldEnable { get { return _enabled; } }
	}

	// Finds message methods (Awake, Update, SendMessage targets ...) by name on a type and its bases, cached per type.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int maxParams)
		{
			if (s_Cache.TryGetValue((type, name, maxParams), out MethodInfo m)) return m;
			for (Type b = type; b != null && m == null; b = b.BaseType)
				foreach (MethodInfo x in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= maxParams && (m == null || x.GetParameters().Length < m.GetParameters().Length)) m = x;
			s_Cache[(type, name, maxParams)] = m;
			return m;
		}

		internal static bool Send(object target, string name, object arg, int maxParams)
		{
			MethodInfo m = Find(target.GetType(), name, maxParams);
			if (m == null) return false;
			object r = Call(target, m, arg);
			if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			return true;
		}

		internal static object Call(object target, MethodInfo m, object arg)
		{
			try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}
	}
}
