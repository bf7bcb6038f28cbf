/*
 * Drives a trap that fires darts along its rotated direction set once per turn and then rotates.
 * ExecuteTurn switches the machine to Attack when the trap is active and the player is alive.
 * Attack.Enter starts Shoot, which spawns the darts and returns to Idle before its first yield,
 * and leaving Attack rotates the trap by the authored attackRotation. Whether the player dies is
 * decided by the tile zone from GetAttackZone, while a sphere cast per emitter separately breaks
 * explosives and hits toggles in the line of fire. Activation raises the collider and the
 * animator; deactivation flattens them.
 */
using System.Collections;
using System.Collections.Generic;
using Calvano.AI;
using Malee.Hive.Util;
using UnityEngine;

public class DartTrap : BaseTrap
{
    public Transform baseBullet;
    public SoundClip shootSound;
    public SoundClip rotateSound;

    protected List<DartTrapBullet> _darts;
    /// <summary>
    /// Physics mask for the dart sphere casts, limited to the "Entity" layer in SetProperties.
    /// </summary>
    private int _layerMask;

    public DartTrapAnimator animator
    {
        get { return _animator as DartTrapAnimator; }
    }

    public override void ExecuteTurn()
    {
        base.ExecuteTurn();

        if (data.isActive)
        {
            // Once the player is dead no attack starts, so the trap also stops rotating on later
            // turns, since rotation happens when Attack exits.
            if (!PuzzleEntitiesManager.instance.player.IsDead(true))
                _machine.Set<DartTrap.Attack>();
        }
    }

    public override List<PuzzleTile> GetAttackZone()
    {
        // Only the four orthogonal bits are read, so diagonal directions add no tiles. Each line
        // asks for up to 100 tiles, and LimitAttackZone then cuts it at the first blocker.
        List<PuzzleTile> zone = new List<PuzzleTile>();
        PuzzleCoordinate coordinate = _assignedTile.data.coordinate;

        if (IsAttackingInDirection(EnemyAttackDirection.Up))
        {
            zone.AddRange(PuzzleTilesManager.instance.GetDirectionTiles(coordinate, EnemyAttackDirection.Up, 100));
        }
        if (IsAttackingInDirection(EnemyAttackDirection.Down))
        {
            zone.AddRange(PuzzleTilesManager.instance.GetDirectionTiles(coordinate, EnemyAttackDirection.Down, 100));
        }
        if (IsAttackingInDirection(EnemyAttackDirection.Left))
        {
            zone.AddRange(PuzzleTilesManager.instance.GetDirectionTiles(coordinate, EnemyAttackDirection.Left, 100));
        }
        if (IsAttackingInDirection(EnemyAttackDirection.Right))
        {
            zone.AddRange(PuzzleTilesManager.instance.GetDirectionTiles(coordinate, EnemyAttackDirection.Right, 100));
        }

        zone = LimitAttackZone(zone);
        return zone;
    }

    // Called by animator when attack
    public override void FireWeapon(ParticleSystem muzzleFlash)
    {
    }

    //
    // BaseTrap
    //
    public override void Reset(PuzzleEntityData entityData)
    {
        base.Reset(entityData);

        // The model and TrapAttack are reset before the direction set is recomputed from
        // TrapAttack's angle.
        _rotatorChild.localEulerAngles = Vector3.zero;
        _attack.Reset();
        UpdateAttackDirection();

        animator.SetDirection(_currentAttackDirection);
        animator.ResetEmitters();
        animator.SetActive(_data.isActive);
    }

    protected override void SetProperties()
    {
        base.SetProperties();

        _isJustActive = false;
        _layerMask = LayerMask.GetMask("Entity");
        _darts = new List<DartTrapBullet>();
    }

    protected override void OnEnemyReady()
    {
        base.OnEnemyReady();

        // set to Idle state
        _machine.Set<DartTrap.Idle>();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        animator.SetDirection(_currentAttackDirection);
    }

    protected override void OnActivated(bool initialState = false)
    {
        base.OnActivated(initialState);

        _isJustActive = true;

        // While raised, a 1.7-tall box centred at 0.85 spans from the ground up to 1.7.
        _collider.center = new Vector3(0f, 0.85f, 0f);
        _collider.size = new Vector3(1.6f, 1.7f, 1.6f);

        animator.SetActive(true);
        _assetDefinition.SetExtra(0f, 0.5f);

        // sounds
        if (!initialState && activateSound != null)
            activateSound.Play();
    }

    protected override void OnDeactivated(bool initialState = false)
    {
        base.OnDeactivated(initialState);

        _isJustActive = false;

        // Collapses the box to zero height at the base while keeping its footprint.
        _collider.center = new Vector3(0f, 0f, 0f);
        _collider.size = new Vector3(1.6f, 0f, 1.6f);

        animator.SetActive(false);
        _assetDefinition.SetExtra(-0.2f, 0.5f);

        // sounds
        if (!initialState && deactivateSound != null)
            deactivateSound.Play();
    }

    protected override void RotateEnemy(EnemyAttackRotation direction)
    {
        base.RotateEnemy(direction);

        // The rotation sound plays only when a turn was requested; None still runs the base
        // rotation path.
        if (direction != EnemyAttackRotation.None)
        {
            if (rotateSound != null)
                rotateSound.Play();
        }
    }


    #region States
    /// <summary>
    /// Does nothing; the trap waits here until ExecuteTurn moves it to Attack.
    /// </summary>
    private class Idle : BaseTrapState
    {
    }

    private class Attack : BaseTrapState
    {
        // Used to get Trap specs
        DartTrap _trap;

        public override void Enter()
        {
            _trap = GetTrap<DartTrap>();
            // Everything in Shoot up to its yield runs inside this call, including the switch back
            // to Idle.
            _trap.StartCoroutine(Shoot());
        }

        public override void Exit()
        {
            // Rotating on exit means the shot just fired used the old direction, and the next
            // turn's zone uses the new one.
            _trap.RotateEnemy(_trap.data.attackRotation);
        }

        private IEnumerator Shoot()
        {
            // If the player is already dead, no darts fire and the machine stays in Attack.
            if (!PuzzleEntitiesManager.instance.player.IsDead(true))
            {
                SpawnDarts(_trap._currentAttackDirection);
                _machine.Set<DartTrap.Idle>();
            }

            yield return new WaitForEndOfFrame();
        }

        private void SpawnDarts(EnemyAttackDirection attackDirection)
        {
            Transform origin;
            DartTrapBullet newDart;
            float maxDistance = 20f;
            float radius = 0.25f;
            // Computed once from tiles before any dart spawns, so the player's fate does not
            // depend on the sphere casts.
            bool isPlayerInZone = _trap.IsPlayerInAttackZone();

            _trap.shootSound.Play();

            foreach (TrapAttackAngle d in _trap._attack.directions)
            {
                // Each TrapAttackAngle fires only if its bit is in the rotated set, so one trap
                // can fire several emitters in the same turn.
                if ((attackDirection & d.direction) != 0)
                {
                    // The cast starts 0.25 below and 0.75 behind the emitter and sweeps 20 units
                    // along its forward axis.
                    Vector3 p = d.transform.position - Vector3.up * 0.25f - d.transform.forward * 0.75f;
                    Vector3 dir = d.transform.forward;

                    DrawUtil.UseDebug(Color.green, 0.15f);
                    DrawUtil.Capsule(p, p + dir * maxDistance, radius);

                    RaycastHit hit;
                    // Only the first Entity-layer hit within 20 units is handled, so each emitter
                    // affects at most one object.
                    if (Physics.SphereCast(p, radius, dir, out hit, maxDistance, _trap._layerMask))
                    {
                        // The PuzzleEntity may sit below or above the hit transform, so children
                        // are searched first and then parents.
                        PuzzleEntity entity = hit.transform.GetComponentInChildren<PuzzleEntity>();

                        if (entity == null)
                        {   
                            entity = hit.transform.GetComponentInParent<PuzzleEntity>();
                        }

                        if (entity != null)
                        {
                            if (entity.data.type == PuzzleTileType.Explosive)
                            {
                                Explosive explosive = entity as Explosive;
                                explosive.Break();
                            }
                            else if (entity.data.type == PuzzleTileType.Toggle)
                            {
                                Toggle toggle = entity as Toggle;
                                toggle.Shot();

                                // particle
                                PuzzleEffectsManager.instance.SpawnEffect(PuzzleLocation.Effect.BulletSpark, toggle.GetHitPoint(Vector3.zero, false), Quaternion.identity);
                            }
                        }
                    }

                    origin = d.transform;
                    // A dart is spawned from the pool at each firing emitter whether or not the
                    // cast hit anything; it is parented to the trap and told whether the player is
                    // being hit.
                    newDart = PuzzleManager.instance.pool.Spawn(_trap.baseBullet, origin.position, Quaternion.LookRotation(origin.forward), _trap.transform).GetComponent<DartTrapBullet>();
                    newDart.Initialize(_trap, isPlayerInZone);
                    _trap._darts.Add(newDart);

                    // particle
                    if (_trap.data.attackRotation == EnemyAttackRotation.None)
                        PuzzleEffectsManager.instance.SpawnEffect(PuzzleLocation.Effect.DartTrapSmoke, origin.position - origin.forward * 0.2f, Quaternion.LookRotation(origin.forward));
                }
            }

            if (isPlayerInZone)
            {
                // Armor absorbs one hit and is removed; otherwise the player dies with the trap's
                // type as the cause.
                if (PuzzleEntitiesManager.instance.player.hasArmor)
                {
                    PuzzleEntitiesManager.instance.player.RemoveArmor();
                }
                else
                {
                    // kill player
                    PuzzleEntitiesManager.instance.player.Death(_trap.data.type);
                }
            }
        }

        private void ClearDarts()
        {
            // Only darts the pool still reports as spawned are despawned, then the list is
            // emptied.
            foreach (DartTrapBullet d in _trap._darts)
            {
                if (PuzzleManager.instance.pool.IsSpawned(d.transform))
                    PuzzleManager.instance.pool.Despawn(d.transform);
            }

            _trap._darts.Clear();
        }
    }
    #endregion
}
