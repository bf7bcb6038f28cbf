/*
 * A shootable trigger with a disk child that is visible only in state 0. In that state, taps and
 * shots flip the trigger; any other state ignores them. SetGong puts the trigger back into state
 * 0. Activate and Deactivate drive the base trigger and the animator, play the spin sound and
 * schedule ResetJustActiveMachines one frame later. OnInitialState must run first, because it
 * finds the disk that SetGong uses.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Malee.Hive.Linq;

public class Toggle : BaseTrigger, IInteractableEntity, IShootableEntity
{
    // Audio
    public SoundClip spinSound;
    public SoundClip placeGongSound;

    private Transform _disk;

    public override void OnInitialState()
    {
        base.OnInitialState();

        _disk = transform.FindDeepChild("Disk");
        if(_data.state == 0) _disk.gameObject.SetActive(true);
        else _disk.gameObject.SetActive(false);

        // Initial activation passes showSymbols true, unlike Reset.
        if (_data.isActive) Activate(true, true);
        UpdateCollider();
    }

    public override void Reset(PuzzleEntityData entityData)
    {
        base.Reset(entityData);

        if (_data.isActive)
        {
            Activate(true, false);
        }
        else
        {
            Deactivate(true, false);
        }
    }

    public override void Activate(bool initialState = false, bool showSymbols = true)
    {
        base.Activate(initialState, showSymbols);
        animator.SetActive(true);
        DOVirtual.DelayedCall(Time.deltaTime, ResetJustActiveMachines);

        if (spinSound != null) spinSound.Play();
    }

    public override void Deactivate(bool initialState = false, bool showSymbols = true)
    {
        base.Deactivate(initialState, showSymbols);
        animator.SetActive(false);
        DOVirtual.DelayedCall(Time.deltaTime, ResetJustActiveMachines);

        if (spinSound != null) spinSound.Play();
    }

    public void Shot()
    {
        if (_data.state == 0)
        {
            if (_data.isActive)
            {
                Deactivate();
            }
            else
            {
                Activate();
            }
        }
    }

    public override Vector3 GetHitPoint(Vector3 raycastHit, bool missedShot = false)
    {
        var point = raycastHit;

        if (missedShot) point = raycastHit;
        else if (_disk != null)
        {
            // A random offset of up to 0.3 in disk-local X and Y; Z picks the disk's front (+0.3)
            // when active and its back (-0.3) when not.
            float x = UnityEngine.Random.Range(-0.3f, 0.3f);
            float y = UnityEngine.Random.Range(-0.3f, 0.3f);

            if (_data.isActive)
            {
                point = _disk.TransformPoint(x, y, 0.3f);
            }
            else
            {
                point = _disk.TransformPoint(x, y, -0.3f);
            }
        }
        else
        {
            // Without a disk, the point is raised 1 unit when active or 1.4 when not.
            point = raycastHit + Vector3.up * (_data.isActive ? 1 : 1.4f) ;
        }

        return point;
    }


    /*
     * A gong might be placed onto the Toggle by a Blocker, so gong will be activated.
     */
    public void SetGong()
    {
        _data.SetState(0);
        _disk.gameObject.SetActive(true);
        UpdateCollider();
        RestoreSymbol();
        
        if (placeGongSound != null) placeGongSound.Play();
    }

    private void UpdateCollider()
    {
        // State 0 gets a 3.4-tall box centered at 1.7, spanning 0 to 3.4; other states get a
        // 2.7-tall box spanning 0 to 2.7. Both are offset 0.4 back in Z.
        if (_data.state == 0)
        {
            _collider.center = new Vector3(0, 1.7f, -0.4f);
            _collider.size = new Vector3(1.6f, 3.4f, 1.35f);
        }
        else
        {
            _collider.center = new Vector3(0, 1.35f, -0.4f);
            _collider.size = new Vector3(1.6f, 2.7f, 1.35f);
        }
    }

    private void RestoreSymbol()
    {
        GameState gameState = User.Instance.gameState;
        if (gameState != null)
        {
            // Shows again, with the Restore reveal type, any already revealed symbol on this tile;
            // does nothing without a game state.
            List<PuzzleCoordinate> restoredSymbols = gameState.GetRevealedCoords(GameState.RevealedType.Symbol);
            foreach (PuzzleCoordinate symbolCoord in restoredSymbols)
            {
                if (symbolCoord == _assignedTile.data.coordinate)
                {
                    PuzzleSymbol.Link symbol = PuzzleEntitiesManager.instance.symbolLinks.FirstOrDefault(t => t.coordinate.Equals(symbolCoord));
                    if (symbol != null) symbol.Show(PuzzleSymbol.RevealType.Restore);
                }
            }
        }
    }

    public void OnTap(bool isPlayerAdjacent)
    {
        // The tutorial is told of every tap, adjacent or not, before the state check.
        if (TutorialManager.HasTutorial()) TutorialManager.ExecuteTapInput(this);
        // only shoot when not GONG
        if (_data.state == 0)
        {
            PuzzleEntitiesManager.instance.player.Shoot(this);
        }
    }
}
