/*
 * Collects the sound clips and two chance values that the drake's animation code draws on, as one
 * asset made from the editor's Create menu so they can be assigned and swapped in the inspector.
 */
using UnityEngine;

[CreateAssetMenu]
public class DrakeAnimationSounds : ScriptableObject
{
    public SoundClip stepSound;

    public SoundClip landSound;

    /// <summary>
    /// The Range attribute only limits the inspector slider to 0 to 1. A value assigned from code
    /// is not clamped.
    /// </summary>
    [Range(0f, 1f)]
    public float jumpStartProbability = 0.5f;

    [Range(0f, 1f)]
    public float jumpLandProbability = 0.5f;

    public SoundClip landVOSound;

    public SoundClip swingSound;

    public SoundClip gunSound;

    public SoundClip gunReload;

    public SoundClip gunRicochet;

    public SoundClip treasurePickupSound;

    public SoundClip deathSoundBlade;

    public SoundClip deathSoundDart;

    public SoundClip deathSoundExplosion;

    public SoundClip deathSoundMisc;

    public SoundClip deathStinger;

    public SoundClip blockerPress;

    public SoundClip blockerMove;

    public SoundClip blockerEnd;

    public SoundClip exertionItemLift;

    public SoundClip exertionItemDrop;

    public SoundClip exertionItemPush;

    public SoundClip exertionJumpStart;

    public SoundClip exertionJumpLand;

    public SoundClip placeExplosive;

    public SoundClip placeStone;

    public SoundClip reviveStart;

    public SoundClip reviveEnd;

    public SoundClip resolveExplosion;

    public SoundClip resolveMagic;

    public SoundClip exitStepSound;

    public SoundClip exitDaggerBreak;

    public SoundClip exitDaggerHuh;

    public SoundClip exitDrink;

    public SoundClip exitMaskStruggle;

    public SoundClip exitMaskPop;

    public SoundClip exitTreasureRelease;

    public SoundClip exitUrn;

    public SoundClip journalScribble;

    public SoundClip smashOrb;

    public SoundClip armorBreaking;

    public SoundClip armorBreakingGrunt;
}
