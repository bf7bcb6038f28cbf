/*
 * Acts as the persistent root of the app: on Awake it registers itself as the single instance,
 * caches its child UI, camera and the "Application" spawn pool, starts global services and
 * survives scene loads. Start keeps the screen portrait, then either jumps to the level editor or
 * runs a coroutine that waits for a server response, initializes level and tutorial data and opens
 * the initial scene. Scene changes go through GotoScene, which animates the loader, has the
 * current BaseManager unload its screens and assets, then loads directly or through an "Empty"
 * scene. Each frame, Escape is routed to GoBack.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;

public class ApplicationManager : GameBehaviour {

	/// <summary>
	/// Set by GotoSceneInternal before the load starts, so it already names the target scene while
	/// loading is still in progress.
	/// </summary>
	private ApplicationGlobals.SceneType _currentScene;
	/// <summary>
	/// Scene name passed to LoadSceneAsync, taken from the enum value's name, so each SceneType
	/// used here has to match a scene name in the build.
	/// </summary>
	private string _sceneToLoad;
	/// <summary>
	/// Only RedeemDailyReward sets this, and nothing in this class resets it, so it stays true
	/// while this persistent object lives.
	/// </summary>
	private bool _dailyRewardRedeemed = false;

	public Material shinyMaterial;

	// public references
	private static ApplicationManager _instance;
	private ApplicationUI _ui;
	private SpawnPool _pool;
	private Camera _uiCamera;
	/// <summary>
	/// Registered by each scene's manager through SetCurrentManager; GotoSceneInternal uses it to
	/// unload the outgoing scene.
	/// </summary>
	private BaseManager _currentManager;
	[ SerializeField ] private AnalyticsManager _analyticsManager;


	// public accessors
	public static ApplicationManager instance { get { return _instance; } }
	public ApplicationUI ui { get { return _ui; } }
	public SpawnPool pool { get { return _pool; } }
	public Camera uiCamera { get { return _uiCamera; } }
	public ApplicationGlobals.SceneType currentScene { get { return _currentScene; } }
	public bool dailyRewardRedeemed { get { return _dailyRewardRedeemed; } }

	public AnalyticsManager analyticsManager { get { return _analyticsManager; } }

	/// <summary>
	/// Either an initial scene of LevelEditor or a loadable "PLevelEditor" scene in the build turns
	/// on editor mode, which Start then uses to skip normal startup.
	/// </summary>
	private void Awake () {
		if (ApplicationGlobals.initialScene == ApplicationGlobals.SceneType.LevelEditor) {
			ApplicationGlobals.isLevelEditor = true;
		}
		if(Application.CanStreamedLevelBeLoaded("PLevelEditor")) {
			ApplicationGlobals.isLevelEditor = true;
		}

		SetProperties();
	}
	
	private void Start () {

		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		// AutoRotation with only the two portrait flags enabled keeps the screen portrait while
		// still allowing it to flip upside down.
		Screen.orientation = ScreenOrientation.AutoRotation;
		LocationManager.Initialize();
		HintManager.Initialize();
		CostumesManager.Initialize();

		if (ApplicationGlobals.isLevelEditor) {
			GotoScene(ApplicationGlobals.SceneType.LevelEditor);
		} else {
			StartCoroutine(InitializeLevelData());
		}
	}

	/// <summary>
	/// Returns at once; the transition runs as a coroutine on this object. isInstant skips the
	/// loader animation and the pass through the Empty scene.
	/// </summary>
	public void GotoScene (ApplicationGlobals.SceneType type, bool isInstant = false) {
		StartCoroutine(GotoSceneInternal(type, isInstant));
	}

	public void SetCurrentManager (BaseManager manager) {
		_currentManager = manager;
	}

	/// <summary>
	/// Returns null when no manager is registered or when it is not a T, since the as-cast does not
	/// throw.
	/// </summary>
	public T	GetCurrentManager<T> () where T : BaseManager {
		return _currentManager as T;
	}
	
	public BaseManager	GetCurrentManager () {
		return _currentManager;
	}

	/// <summary>
	/// Falls back to Resources.UnloadUnusedAssets when no ResourceManager exists, then clears
	/// AssetsManager's references in either case.
	/// </summary>
	public void ClearResources () {
		if (ResourceManager.instance != null) {
			ResourceManager.instance.UnloadUnusedAssets();
		} else {
			Debug.LogWarning("No ResourceManager singleton found! Add one, friend.");
			Resources.UnloadUnusedAssets();
		}
		AssetsManager.ClearReferences();
	}

	public void RedeemDailyReward () {
		_dailyRewardRedeemed = true;
	}

	/// <summary>
	/// Projects the world point to the screen through the UI camera, then back out at the canvas's
	/// plane distance, giving the point on the canvas plane where the world point appears.
	/// </summary>
	public Vector3 WorldToCanvas (Vector3 position, Canvas canvas) {
		Vector3 pos = uiCamera.WorldToScreenPoint(position);
		pos.z = canvas.planeDistance;
		return uiCamera.ScreenToWorldPoint(pos);
	}

	/// <summary>
	/// Like WorldToCanvas, but the depth is obj's distance along the camera's forward axis, so the
	/// result lies at the same depth as obj.
	/// </summary>
	public Vector3 WorldToObject (Vector3 position, Transform obj) {
		Vector3 pos = uiCamera.WorldToScreenPoint(position);
		pos.z = uiCamera.transform.InverseTransformPoint(obj.position).z;
		return uiCamera.ScreenToWorldPoint(pos);
	}

	private IEnumerator InitializeLevelData () {

		yield return null;

		_ui.initialLoader.Show();
		float timeout = 0f;
		// Gives up after about 5 seconds of accumulated frame time, so startup continues even if
		// no response arrives.
		while (!AWSManager.instance.hasGotResponse && timeout < 5f) {
			timeout += Time.deltaTime;
			yield return null;
		}

		LevelManager.Initialize();
		TutorialManager.Initialize();
		
		yield return null;

		// Need this to make sure no saved properties break in next update
		Level firstLevel = LocalData.Chapters[0].GetLevel(0);
		// If the first level of chapter 0 already has saved state while the ftue flag is still
		// set, CompleteFTUE clears it so existing saves skip it.
		if (User.Instance.ftue && User.Instance.HasLevelState(firstLevel)) {
			User.Instance.CompleteFTUE();
		}

		if (!ApplicationGlobals.isLevelEditor) {
			StartApp();
		}
	}

	private void SetProperties () {
		// A second instance throws here in Awake, so it never overwrites _instance or runs the
		// setup below.
		if (_instance) throw new UnityException("ApplicationManager must be implemented as a Singleton");

		_instance = this;

		// Both lookups take the first matching component found on this object or its children.
		_ui = GetComponentInChildren<ApplicationUI>();

		_pool = PoolManager.Pools["Application"];

		_uiCamera = GetComponentInChildren<Camera>();

		// Keeps this object, and with it the cached UI, camera and pool, alive across scene loads.
		DontDestroyOnLoad(transform.gameObject);

		AudioManager.Initialize();
		LibraryManager.Initialize();
		Device.Initialize();

		// Initializes DOTween with safe mode on; LoadScene later kills all tweens between scenes.
		DOTween.Init(null, true, LogBehaviour.Default);

		_analyticsManager.Initialize();
		
		// Caps rendering at 30 frames per second and lowers background loading priority so async
		// scene loads interfere less with frames.
		Application.targetFrameRate = 30;
		Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
	}

	private IEnumerator GotoSceneInternal (ApplicationGlobals.SceneType type, bool isInstant = false) {

		// The 0.5 second wait gives the loader's AnimateIn time to cover the screen before the
		// outgoing scene is torn down.
		if (!isInstant && _ui.sceneLoader != null) {
			_ui.sceneLoader.AnimateIn(type);
			yield return new WaitForSeconds(0.5f);
		}

		// _currentManager is not cleared here, so it still points at the old manager until the new
		// scene's manager calls SetCurrentManager.
		if (_currentManager != null) {
			_currentManager.ui.screenManager.UnloadScreens();
			_currentManager.UnloadAssets();
		}

		_currentScene = type;
		_sceneToLoad = type.ToString();

		if (isInstant) {
			StartCoroutine(LoadSceneInstant());
		} else {
			StartCoroutine(LoadScene());
		}
	}
	
	private void StartApp () {

		PSNBinding.InitializePSN();
		StartCoroutine(GotoInitialScene());
	}
	
	private IEnumerator CheckInitialization () {
		yield return new WaitForSeconds(0.5f);
	}
	
	private IEnumerator GotoInitialScene () {
		yield return new WaitForSeconds(0.1f);
		// Start maps to Title; any other initial scene, Puzzle included, opens as is, and every
		// branch loads instantly.
		if (ApplicationGlobals.initialScene == ApplicationGlobals.SceneType.Puzzle) {
			GotoScene(ApplicationGlobals.SceneType.Puzzle, true);
		} else {
			GotoScene(ApplicationGlobals.initialScene == ApplicationGlobals.SceneType.Start ? ApplicationGlobals.SceneType.Title : ApplicationGlobals.initialScene, true);
		}
	}

	/// <summary>
	/// Loads the target directly, then hides both loaders; OnSceneLoaded still calls the scene
	/// loader's AnimateOut.
	/// </summary>
	private IEnumerator LoadSceneInstant () {
		yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_sceneToLoad);

		_ui.initialLoader.Hide();
		_ui.loader.Hide();
		OnSceneLoaded();
	}
	
	private IEnumerator LoadScene () {

		// Loading "Empty" first lets the old scene go, so its assets can be released and garbage
		// collected before the new scene loads instead of both being held at once.
		AsyncOperation asyncEmpty = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Empty");
        while(!asyncEmpty.isDone) {
			yield return new WaitForEndOfFrame();
		}

		// Kills every running tween, including those on objects destroyed with the old scene.
		DOTween.KillAll();

		if (ResourceManager.instance != null) {
			ResourceManager.instance.UnloadUnusedAssets();
		} else {
			Debug.LogWarning("No ResourceManager singleton found! Add one, friend.");
			Resources.UnloadUnusedAssets();
		}
		
		System.GC.Collect();

        AsyncOperation asyncLevel = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_sceneToLoad);
        while(!asyncLevel.isDone) {
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(0.1f);

		OnSceneLoaded();
	}

	private void Update () {

		if (Input.GetKeyDown(KeyCode.Escape)) {
			GoBack();
		}
	}

	/// <summary>
	/// Checks run in priority order and the first match handles the back press and returns; while
	/// the scene loader or loader is showing, back is ignored.
	/// </summary>
	private void GoBack () {

		if (ui.screenManager.activeScreens.Contains(ui.sceneLoader) || ui.screenManager.activeScreens.Contains(ui.loader)) {
			return;
		}

		if (ui.screenManager.activeScreens.Contains(ui.processingPurchaseOverlay)) {
			ui.processingPurchaseOverlay.Hide();
			return;
		} 

		if (ui.screenManager.activeScreens.Contains(ui.orbStore)) {
			ui.orbStore.OnHeaderBackButtonClick();
			return;
		}

		if (ui.screenManager.activeScreens.Contains(ui.leave)) {
			ui.leave.Hide();
			return;
		}

		if (ui.screenManager.activeScreens.Contains(ui.credits)) {
			ui.credits.OnBackClick();
			return;
		}

		if (ui.screenManager.activeScreens.Contains(ui.legal)) {
			ui.legal.OnBackClick();
			return;
		}

		if (ui.screenManager.activeScreens.Contains(ui.faq)) {
			ui.faq.Hide();
			return;
		}

		if (ui.screenManager.activeScreens.Contains(ui.puzzleHelp)) {
			ui.puzzleHelp.OnBackClick();
			return;
		}

		if (ui.screenManager.activeScreens.Contains(ui.mainMenu)) {
			ui.mainMenu.OnCloseClick();
			return;
		}

		// Any of these screens sends the player back to HomeScreen and resets the footer.
		if (MainManager.instance) {

			if (

				MainManager.instance.ui.screenManager.activeScreens.Contains(MainManager.instance.mainUI.chapterSelect) ||
				MainManager.instance.ui.screenManager.activeScreens.Contains(MainManager.instance.mainUI.news) ||
				MainManager.instance.ui.screenManager.activeScreens.Contains(MainManager.instance.mainUI.uncharted4Rewards) ||
				MainManager.instance.ui.screenManager.activeScreens.Contains(MainManager.instance.mainUI.sullyRewards) ||
				MainManager.instance.ui.screenManager.activeScreens.Contains(MainManager.instance.mainUI.storeUpgradeScreen)
			){
				ui.mainMenu.Hide();
				ui.footer.HideAllScreens();
				ui.footer.DefaultIcons();
				MainManager.instance.mainUI.screenManager.Show<HomeScreen>();
				return;
			}

			// These two checks do not return, so after levelSelect's back handler the later checks
			// still run; on the home screen the back key quits the app.
			if (MainManager.instance.ui.screenManager.activeScreens.Contains(MainManager.instance.mainUI.levelSelect)) {
				MainManager.instance.mainUI.levelSelect.OnBackClick();
			}

			if (MainManager.instance.ui.screenManager.activeScreens.Contains(MainManager.instance.mainUI.home)) {
				Application.Quit();
			}
		}

		// Applies only while the active scene is named "Puzzle": open overlays are dismissed
		// first, and with none open the pause screen is shown unless the level's chapter is a
		// tutorial.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Puzzle" && PuzzleManager.instance) {

			if (PuzzleManager.instance.ui.screenManager.activeScreens.Contains(
				PuzzleManager.instance.puzzleUI.helpDialog
			)){
				PuzzleManager.instance.puzzleUI.helpDialog.OnContinueClick();
				return;
			}

			if (PuzzleManager.instance.ui.screenManager.activeScreens.Contains(
				PuzzleManager.instance.puzzleUI.pause
			)){
				PuzzleManager.instance.puzzleUI.pause.OnResumeClick();
				return;
			}

			if (PuzzleManager.instance.ui.screenManager.activeScreens.Contains(
				PuzzleManager.instance.puzzleUI.hint
			)){
				PuzzleManager.instance.puzzleUI.hint.OnCloseClick();
				return;
			}

			if (PuzzleManager.instance.ui.screenManager.activeScreens.Contains(
				PuzzleManager.instance.puzzleUI.prizeOverlay
				)){
				PuzzleManager.instance.puzzleUI.prizeOverlay.QuitPrizeOverlay();
				return;
			}

			if (!PuzzleManager.instance.ui.screenManager.activeScreens.Contains(PuzzleManager.instance.puzzleUI.pause) && !LevelManager.currentLevel.chapter.IsTutorial) {
				PuzzleManager.instance.puzzleUI.pause.Show();
				return;

			}
		}
	}
	
	private void OnSceneLoaded () {
		_ui.sceneLoader.AnimateOut();
	}

	/// <summary>
	/// Pausing or losing focus pauses all audio; resuming or regaining focus unpauses it.
	/// </summary>
	private void OnApplicationPause (bool paused) {

		if (paused) {
			AudioController.PauseAll();
		} else {
			AudioController.UnpauseAll();
		}
	}

	private void OnApplicationFocus (bool focus) {

		if (!focus) {
			AudioController.PauseAll();
		} else {
			AudioController.UnpauseAll();
		}		
	}
}
