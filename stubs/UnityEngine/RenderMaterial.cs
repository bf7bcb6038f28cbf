// Stand-in for UnityEngine shaders, materials, textures and sprites: values and pixels are kept, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Materials keep property values in a dictionary keyed by Shader.PropertyToID ids, and
	/// textures keep pixel colours in memory. No call here uploads, blits or draws anything.
	/// </summary>
	public enum FilterMode { Point, Bilinear }
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

		/// <summary>
		/// Unity reports whether the graphics hardware can run the shader; this stub always says
		/// true.
		/// </summary>
		public bool isSupported { get { return true; } }

		/// <summary>
		/// Unity returns null for a shader name it cannot find; this stub makes and caches a shader
		/// for any name, so a misspelt name still gives a non-null shader.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
			return id;
		}

		public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
		public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = value; }
	}

	public class Material : Object
	{
		Dictionary<int, object> props = new Dictionary<int, object>();
		static readonly int colorId = Shader.PropertyToID("_Color"), texId = Shader.PropertyToID("_MainTex");

		public Shader shader;
		public int renderQueue = 2000;

		Material() { } // blank placeholder (Resources)
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			props = new Dictionary<int, object>(source.props);
			name = source.name;
		}

		T Get<T>(int id, T fallback) { object v; return props.TryGetValue(id, out v) && v is T ? (T)v : fallback; }

		public Color color { get { return GetColor(colorId); } set { SetColor(colorId, value); } }
		public Texture mainTexture { get { return GetTexture(texId); } set { SetTexture(texId, value); } }
		public Vector2 mainTextureOffset { get; set; }

		/// <summary>
		/// In Unity this asks whether the material's shader declares the property; here it is true
		/// only after a value has been set under that name's id.
		/// </summary>
		public bool HasProperty(string name) { return props.ContainsKey(Shader.PropertyToID(name)); }
		public void SetColor(int id, Color value) { props[id] = value; }
		public Color GetColor(int id) { return Get(id, id == colorId ? Color.white : new Color(0, 0, 0, 0)); }
		public void SetFloat(int id, float value) { props[id] = value; }
		public float GetFloat(int id) { return Get(id, 0f); }
		public void SetVector(int id, Vector4 value) { props[id] = value; }
		public void SetMatrix(int id, Matrix4x4 value) { props[id] = value; }
		public Matrix4x4 GetMatrix(int id) { return Get(id, Matrix4x4.identity); }
		public void SetTexture(int id, Texture value) { props[id] = value; }
		public Texture GetTexture(int id) { return Get<Texture>(id, null); }
		// Texture scale is kept under a negated id so it never clashes with the texture itself.
		public void SetTextureScale(string name, Vector2 value) { props[-Shader.PropertyToID(name)] = value; }
		public Vector2 GetTextureScale(string name) { return Get(-Shader.PropertyToID(name), Vector2.one); }
	}

	public class MaterialPropertyBlock
	{
		readonly Dictionary<int, object> props = new Dictionary<int, object>();

		public void SetColor(int id, Color value) { props[id] = value; }
		public void SetFloat(int id, float value) { props[id] = value; }
		public float GetFloat(int id) { object v; return props.TryGetValue(id, out v) ? (float)v : 0f; }

		internal void CopyTo(MaterialPropertyBlock other)
		{
			other.props.Clear();
			foreach (var kv in props) other.props[kv.Key] = kv.Value;
		}
	}

	public class Texture : Object
	{
		protected int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format = TextureFormat.RGBA32;

		Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width;
			h = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		Color[] Pixels { get { if (pixels == null || pixels.Length != w * h) pixels = new Color[w * h]; return pixels; } }

		void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) Pixels[y * w + x] = c; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
		/// <summary>
		/// Unity uploads changed pixels to the GPU here; this stub does nothing.
		/// </summary>
		public void Apply() { }
		public bool Resize(int width, int height) { w = width; h = height; pixels = new Color[w * h]; return true; }

		// Nothing is rendered, so the read area becomes the clear colour (transparent black).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, new Color(0, 0, 0, 0));
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color c = Pixels[y * w + x];
					raw.WriteByte(ToByte(c.r)); raw.WriteByte(ToByte(c.g)); raw.WriteByte(ToByte(c.b)); raw.WriteByte(ToByte(c.a));
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)w); BigEndian(ihdr, 4, (uint)h);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float v) { return (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255); }
		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc.Update(Crc.Update(0xFFFFFFFF, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFF;
			byte[] tail = new byte[4];
			BigEndian(tail, 0, crc);
			s.Write(tail, 0, 4);
		}
	}

	// CRC-32 (PNG chunks, Animator.StringToHash).
	internal static class Crc
	{
		static readonly uint[] table = Build();
		static uint[] Build()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; t[n] = c; }
			return t;
		}
		public static uint Update(uint crc, byte[] b, int at, int count)
		{
			for (int i = at; i < at + count; i++) crc = table[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;

		RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
	}

	public static class Graphics
	{
		/// <summary>
		/// Unity copies the source into the destination, through the material's shader when one is
		/// given; both overloads here do nothing.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public class Sprite : Object
	{
		Rect _rect;
		Texture2D _texture;
		Vector2 _pivot;
		float _pixelsPerUnit = 100f;

		public Rect rect { get { return _rect; } }
		public Texture2D texture { get { return _texture; } }
		public float pixelsPerUnit { get { return _pixelsPerUnit; } }
		public Bounds bounds { get { return new Bounds((_rect.size * 0.5f - _pivot) / _pixelsPerUnit, _rect.size / _pixelsPerUnit); } }
	}
}
