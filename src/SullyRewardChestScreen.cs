/*
 * Runs a screen where the player spends keys to open reward chests that arrive on a server-timed
 * schedule, and spends coins to rush the next arrival. OnShow hooks up the buttons and, once a
 * server time is known (or always during the tutorial), calls CheckForChest, which either flies a
 * plane across and spawns a chest or shows the countdown and rush button. Opening a chest fires
 * its OnChestUnlocked event into ShowReward, which spends a key, grants the reward and plays the
 * reveal; the next button clears it and checks again. Update polls the shared server time each
 * frame, and the droppingChest, playedDropAnimation and dialogue flags stop paths from repeating
 * work.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Reward chest screen.
/// </summary>
/// 
public class SullyRewardChestScreen : BaseScreen
{
	/// <summary>
	/// Transparent black, the same value as default(Color), so the enable methods can tell whether
	/// buttonBorderColorUp has ever been saved by a disable method.
	/// </summary>
	Color nullColor = new Color(0f,0f,0f,0f);

	/// <summary>
	/// Plays the reveal for a reward and chest, then calls OnRewardReveal; HideReward,
	/// ShowNextChest and OnHide stop it.
	/// </summary>
	[SerializeField]
	private SullyRewardAnimation rewardAnimation;
	
	[Header("UI")]
	public Text rewardDescriptionLabel;
	public Text rewardTitleLabel;
	public Text rewardAmountLabel;
	public Text nextDropLabel;
	public Text beRightBack;

	public IconLabelButton openChestButton;
	public IconButton nextButton;

	[Header("UI chest")]
	public GameObject chestPrefab;
	public Vector3 positionForChest;
	/// <summary>
	/// Local position inside chestContainer given to each chest made by CreateChest.
	/// </summary>
	public Vector3 positionForChestInitial;
	public Transform transformForRewardInitial;
	public Transform transformForRewardEnd;
	public RectTransform chestContainer;
	public RectTransform rewardModelContainer;
	public BackStarburstEffect starburst;
	public RewardsTouch rewardsTouch;
	public Light rewardLight;
	
	private SullyRewardManager rewardManager;
	private SullyRewardChestItem currentChest;
	private RewardData currentRewardItem;
	/// <summary>
	/// Overwritten in OnInitialize with the light's scene intensity; OnShow and CreateChest restore
	/// it after ShowReward tweens the light to the reward model's intensity.
	/// </summary>
	private float defaultLightIntensity = 2.4f;
	
	private List<SullyDropBehavior> sullyDropSlots;

	/// <summary>
	/// While true, Update calls UpdateDropTimer every frame; ShowDropTimer sets it, and
	/// HideDropTimer and a lost connection clear it.
	/// </summary>
	private bool _shouldShowTimer = false;
	/// <summary>
	/// Tracks whether SullyDropBehavior.serverTimeSeconds was non-zero last check, so Update calls
	/// SetConnection only when that changes.
	/// </summary>
	private bool _hasConnection = false;
	/// <summary>
	/// Keeps the iPad layout offsets and font shrinking from being applied more than once.
	/// </summary>
	private bool modifiedForiPad = false;
	private bool playedDropDialogue = false;
	private bool playedCloseDialogue = false;
	/// <summary>
	/// Once the flyby has played, CheckForChest spawns later chests directly; OnNextClick and
	/// OnRushClick reset it so the plane flies again.
	/// </summary>
	private bool playedDropAnimation = false;

	public Image dropImgShadow;
	public Image dropImgPlane;
	public SoundClip flybySound;

	public IconLabelButton rushButton;
	/// <summary>
	/// True while a red error flash runs, so UpdateRushButton does not overwrite the flash colors
	/// every frame.
	/// </summary>
	private bool doingBadClick = false;
	/// <summary>
	/// True for the two seconds of PlaneDropChest; CheckForChest and SetConnection skip spawning
	/// during it and Update keeps the footer and settings disabled.
	/// </summary>
	private bool droppingChest = false;
	private float checkServerTimer = 0.0f;
	/// <summary>
	/// Refreshed by UpdateDropTimer only while no chests remain; OnRushClick and UpdateRushButton
	/// compare the user's coins against it.
	/// </summary>
	private int _costForDropSpeedUp = 0;
	/// <summary>
	/// Shared by both buttons: whichever disable method runs last saves its colors, and either
	/// enable method restores them.
	/// </summary>
	private Color buttonBorderColorUp;
	private Color buttonBorderColorDown;
	public SoundClip defaultClickSound;
	public SoundClip errorSound;

	/// <summary>
	/// Only stops any running dialogue; no button is touched here.
	/// </summary>
	public void DisableScreenInput () {
		DialogueManager.instance.StopDialogues ();
	}

	//If the disabled effect was playing on the rush button
	public void EnableButtonRushDisabled(){
		// Runs when the error flash ends: clicks come back, but the greyed colors stay because the
		// player still cannot afford the action.
		rushButton.EnableClick ();
		ButtonRushColorDisable ();
		doingBadClick = false;
	}

	//If the disabled effect was playing on the chest button
	public void EnableButtonChestDisabled(){
		openChestButton.EnableClick ();
		ButtonChestColorDisable ();
		doingBadClick = false;
	}

	public void DisableChestButton(){
		openChestButton.DisableClick();
	}
	
	public void DisableRushButton(){
		rushButton.DisableClick();
	}

	/// <summary>
	/// Each DOColor goes to red in 0.3 s and yoyos back, 2 loops so 0.6 s in all; only the icon
	/// tween carries OnComplete, so the button is re-enabled once. The header coin label and icon
	/// flash too, pointing at the shortfall.
	/// </summary>
	public void BadClickEffectRush(){
		DisableRushButton ();
		doingBadClick = true;
		rushButton.border.DOColor (ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutExpo);
		rushButton.label.DOColor (ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutExpo);
		rushButton.icon.DOColor (ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutExpo).OnComplete(EnableButtonRushDisabled);
		
		ApplicationManager.instance.ui.header.coinsLabel.DOColor (ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutExpo);
		ApplicationManager.instance.ui.header.coinsIcon.DOColor (ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutExpo);
		errorSound.Play ();
	}

	/// <summary>
	/// Same flash as BadClickEffectRush, but on the open button and the header keys display, since
	/// opening costs a key.
	/// </summary>
	public void BadClickEffectOpen(){
		DisableChestButton ();
		doingBadClick = true;
		openChestButton.border.DOColor (ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutExpo);
		openChestButton.label.DOColor (ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutExpo);
		openChestButton.icon.DOColor (ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutExpo).OnComplete(EnableButtonChestDisabled);

		ApplicationManager.instance.ui.header.keysIcon.DOColor (ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutExpo);
		ApplicationManager.instance.ui.header.keysLabel.DOColor (ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutExpo);
		errorSound.Play ();
	}
	
	/// <summary>
	/// Function to Initialize the containers and items
	/// </summary>
	protected override void OnInitialize()
	{
		// When Device reports an aspect ratio bigger than ASPECT_RATIO_IPAD, the chest shrinks to
		// 0.6 and label fonts to 80%, e.g. a size 45 font becomes RoundToInt(36.0) = 36.
		if(Device.IsAspectRatioBigger(Device.ASPECT_RATIO_IPAD))
		{
			if(!modifiedForiPad)
			{
				modifiedForiPad = true;
				chestContainer.localScale = new Vector3(0.6f,0.6f,0.6f);
				RectTransform titleRT = rewardTitleLabel.rectTransform;
				RectTransform rewardRT = rewardAmountLabel.rectTransform;
				RectTransform descriptionRT = rewardDescriptionLabel.rectTransform;
				rewardRT.anchoredPosition3D += new Vector3(0f,-110f,0f);
				titleRT.anchoredPosition3D += new Vector3(0f,-70f,0f);
				descriptionRT.anchoredPosition3D += new Vector3(0f,-10f,0f);
				rewardTitleLabel.fontSize = Mathf.RoundToInt(rewardTitleLabel.fontSize * 0.8f);
				rewardAmountLabel.fontSize = Mathf.RoundToInt(rewardAmountLabel.fontSize * 0.8f);
				rewardDescriptionLabel.fontSize = Mathf.RoundToInt(rewardDescriptionLabel.fontSize * 0.8f);

				RectTransform nextRT = nextButton.rectTransform;
				nextRT.localScale = nextRT.localScale * 0.8f;
				nextButton.rectTransform.anchoredPosition = new Vector2(0f, nextButton.rectTransform.GetY() + 190f);;
			}
		}
		else
		{
			// Other devices move the labels and next button up; each offset is added to the
			// element's current anchored Y.
			rewardTitleLabel.rectTransform.anchoredPosition = new Vector2(0f,rewardTitleLabel.rectTransform.GetY() + 110f);
			rewardDescriptionLabel.rectTransform.anchoredPosition = new Vector2(0f,rewardDescriptionLabel.rectTransform.GetY() + 140f);
			rewardAmountLabel.rectTransform.anchoredPosition = new Vector2(0f,rewardAmountLabel.rectTransform.GetY() + 120f);
			nextButton.rectTransform.anchoredPosition = new Vector2(0f, nextButton.rectTransform.GetY() + 270f);;
		}

		playedDropDialogue = false;
		playedCloseDialogue = false;
		// The reward manager must sit on this same GameObject; its rewards are initialised here
		// before any ShowReward call.
		rewardManager = GetComponent<SullyRewardManager>();
		// Cached before any tween changes the light, so later restores return to the scene value.
		defaultLightIntensity = rewardLight.intensity;
		rewardManager.InitializeRewards();
	}
	
	/// <summary>
	/// Called when the Reward Screen is shown.
	/// </summary>
	protected override void OnShow()
	{
		// Resets every element from a previous visit before deciding what to show.
		HideDropTimer ();

		openChestButton.Hide();
		dropImgShadow.Hide ();
		dropImgPlane.Hide ();
		droppingChest = false;

		ApplicationManager.instance.ui.header.SetHeader(HeaderType.Keys | HeaderType.Coins | HeaderType.Settings, true);
		ApplicationManager.instance.ui.header.SetVisible(true);
		ApplicationManager.instance.ui.footer.RemoveNotifications(FooterScreen.NotificationType.SullyDrop);

		ApplicationManager.instance.ui.footer.Enable ();
		ApplicationManager.instance.ui.header.settingsButton.Enable ();

		// In the tutorial the player is given at least one key so the first chest can be opened.
		if (User.Instance.ftue) 
		{
			if(User.Instance.keys < 1){
				User.Instance.keys = 1;
			}
		}

		// With no keys the button is greyed but still enabled, so a click reaches OnUnlockClick
		// and plays BadClickEffectOpen instead of nothing.
		if(User.Instance.keys < 1){
			ButtonChestColorDisable();
			openChestButton.Enable ();
		}
		else{
			openChestButton.border.color = openChestButton.colorBorderUp;
			openChestButton.label.color = openChestButton.colorBorderUp;
			openChestButton.background.color = openChestButton.colorBackgroundUp;
			openChestButton.icon.color = ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT;
			openChestButton.Enable ();
		}

		rewardTitleLabel.Hide ();
		rewardDescriptionLabel.Hide ();
		rewardAmountLabel.Hide ();
		nextButton.Hide();

		rewardLight.intensity = defaultLightIntensity;

		// Added on every show and removed in OnHide; skipping that removal would make one click
		// call the handler twice.
		openChestButton.OnButtonClick += OnUnlockClick;
		nextButton.OnButtonClick += OnNextClick;

		// The tutorial ignores server time and treats the screen as connected.
		if (User.Instance.ftue) 
		{
			_hasConnection = true;

			UpdateDropTimer();
			CheckForChest();
		}
		else
		{
			// A zero server time means none has been received: the no-connection state is shown
			// and a request sent, and Update later calls SetConnection(true) when a value arrives,
			// which runs CheckForChest.
			if(SullyDropBehavior.serverTimeSeconds == 0)
			{
				SetConnection(false);
				AWSManager.instance.GetServerTime();
			}
			else
			{
				_hasConnection = true;

				UpdateDropTimer();
				CheckForChest();
			}
		}

		ApplicationManager.instance.analyticsManager.LogScreen ("Sully Rewards");
		// Removed again in OnHide, like the open and next handlers above.
		rushButton.OnButtonClick += OnRushClick;

		// CHECK TO SEE IF USER IS STILL IN THE TUTORIAL
		// HIDE THE MAIN NAV, SETTINGS, 
		if ( User.Instance.ftue ) 
		{
			// In the tutorial the screen is placed at the origin and the footer hidden so the
			// player can only work through the chest.
			MainManager.instance.mainUI.empty.Show();
			transform.localPosition = Vector3.zero;

			ApplicationManager.instance.ui.header.settingsButton.Disable();
			ApplicationManager.instance.ui.footer.Hide();
		}
	}
	
	/// <summary>
	/// Called when the Reward Screen is hidden.
	/// </summary>
	protected override void OnHide()
	{
		// Teardown mirrors OnShow: handlers are removed and the chest, reward model and starburst
		// are cleared so the next show starts empty.
		openChestButton.OnButtonClick -= OnUnlockClick;
		nextButton.OnButtonClick -= OnNextClick;

		if(currentChest)
			Destroy(currentChest.gameObject);

		rewardAnimation.Stop();

		// The reward model is a separate object from the chest and must be destroyed on its own.
		if(currentRewardItem != null && currentRewardItem.rewardModel && currentRewardItem.rewardModel.gameObject)
			Destroy(currentRewardItem.rewardModel.gameObject);

		starburst.transform.localScale = Vector3.zero;
		starburst.gameObject.SetActive(false);
		DialogueManager.instance.StopDialogues ();

		rushButton.OnButtonClick -= OnRushClick;
		ApplicationManager.instance.ui.footer.Enable ();
		ApplicationManager.instance.ui.header.settingsButton.Enable ();
	}

	private void CheckForChest()
	{
		// With a chest available and no drop in progress, any old chest is replaced; otherwise the
		// countdown is shown.
		if (SullyDropBehavior.GetChestsRemaining () > 0) 
		{
			if(!droppingChest)
			{
				//destroy any chest that might be there
				if(currentChest)
					Destroy(currentChest.gameObject);
				
				rushButton.Hide();
				dropImgShadow.Hide ();

				//play flyby animation only once!
				if(!playedDropAnimation)
				{
					// PlaneDropChest sets droppingChest for its full flight, so calls arriving
					// meanwhile from Update or SetConnection do nothing.
					StartCoroutine (PlaneDropChest ());
				}else{
					CreateChest();
					PlayDropDialogue();
				}
			}
		} 
		else 
		{
			// Showing the timer sets _shouldShowTimer, so Update keeps refreshing the label and,
			// once a chest becomes available, UpdateDropTimer calls back into CheckForChest.
			ShowDropTimer();
			PlayClosedDialogue();
			rushButton.Show ();
			dropImgShadow.Show ();
		}
	}

	private void CreateChest()
	{
		HideDropTimer();		
		// SetParent keeps world position by default, which changes the local values, so scale and
		// rotation are copied from the prefab afterwards.
		GameObject chest = (GameObject)Instantiate(chestPrefab);
		currentChest = chest.GetComponent<SullyRewardChestItem>();
		currentChest.transform.SetParent(chestContainer);
		currentChest.transform.localScale = chestPrefab.transform.localScale;
		currentChest.transform.localRotation = chestPrefab.transform.localRotation;
		currentChest.transform.localPosition = positionForChestInitial;
		// OnChestUnlocked removes this subscription itself when it fires.
		currentChest.OnChestUnlocked += OnChestUnlocked;
		currentChest.Show();

		if (User.Instance.keys > 0) {
			ButtonChestColorEnable();
		}else{
			ButtonChestColorDisable();
		}

		openChestButton.Show ();
				
		starburst.gameObject.SetActive(true);
		// The starburst is at scale zero after any hide, so it grows to full size over 0.25 s
		// after a 0.25 s delay; its images go back to translucent white after ShowReward tinted
		// them.
		starburst.backgroundImage1.color = starburst.backgroundImage2.color = new Color(1f,1f,1f,0.51f);
		starburst.transform.DOScale(new Vector3(1,1,1), 0.25f).SetDelay(0.25f);
		rewardLight.DOIntensity (defaultLightIntensity, 0.3f);

	}
	
	private void HideDropTimer()
	{
		dropImgShadow.Hide ();
		rushButton.Hide ();
		nextDropLabel.gameObject.SetActive(false);
		beRightBack.gameObject.SetActive(false);
		_shouldShowTimer = false;
	}
	
	private void ShowDropTimer()
	{
		dropImgPlane.Hide ();
		dropImgShadow.Show ();

		HideReward();
		nextDropLabel.gameObject.SetActive(true);
		beRightBack.gameObject.SetActive(true);
		_shouldShowTimer = true;
	}
	
	private void ShowReward()
	{
		HideDropTimer();

		// Check to see if this is the user's first drop, if it is then make ALL crates available to unlock immediately
		if( User.Instance.hasUnlockedFirstCrate == false )
		{
			// First get all the crates so we can run through them
			// This will automatically mark the crate as unlocked
			SullyDropBehavior.SetAllChestTimersAfterFirstDrop();

			User.Instance.hasUnlockedFirstCrate = true;
			User.Save();
		}
		else
		{
			// Grab a chest
			bool bFoundChest = SullyDropBehavior.GetChest();
			if( bFoundChest == false )
			{
				Debug.Log("Not found a chest - something went wrong");
			}
		}

		// Update keys
		User.Instance.keys--;
		User.Save();
		
		// Update UI
		ApplicationManager.instance.ui.header.UpdateStats(true);
		
		// Start the unlock reward animation
		currentRewardItem = rewardManager.GetReward();
		rewardAnimation.Play(currentRewardItem, currentChest, OnRewardReveal);
		rewardLight.DOIntensity(currentRewardItem.rewardModel.lightIntensity, 1f);
		starburst.backgroundImage1.DOColor(currentRewardItem.rewardModel.primaryColor, 0.8f).SetEase(Ease.OutExpo);
		starburst.backgroundImage2.DOColor(currentRewardItem.rewardModel.secondaryColor, 0.8f).SetEase(Ease.OutExpo);
			
		// Update UI
		rewardTitleLabel.text = currentRewardItem.name.ToUpper();
		rewardDescriptionLabel.text = currentRewardItem.description.ToUpper();
		rewardAmountLabel.text = "x" + currentRewardItem.quantity.ToString();
		
		// Show
		rewardTitleLabel.Show();
		rewardDescriptionLabel.Show();
		// Single rewards hide the amount, e.g. one coin shows no "x1", but orbs always show it, so
		// one orb shows "x1".
		if(currentRewardItem.quantity > 1 || currentRewardItem.rewardType == RewardType.Orbs)
			rewardAmountLabel.Show();
		
		// Add to User
		if(currentRewardItem.rewardType == RewardType.Coins)
		{
			ApplicationManager.instance.analyticsManager.LogSullyReward(""+currentRewardItem.rewardType, false);
			User.Instance.coins += currentRewardItem.quantity;
			User.Save();
		}
		else if(currentRewardItem.rewardType == RewardType.Orbs)
		{
			ApplicationManager.instance.analyticsManager.LogSullyReward(""+currentRewardItem.rewardType, false);
			User.Instance.orbs += currentRewardItem.quantity;
			User.Save();
		}
		else if(currentRewardItem.rewardType == RewardType.Exclusive)
		{
			ApplicationManager.instance.analyticsManager.LogSullyReward(currentRewardItem.name, true);
			ApplicationManager.instance.analyticsManager.LogUncharted4RewardUnlockedSullyDrop(currentRewardItem.name);
		}
		else if(currentRewardItem.rewardType == RewardType.GearBooster ||
			currentRewardItem.rewardType == RewardType.HeavyWeaponBooster ||
			currentRewardItem.rewardType == RewardType.MysticalsBooster ||
			currentRewardItem.rewardType == RewardType.Relics ||
			currentRewardItem.rewardType == RewardType.SidekicksBooster)
		{
			ApplicationManager.instance.analyticsManager.LogSullyReward(""+currentRewardItem.rewardType, true);
			ApplicationManager.instance.analyticsManager.LogUncharted4RewardUnlockedSullyDrop(""+currentRewardItem.rewardType);
		}
		
		nextButton.Show();
	}
	
	private void HideChest()
	{
		if(currentChest)
			Destroy(currentChest.gameObject);
		openChestButton.Hide();
		
		starburst.transform.localScale = Vector3.zero;
		starburst.gameObject.SetActive(false);
    }
	
	private void HideReward()
	{
		// Clears the reveal, reward model and labels, and resets rewardModelContainer to scale 1
		// after OnNextClick shrank it to zero.
		rewardAnimation.Stop();
		if(currentRewardItem != null && currentRewardItem.rewardModel != null && currentRewardItem.rewardModel.gameObject != null)
			Destroy(currentRewardItem.rewardModel.gameObject);
		
		starburst.transform.localScale = Vector3.zero;
		starburst.gameObject.SetActive(false);
		
		rewardModelContainer.transform.localScale = Vector3.one;
		
		rewardTitleLabel.Hide();
		rewardDescriptionLabel.Hide();
		rewardAmountLabel.Hide();
		nextButton.Hide();
    }
        
    private void ShowNextChest()
    {
        // Runs after the next button's shrink tween: repeats HideReward's cleanup, also removes
        // the chest, resets the open button colors for the current key count, then checks for
        // another chest.
        if(currentChest)
			Destroy(currentChest.gameObject);
        
        rewardAnimation.Stop();
        if(currentRewardItem != null && currentRewardItem.rewardModel != null && currentRewardItem.rewardModel.gameObject != null)
            Destroy(currentRewardItem.rewardModel.gameObject);
        starburst.transform.localScale = Vector3.zero;
        starburst.gameObject.SetActive(false);
        rewardModelContainer.transform.localScale = Vector3.one;
        
        rewardTitleLabel.Hide();
        rewardDescriptionLabel.Hide();
        rewardAmountLabel.Hide();
        nextButton.Hide();
        
		if(User.Instance.keys < 1){
			ButtonChestColorDisable();
			openChestButton.Enable ();

		}
		else{
			openChestButton.border.color = openChestButton.colorBorderUp;
			openChestButton.label.color = openChestButton.colorBorderUp;
			openChestButton.background.color = openChestButton.colorBackgroundUp;
			openChestButton.icon.color = ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT;
			openChestButton.Enable ();
		}
		
		CheckForChest();
	}

	// RULE IN A CONFIRMATION TO ENABLE NOTIFICATIONS
	// THIS IS ONLY SHOWN INTIALLY
	private void ShowNotificationConfirmation()
	{
		// Tutorial path after the first reward: the notification overlay appears instead of
		// another chest.
		HideReward();
		MainManager.instance.ui.screenManager.GetScreen<PushConfirmationOverlay>().Show();
	}

	public void GoToLevelSelect()
	{
		// The footer is placed 252 units below its current spot and slides back over 1 s as the
		// screen hands over to LevelSelectScreen.
		Vector2 footerPosDefault = ApplicationManager.instance.ui.footer.transform.localPosition;
		
		ApplicationManager.instance.ui.header.settingsButton.Enable();
		ApplicationManager.instance.ui.footer.SetVisible(true);
		ApplicationManager.instance.ui.footer.Enable();
		ApplicationManager.instance.ui.footer.transform.localPosition = footerPosDefault - Vector2.up * 252;
		ApplicationManager.instance.ui.footer.transform.DOLocalMove(footerPosDefault,1).SetEase(Ease.OutExpo);
		Hide();
		_screenManager.Show<LevelSelectScreen>();
	}
	

    private void AnimateChestOpening() 
    {
	    // The chest's unlock later raises OnChestUnlocked, which leads to ShowReward.
	    currentChest.Unlock();
    }
    private void EnterAnimationComplete()
    {
		openChestButton.gameObject.SetActive(true);
    }
    
    private void Update()
    {
		// Outside the tutorial, a change of serverTimeSeconds to or from zero flips the connection
		// state, and a drop to zero sends a new time request.
		if (!User.Instance.ftue) 
		{
			if(!_hasConnection)
			{
				if(SullyDropBehavior.serverTimeSeconds != 0)
				{
					SetConnection(true);
				}
			}
			else
			{
				if(SullyDropBehavior.serverTimeSeconds == 0)
				{
					SetConnection(false);
					AWSManager.instance.GetServerTime();
				}
			}
		}

		if(_shouldShowTimer)
		{
			UpdateDropTimer();
		}

		// Re-disabled every frame during a drop, because SetConnection enables the footer and
		// settings in both branches.
		if (droppingChest) {
			ApplicationManager.instance.ui.footer.Disable ();
			ApplicationManager.instance.ui.header.settingsButton.Disable ();
		}
    }
	
	private void SetConnection(bool connected)
	{
		// Both branches turn the footer and settings back on.
		ApplicationManager.instance.ui.footer.Enable ();
		ApplicationManager.instance.ui.header.settingsButton.Enable ();

		if (connected) 
		{
			_hasConnection = true;
			nextDropLabel.gameObject.SetActive(false);

			// An active drop spawns its own chest at the end, so no second check is made.
			if(!droppingChest){
				CheckForChest();
			}
		} 
		else if(!User.Instance.ftue)
		{
			_hasConnection = false;

			// The chest and reward are cleared and the timer stopped, so Update does not overwrite
			// the no-connection text.
			nextDropLabel.gameObject.SetActive(true);
			beRightBack.gameObject.SetActive(false);

			rushButton.Hide();
			HideReward();
			HideChest();

			DialogueManager.instance.StopDialogues ();
			
			nextDropLabel.text = Lingo.localization.Get("main_sully_rewards_no_connection", -1);
			
			_shouldShowTimer = false;
		}
	}
	
	private void UpdateDropTimer()
	{
		// With a chest available the timer is hidden and CheckForChest runs; otherwise the label
		// and rush cost are refreshed.
		int chestsRemaining = SullyDropBehavior.GetChestsRemaining();
		
		if(chestsRemaining > 0)
		{
			HideDropTimer();
			CheckForChest();
		}
		else
		{
			nextDropLabel.text = SullyDropBehavior.GetStringForNextDrop();
			_costForDropSpeedUp = SullyDropBehavior.GetCostForDropSpeedUp();
			
			UpdateRushButton();

		}
	}

	private void PlayDropDialogue(){
		// Replays each time a chest appears until AdvanceDropDialogue or AdvanceCloseDialogue sets
		// playedDropDialogue; this method never sets it.
		if (!playedDropDialogue) {
			DialogueManager dialogueManager = DialogueManager.instance;
			dialogueManager.PlayDialogues ("Sully's Trading", "Open");
		}
	}

	private void PlayClosedDialogue(){
		if (!playedCloseDialogue) {
			DialogueManager dialogueManager = DialogueManager.instance;
			dialogueManager.PlayDialogues ("Sully's Trading", "Closed");
		}
	}

	private void AdvanceDropDialogue(){
		// Marks the drop dialogue as played only if it was still running when the player opened
		// the chest.
		if (DialogueManager.instance.isPlaying) {
			playedDropDialogue = true;
			DialogueManager.instance.ResumeDialogues();
		}
	}
	
	private void AdvanceCloseDialogue(){
		// Rushing also counts as having seen the drop dialogue, so it marks both flags.
		if (DialogueManager.instance.isPlaying) {
			playedDropDialogue = true;
			playedCloseDialogue = true;
			DialogueManager.instance.ResumeDialogues();
		}
	}

	private void UpdateRushButton(){
		// Affordable: enabled with restored colors. Not affordable: greyed but clickable, unless
		// an error flash is running.
		rushButton.label.text = _costForDropSpeedUp.ToString ();

		if(User.Instance.coins >= _costForDropSpeedUp){
			rushButton.Enable ();
			ButtonRushColorEnable();
		}
		else{
			if(!doingBadClick){
				EnableButtonRushDisabled();
			}
		}
	}

	/// <summary>
	/// The shadow eases up to Device.height / 2 plus half its height, just past the top edge, over
	/// 1 s, then is reset to the center for the next ShowDropTimer.
	/// </summary>
	private IEnumerator PlaneRush(){

		ApplicationManager.instance.ui.footer.Disable();
		ApplicationManager.instance.ui.header.settingsButton.Disable ();
        
        nextDropLabel.gameObject.SetActive(false);
		beRightBack.gameObject.SetActive(false);
        float flyTime = 1f;

        dropImgShadow.rectTransform.DOAnchorPos(new Vector2(0f, Device.height / 2f + dropImgShadow.rectTransform.GetHeight()/2f), flyTime).SetEase(Ease.InCubic);
        yield return new WaitForSeconds(flyTime);
        dropImgShadow.Hide();
		dropImgShadow.rectTransform.localPosition = Vector3.zero;
		dropImgShadow.rectTransform.anchoredPosition = Vector2.zero;
    }

	/// <summary>
	/// Starts the plane off the bottom left at x = -(0.8 W + w / 2) and flies it past the top right
	/// at x = 0.5 W + w / 2 in 2 s; for W = 1080 and plane width 400 that is x -1064 to 740.
	/// </summary>
	private IEnumerator PlaneDropChest()
	{
		rushButton.Hide ();

		HideDropTimer ();
		
		ApplicationManager.instance.ui.footer.Disable ();
		ApplicationManager.instance.ui.header.settingsButton.Disable ();

		droppingChest = true;
		float flyTime = 2f;
		float footerHeight = ApplicationManager.instance.ui.footer.dropsTabSelected.rectTransform.GetHeight();
		float headerHeight = ApplicationManager.instance.ui.header.background.GetHeight ();

		dropImgPlane.rectTransform.localPosition = Vector3.zero;
		dropImgPlane.rectTransform.anchoredPosition = new Vector2(-(Device.width*0.8f + dropImgPlane.GetWidth () / 2f), -(Device.height + dropImgPlane.GetHeight () / 2f) - footerHeight);

		dropImgPlane.Show ();
		dropImgPlane.rectTransform.DOAnchorPos(new Vector2(Device.width * 0.5f + dropImgPlane.GetWidth () / 2f, Device.height / 2f + dropImgPlane.GetHeight () / 2f + headerHeight*2), flyTime);
		flybySound.Play ();
		yield return new WaitForSeconds (flyTime);
		dropImgPlane.Hide ();
		
		CreateChest();
		PlayDropDialogue();
		// During the tutorial the footer and settings stay disabled after the drop.
		if(!User.Instance.ftue) {
			ApplicationManager.instance.ui.footer.Enable();
			ApplicationManager.instance.ui.header.settingsButton.Enable ();
		}
		
		droppingChest = false;
		playedDropAnimation = true;
	}

	private void ButtonRushColorDisable(){
		// Colors are compared as strings; saving only happens while the button isn't already grey,
		// so a repeated disable never stores grey as the color to restore.
		if (rushButton.colorBorderUp.ToString () != rushButton.colorButtonDisabled.ToString ()) {
			buttonBorderColorUp = rushButton.colorBorderUp;
			buttonBorderColorDown = rushButton.colorBorderDown;
		}
		
		rushButton.colorBorderUp = rushButton.colorButtonDisabled;
		rushButton.colorBorderDown = rushButton.colorButtonDisabled;
		rushButton.border.color = rushButton.colorButtonDisabled;
		rushButton.label.color = rushButton.colorButtonDisabled;
		rushButton.icon.color = rushButton.colorButtonDisabled;
		
		// Clearing the click audio stops the normal click sound on the grey button;
		// BadClickEffectRush plays errorSound instead.
		rushButton.buttonClickAudio = null;
	}
	
	/// <summary>
	/// Same saving and greying as ButtonRushColorDisable, but for the open button, and it writes
	/// into the same saved color fields.
	/// </summary>
	private void ButtonChestColorDisable(){
		
		if (openChestButton.colorBorderUp.ToString () != openChestButton.colorButtonDisabled.ToString ()) {
			buttonBorderColorUp = openChestButton.colorBorderUp;
			buttonBorderColorDown = openChestButton.colorBorderDown;
		}
		
		openChestButton.colorBorderUp = openChestButton.colorButtonDisabled;
		openChestButton.colorBorderDown = openChestButton.colorButtonDisabled;
		openChestButton.border.color = openChestButton.colorButtonDisabled;
		openChestButton.label.color = openChestButton.colorButtonDisabled;
		openChestButton.icon.color = openChestButton.colorButtonDisabled;
		openChestButton.buttonClickAudio = null;
	}
	
	private void ButtonRushColorEnable(){
		
		// Both checks test buttonBorderColorUp, the field saved together with
		// buttonBorderColorDown; until a disable has run, the button keeps its own colors.
		if(buttonBorderColorUp.ToString () != nullColor.ToString()){
			rushButton.colorBorderUp = buttonBorderColorUp;
		}
		
		if(buttonBorderColorUp.ToString () != nullColor.ToString()){
			rushButton.colorBorderDown = buttonBorderColorDown;
		}

		rushButton.border.color = rushButton.colorBorderUp ;
		rushButton.label.color = rushButton.colorBorderUp;
		rushButton.icon.color = ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT;
		
		rushButton.buttonClickAudio = defaultClickSound;
	}
	
	/// <summary>
	/// Same restore as ButtonRushColorEnable, but for the open button, using the same saved color
	/// fields.
	/// </summary>
	private void ButtonChestColorEnable(){
		
		if(buttonBorderColorUp.ToString () != nullColor.ToString ()){
			openChestButton.colorBorderUp = buttonBorderColorUp;
		}
		
		if(buttonBorderColorUp.ToString () != nullColor.ToString ()){
			openChestButton.colorBorderDown = buttonBorderColorDown;
		}
		
		openChestButton.border.color = openChestButton.colorBorderUp ;
		openChestButton.label.color = openChestButton.colorBorderUp;
		openChestButton.icon.color = ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT;
		openChestButton.buttonClickAudio = defaultClickSound;
	}
	
    private void OnUnlockClick()
    {
        // The key is not spent here; ShowReward spends it once the chest finishes unlocking.
        if(User.Instance.keys > 0)
        {
			AnimateChestOpening();
			
			openChestButton.Hide();

			ApplicationManager.instance.analyticsManager.LogChestPurchase();
			// The footer and settings stay disabled until OnRewardReveal turns them back on.
			ApplicationManager.instance.ui.footer.Disable ();
			ApplicationManager.instance.ui.header.settingsButton.Disable ();
			AdvanceDropDialogue();
        }
        else
        {
            BadClickEffectOpen();
            
        }
    }

    private void OnRushClick()
    {
		// Coins go to SpeedUpDrop; while the shadow flies off, Update keeps running
		// UpdateDropTimer, which calls CheckForChest once a chest is available.
		if(User.Instance.coins >= _costForDropSpeedUp)
		{
			ApplicationManager.instance.analyticsManager.LogRushPurchase(_costForDropSpeedUp);
            User.Instance.UseCoins(_costForDropSpeedUp);
            SullyDropBehavior.SpeedUpDrop();
            AdvanceCloseDialogue();
            ApplicationManager.instance.ui.header.UpdateStats (true);
            
            StartCoroutine(PlaneRush());
            // Reset so the rushed chest arrives with the plane flyby.
            playedDropAnimation = false;
            ApplicationManager.instance.ui.footer.shouldCheckSullyDrops = true;
            rushButton.Hide ();
        }
        else
        {
			BadClickEffectRush();
			
        }
    }
    
    private void OnChestUnlocked()
    {
        // Removed before granting, so this handler runs once per chest.
        currentChest.OnChestUnlocked -= OnChestUnlocked;
        ShowReward();
	}
    
    private void OnNextClick()
    {
		// StopDialogues is called without an argument when no chests remain and the closed
		// dialogue hasn't played, and with false in all other cases.
		if(SullyDropBehavior.GetChestsRemaining () <= 0 && !playedCloseDialogue){
			DialogueManager.instance.StopDialogues ();
		}
	else {
		DialogueManager.instance.StopDialogues (false);
		}

        playedDropAnimation = false;
        
		// The cast gives the conditional a single delegate type; the reward container shrinks to
		// zero in 0.25 s before the chosen callback runs.
		TweenCallback action = User.Instance.ftue ? ShowNotificationConfirmation : (TweenCallback)ShowNextChest;
        rewardModelContainer.transform.DOScale(Vector3.zero, 0.25f).OnComplete(action);
        
		ApplicationManager.instance.ui.header.UpdateStats (true);
	}

	private void OnRewardReveal(){
		// Picks the dialogue by the reward type's name, then turns back on the footer and settings
		// that OnUnlockClick disabled.
		if (currentRewardItem != null) {
			DialogueManager dialogueManager = DialogueManager.instance;
			dialogueManager.PlayDialogues ("Sully's Trading", ""+currentRewardItem.rewardType);
		}
		ApplicationManager.instance.ui.footer.Enable();
		ApplicationManager.instance.ui.header.settingsButton.Enable ();
	}

	/// <summary>
	/// Pausing and resuming both pass false to SetConnection, clearing the screen; Update
	/// reconnects once serverTimeSeconds is non-zero.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (!User.Instance.ftue){
			//if screen phone is paused
			if (paused) {
				//Destroy the chest so it doesn't switch the numbers
				if (currentChest) {
					Destroy (currentChest);
				}
				//Update connection status
				SetConnection (false);
			}
			//if app is resuming
			else {
				//Update connection status
				SetConnection (false);
			}
		}
	}
}
