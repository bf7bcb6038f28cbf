using UnityEngine;
using DG.Tweening;

/// <summary>
/// Runs in edit mode as well, so Awake also fires in the editor.
/// </summary>
[ExecuteInEditMode]
public class AssetModelDefinition : MonoBehaviour
{
    /*
     * Meshes that receive the highlight effect from Notepad.
     */
    public Renderer[] baseMeshes;

    /*
     * Meshes that display GOLD when the Map Piece is placed.
     */
    public Renderer[] goldMeshes;

    /*
     * Meshes that display as a glowing effect.
     * For instance, the SuperGem needs just the glow, not the highlight effect.
     */
    public Renderer[] glowMeshes;

    /*
     * Meshes that display on top of the BaseMesh, but don't receive highlight effects.
     * For instance, the Spike Trap needs an extra mesh to render the GlassTile on top of
     * the SpikeTrap base.
     */
    public Renderer[] extraMeshes;

    /*
     * Meshes that display on top of the extra mesh, but don't receive any effects.
     */
    public Symbol[] symbols;

    private MaterialPropertyBlock materialBlock;
    private MeshHighlight baseHighlight;
    private MeshHighlight goldHighlight;
    private MeshHighlight glowHighlight;
    private MeshHighlight extraHighlight;
    private Tweener glowTweener;

    void Awake()
    {
        // One property block is shared by all four highlight groups, which saves allocations.
        materialBlock = new MaterialPropertyBlock();

        // A group is created only when its array is non-empty; the methods below skip groups that
        // are missing.
        if (baseMeshes.Length > 0) baseHighlight = new MeshHighlight(baseMeshes, materialBlock);
        if (goldMeshes.Length > 0) goldHighlight = new MeshHighlight(goldMeshes, materialBlock);
        if (glowMeshes.Length > 0) glowHighlight = new MeshHighlight(glowMeshes, materialBlock);
        if (extraMeshes.Length > 0) extraHighlight = new MeshHighlight(extraMeshes, materialBlock);
    }

    public void Highlight(float brightness, Color color)
    {
        if(baseHighlight)
        {
            baseHighlight.ApplyHighlight(brightness, color);
        }
    }

    /// <summary>
    /// This performs the same call as Highlight, so the caller decides the unhighlight look through
    /// the brightness and colour it passes.
    /// </summary>
    public void Unhighlight(float brightness, Color color)
    {
        if(baseHighlight)
        {
            baseHighlight.ApplyHighlight(brightness, color);
        }
    }

    public void StartGlow(float glowAmount, Color color, float duration)
    {
        if(glowHighlight)
        {
            glowHighlight.Color = color;
            // The glow pulses without end (yoyo, -1 loops) until StopGlow or Unload kills the
            // tweener.
            if (glowTweener != null) glowTweener.Kill();
            glowTweener = DOTween.To(() => { return glowHighlight.Brightness; }, t => { glowHighlight.Brightness = t; }, glowAmount, duration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad).OnUpdate(glowHighlight.Apply);
        }
    }

    public void StopGlow()
    {
        // StopGlow does nothing unless a glow was started, so it never resets a glow that was
        // never applied.
        if(glowHighlight && glowTweener != null)
        {
            glowTweener.Kill();
            glowTweener = null;
            glowHighlight.ApplyHighlight(0, Color.white);
        }
    }

    // Map Piece

    public void SetGold(float gold)
    {
        SetGold(gold, 0);
    }

    public void SetGold(float gold, float duration)
    {
        if(goldHighlight)
        {
            // A duration of zero or less applies at once; a positive duration tweens from the
            // current value.
            if (duration <= 0)
            {
                goldHighlight.ApplyGold(gold);
            }
            else
            {
                // This tween is not stored, so StopGlow and Unload cannot stop it.
                DOTween.To(() => { return goldHighlight.Gold; }, t => { goldHighlight.Gold = t; }, gold, duration).SetEase(Ease.InOutQuad).OnUpdate(goldHighlight.Apply);
            }
        }
    }

    public void SetExtra(float brightness)
    {
        SetExtra(brightness, 0);
    }

    public void SetExtra(float brightness, float duration)
    {
        if(extraHighlight)
        {
            if(duration <= 0)
            {
                extraHighlight.Brightness = brightness;
                extraHighlight.Apply();
            }
            else
            {
                DOTween.To(() => { return extraHighlight.Brightness; }, t => { extraHighlight.Brightness = t; }, brightness, duration).SetEase(Ease.OutQuad).OnUpdate(extraHighlight.Apply);
            }
        }
    }

    /// <summary>
    /// Does nothing when extraMeshes is empty, since the extra group exists only when it is non-empty.
    /// </summary>
    public void SetExtra(Color color)
    {
        if(extraHighlight)
        {
            extraHighlight.Color = color;
            extraHighlight.Apply();
        }
    }

    public void Unload()
    {
        // Kill the looping glow before returning the model to the pool, so it does not keep
        // running on a reused instance.
        if (glowTweener != null)
        {
            glowTweener.Kill();
            glowTweener = null;
        }

        // Despawn only when the pool owns this transform; models that were never spawned stay in
        // place.
        if (PuzzleManager.instance.pool.IsSpawned(transform))
        {
            PuzzleManager.instance.pool.Despawn(transform);
        }
    }

    [System.Serializable]
    public class Symbol
    {
        public Transform transform;

        public bool light;

        public Color color = Color.white;
    }
}
