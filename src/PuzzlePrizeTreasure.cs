/*
 * Works like the chapter prize, but it looks the reward up by the user's treasures value instead
 * of the level's chapter. When a reward is found, it stores the localized upper-case name, sets
 * the card sprite if the id has one, collects the reward and adds a footer badge. No analytics
 * event is logged here.
 */
using UnityEngine;
using UnityEngine.UI;


using DG.Tweening;

public class PuzzlePrizeTreasure : PuzzlePrizeModel
{
    [SerializeField]
    private Sprite[] rewardSprites;

	// references
	[SerializeField]
	public Image cardImage;
    
    // properties
    private string rewardName;
    
    //--------------------------------------------------
    // Play
    //--------------------------------------------------
    public override void Play( ModelWobble modelWobble, float tweenDuration = 0.0f, float tweenDelay = 0.0f, bool playSound = true )
    {
        base.Play( modelWobble, tweenDuration, tweenDelay, playSound );

        // The lookup is keyed on User.Instance.treasures. An empty result skips the name, sprite,
        // collection and badge.
        RewardData rewardData = LocalData.GetRewardByTreasure( User.Instance.treasures );
        if ( rewardData )
        {
            rewardName = Lingo.localization.Get( "rewards_name_exclusive_" + rewardData.rewardId, -1 ).ToUpper();
            // An id outside rewardSprites leaves the card's current sprite unchanged, while
            // collection and the badge still happen.
            if ( rewardData.rewardId >= 0 && rewardData.rewardId < rewardSprites.Length ) 
            {
                cardImage.sprite = rewardSprites[rewardData.rewardId];
            }

            rewardData.CollectReward();

            ApplicationManager.instance.ui.footer.AddNotificationBadge( 1, FooterScreen.NotificationType.U4Reward );
        }
    }

    //--------------------------------------------------
    // GetNameLabel
    //--------------------------------------------------
    public override string GetNameLabel() 
    {
        // Null until a Play call has found a reward.
        return this.rewardName;
    }

    //--------------------------------------------------
    // Dispose
    //--------------------------------------------------
    public override void Dispose() 
    {
        // Unloads the shown sprite and clears it, so repeat calls are no-ops.
        if(cardImage.sprite)
        {
            Resources.UnloadAsset(cardImage.sprite);
            cardImage.sprite = null;
        }
    }
}
