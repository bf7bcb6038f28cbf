// Stand-in for UnityEngine.Resources, TextAsset and ResourceRequest: data files under the Resources folder, blank placeholders otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object _asset;
		public Object asset { get { return _asset; } }
	}

	public static class Resources
	{
		// Loaded assets by lower-case path; loading the same path again returns the same object.
		internal static readonly Dictionary<string, List<Object>> s_Cache = new Dictionary<string, List<Object>>();

		internal static string Root
		{
			get { string p = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH"); return string.IsNullOrEmpty(p) ? Path.Combine(AppContext.BaseDirectory, "Resources") : p; }
		}

		// The file Resources/<path>.<any extension> (or only .json), matched without regard to case.
		static string FindFile(string path, string ext)
		{
			string full = Path.Combine(Root, path), dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => !f.EndsWith(".meta")
				&& string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)
				&& (ext == null || string.Equals(Path.GetExtension(f), ext, StringComparison.OrdinalIgnoreCase)));
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type t = systemTypeInstance;
			string key = path.Replace('\\', '/').ToLowerInvariant(), name = Path.GetFileName(path);
			if (!s_Cache.TryGetValue(key, out List<Object> list)) s_Cache[key] = list = new List<Object>();
			foreach (Object o in list)
				if (t.IsInstanceOfType(o)) return o;
			bool isObjectType = t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
			if (isObjectType)
			{
				var go = (GameObject)list.FirstOrDefault(o => o is GameObject);
				// A path with no asset still yields a blank GameObject here, as does the
				// non-GameObject branch below, while Unity's Resources.Load returns null when
				// nothing is at the path.
				if ((object)go == null) list.Add(go = (GameObject)Serial.Placeholder(typeof(GameObject), name));
				if (t == typeof(GameObject)) return go;
				Component c = go.GetComponent(t);
				if ((object)c != null) return c;
				c = go.AddComponent(t);
				string json = FindFile(path, ".json");
				if (json != null) Serial.FillJson(c, File.ReadAllText(json));
				return c;
			}
			Object r;
			if (t == typeof(TextAsset) || t == typeof(Object))
			{
				string file = FindFile(path, null);
				r = file != null ? new TextAsset(File.ReadAllBytes(file)) : t == typeof(TextAsset) ? new TextAsset() : new Object();
			}
			else
			{
				r = Serial.Placeholder(t, name);
				string json = FindFile(path, ".json");
				if (json != null) Serial.FillJson(r, File.ReadAllText(json));
			}
			r.name = name;
			list.Add(r);
			return r;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			var result = new List<Object>();
			IEnumerable<string> names = Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
				.Select(f => Path.ChangeExtension(Path.GetRelativePath(dir, f), null).Replace('\\', '/')).Distinct().OrderBy(n => n, StringComparer.Ordinal);
			foreach (string n in names)
			{
				Object o = Load(path.Length == 0 ? n : path.TrimEnd('/') + "/" + n, systemTypeInstance);
				if (systemTypeInstance.IsInstanceOfType(o)) result.Add(o);
			}
			return result.ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		/// <summary>
		/// The asset loads during this call and the request is done on return, while Unity's
		/// request completes over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { _asset = Load(path, type), _done = true }; }

		// Assets stay cached: a later Load must return the same object.
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { _done = true }; }
	}
}
