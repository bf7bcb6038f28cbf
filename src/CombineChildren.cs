/*
 * On Start, merges every child mesh into one new "Combined mesh" child per shared material, then
 * turns off the original renderers and objects. It first collects the non-null materials from all
 * child renderers. It then groups each filter's mesh under its renderer's shared material, and
 * finally builds and renders one merged mesh per group.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour
{
	private void Start()
	{
		// Multiplying by this matrix brings each child's vertices into this object's local space,
		// which matches the combined child placed at identity.
		Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
		Dictionary<Material, List<CombineInstance>> combines = new Dictionary<Material, List<CombineInstance>>();
		MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			foreach (Material sharedMaterial in renderers[i].sharedMaterials)
			{
				if (sharedMaterial != null && !combines.ContainsKey(sharedMaterial))
				{
					combines.Add(sharedMaterial, new List<CombineInstance>());
				}
			}
		}
		MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
		foreach (MeshFilter meshFilter in filters)
		{
			if (meshFilter.sharedMesh == null)
			{
				continue;
			}
			CombineInstance combineInstance = default(CombineInstance);
			combineInstance.mesh = meshFilter.sharedMesh;
			combineInstance.transform = worldToLocal * meshFilter.transform.localToWorldMatrix;
			// Keys by the first shared material only, so a multi-material mesh goes into a single
			// group.
			combines[meshFilter.GetComponent<Renderer>().sharedMaterial].Add(combineInstance);
			meshFilter.GetComponent<Renderer>().enabled = false;
			meshFilter.gameObject.SetActive(false);
		}
		foreach (Material material in combines.Keys)
		{
			GameObject combined = new GameObject("Combined mesh");
			combined.transform.parent = transform;
			combined.transform.localPosition = Vector3.zero;
			combined.transform.localRotation = Quaternion.identity;
			combined.transform.localScale = Vector3.one;
			MeshFilter combinedFilter = combined.AddComponent<MeshFilter>();
			// Merges all instances into one submesh and applies their transform matrices.
			combinedFilter.mesh.CombineMeshes(combines[material].ToArray(), true, true);
			MeshRenderer meshRenderer = combined.AddComponent<MeshRenderer>();
			meshRenderer.material = material;
		}
	}
}
