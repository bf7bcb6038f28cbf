/*
 * Sets up the level editor's UI: after base initialization it caches the settings overlay from the
 * screen manager, then opens the edit screen when a preview level string is set and the home
 * screen otherwise.
 */
using UnityEngine;
using DG.Tweening;

public class LevelEditorUI : BaseUI
{
    #region Fields

    // Private

    private LevelSettingsOverlay _settings;

    #endregion

    #region Properties

    // Public

    public LevelSettingsOverlay settings { get { return _settings; } }

    #endregion

    #region Functions

    // Protected

    protected override void Initialize()
    {
        base.Initialize();

        _settings = screenManager.GetScreen<LevelSettingsOverlay>();

        if (LevelEditorGlobals.previewStringLevel != string.Empty)
        {
            screenManager.Show<LevelEditScreen>();
        }
        else 
        {
            screenManager.Show<LevelHomeScreen>();
        }
    }

    #endregion
}
