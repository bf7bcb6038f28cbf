/*
 * Drives the title screen. On show it spawns the player for the selected costume, fades an opaque
 * overlay away, plays intro music and waits for a tap on the puzzle button. A tap plays the
 * player's exit animation and fades the label. After 1.9 seconds it opens chapter select if the
 * tutorial is done, and otherwise loads the next tutorial level in the puzzle scene. On hide it
 * unsubscribes the button, stops the music and returns the player to the pool. OnShow must
 * therefore run first, because it sets nateUI.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HomeScreen : BaseScreen
{
    public Transform playerContainer;
    public LabelButton puzzleButton;
    public Image overlay;

    public SoundClip introAudio;
    public SoundClip playAudio;

    private PlayerUI nateUI;
    private GameObject nateAsset;
    private HomeEnvironmentScene _currentScene;
    private PlayerUI _player;
    private Vector3 _rootAnimationPosition;

    protected override void OnShow()
    {
        // Subscribing here and removing in OnHide keeps repeated show and hide cycles from
        // stacking handlers.
        puzzleButton.OnButtonClick += OnPuzzleClick;
        puzzleButton.EnableClick();
        puzzleButton.updateColors = false;
        puzzleButton.IgnoreLabelColorOn();

        // Start the intro audio
        introAudio.PlayMusic();

        _player = GetCurrentPlayer();
        _player.AnimateHome();

        AnimateIn();

        puzzleButton.label.text = "— " + Lingo.localization.Get("home_tap_begin") + " —";

        // Turn off the header as it's the only UI that transitions with the rest of the UI to the next scene
        MainManager.instance.mainUI.empty.Hide();
        // Header and footer are hidden here, and nothing in this class turns them back on.
        ApplicationManager.instance.ui.header.SetVisible(false);
        ApplicationManager.instance.ui.footer.SetVisible(false);
        ApplicationManager.instance.analyticsManager.LogScreen("Splash");
    }

    protected override void OnHide()
    {
        puzzleButton.OnButtonClick -= OnPuzzleClick;

        introAudio.StopMusic();

        // Despawn the player asset for the current selected costume

        MainManager.instance.pool.Despawn(nateUI.transform);
        nateAsset = null;
        ResourceManager.instance.UnloadUnusedAssets();
    }

    private PlayerUI GetCurrentPlayer()
    {
        string costumePath = CostumesManager.GetCostumePath(false);

        nateAsset = Resources.Load<GameObject>(costumePath);

        // The spawned transform is reset afterwards, so the player sits at the container's origin
        // at unit scale.
        nateUI = MainManager.instance.pool.Spawn(nateAsset.transform, Vector3.zero, Quaternion.Euler(Vector3.zero), playerContainer).GetComponent<PlayerUI>();

        nateUI.transform.localScale = Vector3.one;
        nateUI.transform.localEulerAngles = Vector3.zero;
        nateUI.transform.localPosition = Vector3.zero;

        Animator animator = nateUI.gameObject.GetComponentInChildren<Animator>();

        if (animator != null)
        {
            // Save the original position for reference
            _rootAnimationPosition = animator.rootPosition;

            // With root motion off, animations cannot drift the player away from the container
            // origin.
            animator.applyRootMotion = false;
        }

        return nateUI;
    }

    private void AnimateIn()
    {
        overlay.Show();
        overlay.SetAlpha(1f);
        overlay.DOFade(0f, 3f).SetEase(Ease.OutQuad);
    }

    private void ExecutePuzzleClick()
    {
        _player.AnimateHomeExit();

        // Disabling at once stops a second tap from starting another GoToPuzzle coroutine.
        puzzleButton.DisableClick();
        puzzleButton.label.DOColor(ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT, 0.35f);
        puzzleButton.label.DOFade(0f, 0.25f).SetDelay(0.35f);

        StartCoroutine(GoToPuzzle());
    }

    private IEnumerator GoToPuzzle()
    {
        // This covers the label's 0.35 s colour change plus its 0.25 s fade and leaves time for
        // the exit animation.
        yield return new WaitForSeconds(1.9f);

        if (TutorialManager.IsCompleted())
        {
            _screenManager.Show<ChapterSelectScreen>();
            ApplicationManager.instance.analyticsManager.LogScreen("Home");
        }
        else
        {
            Level lastLevelPlayed = User.Instance.GetLastLevelPlayed();

            Level nextLevel = LocalData.TutorialChapter.GetLevel(0);

            // When nothing was played or the last level has no successor, the first tutorial level
            // is used.
            if (lastLevelPlayed != null && lastLevelPlayed.HasNextLevel)
            {
                nextLevel = lastLevelPlayed.NextLevel;
            }

            LevelManager.SetCurrentLevel(nextLevel);
            ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle, false);
        }
    }

    private void OnPuzzleClick()
    {
        ExecutePuzzleClick();
    }
}
