/*
 * Hands out rewards for opened drops from a pool of unclaimed rewards. InitializeRewards builds
 * the pool from LocalData.Rewards and the user's reward states. It also rebuilds the static
 * per-type quantity totals and removes a run of relic ids from the pool. GetReward uses a fixed
 * sequence for the first 20 drops and random picks after that. It collects the chosen reward,
 * removes it from the pool, fills in its display name, description and 3D model, then counts the
 * drop and saves the user. If nothing is found it falls back to an orbs reward. GetRewardFromPool
 * returns the first pool entry whose type and quantity both match.
 */
using System.Collections.Generic;
using UnityEngine;

public class SullyRewardManager : MonoBehaviour
{
    /// <summary>
    /// Maps a reward type name to the summed quantity of all active rewards of that type. It is
    /// static and is cleared and refilled on each InitializeRewards call.
    /// </summary>
    public static Dictionary<string, int> rewardCount = new Dictionary<string, int>();

    public SullyRewardModel rewardPrefabCoins;
    public SullyRewardModel rewardPrefabDjinnOrbs;

    public SullyRewardModel rewardPrefabPS4Diamond;
    public SullyRewardModel rewardPrefabPS4GasMask;
    public SullyRewardModel rewardPrefabPS4Cog;
    public SullyRewardModel rewardPrefabPS4Ammo;
    public SullyRewardModel rewardPrefabPS4Relic;

    /// <summary>
    /// Rewards still available to GetReward; entries are removed as they are collected.
    /// </summary>
    [SerializeField] private List<RewardData> unclaimedRewards = new List<RewardData>();

    /// <summary>
    /// Must run before GetReward, since it rebuilds the pool that GetReward draws from.
    /// </summary>
    public void InitializeRewards()
    {
        unclaimedRewards.Clear();

        foreach (KeyValuePair<int, RewardData> reward in LocalData.Rewards)
        {
            RewardState rewardState = User.Instance.GetRewardState(reward.Value.rewardId);

            // The pool takes only active Sully rewards that the user has no state for yet.
            if (rewardState == null &&
                reward.Value.rewardLocation == RewardLocation.SullyReward &&
                reward.Value.activeReward)
            {
                unclaimedRewards.Add(reward.Value);
            }
        }

        int rewardCounted = 0;
        rewardCount.Clear();

        foreach (KeyValuePair<int, RewardData> reward in LocalData.Rewards)
        {
            // Two active Coins rewards with quantities 100 and 50 give rewardCount["Coins"] = 150.
            if (reward.Value.activeReward)
            {
                if (rewardCount.ContainsKey(reward.Value.rewardType.ToString()))
                {
                    rewardCount[reward.Value.rewardType.ToString()] += reward.Value.quantity;
                }
                else
                {
                    rewardCount.Add(reward.Value.rewardType.ToString(), reward.Value.quantity);
                }
            }

            RewardState rewardState = User.Instance.GetRewardState(reward.Value.rewardId);

            // Counts inactive Sully relic rewards that the user already has a state for.
            if (rewardState != null &&
                reward.Value.rewardLocation == RewardLocation.SullyReward &&
                reward.Value.activeReward == false &&
                reward.Value.rewardType == RewardType.Relics)
            {
                rewardCounted++;
            }
        }

        // Removes consecutive ids from 106 on, one per counted relic: a count of 2 drops ids 106
        // and 107 if they are in the pool.
        for (int i = 0; i < rewardCounted; i++)
        {
            int rewardId = i + 106;

            if (LocalData.Rewards.ContainsKey(rewardId) &&
                unclaimedRewards.Contains(LocalData.Rewards[rewardId]))
            {
                unclaimedRewards.Remove(LocalData.Rewards[rewardId]);
            }
        }
    }

    public RewardData GetReward()
    {
        RewardData currentReward = null;

        // totalDropsOpened picks the case, so drops 0 to 19 follow this table in order. A case
        // whose type and quantity have no pool entry yields null and falls to the orbs fallback.
        if (User.Instance.totalDropsOpened < 20)
        {
            // SPECIAL DROPS - ROTATE
            switch (User.Instance.totalDropsOpened)
            {
                // BLOCK 1
                case 0:
                    currentReward = GetRewardFromPool(RewardType.Orbs, RewardQuantity.Rich);
                    break;
                case 1:
                    currentReward = GetRewardFromPool(RewardType.Relics, RewardQuantity.Regular);
                    break;
                case 2:
                    currentReward = GetRewardFromPool(RewardType.Orbs, RewardQuantity.Rich);
                    break;
                case 3:
                    currentReward = GetRewardFromPool(RewardType.Coins, RewardQuantity.Rich);
                    break;

                // BLOCK 2
                case 4:
                    currentReward = GetRewardFromPool(RewardType.MysticalsBooster, RewardQuantity.Regular);
                    break;
                case 5:
                    currentReward = GetRewardFromPool(RewardType.Coins, RewardQuantity.Regular);
                    break;
                case 6:
                    currentReward = GetRewardFromPool(RewardType.SidekicksBooster, RewardQuantity.Regular);
                    break;
                case 7:
                    currentReward = GetRewardFromPool(RewardType.Coins, RewardQuantity.Regular);
                    break;

                // BLOCK 3
                case 8:
                    currentReward = GetRewardFromPool(RewardType.Orbs, RewardQuantity.Rich);
                    break;
                case 9:
                    currentReward = GetRewardFromPool(RewardType.GearBooster, RewardQuantity.Regular);
                    break;
                case 10:
                    currentReward = GetRewardFromPool(RewardType.Coins, RewardQuantity.Regular);
                    break;
                case 11:
                    currentReward = GetRewardFromPool(RewardType.Relics, RewardQuantity.Regular);
                    break;

                // BLOCK 4
                case 12:
                    currentReward = GetRewardFromPool(RewardType.Coins, RewardQuantity.Regular);
                    break;
                case 13:
                    currentReward = GetRewardFromPool(RewardType.HeavyWeaponBooster, RewardQuantity.Regular);
                    break;
                case 14:
                    currentReward = GetRewardFromPool(RewardType.Coins, RewardQuantity.Regular);
                    break;
                case 15:
                    currentReward = GetRewardFromPool(RewardType.SidekicksBooster, RewardQuantity.Regular);
                    break;

                // BLOCK 5
                case 16:
                    currentReward = GetRewardFromPool(RewardType.Orbs, RewardQuantity.Regular);
                    break;
                case 17:
                    currentReward = GetRewardFromPool(RewardType.MysticalsBooster, RewardQuantity.Regular);
                    break;
                case 18:
                    currentReward = GetRewardFromPool(RewardType.Orbs, RewardQuantity.Regular);
                    break;
                case 19:
                    currentReward = GetRewardFromPool(RewardType.Relics, RewardQuantity.Regular);
                    break;
            }

            // Collects the reward and removes it from the pool so it is not handed out again.
            if (currentReward != null)
            {
                currentReward.CollectReward();

                unclaimedRewards.Remove(currentReward);
            }
        }
        else
        {
            if (unclaimedRewards.Count > 0)
            {
                // The upper bound is exclusive for ints, so the index is always valid.
                int index = Random.Range(0, unclaimedRewards.Count);
                RewardData reward = unclaimedRewards[index];

                // Looks the pick up again by type and quantity, which returns the first matching
                // entry and not necessarily the one drawn.
                currentReward = GetRewardFromPool(reward.rewardType, reward.rewardQuantity);

                if (currentReward != null)
                {
                    currentReward.CollectReward();

                    unclaimedRewards.Remove(currentReward);
                }
            }
        }


        // FALLBACK ORBS
        if (currentReward == null)
        {
            // Built in place and not taken from the pool, so it is neither collected nor removed.
            currentReward = new RewardData(
                Lingo.localization.Get("main_sully_rewards_title_orbs"),
                -1,
                3,
                RewardPlatform.U4,
                RewardType.Orbs,
                RewardLocation.SullyReward);
        }

        // FILL PROPS, COLLECT THIS WAY TO AVOID COLLECTING A NON EXISTENT PRIZE
        if (currentReward.rewardType == RewardType.Coins)
        {
            // Coins and orbs get an empty description and add no footer badge.
            currentReward.name = Lingo.localization.Get("main_sully_rewards_title_coins");
            currentReward.description = string.Empty;

            currentReward.rewardModel = Instantiate(rewardPrefabCoins);
        }
        else if (currentReward.rewardType == RewardType.Orbs)
        {
            currentReward.name = Lingo.localization.Get("main_sully_rewards_title_orbs");
            currentReward.description = string.Empty;

            currentReward.rewardModel = Instantiate(rewardPrefabDjinnOrbs);
        }
        else if (currentReward.rewardType == RewardType.HeavyWeaponBooster)
        {
            currentReward.name = Lingo.localization.Get("main_sully_rewards_title_heavy_weapon_booster");
            currentReward.description = Lingo.localization.Get("main_sully_rewards_u4_reward_description");

            // Each booster and relic type adds one footer notification badge.
            currentReward.rewardModel = Instantiate(rewardPrefabPS4Ammo);

            ApplicationManager.instance.ui.footer.AddNotificationBadge(1, FooterScreen.NotificationType.U4Reward);
        }
        else if (currentReward.rewardType == RewardType.GearBooster)
        {
            currentReward.name = Lingo.localization.Get("main_sully_rewards_title_gear_booster");
            currentReward.description = Lingo.localization.Get("main_sully_rewards_u4_reward_description");

            currentReward.rewardModel = Instantiate(rewardPrefabPS4Cog);

            ApplicationManager.instance.ui.footer.AddNotificationBadge(1, FooterScreen.NotificationType.U4Reward);
        }
        else if (currentReward.rewardType == RewardType.MysticalsBooster)
        {
            currentReward.name = Lingo.localization.Get("main_sully_rewards_title_mysticals_booster");
            currentReward.description = Lingo.localization.Get("main_sully_rewards_u4_reward_description");

            currentReward.rewardModel = Instantiate(rewardPrefabPS4Diamond);

            ApplicationManager.instance.ui.footer.AddNotificationBadge(1, FooterScreen.NotificationType.U4Reward);
        }
        else if (currentReward.rewardType == RewardType.SidekicksBooster)
        {
            currentReward.name = Lingo.localization.Get("main_sully_rewards_title_sidekicks_booster");
            currentReward.description = Lingo.localization.Get("main_sully_rewards_u4_reward_description");

            currentReward.rewardModel = Instantiate(rewardPrefabPS4GasMask);

            ApplicationManager.instance.ui.footer.AddNotificationBadge(1, FooterScreen.NotificationType.U4Reward);
        }
        else if (currentReward.rewardType == RewardType.Relics)
        {
            currentReward.name = Lingo.localization.Get("main_sully_rewards_title_relics");
            currentReward.description = Lingo.localization.Get("main_sully_rewards_u4_reward_description");

            currentReward.rewardModel = Instantiate(rewardPrefabPS4Relic);

            ApplicationManager.instance.ui.footer.AddNotificationBadge(1, FooterScreen.NotificationType.U4Reward);
        }

        // Runs on every call, including the fallback, so the fixed sequence moves on even when a
        // pool lookup fails.
        User.Instance.totalDropsOpened++;
        User.Save();

        return currentReward;
    }

    /// <summary>
    /// Searches in list order and returns the first entry matching both type and quantity, or null
    /// if there is none.
    /// </summary>
    public RewardData GetRewardFromPool(RewardType rewardType, RewardQuantity rewardQuantity)
    {
        for (int i = 0; i < unclaimedRewards.Count; i++)
        {
            if (unclaimedRewards[i].rewardType == rewardType &&
                unclaimedRewards[i].rewardQuantity == rewardQuantity)
            {
                return unclaimedRewards[i];
            }
        }

        return null;
    }
}
