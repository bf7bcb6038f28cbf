/*
 * Runs the editor's settings overlay, which shows hotkey help, cycles the editor's world and
 * toggles the hint resolve flag. Button handlers live only between OnShow and OnHide. The world is
 * read from and written to ApplicationGlobals. The resolve flag is copied from HintManager on show
 * and written back through HintManager.SetResolve on each toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSettingsOverlay : BaseOverlay
{
    #region Fields

    // Private

    private bool _isResolve;

    // Public

    public Text hotKeysLabel;
    public LabelButton worldButton;
    public LabelButton resolveButton;
    public LabelButton backButton;

    #endregion

    #region Functions

    // Protected

    protected override void OnShow()
    {
        // Copies the flag on each show, so the overlay reflects changes made elsewhere while it
        // was hidden.
        _isResolve = HintManager.isResolve;

        hotKeysLabel.text = GetHotKeysInfo();

        worldButton.OnButtonClick                           += OnWorldClick;
        resolveButton.OnButtonClick                         += OnResolveClick;
        backButton.OnButtonClick                            += OnBackClick;

        worldButton.label.text = "WORLD: " + GetWorld();
        resolveButton.label.text = (_isResolve == true) ? "RESOLVE: TRUE" : "RESOLVE: FALSE";
    }

    protected override void OnHide()
    {
        worldButton.OnButtonClick                           -= OnWorldClick;
        resolveButton.OnButtonClick                         -= OnResolveClick;
        backButton.OnButtonClick                            -= OnBackClick;
    }

    // Function

    private string GetHotKeysInfo()
    {
        // Builds two lines of help, with each key name colored bright yellow and followed by its
        // action.
        string hotkeys = UIUtil.GetColorText("SPACEBAR:", ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT_HEX) + " DESELECT CURRENT PIECE.\n";
               hotkeys += UIUtil.GetColorText("SHIFT + CLICK ON BOARD:", ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT_HEX) + " DELETE CURRENT PIECE.";

        return hotkeys;
    }

    private string GetWorld()
    {
        return ApplicationGlobals.levelEditorWorld.ToString().ToUpper();
    }

    // Event

    private void OnWorldClick()
    {
        // Steps through a fixed loop of six worlds, so Scotland becomes Cave and IslandDark wraps
        // back to Madagascar. A world not in the loop has no case and stays unchanged.
        switch (ApplicationGlobals.levelEditorWorld)
        {
            case World.Madagascar:
                ApplicationGlobals.levelEditorWorld = World.MadagascarDark;
                break;
            case World.MadagascarDark:
                ApplicationGlobals.levelEditorWorld = World.Scotland;
                break;
            case World.Scotland:
                ApplicationGlobals.levelEditorWorld = World.Cave;
                break;
            case World.Cave:
                ApplicationGlobals.levelEditorWorld = World.Island;
                break;
            case World.Island:
                ApplicationGlobals.levelEditorWorld = World.IslandDark;
                break;
            case World.IslandDark:
                ApplicationGlobals.levelEditorWorld = World.Madagascar;
                break;
        }

        worldButton.label.text = "WORLD: " + GetWorld();
    }

    private void OnResolveClick()
    {
        // The label is updated from the new value before it is pushed to HintManager, so the
        // button text and the stored flag always match.
        _isResolve = !_isResolve;

        resolveButton.label.text = (_isResolve == true) ? "RESOLVE: TRUE" : "RESOLVE: FALSE";
        
        HintManager.SetResolve(_isResolve);
    }

    private void OnBackClick()
    {
        Hide();
    }

    #endregion
}
