/*
 * Every test resets the game with Game.Fresh(), reloads data from disk, and checks what came back.
 * LocalData.Reload() notes in chapterDataResult whether chapters came from the bundled Resources
 * or from the encrypted Chapters.txt cache in Game.Folder. User progress is written through User
 * and PlayerPrefs, then read back either from a copied PlayerPrefs.json or after
 * Game.ForgetUser().
 */
using System.IO;
using Jalvivo.Crypto;
using UnityEngine;
using Xunit;

// Load game data: LocalData from the shipped Resources, the encrypted chapter cache, and a tampered cache.
public class LocalDataTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so Game.Fresh() runs before every one of them.
	/// </summary>
	public LocalDataTests() { Game.Fresh(); }

	static string CachePath { get { return Path.Combine(Game.Folder, "Chapters.txt"); } }

	[Fact]
	public void ShippedDataLoads()
	{
		LocalData.Reload();
		Assert.StartsWith("Chapters loaded from Resources Folder", LocalData.chapterDataResult);
		Assert.True(LocalData.TutorialChapter.IsTutorial);
		Assert.True(LocalData.Chapters[5].LevelCount >= 4);
		Assert.Same(Game.Level(0, 0), Game.Level(0, 1).previousLevel);
		Assert.True(LocalData.Dialogue.ContainsKey("Sully's Trading"));
		Assert.Equal(32, LocalData.Rewards.Count);
		Assert.Equal(ApplicationGlobals.LOOT_CRATE_GOLD_RICH_AMT, LocalData.Rewards[7].quantity);
	}

	[Fact]
	public void CachedChaptersAreDecryptedAndUsed()
	{
		// Two exact-text edits mark the cached copy: the first chapter's name, and
		// storeOrbsPileQty moving from 20 to 25, which should reach
		// ApplicationGlobals.ORB_PURCHASE_AMT_SMALL after the reload. If either text is not found,
		// Replace leaves the JSON unchanged and the asserts fail.
		string json = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Data", "Chapters.json"))
			.Replace("\"storeOrbsPileQty\": 20", "\"storeOrbsPileQty\": 25").Replace("\"Chapter 0\"", "\"Cached Chapter\"");
		// The cache is written encrypted with the same Salt the tampered-cache test uses.
		File.WriteAllText(CachePath, new Salt("CHAPTER_DATA_SALT_PLACEHOLDER").Encrypt(json));
		try
		{
			LocalData.Reload();
			Assert.StartsWith("Chapters loaded from previously downloaded file (prod)", LocalData.chapterDataResult);
			Assert.Equal("Cached Chapter", LocalData.Chapters[0].name);
			Assert.Equal(25, ApplicationGlobals.ORB_PURCHASE_AMT_SMALL);
		}
		finally { File.Delete(CachePath); LocalData.Reload(); }
		Assert.Equal(20, ApplicationGlobals.ORB_PURCHASE_AMT_SMALL);
	}

	[Fact]
	public void TamperedCacheFallsBackToBundledData()
	{
		string good = new Salt("CHAPTER_DATA_SALT_PLACEHOLDER").Encrypt("[[{}]]");
		// Cutting the last four characters from a valid encrypted text leaves a cache that Reload
		// must reject and answer from Resources.
		File.WriteAllText(CachePath, good.Substring(0, good.Length - 4));
		LocalData.Reload();
		// The cache is deleted before the asserts so that a failing assert does not leave it in
		// the folder.
		File.Delete(CachePath);
		Assert.StartsWith("Chapters loaded from Resources Folder", LocalData.chapterDataResult);
		Assert.Equal("Chapter 0", LocalData.Chapters[0].name);
	}
}

// Save / load player progress: User through SerializedPrefs, SecurePrefs and the PlayerPrefs file.
public class UserSaveTests
{
	public UserSaveTests() { Game.Fresh(); }

	/// <summary>
	/// The save's PlayerPrefs key is stored as its SHA-256 hash, which is why the raw key followed
	/// by a quote must never appear in the file. The version sits under the plain key plus "_v".
	/// </summary>
	const string SaveKey = "UnchartedUser";

	// Reads the save back as a new run would: the PlayerPrefs file copied to a new folder, nothing cached.
	static User Reload()
	{
		string from = Game.Folder;
		// The reload reads only PlayerPrefs.json, copied into a fresh "-copy" folder, so
		// User.Instance must be rebuilt from that file.
		Game.SetFolder(from + "-copy");
		File.Copy(Path.Combine(from, "PlayerPrefs.json"), Path.Combine(Game.Folder, "PlayerPrefs.json"));
		return User.Instance;
	}

	[Fact]
	public void ProgressSurvivesReload()
	{
		User user = User.Instance;
		user.orbs = 7;
		user.AddCostume(Costume.Pirate);
		user.SetCostume(Costume.Pirate);
		user.CreateDialogueState("Chapter 0", "Map").Complete();
		user.GetChapterState(0).CreateLevelState(Game.Level(0, 0), LevelState.Stat.Complete | LevelState.Stat.Key);
		// UseCoins(400) succeeds, and the reloaded user then has 600 coins, which means this run
		// starts with 1000.
		Assert.True(user.UseCoins(400));
		string file = File.ReadAllText(Path.Combine(Game.Folder, "PlayerPrefs.json"));
		Assert.DoesNotContain(SaveKey + "\"", file);
		Assert.DoesNotContain("coins", file);

		User back = Reload();
		Assert.NotSame(user, back);
		Assert.Equal(600, back.coins);
		Assert.Equal(7, back.orbs);
		Assert.Equal(Costume.Pirate, back.costume);
		Assert.Equal(new[] { Costume.Pirate }, back.costumes);
		Assert.True(back.GetDialogueState("Chapter 0", "Map").completed);
		Assert.True(back.GetLevelState(Game.Level(0, 0)).isPerfect);
		Assert.True(back.ftue);
	}

	[Fact]
	public void TamperedSaveGivesDefaultUser()
	{
		User.Instance.coins = 5;
		User.Save();
		string hashed = new StringHash(HashType.SHA256, false).Hash(SaveKey);
		string stored = PlayerPrefs.GetString(hashed);
		// Dropping the last eight characters spoils the stored save. The forgotten user then loads
		// as a default one, with the initial coins and ftue set.
		PlayerPrefs.SetString(hashed, stored.Substring(0, stored.Length - 8));
		Game.ForgetUser();
		Assert.Equal(ApplicationGlobals.USER_INITIAL_COINS, User.Instance.coins);
		Assert.True(User.Instance.ftue);
	}

	[Fact]
	public void OlderSaveVersionWipesDialogueCostumesAndOrbs()
	{
		User user = User.Instance;
		user.AddCostume(Costume.Mime);
		user.orbStates["0_1"] = true;
		user.CreateDialogueState("Chapter 0", "Map");
		user.coins = 1234;
		User.Save();
		// Marking the save as version 3 makes the next load keep the coins but empty the costumes,
		// orb states and dialogue states, and it writes version 4 back.
		PlayerPrefs.SetInt(SaveKey + "_v", 3);
		Game.ForgetUser();
		user = User.Instance;
		Assert.Equal(1234, user.coins);
		Assert.Empty(user.costumes);
		Assert.Empty(user.orbStates);
		Assert.Empty(user.dialogueStates);
		Assert.Equal(4, PlayerPrefs.GetInt(SaveKey + "_v"));
	}
}
