// Stand-in for Unity's serializer: copies serialized fields for Instantiate and fills them from JSON for Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Serial
	{
		static readonly object Skip = new object();
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static bool IsEngine(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }
		static bool IsCore(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject)
				|| t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
		}
		static bool IsSerializableClass(Type t) { return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System")); }

		// Serialized fields (public or [SerializeField], not [NonSerialized]/readonly); every field for the engine's own types.
		internal static FieldInfo[] Fields(Type type)
		{
			if (s_Fields.TryGetValue(type, out FieldInfo[] r)) return r;
			var list = new List<FieldInfo>();
			for (Type b = type; b != null && b != typeof(object) && b != typeof(ValueType) && !IsCore(b); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(All | BindingFlags.DeclaredOnly))
					if (IsEngine(b) ? !f.IsLiteral : (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly) list.Add(f);
			return s_Fields[type] = list.ToArray();
		}

		// A new instance: parameterless constructor if any, else the shortest one with default arguments.
		internal static object Create(Type t)
		{
			ConstructorInfo c = t.GetConstructor(All, null, Type.EmptyTypes, null);
			if (c != null) return c.Invoke(null);
			if (t.IsValueType) return Activator.CreateInstance(t);
			foreach (ConstructorInfo k in t.GetConstructors(All).OrderBy(k => k.GetParameters().Length))
			{
				try { return k.Invoke(k.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()); }
				catch (TargetInvocationException) { }
			}
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---- Instantiate ----

		internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = Build(src, null, map, pairs);
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			return root;
		}

		static GameObject Build(GameObject s, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var g = new GameObject(s._name) { _tag = s._tag, _active = s._active, layer = s.layer, isStatic = s.isStatic, hideFlags = s.hideFlags };
			Transform st = s._transform, gt = g._transform;
			if (st is RectTransform sr)
			{
				RectTransform gr = g.ToRect();
				gr._ap = sr._ap; gr._amin = sr._amin; gr._amax = sr._amax; gr._sd = sr._sd; gr._pivot = sr._pivot;
				gt = gr;
			}
			gt._lp = st._lp; gt._lr = st._lr; gt._ls = st._ls;
			if ((object)parent != null) { gt._parent = parent; parent._children.Add(gt); }
			map[s] = g;
			map[st] = gt;
			foreach (Component c in s._components)
			{
				if (c._destroyed || c is Transform) continue;
				var d = (Component)Create(c.GetType());
				g.Attach(d);
				if (c is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
				map[c] = d;
				pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (Transform ch in st._children) Build(ch._go, gt, map, pairs);
			return g;
		}

		internal static Object CloneObject(Object o)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var r = (Object)Create(o.GetType());
			map[o] = r;
			r.hideFlags = o.hideFlags;
			CopyFields(o, r, map);
			return r;
		}

		static void CopyFields(object s, object d, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(s.GetType()))
			{
				object v = Copy(f.GetValue(s), map, 0, IsEngine(f.DeclaringType));
				if (v != Skip) f.SetValue(d, v);
			}
		}

		// Unity copies by value (lists, arrays, [Serializable] classes); Object references are remapped into the clone.
		static object Copy(object v, Dictionary<object, object> map, int depth, bool loose)
		{
			// A null stays null here, while Unity's serializer gives a null field of a
			// [Serializable] class a new default instance in the copy.
			if (v == null) return null;
			Type t = v.GetType();
			if (v is Object uo) return map.TryGetValue(uo, out object m) ? m : uo;
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (v is Delegate || depth > 10) return Skip;
			// The clone gets a new empty event, whereas Unity's Instantiate carries the event's
			// persistent listeners over.
			if (v is Events.UnityEventBase) return Create(t);
			if (t.IsArray)
			{
				var a = (Array)v;
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e = Copy(a.GetValue(i), map, depth + 1, loose); if (e != Skip) r.SetValue(e, i); }
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) { object e = Copy(x, map, depth + 1, loose); r.Add(e == Skip ? null : e); }
				return r;
			}
			if (IsEngine(t) && t.IsValueType) return v;
			if (IsEngine(t) || IsSerializableClass(t))
			{
				// The copy takes the value's runtime type, so a derived [Serializable] object
				// stays derived, whereas Unity serializes such a field by its declared type and
				// loses the subclass.
				object r = t.IsValueType ? Activator.CreateInstance(t) : Create(t);
				CopyFields(v, r, map);
				return r;
			}
			if (!loose) return Skip;
			if (v is IDictionary dict)
			{
				var r = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry de in dict) r[Copy(de.Key, map, depth + 1, true)] = Copy(de.Value, map, depth + 1, true);
				return r;
			}
			return v;
		}

		// ---- Resources data files ----

		internal static void FillJson(object target, string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				Fill(target, doc.RootElement);
		}

		static void Fill(object target, JsonElement e)
		{
			if (e.ValueKind != JsonValueKind.Object) return;
			Type t = target.GetType();
			FieldInfo[] fields = Fields(t);
			foreach (JsonProperty p in e.EnumerateObject())
			{
				FieldInfo f = fields.FirstOrDefault(x => x.Name == p.Name) ?? fields.FirstOrDefault(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase));
				if (f != null) { f.SetValue(target, FromJson(p.Value, f.FieldType, f.GetValue(target))); continue; }
				PropertyInfo pi = IsEngine(t) ? t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase) : null;
				if (pi != null && pi.CanWrite && pi.GetIndexParameters().Length == 0) pi.SetValue(target, FromJson(p.Value, pi.PropertyType, null));
				else if (target is Object o && p.Name == "name" && p.Value.ValueKind == JsonValueKind.String) o.name = p.Value.GetString();
			}
		}

		static object FromJson(JsonElement v, Type t, object existing)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0;
			if (t.IsPrimitive || t == typeof(decimal))
				return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				object[] items = v.EnumerateArray().Select(x => FromJson(x, et, null)).ToArray();
				Array a = Array.CreateInstance(et, items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				var l = (IList)Activator.CreateInstance(t);
				foreach (JsonElement x in v.EnumerateArray()) l.Add(FromJson(x, et, null));
				return l;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (v.ValueKind != JsonValueKind.Object) return null;
				Object o = Placeholder(t, "");
				Fill(o, v);
				return o;
			}
			if (v.ValueKind != JsonValueKind.Object) return existing;
			object r = existing ?? Create(t);
			Fill(r, v);
			return r;
		}

		// A blank object of the type: a Resources asset GameObject for GameObject/Component types.
		internal static Object Placeholder(Type t, string name)
		{
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var go = new GameObject(name) { _asset = true };
				return t == typeof(GameObject) ? go : (Object)go.AddComponent(t);
			}
			var o = (Object)Create(t);
			o.name = name;
			return o;
		}
	}
}
