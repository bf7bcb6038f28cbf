using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main tab bar of the Main scene: chapter select, Sully drops, store, news and U4 rewards.
/// Each tab shows its MainUI screen; badges count per notification type.
/// </summary>
public class FooterScreen : BaseScreen
{
	public enum NotificationType
	{
		U4Reward,
		SullyDrop
	}

	// Seconds between two looks at the Sully drop timer.
	public const float SULLY_DROP_CHECK_INTERVAL = 1f;

	public Color selectedIconColor = ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT;
	public Color unselectedIconColor = ApplicationGlobals.COLOR_UI_GREY;

	public Image mapsImage;
	public Image mapTabSelected;
	public Image dropsImage;
	public Image dropsTabSelected;
	public Image storeImage;
	public Image storeTabSelected;
	public Image newsImage;
	public Image newsTabSelected;
	public Image rewardsImage;
	public Image rewardsTabSelected;

	public Text dropsBadgeLabel;
	public Text rewardsBadgeLabel;

	/// <summary>
	/// While set, the footer polls the drop timer and badges the drops tab once a chest is ready.
	/// </summary>
	public bool shouldCheckSullyDrops = true;

	private bool _buttonsEnabled = true;
	private float _nextSullyDropCheck;
	private Dictionary<NotificationType, int> _notifications = new Dictionary<NotificationType, int> { { NotificationType.U4Reward, 0 }, { NotificationType.SullyDrop, 0 } };

	protected override void OnInitialize()
	{
		DefaultIcons();
		UpdateBadges();
	}

	protected override void OnShow()
	{
		UpdateBadges();
	}

	public void Enable()
	{
		_buttonsEnabled = true;
	}

	public void Disable()
	{
		_buttonsEnabled = false;
	}

	/// <summary>
	/// Shows or hides the bar without the Show/Hide callbacks.
	/// </summary>
	public void SetVisible(bool visible)
	{
		if (visible)
			Show(true);
		else
			Hide(true);
	}

	public void ShowButtons()
	{
		ShowContent();
		UpdateBadges();
	}

	public void DefaultIcons()
	{
		mapsImage.color = unselectedIconColor;
		dropsImage.color = unselectedIconColor;
		storeImage.color = unselectedIconColor;
		newsImage.color = unselectedIconColor;
		rewardsImage.color = unselectedIconColor;

		mapTabSelected.Hide();
		dropsTabSelected.Hide();
		storeTabSelected.Hide();
		newsTabSelected.Hide();
		rewardsTabSelected.Hide();
	}

	/// <summary>
	/// Hides whichever tab screen is current; the screen manager hides only its current screen, so
	/// nothing is hidden twice.
	/// </summary>
	public void HideAllScreens()
	{
		ScreenManager screenManager = MainManager.instance.mainUI.screenManager;

		screenManager.Hide<ChapterSelectScreen>();
		screenManager.Hide<LevelSelectScreen>();
		screenManager.Hide<SullyRewardChestScreen>();
		screenManager.Hide<StoreUpgradeScreen>();
		screenManager.Hide<NewsOverlay>();
		screenManager.Hide<Uncharted4RewardsScreen>();
		screenManager.Hide<RewardsScreen>();
	}

	public void AddNotificationBadge(int count, NotificationType type)
	{
		_notifications[type] += count;
		UpdateBadges();
	}

	public void RemoveNotifications(NotificationType type)
	{
		_notifications[type] = 0;
		UpdateBadges();
	}

	private void UpdateBadges()
	{
		dropsBadgeLabel.text = _notifications[NotificationType.SullyDrop].ToString();
		dropsBadgeLabel.SetVisible(_notifications[NotificationType.SullyDrop] > 0);

		rewardsBadgeLabel.text = _notifications[NotificationType.U4Reward].ToString();
		rewardsBadgeLabel.SetVisible(_notifications[NotificationType.U4Reward] > 0);
	}

	private void SelectTab<T>(Image icon, Image selected) where T : BaseScreen
	{
		if (!_buttonsEnabled)
			return;

		DefaultIcons();
		icon.color = selectedIconColor;
		selected.Show();

		MainManager.instance.mainUI.screenManager.Show<T>();
	}

	public void OnMapsClick()
	{
		SelectTab<ChapterSelectScreen>(mapsImage, mapTabSelected);
	}

	public void OnDropsClick()
	{
		SelectTab<SullyRewardChestScreen>(dropsImage, dropsTabSelected);
	}

	public void OnStoreClick()
	{
		SelectTab<StoreUpgradeScreen>(storeImage, storeTabSelected);
	}

	public void OnNewsClick()
	{
		SelectTab<NewsOverlay>(newsImage, newsTabSelected);
	}

	// The rewards screen clears the U4 badge when it shows.
	public void OnRewardsClick()
	{
		SelectTab<Uncharted4RewardsScreen>(rewardsImage, rewardsTabSelected);
	}

	/// <summary>
	/// Runs only while the bar is visible. One badge per ready chest; the flag is cleared once it
	/// is set, and callers set it again when they start a new drop.
	/// </summary>
	private void Update()
	{
		if (!shouldCheckSullyDrops || Time.unscaledTime < _nextSullyDropCheck)
			return;

		_nextSullyDropCheck = Time.unscaledTime + SULLY_DROP_CHECK_INTERVAL;

		int chests = SullyDropBehavior.GetChestsRemaining();
		if (chests > 0)
		{
			shouldCheckSullyDrops = false;
			_notifications[NotificationType.SullyDrop] = chests;
			UpdateBadges();
		}
	}
}
