/*
 * A marker component that tags a child with the attack direction TrapAttack looks up.
 */
using UnityEngine;

public class TrapAttackAngle : GameBehaviour
{

    #region Public Data

    public BaseTrap.EnemyAttackDirection direction;

    #endregion

}
