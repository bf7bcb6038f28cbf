/*
 * Drives the top bar. SetHeader treats HeaderType as bit flags: it shows each part whose flag is
 * set, and it hides the whole bar for None. Coin and orb counts are cached in _coins and _orbs.
 * UpdateStats either snaps the labels to the values in User.Instance or tweens from the cached
 * values toward them, and the tween setters update the cache and the label on each frame.
 * OnInitialize wires the buttons and the sign-in event, and OnShow refreshes the check and cross
 * icons.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HeaderScreen : BaseScreen
{
    #region Actions
    public event System.Action OnBackButtonClick;
    #endregion

    #region Properties
    /// <summary>
    /// Last value passed to SetHeader, exposed read-only through headerType.
    /// </summary>
    private HeaderType _type;
    public HeaderType headerType { get { return _type; } }

    /// <summary>
    /// Displayed counts, which lag behind User.Instance while an animated increment is running or
    /// until UpdateStats is called.
    /// </summary>
    private int _coins;
    private int _orbs;
    #endregion

    #region References
    public RectTransform background;
    
    public RectTransform keys;
    public Image keysIcon;
    public Text keysLabel;
    
    public RectTransform coins;
    public Image coinsIcon;
    public Text coinsLabel;
    
    public RectTransform orbs;
    public Image orbsIcon;
    public Text orbsLabel;

    public IconButton PSNButton;
    public Image PSNButtonCheck;
    public Image PSNButtonCross;

    public Button backButton;
    public IconButton settingsButton;
    #endregion

    #region SoundEffects
    public SoundClip avatarClickSound;
    public SoundClip backClickSound;
    public SoundClip leftArrowClickSound;
    public SoundClip rightArrowClickSound;
    #endregion

    #region Callbacks
    /// <summary>
    /// updateStats is only used for a non-None type. With None the bar is hidden and the counters
    /// are left untouched.
    /// </summary>
    public void SetHeader(HeaderType type, bool updateStats = false, bool animateStats = false)
    {
        _type = type;
        if (type != HeaderType.None)
        {
            if (updateStats)
                UpdateStats(animateStats);

            background.Show();
            
            // Each flag is tested with a bitwise AND, so Coins | Back shows the coin group and the
            // back button and hides orbs, keys, PSN and settings.
            coins.SetVisible((type & HeaderType.Coins) != 0);
            backButton.SetVisible((type & HeaderType.Back) != 0);
            orbs.SetVisible((type & HeaderType.Orbs) != 0);
            keys.SetVisible((type & HeaderType.Keys) != 0);
            PSNButton.SetVisible((type & HeaderType.PSN) != 0);
            settingsButton.SetVisible((type & HeaderType.Settings) != 0);

            Show();
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// The animated path passes the difference. For example, a cached 100 coins and a
    /// User.Instance.coins of 130 tweens by +30 from 100 to 130, and a negative difference counts
    /// down. Keys are never animated and are always set directly.
    /// </summary>
    public void UpdateStats(bool animate)
    {
        if (animate)
        {
            IncrementOrbs(User.Instance.orbs - _orbs);
            IncrementCoins(User.Instance.coins - _coins);
        }
        else
        {
            _orbs = User.Instance.orbs;
            _coins = User.Instance.coins;

            SetOrbsLabel(_orbs);
            SetCoinLabel(_coins);
        }

        keysLabel.text = User.Instance.keys.ToString();
    }

    // Shows or hides the bar without the Show/Hide callbacks.
    public void SetVisible(bool visible)
    {
        if (visible)
            Show(true);
        else
            Hide(true);
    }

    /// <summary>
    /// The target is fixed when the call is made. With _coins at 100 and count 25, the tween runs
    /// to 125 over duration seconds after delay, with OutQuad easing. The setter writes _coins
    /// itself, so the cache and the label both end at the target.
    /// </summary>
    public void IncrementCoins(int count, float duration = 0.5f, float delay = 0)
    {
        int target = _coins + count;

        DOTween.To(() => _coins, (x) => _coins = x, target, duration)
               .SetEase(DG.Tweening.Ease.OutQuad)
               .OnUpdate(() => SetCoinLabel(_coins))
               .SetDelay(delay);
    }

    /// <summary>
    /// Same as IncrementCoins, but for the orb counter and label.
    /// </summary>
    public void IncrementOrbs(int count, float duration = 0.5f, float delay = 0)
    {
        int target = _orbs + count;

        DOTween.To(() => _orbs, (x) => _orbs = x, target, duration)
              .SetEase(DG.Tweening.Ease.OutQuad)
              .OnUpdate(() => SetOrbsLabel(_orbs))
              .SetDelay(delay);
    }

    /// <summary>
    /// Runs as a coroutine on this MonoBehaviour, so it only advances while the object is active.
    /// </summary>
    public void BackButtonIn(float moveDuration)
    {
        StartCoroutine(BackButtonInMovement(moveDuration));
    }

    public void BackButtonOut(float moveDuration)
    {
        StartCoroutine(BackButtonOutMovement(moveDuration));
    }
    #endregion

    #region BaseScreen Behaviour
    protected override void OnInitialize()
    {
        backButton.onClick.AddListener(OnBackButtonClickHandler);
        PSNBinding.Instance.OnSignIN += CheckSignInStatus;
        PSNButton.OnButtonClick += OnPSNClick;
        settingsButton.OnButtonClick += OnSettingsClick;
    }

    protected override void OnShow()
    {
        CheckSignInStatus();
    }

    protected override void OnHide()
    {
        
    }
    #endregion

    #region Private Methods
    private void SetCoinLabel(int value)
    {
        coinsLabel.text = value.ToString();
    }

    private void SetOrbsLabel(int value)
    {
        orbsLabel.text = value.ToString();
    }

    /// <summary>
    /// Moves the button its width plus 20 units to the right of its resting x, then eases it back.
    /// The Button component stays disabled for moveDuration so it cannot be clicked mid-slide.
    /// </summary>
    private IEnumerator BackButtonInMovement(float moveDuration)
    {
        backButton.enabled = false;

        RectTransform backButtonRectTransform = backButton.GetComponent<RectTransform>();

        float targetX = backButtonRectTransform.localPosition.x;
        backButtonRectTransform.SetX(backButtonRectTransform.localPosition.x + backButtonRectTransform.GetWidth() + 20);
        backButton.transform.DOLocalMoveX(targetX, moveDuration).SetEase(Ease.OutExpo);

        yield return new WaitForSeconds(moveDuration);

        backButton.enabled = true;
    }

    /// <summary>
    /// Slides right by the width plus 20 units. After the wait the button is re-enabled and snapped
    /// back to its start x, so the next BackButtonIn finds it at rest.
    /// </summary>
    private IEnumerator BackButtonOutMovement(float moveDuration)
    {
        backButton.enabled = false;

        RectTransform backButtonRectTransform = backButton.GetComponent<RectTransform>();

        float startX = backButtonRectTransform.localPosition.x;
        float targetX = backButtonRectTransform.localPosition.x + backButtonRectTransform.GetWidth() + 20;
        backButton.transform.DOLocalMoveX(targetX, moveDuration).SetEase(Ease.OutExpo);

        yield return new WaitForSeconds(moveDuration);

        backButton.enabled = true;
        backButtonRectTransform.localPosition = new Vector2(startX, backButtonRectTransform.localPosition.y);
    }

    /// <summary>
    /// Listeners run first. The sound plays only if a clip is set and the button is still enabled
    /// afterwards.
    /// </summary>
    private void OnBackButtonClickHandler()
    {
        if (OnBackButtonClick != null)
            OnBackButtonClick();

        if (backClickSound != null && backButton.enabled)
            backClickSound.Play();
    }

    /// <summary>
    /// A null or empty signedInPSNId counts as signed out and shows the cross; any other value
    /// shows the check. Runs on show and on each PSNBinding.OnSignIN event.
    /// </summary>
    private void CheckSignInStatus()
    {
        if (PSNBinding.signedInPSNId == null || PSNBinding.signedInPSNId == string.Empty)
        {
            PSNButtonCheck.Hide();
            PSNButtonCross.Show();
        }
        else
        {
            PSNButtonCheck.Show();
            PSNButtonCross.Hide();
        }
    }

    /// <summary>
    /// Toggles using the same empty test as CheckSignInStatus: when signed out it starts a new-user
    /// connection, and when signed in it signs out.
    /// </summary>
    private void OnPSNClick()
    {
        if (PSNBinding.signedInPSNId == null || PSNBinding.signedInPSNId == string.Empty)
        {
            PSNBinding.ConnectToPSNWithNewUser();
        }
        else
        {
            PSNBinding.SignOut();
        }
    }

    private void OnSettingsClick()
    {
        ApplicationManager.instance.ui.mainMenu.Show();
    }
    #endregion
}
