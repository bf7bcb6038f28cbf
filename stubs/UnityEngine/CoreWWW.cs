// Stand-in for UnityEngine.WWW (a real HTTP GET, hosts mapped by UNITY_HOST_MAP), Caching, AssetBundle* (load nothing) and AndroidJava* (never called off Android).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly Task _task;
		byte[] _bytes = new byte[0];
		string _error;
		AssetBundle _bundle;

		public WWW(string url) { this.url = url; _task = Fetch(Map(url)); }

		public string url { get; private set; }
		public bool isDone { get { return _task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? _error : null; } }
		public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public AssetBundle assetBundle { get { return isDone && _error == null ? _bundle ?? (_bundle = new AssetBundle()) : null; } }

		// Pixels are not decoded (nothing is drawn); the texture takes the image's size from a PNG or JPEG header.
		public void LoadImageIntoTexture(Texture2D tex)
		{
			byte[] b = bytes;
			if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') { tex.Resize(BigEndian(b, 16, 4), BigEndian(b, 20, 4)); return; }
			for (int i = 2; b.Length > 2 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length;)
			{
				if (b[i] != 0xFF) return;
				int marker = b[i + 1];
				if (marker >= 0xC0 && marker <= 0xC3) { tex.Resize(BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2)); return; }
				i += 2 + BigEndian(b, i + 2, 2);
			}
		}
		static int BigEndian(byte[] b, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = v << 8 | b[at + i]; return v; }

		public void Dispose() { }

		/// <summary>
		/// The version is ignored and nothing is cached, so every call starts a new fetch, while
		/// Unity serves a cached copy when the version matches.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		// UNITY_HOST_MAP="news.example=127.0.0.1:8123,other=127.0.0.1:9000": a mapped host is fetched over http from the given address.
		static string Map(string url)
		{
			string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
			if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out Uri u) || u.IsFile) return url;
			foreach (string pair in map.Split(','))
			{
				string[] kv = pair.Split(new[] { '=' }, 2);
				if (kv.Length != 2 || !string.Equals(kv[0].Trim(), u.Host, StringComparison.OrdinalIgnoreCase)) continue;
				string target = kv[1].Trim();
				return (target.Contains("://") ? target : "http://" + target).TrimEnd('/') + u.PathAndQuery;
			}
			return url;
		}

		async Task Fetch(string address)
		{
			try
			{
				if (Uri.TryCreate(address, UriKind.Absolute, out Uri u) && u.IsFile) { _bytes = await File.ReadAllBytesAsync(u.LocalPath); return; }
				using (HttpResponseMessage r = await s_Client.GetAsync(address))
				{
					_bytes = await r.Content.ReadAsByteArrayAsync();
					foreach (var h in r.Headers.Concat(r.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!r.IsSuccessStatusCode) _error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e) { _error = e.Message; }
		}
	}

	public static class Caching
	{
		/// <summary>
		/// Clears nothing and always reports success, unlike Unity, which deletes the cached asset
		/// bundles.
		/// </summary>
		public static bool CleanCache() { return true; }
	}

	public class AssetBundle : Object
	{
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { _done = true }; }
		public void Unload(bool unloadAllLoadedObjects) { DestroyNow(); }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get { return null; } }
	}

	public class AssetBundleManifest : Object
	{
		public string[] GetAllAssetBundles() { return new string[0]; }
		public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
