using UnityEngine;
using Malee.Hive.Linq;

/// <summary>
/// Loads the board backdrop for the current world and board size, and holds the intro.
/// </summary>
public class BaseScene : GameBehaviour
{
    /*
     * The world that this scene belongs to.
     */
    public World world;
    
    protected Transform _asset;
    protected Transform _foreground;
    protected Transform _intro;
    protected Animator _sullyAnimator;
    
    void Start()
    {
        SetProperties();
    }

    /*
     * The game will call this when the level starts.
     */
    public virtual void LevelStart(bool showIntro)
    {
        if (showIntro)
        {
            StartIntro();
        }
    }

    /*
     * The game will call this when the level is exited.
     */
    public virtual void LevelEnd(bool isSullyExit)
    {
        
    }

    /*
     * Called by the level manager when the scene background is created.
     */
    protected virtual void SetProperties()
    {
        LoadEnvironment();

        // The intro is spawned only when the level manager allows it; StartIntro expects _intro to
        // exist.
        if (LevelManager.CanPlayIntro())
        {
            SpawnIntro();
        }
    }

    /*
     * Spawns the correct asset model based on Scene size.
     */
    protected virtual void LoadEnvironment()
    {
        // The level editor uses its chosen world instead of the current level's world.
        World actualWorld = ApplicationGlobals.isLevelEditor ? ApplicationGlobals.levelEditorWorld : LevelManager.currentLevel.world; // Use the Editor World instead of the Current Level's world
        LevelManager.BoardSize boardsize = LevelManager.GetCurrentBoardSizeType();

        // The resource path takes the form "Environment/<World>/<World> <Size> Board", so the
        // names must match the enums exactly.
        string assetPath = "Environment/" + actualWorld.ToString() + "/" + actualWorld.ToString() + " " + boardsize.ToString() + " Board";
        Transform assetPrefab = Resources.Load<Transform>(assetPath);
        _asset = PuzzleManager.instance.pool.Spawn(assetPrefab, transform);
        _foreground = _asset.FindDeepChild("Silhouettes");
        if(_foreground != null) _foreground.gameObject.SetActive(true);

        FixLightMask();
    }

    /*
     * After loading the environment, applies the PuzzleGlobals.lightMask to the directional lights.
     * We do this in the inspector, BUT, when the editor changes the scene props, Prefab light mask settings reset.
     */
    private void FixLightMask()
    {
        Light[] lights = GetComponentsInChildren<Light>();

        for(int i = 0, len = lights.Length; i < len; i++)
        {
            Light light = lights[i];
            // Only directional lights get the puzzle light mask; other light types keep their own.
            if (light.type == LightType.Directional) light.cullingMask = (int)PuzzleGlobals.lightMask;
        }
    }

    protected virtual void SpawnIntro()
    {
        
    }

    protected virtual void StartIntro()
    {
        
    }
}
