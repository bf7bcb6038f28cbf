/*
 * Holds one player's saved progress: currencies, flags, unlocked costumes, and per-card, chapter,
 * dialogue, reward, reward-timer and orb state dictionaries. The static constructor sets up
 * SecurePrefs crypto and a SerializedPrefs wrapper whose callbacks read, write and delete the
 * serialized User under the key "UnchartedUser". Instance returns prefs.Load(), and Save writes
 * the data back through the same wrapper. GameComplete is the main path: it fetches or creates the
 * chapter state, creates or updates the level state, and credits keys, coins and treasures. Some
 * mutators call Save themselves, but GameComplete, AddCostume and the Create methods do not, so
 * callers must save afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalvivo;
using Jalvivo.Crypto;
using Jalvivo.Serializer;
using FullSerializer;

public class User
{
    /// <summary>
    /// Coins credited when a level's treasure is recorded for the first time. With the more-coins
    /// costume, RoundToInt(100 * 0.25f) adds 25 more, so the total is 125.
    /// </summary>
    public const int TREASURE_COIN_BOOST = 100;

    // Secure State Preferences
    static SerializedPrefs<User> prefs;

    // All collectable items are to be stored here
    public int keys;
    public int coins;
    public int orbs;
    public int lastChapterPlayed;
    public int chapterSelected;
    public int treasures;
    public bool ftue;
    public bool hasRegisteredForNotifcations;
    public bool hasTreasureMap;
    public Costume costume;
    public int totalDrops;
    public int totalDropsOpened;
    public bool loadChaptersFromDev;
    public bool hasUnlockedFirstCrate;

    public Dictionary<string, CardState> cardStates;
    public Dictionary<int, ChapterState> chapterStates;
    public Dictionary<string, DialogueState> dialogueStates;
    public Dictionary<int, RewardState> rewardStates;
    public Dictionary<int, RewardTimerState> rewardTimerStates;
    public Dictionary<string, bool> orbStates;

    public List<Costume> costumes;

    // Attempts for puzzles
    public int puzzleAttempts = 0;

    /// <summary>
    /// The gameState property is marked fsIgnore, so it is not written to the saved data. The
    /// constructor gives each new User an empty GameState.
    /// </summary>
    [fsIgnore]
    public GameState gameState { get; private set; }

    /// <summary>
    /// The constructor is private. Within this class it is only called by GetDefaultData.
    /// </summary>
    User()
    {
        gameState = new GameState();
    }

    // Static Constructor
    static User()
    {
        // Initialize Crypto Objects
        SecurePrefs.cryptographer = new Salt("SALT_PLACEHOLDER");
        // SecurePrefs gets a SHA256 string hasher, set before the prefs wrapper below is built.
        SecurePrefs.stringHash = new StringHash(HashType.SHA256, false);

        // Setup our Secure State Preferences
        prefs = new SerializedPrefs<User>("UnchartedUser", 4,
            new Func<User>(GetDefaultData),
            new Func<User, User>(UpdateDefaultData),
            new SerializedPrefs<User>.LoadCallback(OnLoad),
            new SerializedPrefs<User>.SaveCallback(OnSave),
            new SerializedPrefs<User>.ClearCallback(OnClear)
        );
        // The error state is reset to Success once the wrapper is constructed.
        prefs.errors = SerializedErrors.Success;
    }

    public static User Instance
    {
        // Every access to Instance goes through prefs.Load().
        get { return prefs.Load(); }
    }

    // Saves User State
    public static void Save()
    {
        prefs.Save();
    }

    // DIALOGUES

    public DialogueState GetDialogueState(DialogueData dialogue)
    {
        return GetDialogueState(dialogue.group.name, dialogue.id);
    }

    public DialogueState GetDialogueState(string group, string id)
    {
        // The key is group and id joined with no separator; for example, group "intro" and id "3"
        // give "intro3". CreateDialogueState builds keys the same way.
        return dialogueStates.ContainsKey(group + id) ? dialogueStates[group + id] : null;
    }

    public bool HasDialogueState(DialogueData dialogue)
    {
        return HasDialogueState(dialogue.group.name, dialogue.id);
    }

    public bool HasDialogueState(string group, string id)
    {
        return dialogueStates.ContainsKey(group + id);
    }

    public DialogueState CreateDialogueState(DialogueData dialogue)
    {
        return CreateDialogueState(dialogue.group.name, dialogue.id);
    }

    public DialogueState CreateDialogueState(string group, string id)
    {
        DialogueState dialogueState = new DialogueState(group, id);
        // Assigning through the indexer replaces any state already stored under this key.
        dialogueStates[group + id] = dialogueState;
        return dialogueState;
    }

    // CARDS

    public bool HasCardState(Card card)
    {
        return GetCardState(card) != null;
    }

    public CardState GetCardState(Card card)
    {
        // The Unity object bool check gives null for a missing or destroyed Card.
        return card ? GetCardState(card.cardId) : null;
    }

    public CardState GetCardState(string cardId)
    {
        return cardStates.ContainsKey(cardId) ? cardStates[cardId] : null;
    }

    public int GetCardStateCount(Card card)
    {
        // Returns 0 when the card has no state.
        return HasCardState(card) ? GetCardState(card).count : 0;
    }

    // COSTUMES
    public int GetCostumeCount()
    {
        // A null costume list counts as zero costumes.
        return costumes != null ? costumes.Count : 0;
    }

    public Costume? GetCostume(int index)
    {
        // A null list or an out-of-range index returns null instead of throwing.
        if (costumes != null && index >= 0 && index < costumes.Count)
            return costumes[index];
        return null;
    }

    public bool AddCostume(Costume costume)
    {
        // A costume already in the list is rejected and the method returns false. Nothing is saved
        // here.
        if (!costumes.Contains(costume))
        {
            costumes.Add(costume);
            return true;
        }

        return false;
    }

    public void SetCostume(Costume value)
    {
        costume = value;
        // Unlike AddCostume, SetCostume saves immediately.
        Save();
    }

    // CHAPTERS

    public ChapterState GetChapterState(Chapter chapter)
    {
        return chapter ? GetChapterState(chapter.index) : null;
    }

    public ChapterState GetChapterState(int index)
    {
        ChapterState chapterState;

        // A missing chapter state is created and stored, so this overload never returns null.
        // Reading a chapter therefore adds an entry to the dictionary.
        if (!chapterStates.TryGetValue(index, out chapterState))
        {
            chapterState = CreateChapterState(index);
        }

        return chapterState;
    }

    public ChapterState CreateChapterState(Chapter chapter)
    {
        return chapter ? CreateChapterState(chapter.index) : null;
    }

    public ChapterState CreateChapterState(int index)
    {
        var chapterState = new ChapterState(index);
        chapterStates[index] = chapterState;
        return chapterState;
    }

    public void ClearChapterStates()
    {
        chapterStates.Clear();
    }

    // LEVELS

    public bool HasLevelState(Level level)
    {
        // This relies on GetChapterState creating a chapter state when one is missing, so the
        // inner call always has an object to query.
        return level ? GetChapterState(level.chapter).HasLevelState(level.index) : false;
    }

    public LevelState GetLevelState(Level level)
    {
        return level ? GetChapterState(level.chapter).GetLevelState(level.index) : null;
    }

    // MAP PIECES

    public bool IsMapPieceUnlocked(MapPiece? mapPiece)
    {
        // A null MapPiece counts as not unlocked.
        return mapPiece != null ? IsMapPieceUnlocked(mapPiece.Value.chapter, mapPiece.Value.index) : false;
    }

    public bool IsMapPieceUnlocked(int chapter, int piece)
    {
        return GetChapterState(chapter).HasMapPiece(piece);
    }

    // CARDS

    public float GetCardCollectionPercentage()
    {
        // InverseLerp clamps the result to 0..1; for example, 30 owned of 120 cards gives 0.25. If
        // no cards exist, a equals b and the result is 0.
        return Mathf.InverseLerp(0f, LocalData.Cards.Count, cardStates.Count);
    }

    // WORLDS

    public World? GetLastWorldPlayed()
    {
        Level level = GetLastLevelPlayed();
        // A null or destroyed Level maps to a null World.
        return level ? level.world : (World?)null;
    }

    // LEVELS

    public Level GetLastLevelPlayed()
    {
        // GetDefaultData sets lastChapterPlayed to -1, so this call can create a chapter state for
        // index -1. A negative lastLevelPlayed returns null.
        ChapterState chapterState = GetChapterState(lastChapterPlayed);
        return chapterState.lastLevelPlayed >= 0 ? LocalData.GetChapter(chapterState).GetLevel(chapterState.lastLevelPlayed) : null;
    }

    public void GameStart(Level level)
    {
        gameState.level = level;
    }

    public void GameQuit()
    {
        gameState.Clear();
    }

    public LevelState GameComplete(Level level, int moves, Player player)
    {
        ChapterState chapterState = GetChapterState(level.chapter);
        LevelState levelState;

        int movesPerfect = level.perfectMoves;
        bool hasUnlockedNewCostume = false;
        // The more-moves costume raises the perfect threshold by 2; for example, with perfectMoves
        // 10, finishing in 12 moves still counts as perfect.
        if (CostumesManager.IsCostumeMoreMoves())
        {
            movesPerfect += 2;
        }

        // if level has not been seen before
        if (!chapterState.HasLevelState(level))
        {
            // set the default level stats
            LevelState.Stat stats = LevelState.Stat.Complete;

            // if we achieved the perfect moves bonus life, add it
            if (moves <= movesPerfect)
                stats |= LevelState.Stat.Key;

            // if found the treasure, add it
            if (player.hasCollectedTreasure)
            {
                stats |= LevelState.Stat.Treasure;
                // Treasure coins are granted here only on a first completion. A replay that finds
                // the treasure uses the else branch below.
                coins += TREASURE_COIN_BOOST;            //NOTE: Only add Treasure Coins for First Time Puzzle Complete!

                if (CostumesManager.IsCostumeMoreCoins())	//NOTE:  Add 25% of Treasure Coins to Treasure Coins
                {
                    coins += Mathf.RoundToInt(TREASURE_COIN_BOOST * 0.25f);
                }
            }

            // if the level has a map piece, check if piece already collected and set stats accordingly
			if (level.HasMapPiece)
			{
				// The map piece may belong to a different chapter, so that chapter's state is
				// fetched separately. The MapPiece flag is set only on the completion that
				// actually unlocks the piece.
				ChapterState mapChapterState = GetChapterState(level.mapPiece.chapter);
				if (!mapChapterState.HasMapPiece(level.mapPiece))
				{
					stats |= LevelState.Stat.MapPiece;
					mapChapterState.UnlockMapPiece(level.mapPiece);
				}
			}

            // create level state
            levelState = chapterState.CreateLevelState(level, stats);

            // add the keys
            keys += (levelState.isPerfect && !level.chapter.IsTutorial) ? 1 : 0;

            // add the coins
            coins += !level.chapter.IsTutorial ? level.coins : 0;

            // add the treasures
            treasures += player.hasCollectedTreasure ? 1 : 0;

            // On a first completion, a costume unlock is reported only for a perfect, non-tutorial
            // level.
            if (levelState.isPerfect && !level.chapter.IsTutorial)
                hasUnlockedNewCostume = true;

            // The bonus is 25% of level.coins; for example, 40 coins give RoundToInt(10f) = 10
            // more.
            if (CostumesManager.IsCostumeMoreCoins())	//NOTE:  Add an additional 25% coins.
            {
                coins += Mathf.RoundToInt(level.coins * 0.25f);
            }

        }
        else
        {
            // get the level state
            levelState = chapterState.GetLevelState(level);

            // if the level has the treasure and was not collected, add it
            if (!levelState.treasure && player.hasCollectedTreasure)
            {
                // Each new flag is added to both stats and changes, so changes holds the flags
                // this replay newly earned.
                levelState.stats |= LevelState.Stat.Treasure;
                levelState.changes |= LevelState.Stat.Treasure;

                treasures++;
                coins += TREASURE_COIN_BOOST;

                if (CostumesManager.IsCostumeMoreCoins())	//NOTE: Only Add Coins for First Time Treasure.
                {
                    coins += Mathf.RoundToInt(TREASURE_COIN_BOOST * 0.25f);
                }
            }

            // if the level is not a perfect and moves are enough, bonus life
            if (!levelState.isPerfect && moves <= movesPerfect)
            {
                // A replay that first meets the perfect threshold earns the key and counts as a
                // costume unlock.
                levelState.stats |= LevelState.Stat.Key;
                levelState.changes |= LevelState.Stat.Key;

                keys++;
                hasUnlockedNewCostume = true;
            }
        }

        // set the last level accessed
        chapterState.lastLevelPlayed = level.index;

        // This is logged on every completion. The last argument recomputes perfection using the
        // costume-adjusted threshold.
        ApplicationManager.instance.analyticsManager.LogPuzzleComplete(level.chapter.index, level.index, hasUnlockedNewCostume, player.hasCollectedTreasure, moves, puzzleAttempts, moves <= movesPerfect);

        return levelState;
    }

    public RewardState GetRewardState(int rewardId)
    {
        return rewardStates.ContainsKey(rewardId) ? rewardStates[rewardId] : null;
    }

    public RewardTimerState GetRewardTimerState(int slot)
    {
        // Data can arrive without this dictionary, so it is created on demand.
        if (rewardTimerStates == null)
        {
            rewardTimerStates = new Dictionary<int, RewardTimerState>();
        }

        if (!rewardTimerStates.ContainsKey(slot))
        {
            rewardTimerStates.Add(slot, new RewardTimerState());
            // Saves only when a new slot entry is added.
            Save();
        }

        return rewardTimerStates[slot];
    }

    public bool GetOrbState(Level level)
    {
        string orbStateKey = GetOrbStateID(level);
        // A level with no recorded orb reads as false.
        return orbStates.ContainsKey(orbStateKey) ? orbStates[orbStateKey] : false;
    }

    public void CollectOrb(Level level)
    {
        // The key has the form "chapterIndex_levelIndex"; for example, chapter 2, level 5 gives
        // "2_5". AddOrbs runs on every call, even if this orb was already recorded.
        orbStates[GetOrbStateID(level)] = true;
        if (!ApplicationGlobals.isLevelEditor) // logging of orb pickups changed to be tracked over multiple puzzles per chapter
        {
            ApplicationManager.instance.analyticsManager.LogPuzzleOrbCollect(level);
        }
        AddOrbs(1);
    }

    public string GetOrbStateID(Level level)
    {
        return level.chapter.index + "_" + level.index;
    }

    // Currency
    public bool UseOrbs(int value)
    {
        // When the balance is too low, nothing changes and the method returns false. A successful
        // spend saves immediately.
        if (orbs >= value)
        {
            orbs -= value;
            Save();
            return true;
        }

        return false;
    }

    public bool UseCoins(int value)
    {
        if (coins >= value)
        {
            coins -= value;
            Save();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Saves on every call. CollectOrb relies on this to persist the orb flag it just set.
    /// </summary>
    public void AddOrbs(int value)
    {
        orbs += value;
        Save();
    }

    public void CompleteFTUE()
    {
        // A true ftue value means the first-time flow is pending; clearing it marks that flow as
        // finished.
        this.ftue = false;
        ApplicationManager.instance.analyticsManager.LogFTUEComplete();
        User.Save ();
    }

    // SECURE PREFS IMPLEMENTATION

    static void OnClear(string key)
    {
        // Deletes the stored key and flushes SecurePrefs.
        SecurePrefs.DeleteKey(key);
        SecurePrefs.Save();
    }

    static void OnSave(string key, string serializedData)
    {
        // Stores the serialized User string under the key and flushes it.
        SecurePrefs.SetString(key, serializedData);
        SecurePrefs.Save();
    }

    static string OnLoad(string key)
    {
        // A missing key returns an empty string.
        return SecurePrefs.GetString(key, string.Empty);
    }

    /// <summary>
    /// Starting data for a new player: every dictionary and the costume list are empty, and the
    /// starting coins come from ApplicationGlobals.
    /// </summary>
    static User GetDefaultData()
    {
        User user = new User();
        user.ftue = true;
        // -1 means no chapter has been played yet; GetLastLevelPlayed reads this value.
        user.lastChapterPlayed = -1;
        user.chapterSelected = 0;
        user.costume = Costume.Nate;
        user.cardStates = new Dictionary<string, CardState>();
        user.rewardStates = new Dictionary<int, RewardState>();
        user.chapterStates = new Dictionary<int, ChapterState>();
        user.dialogueStates = new Dictionary<string, DialogueState>();
        user.rewardTimerStates = new Dictionary<int, RewardTimerState>();
        user.orbStates = new Dictionary<string, bool>();
        user.costumes = new List<Costume>();

        user.coins = ApplicationGlobals.USER_INITIAL_COINS;
        user.orbs = 0;
        return user;
    }

    /// <summary>
    /// Passed to SerializedPrefs as the update function. It replaces dialogueStates, costumes and
    /// orbStates with empty collections, dropping whatever they held. All other fields are returned
    /// unchanged.
    /// </summary>
    static User UpdateDefaultData(User data)
    {
        data.dialogueStates = new Dictionary<string, DialogueState>();
        data.costumes = new List<Costume>();
        data.orbStates = new Dictionary<string, bool>();
        return data;
    }
}
