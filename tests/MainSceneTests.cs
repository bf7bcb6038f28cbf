using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Boot the app: the Application scene loads the data and goes on to the Main scene's home screen, repairing the FTUE flag.
public class BootTests
{
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BootReachesHomeScreen(bool playedFirstLevel)
	{
		Game.Fresh();
		User user = User.Instance;
		if (playedFirstLevel) user.GetChapterState(0).CreateLevelState(Game.Level(0, 0), LevelState.Stat.Complete);
		User.Save();
		Game.ForgetUser();
		Game.Boot(true);
		Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.NotNull(LevelManager.currentLevel);
		Assert.Equal(!playedFirstLevel, User.Instance.ftue);
	}
}

// Store screen: free orb grants with useIAPSystem=false, coins for orbs, and buying a costume with coins.
public class StoreTests : IDisposable
{
	readonly StoreUpgradeScreen store;

	public StoreTests()
	{
		Game.Fresh(true, true);
		store = MainManager.instance.mainUI.screenManager.Show<StoreUpgradeScreen>();
		UnityEngine.EngineHost.RunFrames(2);
	}

	public void Dispose() { ApplicationGlobals.useIAPSystem = true; }

	[Fact]
	public void OrbsAreGrantedWithoutTheIAPSystem()
	{
		ApplicationGlobals.useIAPSystem = false;
		store.OnPurchaseOrbs20ButtonClick();
		Assert.Equal(ApplicationGlobals.ORB_PURCHASE_AMT_SMALL, User.Instance.orbs);
		for (int i = 0; i < 3; i++) store.OnPurchaseCoins7500ButtonClick();
		Game.ForgetUser();
		Assert.Equal(ApplicationGlobals.ORB_PURCHASE_AMT_SMALL - 20, User.Instance.orbs);
		Assert.Equal(1000 + 2 * ApplicationGlobals.COIN_PURCHASE_AMT, User.Instance.coins);
	}

	[Fact]
	public void CostumeIsBoughtWithCoinsOnlyWhenAffordable()
	{
		store.OnPurchasePirate();
		Assert.Empty(User.Instance.costumes);
		User.Instance.coins = ApplicationGlobals.COSTUME_PIRATE_COST + 5;
		store.OnPurchasePirate();
		Game.ForgetUser();
		Assert.Equal(new[] { Costume.Pirate }, User.Instance.costumes);
		Assert.Equal(Costume.Pirate, User.Instance.costume);
		Assert.Equal(5, User.Instance.coins);
		Assert.True(CostumesManager.IsCostumeMoreCoins());
		Assert.Equal("Costumes/Pirate", CostumesManager.GetCostumePath());
	}
}

// Dialogue: DialogueManager plays a level's lines from LocalData.Dialogue and records a singular line once it has run.
public class DialogueTests
{
	public DialogueTests() { Game.Fresh(true, true); }

	[Fact]
	public void SingularLinePlaysOnce()
	{
		DialogueManager dialogue = DialogueManager.instance;
		dialogue.StartLevel(Game.Level(0, 0));
		Assert.True(dialogue.isPlaying);
		Game.Until(() => !dialogue.isPlaying, 300);
		Assert.True(User.Instance.GetDialogueState("Chapter 0", "Level_0_Start").completed);
		dialogue.PlayDialogues("Chapter 0", "Level_0_Start");
		Assert.False(dialogue.isPlaying);
		dialogue.PlayDialogues("Sully's Trading", "Open");
		Assert.True(dialogue.isPlaying && dialogue.waitingForAction);
	}
}

// News feed: MainManager.LoadNews fetches the feed (served here) and parses each post into NewsData.
public class NewsTests : IDisposable
{
	const string Feed = "[{\"media_url\":\"http:\\/\\/x\\/a.jpg\",\"media_url_https\":\"https:\\/\\/x\\/a.jpg\",\"sizes\":{\"large\":{\"w\":1024,\"h\":683,\"resize\":\"fit\"}},"
		+ "\"created_at\":\"Wed Jan 08 12:34:56 +0000 2014\",\"text\":\"New chapter out now https:\\/\\/t.co\\/abc\",\"tweetUrl\":\"https:\\/\\/twitter.com\\/x\\/status\\/1\",\"extra\":\"\"},"
		+ "{\"created_at\":\"Tue Feb 10 08:00:00 +0000 2015\",\"text\":\"Drake &amp; Sully\",\"tweetUrl\":\"https:\\/\\/twitter.com\\/x\\/status\\/2\",\"extra\":\"\"},"
		+ "{\"created_at\":\"Wed Mar 11 08:00:00 +0000 2015\",\"text\":\"Get extra orbs, chat on reddit.com https:\\/\\/t.co\\/xyz\",\"tweetUrl\":\"https:\\/\\/twitter.com\\/x\\/status\\/3\",\"extra\":\"\"}]";
	readonly HttpListener listener = new HttpListener();

	public NewsTests()
	{
		int port = new Random().Next(20000, 40000);
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Task.Run(() => { var c = listener.GetContext(); byte[] b = Encoding.UTF8.GetBytes(Feed); c.Response.OutputStream.Write(b, 0, b.Length); c.Response.Close(); });
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "news.example=127.0.0.1:" + port);
		Game.Fresh(true, true);
	}

	public void Dispose() { listener.Close(); Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null); }

	[Fact]
	public void FeedIsParsedIntoPosts()
	{
		List<NewsData> news = null;
		MainManager.instance.OnNewsLoaded += list => news = list;
		MainManager.instance.LoadNews();
		Game.Until(() => news != null, 200, 10);
		Assert.Equal(3, news.Count);
		Assert.Equal("http://x/a.jpg:large", news[0].image);
		Assert.Equal(new UnityEngine.Vector2(1024, 683), news[0].imageSize);
		Assert.Equal("New chapter out now https://t.co/abc", news[0].description);
		Assert.Equal("https://t.co/abc", news[0].hyperlink);
		Assert.Equal("https://twitter.com/x/status/1", news[0].url);
		Assert.Equal(new DateTime(2014, 1, 8, 12, 34, 56, DateTimeKind.Utc), news[0].time.ToUniversalTime());
		Assert.Equal("", news[1].image);
		Assert.Equal("Drake & Sully", news[1].description);
		Assert.Equal("", news[1].hyperlink);
		// The word "extra" in a post's text and a domain holding "t.co" before its short link.
		Assert.Equal("https://twitter.com/x/status/3", news[2].url);
		Assert.Equal("https://t.co/xyz", news[2].hyperlink);
	}
}

// Settings: the header's settings button opens the menu, whose music switch is kept in PlayerPrefs; credits open from
// it, and the back key hands back to it.
public class SettingsTests
{
	[Fact]
	public void SettingsMenuTogglesMusicAndOpensCredits()
	{
		Game.Fresh(true, true);
		ApplicationUI ui = ApplicationManager.instance.ui;
		ui.header.settingsButton.OnButtonClick();
		Assert.True(ui.mainMenu.isEnabled);
		bool music = AudioManager.isMusicOn;
		ui.mainMenu.OnMusicClick();
		Assert.Equal(!music, AudioManager.isMusicOn);
		Assert.Equal(music ? 0 : 1, UnityEngine.PlayerPrefs.GetInt("music"));
		ui.mainMenu.OnCreditsClick();
		UnityEngine.EngineHost.RunFrames(30);
		Assert.True(ui.credits.isEnabled);
		UnityEngine.EngineHost.PressKey(UnityEngine.KeyCode.Escape);
		UnityEngine.EngineHost.RunFrames(30);
		Assert.False(ui.credits.isEnabled);
		Assert.True(ui.mainMenu.isEnabled);
		ui.mainMenu.OnCloseClick();
		UnityEngine.EngineHost.RunFrames(30);
		Assert.False(ui.mainMenu.isEnabled);
	}

	// Each footer tab shows its screen, and the back key from a tab returns home.
	[Fact]
	public void FooterTabsShowTheirScreensAndBackGoesHome()
	{
		Game.Fresh(true, true);
		FooterScreen footer = ApplicationManager.instance.ui.footer;
		MainUI main = MainManager.instance.mainUI;
		var tabs = new (Action click, BaseScreen screen)[] { (footer.OnMapsClick, main.chapterSelect), (footer.OnStoreClick, main.storeUpgradeScreen),
			(footer.OnNewsClick, main.news), (footer.OnRewardsClick, main.uncharted4Rewards), (footer.OnDropsClick, main.sullyRewards) };
		foreach (var tab in tabs)
		{
			tab.click();
			UnityEngine.EngineHost.RunFrames(10);
			Assert.True(tab.screen.isEnabled);
		}
		UnityEngine.EngineHost.PressKey(UnityEngine.KeyCode.Escape);
		UnityEngine.EngineHost.RunFrames(10);
		Assert.True(main.home.isEnabled);
	}

	// The rewards screens read their statuses and goals from the language table, here in Spanish: a fresh player's first console
	// reward is locked, and the first exclusive needs one treasure.
	[Fact]
	public void RewardsScreensReadInSpanish()
	{
		Game.Fresh(true, true);
		MainUI main = MainManager.instance.mainUI;
		Lingo.localization.SetCurrentLanguage(UnityEngine.SystemLanguage.Spanish);
		try
		{
			ApplicationManager.instance.ui.footer.OnRewardsClick();
			UnityEngine.EngineHost.RunFrames(10);
			Assert.Equal("BLOQUEADA", main.uncharted4Rewards.statusLabel.text);
			main.uncharted4Rewards.OnAllRewardsClick();
			UnityEngine.EngineHost.RunFrames(10);
			Assert.Equal("0 / 1 TESOROS", main.rewards.descriptionLabel.text);
			Assert.Equal("BLOQUEADA", main.rewards.statusLabel.text);
		}
		finally { Lingo.localization.SetCurrentLanguage(UnityEngine.SystemLanguage.English); }
	}

	// The debug panel, opened from the settings menu, unlocks every level but the last of each chapter and goes home.
	[Fact]
	public void DebugPanelUnlocksLevels()
	{
		Game.Fresh(true, true);
		ApplicationUI ui = ApplicationManager.instance.ui;
		ui.header.settingsButton.OnButtonClick();
		ui.mainMenu.OnDebugClick();
		DebugOverlay debug = ui.screenManager.GetScreen<DebugOverlay>();
		Assert.True(debug.isEnabled);
		debug.unlockLevelsButton.OnPointerClick(null);
		Assert.False(debug.isEnabled);
		Chapter chapter = LocalData.GetChapter(0);
		Assert.True(User.Instance.GetChapterState(chapter).IsUnlocked);
		Assert.True(User.Instance.HasLevelState(chapter.GetLevel(chapter.LevelCount - 2)));
		Assert.False(User.Instance.HasLevelState(chapter.GetLevel(chapter.LevelCount - 1)));
		Assert.True(MainManager.instance.mainUI.home.isEnabled);
	}
}

// A chapter's artifact opens in its viewer, and sharing it writes the share picture to the data folder.
public class ArtifactTests
{
	[Fact]
	public void ArtifactViewerSharesAPicture()
	{
		Game.Fresh(true, true);
		ChapterArtifactOverlay overlay = MainManager.instance.mainUI.prizeOverlay;
		overlay.Show(overlay.GetArtifact(LocalData.GetChapter(0)), null);
		UnityEngine.EngineHost.RunFrames(30);
		Assert.True(overlay.isEnabled);
		Assert.Equal("Prologue Artifact", overlay.nameLabel.text);
		overlay.shareButton.OnPointerClick(null);
		Game.Until(() => System.IO.Directory.GetFiles(Game.Folder, "share-*.png").Length == 1, 60);
	}
}
