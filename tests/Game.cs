// Shared set-up for the tests: a fresh save folder, the User cache dropped, and the game booted on the engine stand-in.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	public static string Folder { get { return Application.persistentDataPath; } }

	// No bucket answers the tests: the game falls back to its bundled or cached chapters.
	static Game() { Environment.SetEnvironmentVariable("GAME_S3_ENDPOINT", "http://127.0.0.1:9"); }

	// A new persistentDataPath (so new PlayerPrefs) and no cached User; boot=true also starts the game (up to its Application
	// scene, or with main=true until the home screen of the Main scene shows).
	public static void Fresh(bool boot = false, bool main = false)
	{
		SetFolder(Path.Combine(Path.GetTempPath(), "ds-tests", Guid.NewGuid().ToString("N")));
		if (boot) Boot(main);
	}

	public static void Boot(bool main, bool editor = false)
	{
		EngineHost.Reset();
		VoxelBusters.NativePlugins.Billing.ClearBoughtForTest(); // a store outside the engine, reset with it
		// As in a new process: quitting a level changes the first screen, no hint is bought and no level is set up yet.
		ApplicationGlobals.initialMainScreen = typeof(HomeScreen);
		HintManager.SetResolve(false);
		foreach (string field in new[] { "_currentLevel", "_initialized" })
			typeof(LevelManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, field == "_initialized" ? (object)false : null);
		typeof(LocalData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); // its chapter maps went with the last run's objects

		Scenes.Boot(editor);
		Until(() => ApplicationManager.instance != null, 10);
		if (main) Until(() => MainManager.instance != null && MainManager.instance.mainUI.screenManager.GetScreen<HomeScreen>().isEnabled, 400);
	}

	public static void SetFolder(string folder)
	{
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		ForgetUser();
	}

	// The game has no public way to drop its cached User (SerializedPrefs keeps it after the first Load): clear that cache.
	public static void ForgetUser()
	{
		object prefs = typeof(User).GetField("prefs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		prefs.GetType().GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prefs, null);
	}

	// Runs frames until the condition holds (fails after max frames); sleep lets real-time answers (HTTP) arrive.
	public static void Until(Func<bool> done, int max, int sleep = 0)
	{
		for (int i = 0; i < max && !done(); i++) { EngineHost.RunFrame(); System.Threading.Thread.Sleep(sleep); }
		Assert.True(done(), "condition not reached after " + max + " frames");
	}

	public static Level Level(int chapter, int level) { return LocalData.GetChapter(chapter).GetLevel(level); }

	// Boots to the home screen and opens a level until its help dialog shows.
	public static void OpenLevel(int chapter, int level)
	{
		Fresh(true, true);
		LevelManager.SetCurrentLevel(Level(chapter, level));
		ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle);
		Until(() => PuzzleManager.instance != null && PuzzleManager.instance.puzzleUI.helpDialog.isEnabled, 300);
	}
}
