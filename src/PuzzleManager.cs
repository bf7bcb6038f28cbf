/*
 * Runs one puzzle session. It sets up audio, UI, camera and the object pool, then starts the level
 * a frame later. Win, death, fail, revive, restart and quit each run through coroutines that time
 * the UI fades and scene changes. A paused flag and Time.timeScale gate play: Pause sets the flag,
 * and Resume clears it and brings a near-zero time scale back to 1. Moves are counted per attempt
 * and decide whether a death offers a revive. A finished level either shows its prizes in the
 * overlay or goes back to the main scene. In the level editor a win or restart returns to the
 * editor scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Malee.Hive;
using Malee.Hive.Util;

public class PuzzleManager : BaseManager
{
    #region Instance Variables
    /// <summary>
    /// Set to true in SetProperties and cleared only by Resume, so play stays paused until the
    /// camera intro or a revive finishes.
    /// </summary>
    private bool _isPaused;
    /// <summary>
    /// Keeps GameOver from running twice. StartLevel and ReviveInternal clear it.
    /// </summary>
    private bool _gameOver;
    /// <summary>
    /// StartLevel resets this to zero and AddMove raises it. ReviveInternal lowers it by one, and
    /// GameOverInternal compares it against 4.
    /// </summary>
    private int _moves;
    private PuzzleUI _puzzleUI;
    private PuzzleCamera _gameCamera;
    private PathologicalGames.SpawnPool _pool;
    // Testing
    public Transform testingCameras;
    private LevelState _previousLevelState;
    public SoundClip worldCollapse, radioAudio;
    public NativeShare nativeShare;
    #endregion

    #region Public Properties
    public static PuzzleManager instance { get { return _instance as PuzzleManager; } }
    public bool isPaused { get { return _isPaused; } }
    public int moves { get { return _moves; } }
    public PuzzleUI puzzleUI { get { return _puzzleUI; } }
    public PuzzleCamera gameCamera { get { return _gameCamera; } }
    public PathologicalGames.SpawnPool pool { get { return _pool; } }
    #endregion

    #region Public Methods

    /// <summary>
    /// Counters are reset before the coroutine starts, so the header update in StartLevelInternal
    /// shows zero moves.
    /// </summary>
    public void StartLevel()
    {
        _gameOver = false;
        _moves = 0;
        User.Instance.GameStart(LevelManager.currentLevel);
        StartCoroutine(StartLevelInternal());

        if (!ApplicationGlobals.isLevelEditor)
        {
            ApplicationManager.instance.analyticsManager.LogPuzzlePlay(LevelManager.currentLevel.chapter.index, LevelManager.currentLevel.index);
        }
    }

    public void Resume() { Resume(0f); }

    /// <summary>
    /// The time scale is restored only when it is below 0.1. A reduced but larger scale is left as
    /// it is.
    /// </summary>
    public void Resume(float delay)
    {
        if (delay > 0)
        {
            StartCoroutine(ResumeInternal(delay));
        }
        else
        {
            _isPaused = false;
            if (Time.timeScale < 0.1f)
            {
                Time.timeScale = 1f;
            }
        }
    }

    /// <summary>
    /// By default this only sets the flag and time keeps running. Time.timeScale drops to 0 only
    /// when resetTimeScale is true.
    /// </summary>
    public void Pause(bool resetTimeScale = false)
    {
        _isPaused = true;
        if (resetTimeScale) { Time.timeScale = 0f; }
    }

    /// <summary>
    /// Input stops first so that no further moves register while the win animation plays.
    /// </summary>
    public void LevelWin()
    {
        PuzzleTilesManager.instance.input.StopInput(true);
        Pause();
        if (ApplicationGlobals.isLevelEditor)
        {
            StartCoroutine(LevelWinEditorInternal());
        }
        else
        {
            StartCoroutine(LevelWinInternal());
        }
    }

    public void GameOver()
    {
        if (!_gameOver)
        {
            _gameOver = true;

            LevelManager.currentLevelData.board.DebugBoard();
            PuzzleTilesManager.instance.input.StopInput(true);

            Pause();

            StartCoroutine(GameOverInternal());
        }
    }

    /// <summary>
    /// The time scale is reset first so the reloaded scene does not start frozen or in slow motion
    /// from Pause or the death camera. Outside the editor the current level is selected again
    /// before the Puzzle scene reloads.
    /// </summary>
    public void RestartLevel()
    {
        ResetTimeScale();
        if (ApplicationGlobals.isLevelEditor)
        {
            ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.LevelEditor);
        }
        else
        {
            ApplicationManager.instance.analyticsManager.TrackPuzzleRestart(LevelManager.currentLevel.chapter.index, LevelManager.currentLevel.index);
            LevelManager.SetCurrentLevel(LevelManager.currentLevel);
            DialogueManager.instance.StopDialogues();
            ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle);
        }
    }

    public void QuitLevel()
    {
        ResetTimeScale();
        User.Instance.GameQuit();
        DialogueManager.instance.StopDialogues();
        // Chooses the first screen of the main scene. FTUE users land on the reward chest screen
        // and everyone else on level select.
        ApplicationGlobals.initialMainScreen = User.Instance.ftue ? typeof(SullyRewardChestScreen) : typeof(LevelSelectScreen);
        ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Main);
    }
    
    /// <summary>
    /// Copies the array into a new list so the list overload can add more prizes to it.
    /// </summary>
    public void CompleteLevel(LevelState levelState, params PuzzlePrizeModel[] prizes)
    {
        CompleteLevel(levelState, new List<PuzzlePrizeModel>(prizes));
    }
    public void CompleteLevel(LevelState levelState, List<PuzzlePrizeModel> prizes)
    {
        DialogueManager.instance.StopDialogues();

        var level = LevelManager.currentLevel;

        // levelState may be null. A map piece prize is added only when the stored state reports a
        // changed MapPiece stat.
        if (levelState && levelState.DidChange(LevelState.Stat.MapPiece))
        {
            prizes.AddIfNotNull(_puzzleUI.prizeOverlay.GetPrize(PrizeType.MapPiece));
        }

        if (PuzzleEntitiesManager.instance.player.hasCollectedTreasure && LocalData.HasRewardByTreasure(User.Instance.treasures))
        {
            prizes.AddIfNotNull(_puzzleUI.prizeOverlay.GetPrize(PrizeType.TreasureReward));
        }

        // The artifact prize shows only on the final level of a non-tutorial chapter, once per
        // chapter, tracked in PlayerPrefs. For example, on the first finish of chapter 2 the key
        // for chapter 2 reads 0, so the artifact is added and the key is set to 1, and later
        // finishes skip it. The chapter reward is checked inside the same block, so it can also
        // appear only on that first finish.
        if (!level.chapter.IsTutorial && level.IsFinalLevel)
        {            
            int chapter = level.chapter.index;
            var viewedArtifact = PlayerPrefs.GetInt("hasSeenArtifactCollection:" + chapter);

            if (viewedArtifact == 0)
            {
                prizes.AddIfNotNull(puzzleUI.prizeOverlay.GetPrize(PrizeType.Artifact, t => t.chapter == chapter));
                PlayerPrefs.SetInt("hasSeenArtifactCollection:" + chapter, 1);

                if (LocalData.HasRewardByChapter((int)level.chapter))
                {
                    Debug.Log("Has reward by chapter: ");
                    prizes.AddIfNotNull(_puzzleUI.prizeOverlay.GetPrize(PrizeType.ChapterReward));
                }
                else
                {
                    Debug.Log("doesnt have reward by chapter");
                }
            }           
        }

        // If there are no valid prizes, the overlay is skipped and the player goes straight back
        // to the main scene.
        if (prizes.IsValid())
        {
            puzzleUI.prizeOverlay.Show(prizes);
        }
        else
        {
            QuitLevel();
        }

    }

    public void Revive()
    {
        StartCoroutine(ReviveInternal());
    }

    public void LevelFail()
    {
        PuzzleTilesManager.instance.input.StopInput(true);
        Pause();
        StartCoroutine(LevelFailInternal());
    }
    /// <summary>
    /// The sub-managers unload their assets first, then every object in the pool is despawned.
    /// </summary>
    public override void UnloadAssets()
    {
        base.UnloadAssets();
        PuzzleTilesManager.instance.UnloadAssets();
        PuzzleEntitiesManager.instance.UnloadAssets();
        PuzzleLocationsManager.instance.UnloadAssets();
        PuzzleEnvironmentManager.instance.UnloadAssets();
        _pool.DespawnAll();
    }

    /// <summary>
    /// During FTUE outside the editor, moves are not counted. The count then stays at or below
    /// zero, so a death in that mode never reaches the revive threshold and always restarts.
    /// </summary>
    public void AddMove()
    {
        if (!ApplicationGlobals.isLevelEditor && User.Instance.ftue)
        {
            return;
        }

        _moves++;
        _puzzleUI.header.UpdateUI();
    }
    #endregion

    #region Unity Life Cycle
    /// <summary>
    /// The time scale resets before anything else, to clear a 0 or slow-motion scale left by the
    /// previous scene. The spawn pool named PuzzleGame must already be registered with PoolManager.
    /// In the editor, the preview level string is loaded as the current level.
    /// </summary>
    protected override void SetProperties()
    {
        base.SetProperties();
        ResetTimeScale();
        LoadGameAudio();
        testingCameras.gameObject.SetActive(false);
        _isPaused = true;
        _puzzleUI = GetUI<PuzzleUI>();
        _gameCamera = GetComponentInChildren<PuzzleCamera>();
        _pool = PathologicalGames.PoolManager.Pools["PuzzleGame"];

        ApplicationManager.instance.SetCurrentManager(this);
        if (ApplicationGlobals.isLevelEditor)
        {
            LevelManager.SetEditorLevel(LevelEditorGlobals.previewStringLevel);
        }

        AudioManager.UpdateAudioVolume();
    }

    protected override void Initialize()
    {
        base.Initialize();
        StartCoroutine(InitializeInternal());
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Instantiates the world's audio controller prefab from Resources/Audio. MadagascarDark reuses
    /// the Madagascar controller, while IslandDark has its own. The clone is renamed to the
    /// resource name and parented under this manager so it lives and unloads with it.
    /// </summary>
    private void LoadGameAudio()
    {
        AudioController controller;
        var loadedController = string.Empty;
        switch (LevelManager.GetWorld())
        {
            case World.Madagascar:
                loadedController = "Puzzle Madagascar Audio Controller";
                break;
            case World.Scotland:
                loadedController = "Puzzle Scotland Audio Controller";
                break;
            case World.Island:
                loadedController = "Puzzle Island Audio Controller";
                break;
            case World.Cave:
                loadedController = "Puzzle Cave Audio Controller";
                break;
            case World.MadagascarDark:
                loadedController = "Puzzle Madagascar Audio Controller";
                break;
            case World.IslandDark:
                loadedController = "Puzzle Island Dark Audio Controller";
                break;
        }

        controller = Instantiate(Resources.Load("Audio/" + loadedController, typeof(AudioController))) as AudioController;
        controller.transform.name = loadedController;
        controller.transform.SetParent(transform);

    }

    private IEnumerator InitializeInternal()
    {
        // Tiles required to do things on Awake
        yield return new WaitForEndOfFrame();
        StartLevel();
    }

    /// <summary>
    /// Runs after a 0.1 s wait. Decals are set up before the tiles initialize, and the cutscene
    /// decides whether the environment and camera play an intro. A single-shot cutscene is saved as
    /// viewed on the chapter state as soon as it is chosen to play. OnCameraReady runs when the
    /// camera finishes starting.
    /// </summary>
    private IEnumerator StartLevelInternal()
    {
        _puzzleUI.header.UpdateUI();

        yield return new WaitForSeconds(0.1f);
        SpotlightManager.instance.ResetLightIndex();
        PuzzleLocationsManager.instance.SetupLevel();
        PuzzleTilesManager.instance.InitializeLevel();
        _puzzleUI.footer.RefreshHintButton();
        _puzzleUI.overlay.FadeOut(1f, 0.75f);

        LevelCutscene cutscene = LocalData.GetCutscene(LevelManager.currentLevel);
        bool playIntro = LevelManager.CanPlayIntro(cutscene);
        PuzzleEnvironmentManager.instance.environment.LevelStart(playIntro);

        if (!ApplicationGlobals.isLevelEditor && playIntro && cutscene && cutscene.single)
        {
            User.Instance.GetChapterState(LevelManager.currentLevel.chapter).SetViewedCutscene(cutscene, true);
            User.Save();
        }
        // BroadcastMessage reaches this object and its children, and DontRequireReceiver lets
        // children without the handler ignore it.
        BroadcastMessage("OnLevelPreparing", null, SendMessageOptions.DontRequireReceiver);

        _gameCamera.StartCamera(playIntro, cutscene ? cutscene.introSettings : null, OnCameraReady);

        // The first tutorial level starts its dialogue 2 s after the camera starts. OnCameraReady
        // skips that level, so its dialogue is not started twice.
        if (!ApplicationGlobals.isLevelEditor && LevelManager.currentLevel.chapter.IsTutorial && LevelManager.currentLevel.index == 0)
        {
            yield return new WaitForSeconds(2.0f);
            DialogueManager.instance.StartLevel(LevelManager.currentLevel);
        }
    }

    /// <summary>
    /// If a hint resolve is pending, the player replays the solution with tile resolves as the step
    /// callback, then OnResolveComplete finishes setup. That path never starts the tutorial or the
    /// level dialogue. Otherwise the level becomes ready, unpauses and enables the UI here.
    /// </summary>
    private void OnCameraReady()
    {
        if (!HintManager.isResolve)
        {
            
            BroadcastMessage("OnLevelReady", null, SendMessageOptions.DontRequireReceiver);
            Resume();
            _puzzleUI.EnableUI();

            if (!ApplicationGlobals.isLevelEditor)
            {
                if (TutorialManager.HasTutorial())
                {                    
                    TutorialManager.StartLevel();
                    TutorialManager.ProcessTutorial();
                }

                if (TutorialManager.HasHelp())
                {
                    _puzzleUI.helpDialog.SetData();
                    _puzzleUI.helpDialog.Show();
                }

                if (!LevelManager.currentLevel.chapter.IsTutorial || LevelManager.currentLevel.index > 0)
                {
                    DialogueManager.instance.StartLevel(LevelManager.currentLevel);
                }
            }
        }
        else
        {
            PuzzleEntitiesManager.instance.player.Resolve(() => { PuzzleTilesManager.instance.Resolve(); }, OnResolveComplete);
        }
    }

    private void OnResolveComplete()
    {

        BroadcastMessage("OnLevelReady", null, SendMessageOptions.DontRequireReceiver);
        Resume();
        _puzzleUI.EnableUI();

        if (!ApplicationGlobals.isLevelEditor)
        {
            if (TutorialManager.HasHelp())
            {
                _puzzleUI.helpDialog.SetData();
                _puzzleUI.helpDialog.Show();
            }
        }
    }

    private IEnumerator ResumeInternal(float delay)
    {
        yield return new WaitForSeconds(delay);
        _isPaused = false;
        if (Time.timeScale < 0.1f)
        {
            Time.timeScale = 1f;
        }
    }

    /// <summary>
    /// Waits 3 s if a key was claimed or 2 s otherwise, and keeps waiting while dialogue plays.
    /// After the fade and a further 1.5 s, the result is recorded with the move count and saved. An
    /// incomplete tutorial sends tutorial levels 0 and 1 straight to the next level without prizes.
    /// Any later tutorial level marks the tutorial complete and then shows prizes.
    /// </summary>
    private IEnumerator LevelWinInternal()
    {
        BroadcastMessage("OnLevelEnd", null, SendMessageOptions.DontRequireReceiver);

        if (TutorialManager.HasTutorial())
        {            
            TutorialManager.EndLevel();
        }
        
        DialogueManager.instance.EndLevel(LevelManager.currentLevel);

        // Animations
        PuzzleTilesManager.instance.AnimateTilesExit();
        SpotlightManager.instance.ExitLevel();
        if (worldCollapse != null) { worldCollapse.Play(); }

        bool claimed = _puzzleUI.header.CheckIfKeyClaimed();
        float delay = claimed ? 3f : 2f;

        _puzzleUI.HideUI(1f, delay);

        float t = 0f;
        // Time.deltaTime keeps advancing here because LevelWin paused without zeroing the time
        // scale.
        while (t <= delay || DialogueManager.instance.isPlaying)
        {
            t += Time.deltaTime;
            yield return 0;
        }
        _puzzleUI.overlay.Show();
        _puzzleUI.overlay.FadeIn(1.7f, 0.15f, 1f);
        yield return new WaitForSeconds(1.5f);
        
        LevelState levelState = User.Instance.GameComplete(LevelManager.currentLevel, _moves, PuzzleEntitiesManager.instance.player);
        User.Save();

        if (!TutorialManager.IsCompleted() && LevelManager.currentLevel.chapter.IsTutorial)
        {
            if (LevelManager.currentLevel.index == 0 || LevelManager.currentLevel.index == 1)
            {
                // The next level is set before RestartLevel, so RestartLevel loads the next level
                // rather than replaying this one.
                LevelManager.SetCurrentLevel(LevelManager.currentLevel.NextLevel);
                RestartLevel();
            }
            else
            {
                TutorialManager.TutorialComplete();
                CompleteLevel(levelState);
            }
        }
        else
        {
            CompleteLevel(levelState);
        }
    }

    private IEnumerator LevelWinEditorInternal()
    {
        yield return new WaitForSeconds(1f);
        ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.LevelEditor);
    }

    /// <summary>
    /// The UI hides at once, then after 0.1 s the camera goes grayscale, slows and zooms in. After
    /// 1.25 s the player is offered a revive, or the level restarts after a 1 s fade.
    /// </summary>
    private IEnumerator GameOverInternal()
    {

        _puzzleUI.HideUI(0f, 0f);
        yield return new WaitForSeconds(0.1f);

        _gameCamera.SetGrayscaleColor();
        _gameCamera.SetSlowMotion();
        _gameCamera.ZoomToDeath();

        yield return new WaitForSeconds(1.25f);

        // In Level Editor don't restart and use the revive menu
        if (ApplicationGlobals.isLevelEditor)
        {
            _puzzleUI.revive.Show();
        }

        // Only show the revive dialog if the player has moved at least 4 times
        else if (_moves >= 4)
        {
            _puzzleUI.revive.Show();
        }
        else
        {
            ApplicationManager.instance.analyticsManager.LogPuzzleDeath(LevelManager.currentLevel.chapter.index, LevelManager.currentLevel.index);
            _puzzleUI.overlay.Show();
            _puzzleUI.overlay.FadeIn(1f, 0f, 1f);
            yield return new WaitForSeconds(1f);
            RestartLevel();
        }
    }

    /// <summary>
    /// Restores the level snapshot, resets the camera and tiles, and reloads each spotlight's
    /// snapshot. After 0.5 s it clears the game-over flag so a later death is handled again. It
    /// lowers the move count: a death at 5 moves shows 4 after reviving. It then resends the
    /// preparing and ready messages 0.5 s apart, as a level start does, and resumes.
    /// </summary>
    private IEnumerator ReviveInternal()
    {
        LevelManager.SetLevelSnapshot();
        _gameCamera.Reset();
        PuzzleTilesManager.instance.Reset();
        foreach (var spotlight in PuzzleEntitiesManager.instance.spotlights)
        {
            spotlight.LoadSnapshot();
        }
        yield return new WaitForSeconds(0.5f);
        _gameOver = false;
        _moves--;
        _puzzleUI.header.UpdateUI();
        _puzzleUI.EnableUI();
        _puzzleUI.ShowUI();
        BroadcastMessage("OnLevelPreparing", null, SendMessageOptions.DontRequireReceiver);

        yield return new WaitForSeconds(0.5f);
        BroadcastMessage("OnLevelReady", null, SendMessageOptions.DontRequireReceiver);
        Resume();
    }

    /// <summary>
    /// A failed level never offers a revive. It fades the overlay in and restarts after 1.75 s.
    /// </summary>
    private IEnumerator LevelFailInternal()
    {
        _puzzleUI.HideUI(1.5f, 2.2f);
        _puzzleUI.overlay.Show();
        _puzzleUI.overlay.FadeIn(1f, 0f, 1f);
        yield return new WaitForSeconds(1.75f);
        RestartLevel();
    }

    private void ResetTimeScale()
    {
        Time.timeScale = 1;
    }
    #endregion
}
