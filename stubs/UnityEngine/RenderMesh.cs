// Stand-in for UnityEngine renderers and meshes: mesh data, materials and bounds are kept and computed, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	/// <summary>
	/// Renderers and meshes keep their data in memory. Bounds are worked out from the mesh or
	/// sprite through the transform, and each renderer gets its own material copies on first
	/// access, but nothing is drawn or sent to the GPU.
	/// </summary>
	public struct SortingLayer
	{
		public static int NameToID(string name) { return name == null || name == "Default" ? 0 : (int)Animator.Hash(name); }
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] _materials = new Material[0];
		bool _instanced;
		MaterialPropertyBlock _block;

		public bool enabled = true, receiveShadows = true, useLightProbes = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public int sortingLayerID, sortingOrder;

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set { Material[] m = _materials.Length == 0 ? new Material[1] : (Material[])_materials.Clone(); m[0] = value; _materials = m; _instanced = false; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; }
		}
		// Like Unity, the first access gives this renderer its own copies of the shared materials.
		public Material material
		{
			get { Instance(); return _materials[0]; }
			set { sharedMaterial = value; _instanced = true; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])_materials.Clone(); }
			set { sharedMaterials = value; _instanced = true; }
		}

		void Instance()
		{
			if (_materials.Length == 0) _materials = new Material[] { new Material(Shader.Find("Standard")) };
			if (_instanced) return;
			Material[] m = new Material[_materials.Length];
			for (int i = 0; i < m.Length; i++)
				m[i] = _materials[i] == null ? null : new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
			_materials = m;
			_instanced = true;
		}

		public void SetPropertyBlock(MaterialPropertyBlock block) { _block = new MaterialPropertyBlock(); block.CopyTo(_block); }

		internal virtual Bounds? LocalBounds { get { return null; } }

		public Bounds bounds
		{
			get
			{
				Bounds? local = LocalBounds;
				if (local == null) return new Bounds(transform.position, Vector3.zero);
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = local.Value.center, e = local.Value.extents;
				Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds? LocalBounds
		{
			get { MeshFilter f = GetComponent<MeshFilter>(); return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : (Bounds?)null; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override Bounds? LocalBounds { get { return sprite != null ? sprite.bounds : (Bounds?)null; } }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		// Unity gives a filter its own copy of a shared mesh on first access.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh();
				else if (!sharedMesh.isInstance) sharedMesh = sharedMesh.Copy();
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Color[] _colors = new Color[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };
		internal bool isInstance;

		public Bounds bounds;
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public int subMeshCount { get { return subMeshes.Count; } }

		int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }

		public void Clear()
		{
			_vertices = new Vector3[0]; _normals = new Vector3[0]; _uv = new Vector2[0]; _colors = new Color[0];
			subMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>
		/// Unity uploads the mesh here and, when markNoLongerReadable is true, frees the CPU copy
		/// so later reads fail; this stub does neither, so the mesh stays readable.
		/// </summary>
		public void UploadMeshData(bool markNoLongerReadable) { }

		internal Mesh Copy()
		{
			return new Mesh
			{
				_vertices = _vertices, _normals = _normals, _uv = _uv, _colors = _colors, subMeshes = new List<int[]>(subMeshes),
				bounds = bounds, isInstance = true, name = name + " Instance"
			};
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color> cols = new List<Color>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				Mesh src = ci.mesh;
				int offset = verts.Count, n = src._vertices.Length;
				Matrix4x4 m = useMatrices ? ci.transform : Matrix4x4.identity;
				foreach (Vector3 v in src._vertices) verts.Add(m.MultiplyPoint3x4(v));
				for (int i = 0; i < n; i++)
				{
					norms.Add(i < src._normals.Length ? m.MultiplyVector(src._normals[i]).normalized : Vector3.zero);
					uvs.Add(i < src._uv.Length ? src._uv[i] : Vector2.zero);
					cols.Add(i < src._colors.Length ? src._colors[i] : Color.white);
				}
				int[] tris = src.GetTriangles(Math.Min(ci.subMeshIndex, src.subMeshCount - 1));
				for (int i = 0; i < tris.Length; i++) tris[i] += offset;
				if (mergeSubMeshes) merged.AddRange(tris); else subs.Add(tris);
			}
			_vertices = verts.ToArray(); _normals = norms.ToArray(); _uv = uvs.ToArray(); _colors = cols.ToArray();
			subMeshes = mergeSubMeshes || subs.Count == 0 ? new List<int[]> { merged.ToArray() } : subs;
			RecalculateBounds();
		}
	}
}
