/*
 * Holds a trap's facing in 90-degree steps and its child TrapAttackAngle components, each tagged
 * with an attack direction. Start collects the children and zeroes the rotation. Rotate adds or
 * subtracts 90 and wraps the result. GetAttackDirection returns the first child with a matching
 * direction, or null when none matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapAttack : GameBehaviour
{

    #region Public Properties

    float _rotation;
    List<TrapAttackAngle> _directions;

    #endregion

    #region Property Methods

    public float rotation
    {
        get
        {
            return _rotation;
        }
    }

    public List<TrapAttackAngle> directions
    {
        get
        {
            return _directions;

        }
    }

    #endregion

    #region Event Methods

    void Start()
    {
        SetProperties();
    }

    #endregion

    #region Public Methods

    public void Rotate(BaseTrap.EnemyAttackRotation direction)
    {
        if (direction == BaseTrap.EnemyAttackRotation.Clockwise)
        {
            _rotation += 90;
        }
        else if (direction == BaseTrap.EnemyAttackRotation.CounterClockwise)
        {
            _rotation -= 90;
        }

        //Clamp angles
        _rotation = GetClampedRotation(_rotation);
    }

    public TrapAttackAngle GetAttackDirection(BaseTrap.EnemyAttackDirection direction)
    {
        TrapAttackAngle result = null;

        // _directions is filled in Start, so it is null before Start has run.
        foreach(TrapAttackAngle attackAngle in _directions)
        {
            if (attackAngle.direction == direction)
            {
                result = attackAngle;
                break;
            }
        }

        return result;
    }

    public float GetClampedRotation()
    {
        return GetClampedRotation(_rotation);
    }

    /// <summary>
    /// C# % keeps the sign of the dividend, so negative angles need the +360. Examples: -90 gives
    /// 270, 450 gives 90, 360 stays 360 and -360 gives 360.
    /// </summary>
    public float GetClampedRotation(float angle)
    {
        float result = 0;

        if (angle < 0 )
        {
            result = (angle % 360) + 360;
        }
        else if (angle > 360)
        {
            result = angle % 360;
        }
        else
        {
            result = angle;
        }

        return result;
    }

    public void Reset()
    {
        // Only the rotation is reset. The collected directions are kept.
        _rotation = 0;
    }

    #endregion

    #region Private Methods

    void SetProperties()
    {
        _rotation = 0;
        _directions = new List<TrapAttackAngle>(GetComponentsInChildren<TrapAttackAngle>());
    }

    #endregion

}
