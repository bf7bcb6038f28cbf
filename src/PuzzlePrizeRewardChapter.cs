/*
 * When played, finds the reward tied to the current level's chapter. It stores the reward's
 * localized upper-case name for GetNameLabel, shows the matching card sprite, logs the unlock,
 * collects the reward and adds one reward badge to the app footer. Dispose unloads whatever sprite
 * the card shows.
 */
using UnityEngine;
using UnityEngine.UI;


using DG.Tweening;

public class PuzzlePrizeRewardChapter : PuzzlePrizeModel
{
    [SerializeField]
    private Sprite[] rewardSprites;

    // references
    public Image cardImage;
    
    // properties
    private string rewardName;

    //--------------------------------------------------
    // Play
    //--------------------------------------------------
    public override void Play( ModelWobble modelWobble, float tweenDuration = 0.0f, float tweenDelay = 0.0f, bool playSound = true )
    {
        base.Play( modelWobble, tweenDuration, tweenDelay, playSound );

        // If no reward is found for this chapter, nothing below runs and rewardName keeps its
        // previous value, which is null if Play never found one.
        RewardData rewardData = LocalData.GetRewardByChapter( (int)LevelManager.currentLevel.chapter );
        if ( rewardData )
        {
            rewardName = Lingo.localization.Get( "rewards_name_exclusive_" + rewardData.rewardId, -1 ).ToUpper();
            // rewardId doubles as the index into rewardSprites. An id outside the array skips the
            // sprite and the analytics log, but the reward is still collected and badged.
            if ( rewardData.rewardId >= 0 && rewardData.rewardId < rewardSprites.Length ) 
            {
                cardImage.sprite = rewardSprites[rewardData.rewardId];
                ApplicationManager.instance.analyticsManager.LogUncharted4RewardUnlock( rewardData.name );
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
        return this.rewardName;
    }

    //--------------------------------------------------
    // Dispose
    //--------------------------------------------------
    public override void Dispose() 
    {
        // Clearing the sprite after unloading means a second Dispose finds nothing and does
        // nothing.
        if(cardImage.sprite)
        {
            Resources.UnloadAsset(cardImage.sprite);
            cardImage.sprite = null;
        }
    }
}
