using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// "My rewards": pages through the console rewards (boosters, relics, exclusives) with the
/// player's state for each. An owned reward is transferred to the console game through PSN, which
/// needs a signed-in account.
/// </summary>
public class Uncharted4RewardsScreen : RewardsPageScreen<U4RewardData>
{
	protected override void OnShow()
	{
		ApplicationManager.instance.ui.header.SetHeader(HeaderType.Keys | HeaderType.Coins | HeaderType.Settings | HeaderType.PSN, true);
		ApplicationManager.instance.ui.footer.SetVisible(true);
		ApplicationManager.instance.ui.footer.RemoveNotifications(FooterScreen.NotificationType.U4Reward);
		PSNBinding.Instance.OnSignIN += UpdatePage;

		CreateRewards();
		ShowPage(0);

		ApplicationManager.instance.analyticsManager.LogScreen("Uncharted 4 Rewards");
	}

	protected override void OnHide()
	{
		PSNBinding.Instance.OnSignIN -= UpdatePage;
	}

	private void CreateRewards()
	{
		_rewards = new List<U4RewardData>();

		int index = 0;
		foreach (RewardData reward in LocalData.Rewards.Values.Where(t => t.activeReward && t.rewardType != RewardType.Coins && t.rewardType != RewardType.Orbs).OrderBy(t => t.rewardId))
		{
			// The halves are shown around the line break: the amount, then what to do with it.
			_rewards.Add(new U4RewardData(GetRewardName(reward), "x" + reward.quantity, Lingo.localization.Get("main_sully_rewards_u4_reward_description"), (int)reward.rewardType, index, reward.rewardType, reward.rewardId));
			index++;
		}
	}

	/// <summary>
	/// Exclusives have their own name; the others use the Sully drop title of their type, e.g.
	/// GearBooster reads main_sully_rewards_title_gear_booster.
	/// </summary>
	public static string GetRewardName(RewardData reward)
	{
		if (reward.rewardType == RewardType.Exclusive)
		{
			return Lingo.localization.Get("rewards_name_exclusive_" + reward.rewardId);
		}

		return Lingo.localization.Get("main_sully_rewards_title_" + Regex.Replace(reward.rewardType.ToString(), "(?<!^)([A-Z])", "_$1").ToLower());
	}

	protected override void ShowReward(U4RewardData data)
	{
		RewardState state = User.Instance.GetRewardState(data.rewardId);

		nameLabel.text = data.name.ToUpper();
		descriptionLabel.text = data.descriptionFirstHalf + "\n" + data.descriptionSecondHalf;

		if (!state)
		{
			SetStatus("main_rewards_locked");
		}
		else if (state.Transferred)
		{
			SetStatus("main_rewards_transferred");
		}
		else if (string.IsNullOrEmpty(PSNBinding.signedInPSNId))
		{
			SetStatus("main_rewards_sign_in_to_transfer");
		}
		else
		{
			SetStatus("main_rewards_ready_to_transfer");
		}
	}

	/// <summary>
	/// Signs in first when needed; an owned reward that is not transferred yet is then sent.
	/// </summary>
	public void OnClaimClick()
	{
		if (_rewards.Count == 0)
		{
			return;
		}

		U4RewardData data = _rewards[_page];
		RewardState state = User.Instance.GetRewardState(data.rewardId);

		if (!state || state.Transferred)
		{
			return;
		}

		if (string.IsNullOrEmpty(PSNBinding.signedInPSNId))
		{
			ApplicationManager.instance.ui.processingPurchaseOverlay.process = ProcessingPurchaseOverlay.Process.PSN;
			ApplicationManager.instance.ui.processingPurchaseOverlay.Show();
			PSNBinding.ConnectToPSNWithNewUser();
			return;
		}

		LocalData.Rewards[data.rewardId].TransferReward();
		state.status = RewardStatus.Transferred;
		User.Save();

		ApplicationManager.instance.analyticsManager.LogUncharted4Reward(data.rewardId.ToString());
		UpdatePage();
	}

	/// <summary>
	/// The progress rewards and how to earn them.
	/// </summary>
	public void OnAllRewardsClick()
	{
		_screenManager.Show<RewardsScreen>();
	}
}
