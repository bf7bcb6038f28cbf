/*
 * Lets the player choose a new board's size before editing. The three size buttons act as a single
 * choice: each click selects one, deselects the others and stores the size in the editor manager.
 * Start opens the edit screen and Back the home screen. Handlers are attached on show and removed
 * on hide.
 */
using UnityEngine;

public class LevelCreateScreen : BaseScreen
{
    public LabelButton smallButton;
    public LabelButton mediumButton;
    public LabelButton largeButton;

    public LabelButton startButton;
    public LabelButton backButton;

    protected override void OnShow()
    {
        smallButton.OnButtonClick += OnSmallClick;
        smallButton.updateColors = false;
        // Selecting Small here is overridden at the end of OnShow by UpdateButtonStates, which
        // reads the stored size.
        smallButton.Select();

        mediumButton.OnButtonClick += OnMediumClick;
        mediumButton.updateColors = false;
        mediumButton.Deselect();

        largeButton.OnButtonClick += OnLargeClick;
        largeButton.updateColors = false;
        largeButton.Deselect();

        startButton.OnButtonClick += OnStartClick;
        backButton.OnButtonClick += OnBackClick;

        UpdateButtonStates();
    }

    /// <summary>
    /// Removes exactly the handlers OnShow added, so showing the screen again does not attach them
    /// twice.
    /// </summary>
    protected override void OnHide()
    {
        smallButton.OnButtonClick -= OnSmallClick;
        mediumButton.OnButtonClick -= OnMediumClick;
        largeButton.OnButtonClick -= OnLargeClick;
        startButton.OnButtonClick -= OnStartClick;
        backButton.OnButtonClick -= OnBackClick;
    }

    private void UpdateButtonStates()
    {
        // Clearing all three first leaves exactly one button selected whatever the earlier state
        // was.
        smallButton.Deselect();
        mediumButton.Deselect();
        largeButton.Deselect();

        if (LevelEditorManager.instance.boardSize == LevelManager.BoardSize.Small)
        {
            smallButton.Select();
        }
        else if (LevelEditorManager.instance.boardSize == LevelManager.BoardSize.Medium)
        {
            mediumButton.Select();
        }
        else
        {
            largeButton.Select();
        }
    }

    private void OnSmallClick()
    {
        smallButton.Select();
        mediumButton.Deselect();
        largeButton.Deselect();

        // The size is kept in a static field, so it stays set when the edit screen opens.
        LevelEditorManager.instance.SetBoardSize(LevelManager.BoardSize.Small);
    }

    private void OnMediumClick()
    {
        smallButton.Deselect();
        mediumButton.Select();
        largeButton.Deselect();

        LevelEditorManager.instance.SetBoardSize(LevelManager.BoardSize.Medium);
    }

    private void OnLargeClick()
    {
        smallButton.Deselect();
        mediumButton.Deselect();
        largeButton.Select();

        LevelEditorManager.instance.SetBoardSize(LevelManager.BoardSize.Large);
    }

    private void OnBackClick()
    {
        _screenManager.Show<LevelHomeScreen>();
    }

    private void OnStartClick()
    {
        _screenManager.Show<LevelEditScreen>();
    }
}
