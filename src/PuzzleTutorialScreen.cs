/*
 * Tutorial screen that owns one gesture item per gesture kind and shows at most one at a time.
 * OnShow initializes and hides every item, and this has to happen before ShowGesture because
 * Initialize sets the default durations and the positions the animations rely on. ShowGesture
 * hides the previous item, picks the new one from the enum, sets its cycle length and starts it
 * over the given tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleTutorialScreen : BaseScreen
{
    public enum TutorialGesture
    {
        None,
        Tap,
        DragLeft,
        DragRight,
        DragDown,
        DragPath
    };

	public PuzzleGestureItem tapGesture;
    public PuzzleGestureItem dragLeftGesture;
    public PuzzleGestureItem dragRightGesture;
    public PuzzleGestureItem dragDownGesture;
    public PuzzleGestureItem dragPathGesture;

	private PuzzleGestureItem _currentGesture;

	public void ShowGesture(TutorialGesture gesture, PuzzleTile tile, List<PuzzleTile> path = null, float playDuration = -1f)
    {
        if (_currentGesture != null)
        {
            _currentGesture.Hide();
        }

        if (gesture == TutorialGesture.Tap)
        {
            _currentGesture = tapGesture;
        }
        else if (gesture == TutorialGesture.DragLeft)
        {
            _currentGesture = dragLeftGesture;
        }
        else if (gesture == TutorialGesture.DragRight)
        {
            _currentGesture = dragRightGesture;
        }
        else if (gesture == TutorialGesture.DragDown)
        {
            _currentGesture = dragDownGesture;
        }
        else if (gesture == TutorialGesture.DragPath)
        {
            _currentGesture = dragPathGesture;
            // The path is set before PlayGesture so the first OnPlayStart finds it. For DragPath
            // the caller must pass a non-null path.
            _currentGesture.SetPath(path);
        }

        if (_currentGesture != null)
        {
            // Zero or negative values, including the -1 default, select the item's own default.
            // For example, Tap with -1 loops every 2 s, while Tap with 3 loops every 3 s.
            if (playDuration > 0)
            {
                _currentGesture.SetPlayDuration(playDuration);
            }
            else
            {
                _currentGesture.SetPlayDuration(_currentGesture.GetDefaultPlayDuration());
            }
        }

        if (_currentGesture != null)
        {
            _currentGesture.PlayGesture(tile);
        }
    }

    public void HideGesture()
    {
        if (_currentGesture != null)
        {
            _currentGesture.Hide();
            // With the field cleared, a later ShowGesture has no previous item to hide.
            _currentGesture = null;
        }
    }

    #region BaseScreen methods

    protected override void OnShow()
    {
        tapGesture.Initialize();
        dragLeftGesture.Initialize();
        dragRightGesture.Initialize();
        dragDownGesture.Initialize();
        dragPathGesture.Initialize();

        tapGesture.Hide();
        dragLeftGesture.Hide();
        dragRightGesture.Hide();
        dragDownGesture.Hide();
        dragPathGesture.Hide();
    }

    protected override void OnHide() { }

    #endregion
}
