/*
 * A trap's dart that flies along its own forward axis at a fixed speed, spins its child model and
 * returns itself to the puzzle pool after a delay. Initialize stores the firing trap and whether
 * the dart may kill. It then spawns the visible bullet under child if none exists and restarts the
 * despawn timer. Update moves the dart only after that setup. A trigger hit hides the dart unless
 * the collider is a projectile, the dart's own trap, or a player it cannot kill. OnDespawned stops
 * the timer and drops the trap link so the pooled instance can be reused.
 */
using UnityEngine;
using System.Collections;

public class DartTrapBullet : GameBehaviour
{
    /// <summary>
    /// Units per second. GetDistanceTime divides by this to time a killing dart so that it arrives
    /// at the player.
    /// </summary>
    public const float DART_SPEED = 60;

    bool _isSpawned;
    bool _couldKill;
    /// <summary>
    /// Seconds that ExecuteDespawn waits before returning this object to the pool. It is set in
    /// SetProperties on every Initialize.
    /// </summary>
    float _timeToDespawn;

    public Transform child;
    public ParticleSystem trail;

    public SoundClip hitPlayerSound;

    Collider _collider;
    Renderer _renderer;

    Transform _bullet;

    DartTrap _parentTrap;

    #region Property Methods

    public bool couldKill
    {
        get
        {
            return _couldKill;
        }
    }

    #endregion

    #region Event Methods

    void OnDespawned()
    {
        // Stops any pending timer, so a stale coroutine cannot despawn this instance after the
        // pool hands it out again.
        StopCoroutine("ExecuteDespawn");
        _isSpawned = false;
        _parentTrap = null;
    }

    void Update()
    {
        if (child != null && _isSpawned && _bullet != null)
        {
            Move();
            Rotate();
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        bool validHit = true;
        // Skipping the firing trap keeps the dart from hitting its own launcher as it leaves.
        // _parentTrap is set in Initialize.
        if (collider.tag == "Projectile" || collider.gameObject == _parentTrap.gameObject)
        {
            return;
        }

        if (collider.tag == "Player")
        {
            if (_couldKill)
            {
                if (hitPlayerSound != null)
                {
                    hitPlayerSound.Play();
                }
            }
            else
            {
                // A non-killing dart passes through the player and stays visible and collidable.
                validHit = false;
            }
        }
        else
        {
            PuzzleEntity entity = collider.gameObject.GetComponentInChildren<PuzzleEntity>();
            if (entity == null)
            {
                entity = collider.gameObject.GetComponentInParent<PuzzleEntity>();
            }
        }

        if (validHit)
        {
            // Hides the dart without despawning it. The pooled object is still returned only when
            // ExecuteDespawn finishes.
            _renderer.enabled = false;
            _collider.enabled = false;

            trail.Stop();
            trail.Clear();
        }
    }

    #endregion

    #region Public Methods

    public void Initialize(DartTrap trap, bool couldKill)
    {
        _parentTrap = trap;

        _couldKill = couldKill;
        SetProperties();

        // Restarting the timer instead of only starting it keeps a single despawn timer per reused
        // instance.
        StopCoroutine("ExecuteDespawn");
        StartCoroutine("ExecuteDespawn");
    }

    #endregion

    #region Private Methods

    private void SetProperties()
    {
        // A killing dart lives exactly as long as its flight to the player. Any other dart lives 2
        // seconds.
        _timeToDespawn = _couldKill ? GetDistanceTime() : 2;

        _collider = GetComponent<Collider>();
        _collider.enabled = true;

        //Bullet
        if (child.childCount == 0)
        {
            Transform bulletObject = PuzzleLocationsManager.instance.currentLocation.references.dartBullet;
            _bullet = PuzzleManager.instance.pool.Spawn(bulletObject, child);

            _bullet.localEulerAngles = Vector3.zero;
            _bullet.localPosition = Vector3.zero;
            _bullet.localScale = Vector3.one;

            _bullet.gameObject.layer = gameObject.layer;
        }

        // Re-enabled because an earlier hit may have turned it off.
        _renderer = child.GetComponentInChildren<Renderer>();
        _renderer.enabled = true;

        _isSpawned = true;
    }

    void Move()
    {
        transform.position += (transform.forward * (DART_SPEED * Time.deltaTime)); 
    }

    void Rotate()
    {
        Vector3 eulerAng = child.localEulerAngles;
        // Adds 0.5 degrees per frame, so the spin rate follows the frame rate.
        eulerAng.z += 0.5f;
        child.localEulerAngles = eulerAng;
    }

    IEnumerator ExecuteDespawn()
    {
        yield return new WaitForSeconds(_timeToDespawn);

        if (PuzzleManager.instance.pool.IsSpawned(transform))
            PuzzleManager.instance.pool.Despawn(transform);
    }

    float GetDistanceTime()
    {
        Vector3 playerPos = PuzzleTilesManager.instance.GetPositionFromCoordinate(PuzzleEntitiesManager.instance.player.coordinate);
        Vector3 bulletPos = PuzzleTilesManager.instance.GetPositionFromCoordinate(_parentTrap.assignedTile.data.coordinate);

        Vector2 target = new Vector2(playerPos.x, playerPos.z);
        Vector2 origin = new Vector2(bulletPos.x, bulletPos.z);

        // Distance is measured on the XZ plane and shortened by 0.25. For example, tiles 6 units
        // apart give 5.75 / 60 ≈ 0.096 s.
        float distance = (target - origin).magnitude - 0.25f;

        return distance / DART_SPEED;
    }

    #endregion

}
