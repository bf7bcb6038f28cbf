using UnityEngine;

/*
 * The ExitTreasures follows the Exit
 */
public class ExitTreasure : MonoBehaviour
{
    /*
     * The reward type that displays the game model.
     */
    public Level.ExitReward type;

    /*
     * Any particle effects associated with the treasure model.
     */
    public ParticleSystem particles;

    /*
     * The point from which to attach the balloon.
     */
    public Transform handle;
}
