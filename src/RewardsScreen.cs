using System.Linq;

/// <summary>
/// The progress rewards (exclusives earned by treasure milestones or by finishing a chapter) with
/// what each needs. One whose goal is met but that was never collected can be claimed here.
/// Reached from the U4 rewards screen, and Back returns there.
/// </summary>
public class RewardsScreen : RewardsPageScreen<RewardData>
{
	protected override void OnShow()
	{
		ApplicationManager.instance.ui.header.SetHeader(HeaderType.Back | HeaderType.Keys | HeaderType.Coins, true);
		ApplicationManager.instance.ui.header.OnBackButtonClick += OnBackClick;

		_rewards = LocalData.Rewards.Values.Where(t => t.activeReward && t.rewardType == RewardType.Exclusive).OrderBy(t => t.rewardId).ToList();
		ShowPage(0);

		ApplicationManager.instance.analyticsManager.LogScreen("Rewards");
	}

	protected override void OnHide()
	{
		ApplicationManager.instance.ui.header.OnBackButtonClick -= OnBackClick;
	}

	/// <summary>
	/// A treasure milestone counts when treasuresNeeded is set; otherwise the reward's chapter
	/// must be complete.
	/// </summary>
	private bool IsGoalMet(RewardData reward)
	{
		if (reward.treasuresNeeded > 0)
		{
			return User.Instance.treasures >= reward.treasuresNeeded;
		}

		return reward.chapter >= 0 && User.Instance.GetChapterState(reward.chapter).IsComplete;
	}

	private string GetGoal(RewardData reward)
	{
		if (reward.treasuresNeeded > 0)
		{
			return User.Instance.treasures + " / " + reward.treasuresNeeded + " " + Lingo.localization.Get("main_rewards_treasures").ToUpper();
		}

		return Lingo.localization.Get("chapter_title_0" + reward.chapter);
	}

	protected override void ShowReward(RewardData reward)
	{
		RewardState state = User.Instance.GetRewardState(reward.rewardId);

		nameLabel.text = Uncharted4RewardsScreen.GetRewardName(reward).ToUpper();
		descriptionLabel.text = GetGoal(reward);

		if (state && state.Claimed)
		{
			SetStatus("main_rewards_claimed");
		}
		else if (IsGoalMet(reward))
		{
			SetStatus("main_rewards_claim");
		}
		else
		{
			SetStatus("main_rewards_locked");
		}
	}

	public void OnClaimClick()
	{
		if (_rewards.Count == 0)
		{
			return;
		}

		RewardData reward = _rewards[_page];
		RewardState state = User.Instance.GetRewardState(reward.rewardId);

		if ((state && state.Claimed) || !IsGoalMet(reward))
		{
			return;
		}

		// CollectReward records it as owned and sends console rewards on.
		reward.CollectReward();
		ApplicationManager.instance.analyticsManager.LogUncharted4RewardUnlock(reward.rewardId.ToString());
		ApplicationManager.instance.ui.footer.AddNotificationBadge(1, FooterScreen.NotificationType.U4Reward);

		UpdatePage();
	}

	public void OnBackClick()
	{
		_screenManager.Show<Uncharted4RewardsScreen>();
	}
}
