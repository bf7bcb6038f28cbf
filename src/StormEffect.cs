/*
 * Applies a full-screen storm image effect using a private copy of a material. Initialize must run
 * first; it disables the component when image effects or the shader are not supported, and leaves
 * canRender false. While canRender is true and Strength is above zero the camera image is drawn
 * through the material, and otherwise it passes through unchanged. Alpha and Rotation read and
 * write shader properties through cached ids.
 */
using UnityEngine;

public class StormEffect : MonoBehaviour
{
    #region Properties

    // Public

    public Material material { get; private set; }

    public bool canRender { get; private set; }

    public float Strength 
    {
        get
        {
            return _strength;
        }
        set
        {
            _strength = value;

            // Turns the component off at zero strength, so OnRenderImage stops running when the
            // effect has nothing to draw.
            enabled = (canRender == true && _strength > 0f);
        }
    }

    public float Alpha 
    { 
        get
        {
            return material.GetFloat(alphaHash);
        }
        set
        {
            material.SetFloat(alphaHash, value);
        }
    }

    public Matrix4x4 Rotation
    {
        get
        {
            return material.GetMatrix(rotationHash);
        }
        set
        {
            material.SetMatrix(rotationHash, value);
        }
    }

    #endregion

    #region Fields

    // Private

    private float _strength;

    private int alphaHash;
    private int rotationHash;

    #endregion

    #region Functions

    // Public

    public void Initialize(Material material)
    {
        canRender = false;

        if (SystemInfo.supportsImageEffects == false || material.shader.isSupported == false)
        {
            enabled = false;
            return;
        }

        // Copies the material so shader changes do not alter the shared asset. HideAndDontSave
        // keeps the copy out of the scene and out of saved data, so OnDestroy frees it.
        this.material = Instantiate(material);
        this.material.hideFlags = HideFlags.HideAndDontSave;

        canRender = true;

        alphaHash = Shader.PropertyToID("_Alpha");
        rotationHash = Shader.PropertyToID("_Rotation");
    }


    // Event

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (_strength > 0 && canRender == true)
        {
            Graphics.Blit(source, destination, material);
        }
        else
        {
            // Falls back to a plain copy so the camera image still reaches the destination when
            // the effect is inactive.
            Graphics.Blit(source, destination);
        }
    }

    private void OnDestroy()
    {
        if (material)
        {
            DestroyImmediate(material);
        }
    }

    #endregion
}
