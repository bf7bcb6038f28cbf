/*
 * Base for tutorial gesture hints. It pins itself over a tile's screen position, shows itself, and
 * runs a coroutine that calls OnPlayStart again after every play duration until it is stopped.
 * Subclasses supply the animation through OnPlayStart and OnPlayEnd and set their own default
 * duration in Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleGestureItem : BaseComponent
{   // Gesture Enum
    public PuzzleTutorialScreen.TutorialGesture gesture;

    protected float _defaultPlayDuration;
	protected float _playDuration; 

    public Image hand;

    protected List<Vector2> _path;

    #region BaseComponent methods

    public virtual void Initialize()
    {
        _playDuration = 5f;
    }

    #endregion

	public virtual void PlayGesture(PuzzleTile tile)
    {
        // WorldToViewportPoint gives coordinates from 0 to 1 across the camera view, the same
        // normalized range that RectTransform anchors use. The z depth is dropped by the Vector2
        // conversion.
        Vector2 tilePosition = Camera.main.WorldToViewportPoint(tile.transform.position);
        
        rectTransform.anchorMin = tilePosition;
        rectTransform.anchorMax = tilePosition;

        Show();

    	// Both calls use the string overloads because StopCoroutine by name only stops coroutines
    	// that were started by name. Stopping first keeps a replay from running two loops at once.
    	StopCoroutine("OnPlayLoop");
        StartCoroutine("OnPlayLoop");
    }

    public virtual void StopGesture()
    {
        StopCoroutine("OnPlayLoop");

        OnPlayEnd();
    }

    public void SetPlayDuration(float value)
    {
        _playDuration = value;
    }

    public float GetDefaultPlayDuration()
    {
        return _defaultPlayDuration;
    }

    public void SetPath(List<PuzzleTile> path)
    {
        // Each call replaces the whole path, and a null list throws in the foreach.
        _path = new List<Vector2>();
        Vector2 position;

        foreach (PuzzleTile tile in path)
        {
            position = Camera.main.WorldToViewportPoint(tile.transform.position);
            _path.Add(position);
        }
    }

    #region BaseScreen methods

    protected override void OnShow() { }

    protected override void OnHide() { }

    #endregion

    #region Virtual methods

    protected virtual float GetPlayDuration()
    {
        return _playDuration; 
    }

    protected virtual void OnPlayStart() { }

    protected virtual void OnPlayEnd() { }

    #endregion

    protected IEnumerator OnPlayLoop()
    {
        while (true)
        {
            OnPlayStart();

            // The duration is read every cycle, so a SetPlayDuration call takes effect from the
            // next cycle.
            yield return new WaitForSeconds(GetPlayDuration());
        }
    }
}
