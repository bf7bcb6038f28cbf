using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings menu opened by the header's settings button: music, sound, notification and PSN
/// toggles, and links to help, credits, legal and debug. Credits and legal slide it out to the
/// left and bring it back with AnimateInFromHelp, as the pause menu does for its help page.
/// </summary>
public class MainMenuOverlay : BaseOverlay
{
	public Image musicIcon;
	public Image soundIcon;
	public Image notificationsCheck;
	public Image psnCheck;

	protected override void OnInitialize()
	{
		// Sign-in changes also come from the header's PSN button.
		PSNBinding.Instance.OnSignIN += UpdatePSNIcon;
	}

	protected override void OnShow()
	{
		_rectTransform.SetY(-2200f);
		_rectTransform.DOAnchorPos(Vector2.zero, 0.35f).SetEase(Ease.OutCubic).SetUpdate(UpdateType.Normal, true);

		UpdateMusicIcon();
		UpdateSoundIcon();
		UpdateNotificationsIcon();
		UpdatePSNIcon();

		// No tab may switch screens under the menu.
		ApplicationManager.instance.ui.footer.Disable();
		ApplicationManager.instance.analyticsManager.LogScreen("Settings");
	}

	protected override void OnHide()
	{
		ApplicationManager.instance.ui.footer.Enable();
	}

	private void UpdateMusicIcon()
	{
		musicIcon.sprite = LibraryManager.GetSprite(AudioManager.isMusicOn ? "icon-lrg-music-on" : "icon-lrg-music-off");
	}

	private void UpdateSoundIcon()
	{
		soundIcon.sprite = LibraryManager.GetSprite(AudioManager.isSFXOn ? "icon-lrg-sound-on" : "icon-lrg-sound-off");
	}

	private void UpdateNotificationsIcon()
	{
		notificationsCheck.SetVisible(User.Instance.hasRegisteredForNotifcations);
	}

	private void UpdatePSNIcon()
	{
		psnCheck.SetVisible(!string.IsNullOrEmpty(PSNBinding.signedInPSNId));
	}

	private void AnimateOutLeft()
	{
		Vector2 pos = new Vector2(-2800f, _rectTransform.anchoredPosition.y);
		_rectTransform.DOAnchorPos(pos, 0.35f).SetUpdate(UpdateType.Normal, true).OnComplete(HideFromHelp);
	}

	/// <summary>
	/// Deactivates without Hide, so the menu stays in activeScreens and Back still reaches it.
	/// </summary>
	private void HideFromHelp()
	{
		gameObject.SetActive(false);
	}

	public void AnimateInFromHelp()
	{
		gameObject.SetActive(true);
		_rectTransform.SetX(-2800f);
		_rectTransform.DOAnchorPos(Vector2.zero, 0.35f).SetUpdate(UpdateType.Normal, true);
	}

	public void OnMusicClick()
	{
		// The analytics call takes the state before the change.
		ApplicationManager.instance.analyticsManager.LogMusicSetting(AudioManager.isMusicOn);
		AudioManager.ToggleMusic();
		UpdateMusicIcon();
	}

	public void OnSoundClick()
	{
		ApplicationManager.instance.analyticsManager.LogSoundSetting(AudioManager.isSFXOn);
		AudioManager.ToggleSFX();
		UpdateSoundIcon();
	}

	public void OnNotificationsClick()
	{
		if (User.Instance.hasRegisteredForNotifcations)
		{
			NotificationManager.DisableNotifications();
		}
		else
		{
			NotificationManager.EnableNotifications();
		}
		UpdateNotificationsIcon();
	}

	public void OnPSNClick()
	{
		if (string.IsNullOrEmpty(PSNBinding.signedInPSNId))
		{
			ApplicationManager.instance.ui.processingPurchaseOverlay.process = ProcessingPurchaseOverlay.Process.PSN;
			ApplicationManager.instance.ui.processingPurchaseOverlay.Show();
			PSNBinding.ConnectToPSNWithNewUser();
		}
		else
		{
			PSNBinding.SignOut();
		}
	}

	/// <summary>
	/// The help menu opens on top of this one and simply hides again on its own Back.
	/// </summary>
	public void OnHelpClick()
	{
		ApplicationManager.instance.ui.screenManager.ShowOverlay<HelpOverlay>();
	}

	public void OnCreditsClick()
	{
		AnimateOutLeft();
		ApplicationManager.instance.ui.screenManager.ShowOverlay<CreditsOverlay>();
	}

	public void OnLegalClick()
	{
		AnimateOutLeft();
		ApplicationManager.instance.ui.screenManager.ShowOverlay<LegalOverlay>();
	}

	/// <summary>
	/// The debug panel replaces the menu; its Back shows the menu again.
	/// </summary>
	public void OnDebugClick()
	{
		Hide();
		ApplicationManager.instance.ui.screenManager.ShowOverlay<DebugOverlay>();
	}

	public void OnCloseClick()
	{
		_rectTransform.DOAnchorPos(new Vector2(_rectTransform.anchoredPosition.x, -2200f), 0.35f)
			.SetEase(Ease.InCubic)
			.SetUpdate(UpdateType.Normal, true)
			.OnComplete(Hide);
	}
}
