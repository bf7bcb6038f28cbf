using UnityEngine;

/// <summary>
/// Only holds serialized settings: height defaults to 3 and layers to 30.
/// </summary>
public class LayeredFog : MonoBehaviour {
    [SerializeField]
    protected GameObject layer;
    [SerializeField]
    protected float height = 3;
    [SerializeField]
    protected int layers = 30;
}
