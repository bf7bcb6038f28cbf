/*
 * A walkable tile that collapses after the player crosses it once. Stepping on it cracks the
 * chunks. Stepping off cracks them again, which makes them fall, and turns the tile into a hole.
 * The entity is removed four seconds later. Reset restores the chunks and the walk count.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class FallingPath : PuzzleEntity, IWalkableEntity
{
    #region Property Data

    int _walkCount;

    #endregion

    #region Sound

    public SoundClip crackSound;
    public SoundClip collapseSound;

    #endregion

    #region Components

    FallingPathChunks _chunks;
    MeshHighlight _highlight;

    #endregion

    #region Property Methods

    public FallingPathAnimator animator
    {
        get
        {
            return _animator as FallingPathAnimator;
        }
    }

    #endregion
    public override void Highlight(float brightness, Color color)
    {
        _highlight.ApplyHighlight(brightness, color);
    }

    /// <summary>
    /// Applies the given brightness and colour through the same highlight call that Highlight uses.
    /// </summary>
    public override void Unhighlight(float brightness, Color color)
    {
        _highlight.ApplyHighlight(brightness, color);
    }

    #region Event Methods

    public override void Reset(PuzzleEntityData entityData)
    {
        base.Reset(entityData);
        _chunks.Reset();
        _walkCount = 0;
    }

    #endregion

    #region IWalkable Methods

    public void OnPlayerWalkedOn()
    {
        _chunks.Crack();

        if (crackSound != null)
        {
            crackSound.Play();
        }
    }

    public void OnPlayerWalkedOff()
    {
        _walkCount++;

        // The count is only ever reset to 0 or incremented, so it is at least 1 here and the first
        // walk-off always collapses the tile.
        if (_walkCount >0)
        {
            // The chunks are already cracked from walking on, so this second Crack makes them
            // fall.
            _chunks.Crack();

            ToggleSplashPlane(false);
            PuzzleTilesManager.instance.ReplaceToHole(_assignedTile, false);

            StartCoroutine(DeleteEntity());

            if (collapseSound != null)
            {
                collapseSound.Play();
            }
        }
    }

    public Transform GetPlayerPivot()
    {
        return _assetModel;
    }

    #endregion

    #region Private Methods

    protected override void OnInitialized()
    {
        base.OnInitialized();

        _walkCount = 0;
        _chunks = _assetModel.GetComponent<FallingPathChunks>();
        _chunks.Initialize();

        _highlight = new MeshHighlight(_assetModel.GetComponentsInChildren<MeshRenderer>());
    }

    IEnumerator DeleteEntity()
    {
        // Waits 4 seconds, which outlasts the chunks' 1.25 s shrink-and-disable sequence, before
        // the entity is removed.
        yield return new WaitForSeconds(4f);
        
        PuzzleEntitiesManager.instance.RemoveEntity(this);
    }

    #endregion
}
