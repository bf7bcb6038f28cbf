using UnityEngine;

public class BaseManager : Singleton<BaseManager>
{
    // A reference to the current scene.
    public ApplicationGlobals.SceneType currentScene;
    public Camera tempUICamera;

    // A reference to the scene's UI.
    private BaseUI _ui;

    // Supplies public read-only access to the scene's UI.
    public BaseUI ui { get { return _ui; } }

    // Supplies public access to a supplied subclass of _ui.
    public T GetUI<T>() where T : BaseUI
    {
        // This is a direct cast, so it throws if the scene UI is not a T, unlike
        // GetCurrentManager<T>, which returns null.
        return (T)_ui;
    }

    // By default, have _ui unload its assets.
    // Scene specific subclasses can override this method to unload additional assets, or not
    // unload/clear any asset references.
    public virtual void UnloadAssets()
    {
        // If there is no BaseUI child, _ui is null and this call throws.
        _ui.UnloadAssets();
    }

    protected override void SetProperties()
    {
        if (tempUICamera) tempUICamera.gameObject.SetActive(false);
        _ui = GetComponentInChildren<BaseUI>();
    }
    
    protected override void Initialize() { }

    protected override void LoadApplication()
    {
        // Recording the scene lets ApplicationManager, once the Application scene boots, come back
        // to this scene through GotoInitialScene.
        ApplicationGlobals.initialScene = currentScene;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Application");
    }
}
