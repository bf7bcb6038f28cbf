/*
 * Merges the meshes of active children into one "Combined Mesh" child with one submesh per
 * distinct material. First each submesh is grouped by its material and flattened into a temporary
 * mesh per material. Then those temporaries are combined as separate submeshes, so submesh i lines
 * up with material i. Shadow and light-probe settings come from the fields or from the arguments.
 * An optional collider and making the mesh non-readable are applied before the temporaries are
 * destroyed.
 */
using System.Collections.Generic;
using Malee.Hive.Linq;
using UnityEngine;

public class MeshCombine : MonoBehaviour
{
    [SerializeField] private bool receiveShadows;
    [SerializeField] private bool castShadows;
    [SerializeField] private bool lightProbes;
    [SerializeField] private Transform container;

    // makeUnreadable and makeNoLongerReadable are one option under two names.
    public MeshFilter Combine(bool createCollider = false, bool makeUnreadable = false, bool makeNoLongerReadable = false)
    {
        // Uses the serialized renderer settings, and merges the two readability flags into one.
        return Combine(receiveShadows, castShadows, lightProbes, createCollider, makeUnreadable || makeNoLongerReadable);
    }

    public MeshFilter Combine(bool receiveShadows, bool castShadows, bool lightProbes, bool createCollider, bool makeNoLongerReadable)
    {
        Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
        Dictionary<Material, List<CombineInstance>> combines = new Dictionary<Material, List<CombineInstance>>();

        // COLLECT MESHES GROUPED BY MATERIALS
        var meshFilters = transform.GetComponentsInChildren<MeshFilter>(false);

        foreach (MeshFilter meshFilter in meshFilters)
        {
            MeshRenderer meshRenderer = meshFilter.GetComponent<MeshRenderer>();

            // Skips a filter with no renderer or mesh, or whose material count differs from its
            // submesh count, because index s reads both arrays.
            if (!meshRenderer || !meshFilter.sharedMesh || meshRenderer.sharedMaterials.Length != meshFilter.sharedMesh.subMeshCount)
            {
                continue;
            }

            // Each submesh is listed under its own material. For example, a mesh with two
            // submeshes using A and B adds one instance to A's list and one to B's.
            for (int s = 0; s < meshFilter.sharedMesh.subMeshCount; s++)
            {
                Material material = meshRenderer.sharedMaterials[s];

                if (!material)
                {
                    continue;
                }

                CombineInstance ci = new CombineInstance();
                ci.mesh = meshFilter.sharedMesh;
                ci.transform = worldToLocal * meshFilter.transform.localToWorldMatrix;
                ci.subMeshIndex = s;

                List<CombineInstance> combineList;

                if (!combines.TryGetValue(material, out combineList))
                {
                    combines[material] = combineList = new List<CombineInstance>();
                }

                combineList.Add(ci);
            }

            // Originals are hidden only in play mode; in the editor they stay visible.
            if (Application.isPlaying)
            {
                meshFilter.gameObject.SetActive(false);
            }
        }

        // CREATE ONE COMBINED MESH FOREACH MATERIAL AND COMBINE THOSE MESHES TOGETHER
        Material[] combineMaterials = combines.Select(t => t.Key).ToArray();

        // Arrays follow combineMaterials order, so temporary mesh i becomes submesh i with
        // material i.
        Mesh[] meshes = new Mesh[combineMaterials.Length];
        CombineInstance[] combine = new CombineInstance[combineMaterials.Length];

        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i] = new Mesh();
            // Flattens every submesh for one material into a single submesh, applying the
            // transforms.
            meshes[i].CombineMeshes(combines[combineMaterials[i]].ToArray(), true, true);

            combine[i] = new CombineInstance();
            combine[i].mesh = meshes[i];
            combine[i].subMeshIndex = 0;
        }

        // CREATE GAME OBJECT AND SET MESH AND MATERIALS
        GameObject go = new GameObject("Combined Mesh", new[] { typeof(MeshFilter), typeof(MeshRenderer) });
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        MeshFilter filter = go.GetComponent<MeshFilter>();
        MeshRenderer renderer = go.GetComponent<MeshRenderer>();

        filter.sharedMesh = new Mesh();
        // Keeps each temporary as its own submesh and ignores the matrices, since the vertices are
        // already in local space.
        filter.sharedMesh.CombineMeshes(combine, false, false);
        renderer.materials = combineMaterials;

        renderer.receiveShadows = receiveShadows;
        renderer.shadowCastingMode = castShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.useLightProbes = lightProbes;

        if (createCollider)
            go.AddComponent<MeshCollider>().sharedMesh = filter.sharedMesh;
        // Runs after the collider is given the mesh, then frees the CPU copy of the vertex data.
        if (makeNoLongerReadable)
            filter.sharedMesh.UploadMeshData(true);

        // DESTROY / CLEAR
        foreach (Mesh mesh in meshes)
        {
            // The final mesh holds its own data, so the temporaries can be emptied and removed.
            mesh.Clear();

            // Destroy works in play mode; edit mode needs DestroyImmediate.
            if (Application.isPlaying)
            {
                Destroy(mesh);
            }
            else
            {
                DestroyImmediate(mesh);
            }
        }

        return go.GetComponent<MeshFilter>();
    }
}
