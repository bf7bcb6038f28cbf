using UnityEngine;

[ExecuteInEditMode]
public class SceneFog : MonoBehaviour
{
    /*
     * The fog color.
     * More opaque towards the bottom of the scene.
     */
    public Color color = Color.black;

    /*
     * The fog distance, from the base of the game board.
     */
    [Range(1, 30)]
    public float distance = 10;

    void OnEnable()
    {
        ApplyFogValues();
    }

    void ApplyFogValues()
    {
        // Global shader values: fog fades in from the Y of this transform over the given distance.
        Shader.SetGlobalColor("_ShadeColor", color);
        Shader.SetGlobalFloat("_ShadeRoot", transform.position.y);
        Shader.SetGlobalFloat("_ShadeDist", distance);
    }
}
