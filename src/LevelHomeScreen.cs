/*
 * Drives the level editor's start screen, where the player creates a new level, loads one from a
 * file, or loads one from text typed into a label. Button handlers are attached in OnShow and
 * detached in OnHide, so clicks only reach this screen while it is shown.
 */
using UnityEngine.UI;
using DG.Tweening;

public class LevelHomeScreen : BaseScreen
{
    #region Fields

    // Public

    public LabelButton createButton;
    public LabelButton loadFileButton;
    public LabelButton loadStringButton;
    public Text levelLabel;

    #endregion

    #region Functions

    // Protected

    protected override void OnShow()
    {
        // Clears any level text left over from the last time the screen was shown.
        levelLabel.text = string.Empty;

        createButton.OnButtonClick            += OnCreateClick;
        loadFileButton.OnButtonClick          += OnLoadFileClick;
        loadStringButton.OnButtonClick        += OnLoadStringClick;
    }

    protected override void OnHide()
    {
        // Removes exactly the handlers added in OnShow, so showing the screen again does not add a
        // second handler to each button.
        createButton.OnButtonClick            -= OnCreateClick;
        loadFileButton.OnButtonClick          -= OnLoadFileClick;
        loadStringButton.OnButtonClick        -= OnLoadStringClick;
    }

    // Event
    
    private void OnCreateClick()
    {
        // Closes an open file browser window before switching screens, so it does not stay on top
        // of the create screen.
        if (LevelEditorManager.instance.fileBrowser.IsWindowOpen == true)
        {
            LevelEditorManager.instance.fileBrowser.HideWindow();
        }

        _screenManager.Show<LevelCreateScreen>();
    }

    private void OnLoadFileClick()
    {
        LevelEditorManager.instance.LoadBoardFromFile();
    }

    private void OnLoadStringClick()
    {
        string level = levelLabel.text;

        // Empty text does nothing. Non-empty text goes to the manager unchecked, so a malformed
        // string is handled, or not, by LoadBoardFromString.
        if (string.IsNullOrEmpty(levelLabel.text) == false)
        {
            LevelEditorManager.instance.LoadBoardFromString(level);
        }
    }
    
    #endregion
}
