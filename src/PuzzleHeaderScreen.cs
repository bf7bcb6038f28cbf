/*
 * Drives the puzzle header: a pause button and a key bonus that is earned by finishing within a
 * move budget. OnShow caches the level, computes _perfectMoves (two more with the more-moves
 * costume), drops the key in or hides it for tutorials, and then calls UpdateUI, which depends on
 * _perfectMoves already being set. Each UpdateUI call rewrites the key label from the current move
 * count and shrinks the key away once the bonus goes negative. CheckIfKeyClaimed compares moves to
 * the budget and, on success, plays the claim animation.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class PuzzleHeaderScreen : BaseScreen
{
    public Image background;

    public IconButton pauseButton;

    [Header("Key")]
    public Text keyLabel;
    public Transform keyIcon;
    public RectTransform keyContainer;
    public ParticleSystem keyParticles;
    public ParticleSystem keyBurst;
    public AnimationCurve keyMoveCurve;
    public AnimationCurve keyLabelScaleCurve;
    public SoundClip keyEffect;

    /// <summary>
    /// Move budget for the key: the level's perfectMoves, plus 2 with the more-moves costume. It is
    /// only set outside the level editor, so in the editor it keeps its previous value, initially
    /// 0.
    /// </summary>
    private int _perfectMoves;

    /// <summary>
    /// Captured in OnShow; the methods below still read LevelManager.currentLevel directly.
    /// </summary>
    private Level _level;
    /// <summary>
    /// Set once the slide-in has run, so ShowKey never applies its 200-unit offset twice.
    /// </summary>
    private bool _keyShowing;

    #region Properties

    /// <summary>
    /// Measured from the RectTransform on every read, so it follows the current layout.
    /// </summary>
    public float headerHeight
    {
        get { return GetComponent<RectTransform>().GetRectHeight(); }
    }

    #endregion


    #region UI

    /// <summary>
    /// Rebuilds the key label from the current move count; the branch depends on editor mode, the
    /// first-time-user flag and whether the level is already perfect.
    /// </summary>
    public void UpdateUI()
    {
        // Only in this case, the label is a counter
        if (ApplicationGlobals.isLevelEditor)
        {
            // In the level editor the label just shows the raw move count.
            keyLabel.text = PuzzleManager.instance.moves.ToString();
        }
        else
        {
            // The label is hidden
            LevelState levelState = User.Instance.GetLevelState(LevelManager.currentLevel);
            // First-time users keep the key icon but lose the label.
            if (User.Instance.ftue)
            {
                keyLabel.Hide();
            }
            else if (levelState != null && levelState.isPerfect)
            {
                // An already perfected level cannot earn the key again, so both icon and label go.
                keyLabel.Hide();
                keyIcon.gameObject.SetActive(false);
            }
            else
            {
                var moves = PuzzleManager.instance.moves;
                // With the more-moves costume the two bonus moves are used up first: extra is how
                // many of them remain, e.g. 0 moves gives 2, 1 gives 1, and 2 or more gives 0.
                int extra = CostumesManager.IsCostumeMoreMoves() ? Mathf.Max(2 - moves, 0) : 0;
                // Example: perfectMoves 10 with the costume gives _perfectMoves 12; after 1 move
                // extra is 1 and bonusMoves is 12 - 1 - 1 = 10, and after 5 moves it is 7. The
                // unused costume moves are shown separately.
                var bonusMoves = _perfectMoves - moves - extra;

                // More than 3 bonus moves are shown in bright yellow; 3 or fewer switch to the
                // warning colour.
                var colorMoves = bonusMoves > 3 ? ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT_HEX : "#C11616FF";
                // The singular wording is used only for exactly one move.
                var extraWord = bonusMoves == 1 ? Lingo.localization.Get("puzzle_key_moves_alt") : Lingo.localization.Get("puzzle_key_moves");
                var text = UIUtil.GetColorText(Lingo.localization.Get("puzzle_key_bonus"), ApplicationGlobals.COLOR_UI_YELLOW_LIGHT_HEX) + "\n" +
                                                UIUtil.GetColorText(bonusMoves.ToString() + " " + extraWord, colorMoves);
                // The green "(+n ...)" suffix appears only while unused costume moves remain.
                if (extra > 0) {
                    text = text + " " + UIUtil.GetColorText("(+" + extra + " " + Lingo.localization.Get("puzzle_key_extra_bonus") + ")", 
                                                            ApplicationGlobals.COLOR_UI_GREEN_HEX);
                }

                keyLabel.text = text;

                // Hide the key once it is not possible to claim it
                if (bonusMoves < 0)
                    HideKeyOnMoves();
            }
        }
    }

    #endregion

    #region Enablers

    public void EnableButtons()
    {
        pauseButton.EnableClick();
    }

    public void DisableButtons()
    {
        pauseButton.DisableClick();
    }

    #endregion

    /// <summary>
    /// Returns true and starts the claim animation when moves are at or below _perfectMoves. It is
    /// always false in the editor, in tutorials, or for a level already marked perfect. Unlike
    /// UpdateUI it does not subtract the costume extra, so with _perfectMoves 12 and 12 moves the
    /// bonus is 0 and the key is claimed.
    /// </summary>
    public bool CheckIfKeyClaimed()
    {
        if (!ApplicationGlobals.isLevelEditor && !LevelManager.currentLevel.chapter.IsTutorial)
        {
            LevelState levelState = User.Instance.GetLevelState(LevelManager.currentLevel);
            if (levelState != null && levelState.isPerfect)
                return false;

            var bonusMoves = _perfectMoves - PuzzleManager.instance.moves;
            if (bonusMoves >= 0)
            {
                AnimateKeyClaimed();
                return true;
            }
        }

        return false;
    }

    #region BaseScreen

    protected override void OnShow()
    {
        _level = LevelManager.currentLevel;

        // _perfectMoves must be ready before UpdateUI runs at the end of this method.
        if (!ApplicationGlobals.isLevelEditor)
        {
            // Update perfect moves with the extra moves that the costume gives
            _perfectMoves = CostumesManager.IsCostumeMoreMoves() ? _level.perfectMoves + 2 : _level.perfectMoves;
        }

        // Tutorial levels hide the pause button and the whole key and skip ShowKey.
        if (!ApplicationGlobals.isLevelEditor && LevelManager.currentLevel.chapter.IsTutorial)
        {
            // Tutorial we should not have the ability to cheat, and the key must not be shown
            pauseButton.Hide();
            keyContainer.gameObject.SetActive(false);
            keyLabel.Hide();
        }
        else if (!ApplicationGlobals.isLevelEditor)
        {
            // Animate in the key if the key is possible
            ShowKey();
        }

        // Undone in OnHide, so repeated shows don't stack handlers.
        pauseButton.OnButtonClick += OnPauseClick;
        
        UpdateUI();
    }

    protected override void OnHide()
    {
        pauseButton.OnButtonClick -= OnPauseClick;
    }

    #endregion

    #region Key Custom behaviour

    /// <summary>
    /// Records the resting positions, moves label and icon 200 units up, then tweens them back over
    /// 0.3s after a 1.5s delay.
    /// </summary>
    private void ShowKey()
    {
        if (!_keyShowing)
        {
            RectTransform keyLabelRect = keyLabel.GetComponent<RectTransform>();
            RectTransform keyIconRect = keyIcon.GetComponent<RectTransform>();

            Vector3 keyLabelPos = keyLabelRect.anchoredPosition3D;
            Vector3 keyIconPos = keyIconRect.anchoredPosition3D;

            keyLabelRect.anchoredPosition3D += new Vector3(0.0f, 200.0f, 0.0f);
            keyIconRect.anchoredPosition3D += new Vector3(0.0f, 200.0f, 0.0f);

            keyLabelRect.DOAnchorPos3D(keyLabelPos, 0.3f).SetEase(Ease.OutCubic).SetDelay(1.5f);
            keyIconRect.DOAnchorPos3D(keyIconPos, 0.3f).SetEase(Ease.OutCubic).SetDelay(1.5f);

            _keyShowing = true;
        }
    }

    private void AnimateKeyClaimed()
    {
        // A hidden label is shown from zero scale, so the later scale tweens grow it into view.
        if (!keyLabel.isActiveAndEnabled)
        {
            keyLabel.transform.localScale = Vector3.zero;
            keyLabel.Show();
        }

        // reduce is the base duration in seconds, and the other timings are fractions of it: the
        // container slide and each leg of the icon bob take 0.65s, and the burst fires at 1.3 *
        // 0.78 ≈ 1.01s.
        float reduce = 1.3f;

        keyContainer.DOLocalRotate(new Vector3(0, -360, 0), reduce, RotateMode.LocalAxisAdd).SetEase(Ease.InOutQuad);
        // The container spins a full turn around Y over 1.3s while sliding 230 units right along
        // keyMoveCurve.
        keyContainer.DOAnchorPos(Vector2.right * 230, reduce / 2).SetEase(keyMoveCurve);

        // A yoyo with 2 loops sends the icon out and back, so it ends where it started.
        keyIcon.DOLocalMove(new Vector3(0, -20, 100), reduce / 2).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        keyIcon.DOScale(960.00006F, reduce / 4).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutQuad).SetDelay(reduce / 4);
        keyIcon.DOLocalRotate(new Vector3(0, -360, 0), reduce, RotateMode.LocalAxisAdd).SetEase(Ease.InOutQuad);

        // The object is activated before Play because a particle system on an inactive GameObject
        // does not play.
        keyParticles.gameObject.SetActive(true);
        keyParticles.Play();

        DOVirtual.DelayedCall(reduce * 0.78f, () =>
        {
            keyBurst.gameObject.SetActive(true);
            keyBurst.Play();

            if (keyEffect != null) keyEffect.Play();
        });


        // The rotation is reset so the flip below starts from upright.
        keyLabel.transform.localRotation = Quaternion.identity;
        // The label grows to 2.4x starting at 1.3s, over 0.39s.
        keyLabel.transform.DOScale(Vector3.one * 2.4F, reduce * 0.3F).SetEase(Ease.OutCubic).SetDelay(reduce);

        DOVirtual.DelayedCall(reduce * 0.50F, () =>
        {
            // At 0.65s the label tilts 62 degrees away. Its text is then swapped to the claimed
            // message, and it rotates from -90 back to 0 to finish the flip.
            keyLabel.transform.DOLocalRotate(new Vector3(62, 0, 0), 0.7f, RotateMode.LocalAxisAdd).SetEase(Ease.InCubic).OnComplete(() =>
            {
                keyLabel.text = UIUtil.GetColorText(Lingo.localization.Get("puzzle_key_bonus"), ApplicationGlobals.COLOR_UI_YELLOW_LIGHT_HEX) +
                                UIUtil.GetColorText("\n" + Lingo.localization.Get("puzzle_key_claimed"), ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT_HEX);
                keyLabel.transform.localEulerAngles = new Vector3(-90, 0, 0);
                keyLabel.transform.DOLocalRotate(new Vector3(90, 0, 0), 0.7f, RotateMode.LocalAxisAdd).SetEase(Ease.OutCubic);
            });

            // This sits inside the delayed call, so the scale back to 1 starts at 0.65 + 1.0 =
            // 1.65s and bounces over 0.65s.
            keyLabel.transform.DOScale(Vector3.one, reduce * 0.5F).SetEase(Ease.OutBounce).SetDelay(1.0F);
        });
    }

    /// <summary>
    /// Shrinks label and icon to zero over 0.3s.
    /// </summary>
    private void HideKeyOnMoves()
    {
        keyLabel.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutCubic);
        keyIcon.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutCubic);
    }

    #endregion

    #region Click Callbacks

    /// <summary>
    /// In the level editor, pause returns to the editor scene instead of opening the pause overlay.
    /// </summary>
    private void OnPauseClick()
    {
        // Return to the editor from the game or open the pause dialog
        if (ApplicationGlobals.isLevelEditor)
        {
            ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.LevelEditor, false);
            return;
        }

        PuzzleManager.instance.puzzleUI.pause.Show();
    }

    #endregion
}
