using UnityEngine;

using Malee.Hive;
using Malee.Hive.Util;

public class BaseEnvironment : GameBehaviour
{
    /*
     * The environment scene type.
     */
    public BaseScene scene;

    /*
     * The environent background music.
     */
    public SoundClip musicAudio;
    
    /*
     * The environment ambient audio.
     */
    public SoundClip ambienceAudio;

    /*
     * The environment ambience sky color.
     */
    public Color ambienceSkyColor;

    /*
     * The environment ambience equator color.
     */
    public Color ambienceEquatorColor;

    /*
     * The environent ambience ground color.
     */
    public Color ambienceGroundColor;

    /*
     * The environment spotlight light color.
     */
    public Color spotlightColor;

    /*
     * The environment ambient intensity. 
     */
    public float ambienceIntensity = 1.0f;

    public RangedFloat decalLowerBound = new RangedFloat(0.0f, 1.0f, 0.45f, 0.65f, true);
    
    public RangedFloat decalUpperBound = new RangedFloat(0.0f, 1.0f, 1.0f, 1.0f, true);

    /// <summary>
    /// Pool callback: each spawn sets up the global lighting again.
    /// </summary>
    private void OnSpawned()
    {
        OnInitialize();
    }

    /// <summary>
    /// Stops the audio before the pooled object is reused.
    /// </summary>
    private void OnDespawned()
    {
        if (musicAudio != null) musicAudio.Stop();
        if (ambienceAudio != null) ambienceAudio.Stop();
        OnRemove();
    }

    /*
     * Called by the level manager before puzzle initialization.
     * To inform the scene background that the level has started.
     */
    public void LevelStart(bool isSullyIntro)
    {
        scene.LevelStart(isSullyIntro);

        if (musicAudio != null)
        {
            // For the intro, music plays through its fade parameters with 8.0, at its own volume.
            if (isSullyIntro)
            {
                musicAudio.Play(musicAudio.AudioItem.Volume, 8.0f, 0.0f);
            }
            else
            {
                musicAudio.Play();
            }
        }
        
        if (ambienceAudio != null)
        {
            ambienceAudio.Play();
        }
    }

    public void LevelEnd(bool isSullyExit)
    {
        scene.LevelEnd(isSullyExit);
    }

    /*
     * Returns the BaseScene, cast as the specified type.
     */
    public T GetScene<T>() where T : BaseScene
    {
        return scene as T;
    }

    protected virtual void OnInitialize()
    {
        // Trilight uses the sky, equator and ground colours set below; fog stays off because
        // SceneFog handles shading.
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;

        RenderSettings.ambientSkyColor = ambienceSkyColor;
        RenderSettings.ambientEquatorColor = ambienceEquatorColor;
        RenderSettings.ambientGroundColor = ambienceGroundColor;
        RenderSettings.fog = false;
        RenderSettings.ambientIntensity = ambienceIntensity;
    }

    protected virtual void OnRemove()
    {
        
    }
}
