using System;
using UnityEngine;
using Xunit;

// Sully reward chest: the drop timers, the rush cost and SullyDropBehavior's chest count.
public class SullyDropTests
{
	public SullyDropTests() { Game.Fresh(true); }

	static void NextDropAfter(int totalDrops)
	{
		User.Instance.totalDrops = totalDrops;
		SullyDropBehavior.SpeedUpDrop();
		Assert.Equal(1, SullyDropBehavior.GetChestsRemaining());
		Assert.Equal(0, SullyDropBehavior.GetCostForDropSpeedUp());
		Assert.True(SullyDropBehavior.GetChest());
		Assert.Equal(totalDrops + 1, User.Instance.totalDrops);
	}

	[Fact]
	public void FirstCrateIsFreeThenTimersGrow()
	{
		Assert.Equal(1, SullyDropBehavior.GetChestsRemaining());
		User.Instance.hasUnlockedFirstCrate = true;
		SullyDropBehavior.SetAllChestTimersAfterFirstDrop();
		Assert.Equal(0, SullyDropBehavior.GetChestsRemaining());
		Assert.InRange(SullyDropBehavior.GetTimerForNextDrop(0), 298, 300);
		Assert.Equal(50, SullyDropBehavior.GetCostForDropSpeedUp());
		Assert.False(SullyDropBehavior.GetChest());
		Assert.Equal(1, User.Instance.totalDrops);

		NextDropAfter(1);
		Assert.InRange(SullyDropBehavior.GetTimerForNextDrop(0), 598, 600);
		NextDropAfter(4);
		Assert.Equal(2 * 50, SullyDropBehavior.GetCostForDropSpeedUp());
		NextDropAfter(40);
		Assert.Equal(24 * 50, SullyDropBehavior.GetCostForDropSpeedUp());
		Game.ForgetUser();
		Assert.InRange(SullyDropBehavior.GetTimerForNextDrop(0), 8 * 3600 - 2, 8 * 3600);
	}
}

// Sully reward chest: SullyRewardManager's fixed drop schedule, the claimed rewards and the fallback orbs.
public class SullyRewardTests
{
	public SullyRewardTests() { Game.Fresh(true); }

	[Fact]
	public void DropsFollowTheScheduleThenFallBackToOrbs()
	{
		GameObject go = new GameObject("Sully");
		go.SetActive(false);
		SullyRewardManager manager = go.AddComponent<SullyRewardManager>();
		manager.rewardPrefabCoins = go.AddComponent<SullyRewardModel>();
		manager.rewardPrefabDjinnOrbs = manager.rewardPrefabCoins;
		manager.InitializeRewards();

		RewardData reward = manager.GetReward();
		int firstId = reward.rewardId;
		Assert.Equal(RewardType.Orbs, reward.rewardType);
		Assert.Equal(RewardQuantity.Rich, reward.rewardQuantity);
		Assert.Equal(RewardStatus.Owned, User.Instance.GetRewardState(reward.rewardId).status);
		Assert.NotNull(reward.rewardModel);
		Assert.Equal(1, User.Instance.totalDropsOpened);

		int[] coinIds = new int[2];
		for (int i = 0; i < 3; i++)
		{
			User.Instance.totalDropsOpened = 3;
			reward = manager.GetReward();
			if (i < 2) coinIds[i] = reward.rewardId;
		}
		Assert.Equal(RewardType.Coins, LocalData.Rewards[coinIds[0]].rewardType);
		Assert.NotEqual(coinIds[0], coinIds[1]);
		Assert.Equal(ApplicationGlobals.LOOT_CRATE_GOLD_RICH_AMT, LocalData.Rewards[coinIds[1]].quantity);
		Assert.Equal(RewardType.Orbs, reward.rewardType);
		Assert.Equal(-1, reward.rewardId);
		Assert.Equal(3, reward.quantity);

		manager.InitializeRewards();
		User.Instance.totalDropsOpened = 0;
		reward = manager.GetReward();
		Assert.Equal(RewardQuantity.Rich, reward.rewardQuantity);
		Assert.NotEqual(firstId, reward.rewardId);
	}
}

// Store: IAPManager with the billing stand-in (always unpaid), the already-owned treasure map, and the free grant path.
public class IAPTests
{
	public IAPTests() { Game.Fresh(true); }

	[Fact]
	public void UnpaidPurchaseGrantsNoOrbs()
	{
		Game.Until(() => IAPManager.Instance != null, 5);
		EngineHost.RunFrames(3);
		IAPManager.Instance.BuyProduct(ApplicationGlobals.IAP_ID_ORB_LARGE, true);
		ProcessingPurchaseOverlay overlay = ApplicationManager.instance.ui.processingPurchaseOverlay;
		Assert.True(overlay.isEnabled);
		Game.Until(() => !overlay.isEnabled, 5);
		Game.ForgetUser();
		Assert.Equal(0, User.Instance.orbs);
	}

	[Fact]
	public void OwnedTreasureMapIsGrantedAgain()
	{
		EngineHost.RunFrames(3);
		VoxelBusters.NativePlugins.Billing.MarkBoughtForTest(ApplicationGlobals.IAP_ID_TREASURE_MAP);
		IAPManager.Instance.BuyProduct(ApplicationGlobals.IAP_ID_TREASURE_MAP, true);
		Game.ForgetUser();
		Assert.True(User.Instance.hasTreasureMap);
	}

	// A paid purchase is logged with an id built from the play time in microseconds, which passes int's range after 36 minutes.
	[Fact]
	public void PaidPurchaseIsLoggedAfterHalfAnHourOfPlay()
	{
		while (Time.time < 2200f) EngineHost.RunFrame();
		ApplicationManager.instance.analyticsManager.LogMainStorePurchase(ApplicationGlobals.IAP_ID_TREASURE_MAP, "$4.99", 0, 0, "Non-Consumable");
	}
}

// Local notifications: nothing is scheduled before the player registers; the 3- and 7-day reminders replace each other.
public class NotificationTests
{
	public NotificationTests() { Game.Fresh(true); }

	[Fact]
	public void RemindersNeedRegistrationAndReplaceThePreviousOnes()
	{
		GameObject app = ApplicationManager.instance.gameObject;
		app.SendMessage("OnApplicationPause", true);
		Assert.False(PlayerPrefs.HasKey("3DayNotificationID"));

		NotificationManager.RegisterForNotifications();
		Game.ForgetUser();
		Assert.True(User.Instance.hasRegisteredForNotifcations);
		app.SendMessage("OnApplicationPause", true);
		string three = PlayerPrefs.GetString("3DayNotificationID"), seven = PlayerPrefs.GetString("7DayNotificationID");
		Assert.NotEqual("", three);
		Assert.NotEqual("", seven);
		app.SendMessage("OnApplicationPause", true);
		Assert.NotEqual(three, PlayerPrefs.GetString("3DayNotificationID"));
		Assert.NotEqual(seven, PlayerPrefs.GetString("7DayNotificationID"));
	}
}

// Sully's reward chest on its screen: in the first-time flow the first crate is free to open; when its clip's "OnCrateOpen" event arrives (sent here
// as the animation would), the reward is handed out and the drop timers start.
public class SullyChestScreenTests
{
	[Fact]
	public void FirstCrateOpensAndGivesItsReward()
	{
		Game.Fresh(true, true);
		MainManager.instance.mainUI.screenManager.Show<SullyRewardChestScreen>();
		SullyRewardChestScreen screen = MainManager.instance.mainUI.sullyRewards;
		Game.Until(() => UnityEngine.Object.FindObjectOfType<SullyRewardChestItem>() != null, 200);
		EngineHost.RunFrames(60);
		screen.openChestButton.OnPointerClick(null);
		SullyRewardChestItem chest = UnityEngine.Object.FindObjectOfType<SullyRewardChestItem>();
		Assert.True(chest.unlocked);
		int orbs = User.Instance.orbs;
		chest.gameObject.SendMessage("OnCrateOpen", SendMessageOptions.RequireReceiver);
		Assert.True(User.Instance.hasUnlockedFirstCrate);
		Assert.Equal(1, User.Instance.totalDropsOpened);
		Assert.Equal(orbs + ApplicationGlobals.LOOT_CRATE_ORB_RICH_AMT, User.Instance.orbs);
	}
}
