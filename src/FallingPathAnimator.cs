/*
 * EntityAnimator subclass that adds only a private crack parameter name.
 */
using UnityEngine;

public class FallingPathAnimator : EntityAnimator
{

    private const string ANIMATION_CRACK = "crack";

}
