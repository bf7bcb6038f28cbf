using UnityEngine;
using System;
using System.Collections.Generic;

public class AnalyticsManager : MonoBehaviour
{
	//this is where the hook into other specific analytics could be

    private bool _initialized = false;

	private GoogleAnalyticsV4 _googleAnalytics;
	
	private DateTime firstLoad;
	private DateTime lastLoad;
	
	private int userOrbCount;
	private int userMomentCount;
	private int userKeyCount;
	private int userPuzzleCount;
	
	private bool enableAnalytics = true;

    public bool initialized
    {
        get { return _initialized; }
    }

    // Use this for initialization
    public void Initialize()
    {
        // SetProperties runs at most once, because it sets _initialized even when analytics are
        // disabled. Every logging method needs _googleAnalytics, which is only assigned there, so
        // Initialize must be called before any Log call.
        if (!_initialized)
        {
            SetProperties();
        }
    }
	
	//Called at the start of each maps intro scene
	public void LogScreen(string screenName)
	{
		if(enableAnalytics)
		{		
			// Only the Splash screen carries the chapter data version. Every other screen name is
			// sent as a plain screen view.
			if(screenName == "Splash")
			{
				// Replace removes every "0." in the version, so "0.12" is sent as "12" in custom
				// metric 3.
				string lastDigit = LocalData.chapterDataVersion;
				lastDigit = lastDigit.Replace("0.", string.Empty);
				
				AppViewHitBuilder builder = new AppViewHitBuilder()
					.SetScreenName(screenName)
						.SetCustomMetric(3, lastDigit);
				
				_googleAnalytics.LogScreen(builder);
			}
			else
			{
				_googleAnalytics.LogScreen(screenName);
			}
		}
	}
	
	//Called by GameplayManager on complete, includes information about how long it took to complete
	public void LogPuzzleCompleteScreen(string screenName, bool gotKey, bool gotMoment, int numMoves, int numAttempts, bool underPar)
	{
		if(enableAnalytics)
		{
			AppViewHitBuilder builder = new AppViewHitBuilder();
			
			builder.SetScreenName(screenName);
			
			// The counters go up before they are written, so each dimension holds the running
			// total including this puzzle. For example, if 4 keys are saved and this puzzle earns
			// one, dimension 3 is "5".
			userPuzzleCount++;
			builder.SetCustomDimension(2, userPuzzleCount.ToString());
		
			// Dimensions 3 and 4 are only set when a key or moment was earned. Metrics 4 and 5 are
			// always sent as "0" or "1".
			if(gotKey)
			{
				userKeyCount++;
				builder.SetCustomDimension(3, userKeyCount.ToString());
				builder.SetCustomMetric(4, "1");
			}
			else
			{
				builder.SetCustomMetric(4, "0");
			}
			
			if(underPar)
			{
				builder.SetCustomMetric(5, "1");
			}
			else
			{
				builder.SetCustomMetric(5, "0");
			}
			
			if(gotMoment)
			{
				userMomentCount++;
				builder.SetCustomDimension(4, userMomentCount.ToString());
			}
						
			builder.SetCustomMetric(1, numAttempts.ToString());
			builder.SetCustomMetric(2, numMoves.ToString());
			
			_googleAnalytics.LogScreen(builder);
		}
	}

	//Called by GameplayManager when a player exits a level abandoning the puzzle
	public void LogPuzzleAbandonScreen(string screenName, int numAttempts)
	{
		if(enableAnalytics)
		{
			AppViewHitBuilder builder = new AppViewHitBuilder();
			
			builder.SetScreenName(screenName);
			builder.SetCustomMetric(1, numAttempts.ToString());
			
			_googleAnalytics.LogScreen(builder);
		}
	}
	
	//Called the first time a player launches the UC4 Companion App
	public void LogFTUEBegin()
	{
		if(enableAnalytics)
		{
			EventHitBuilder builder = new EventHitBuilder();
			
			builder.SetEventCategory("Milestones");
			builder.SetEventAction("FTUE Begins");
			
			// This marks the player as "Free" and "No Connection" at first launch. LogPSNConnect
			// later sends dimension 5 as "Connected".
			builder.SetCustomDimension(1, "Free");
			builder.SetCustomDimension(5, "No Connection");
			
			_googleAnalytics.LogEvent(builder);
		}
	}
	
	//This is called when a player has completed the FTUE on their first playthrough
	public void LogFTUEComplete()
	{
		if(enableAnalytics)
		{
			EventHitBuilder builder = new EventHitBuilder();
			
			builder.SetEventCategory("Milestones");
			builder.SetEventAction("FTUE Complete");
			
			_googleAnalytics.LogEvent(builder);
		}
	}

	//This is called when the next map is unlocked for play
	public void LogMapUnlocked(string mapIndex)
	{
		if(enableAnalytics)
		{
			EventHitBuilder builder = new EventHitBuilder();
			
			builder.SetEventCategory("Milestones");
			builder.SetEventAction("Map Unlocked - " + mapIndex);
			
			_googleAnalytics.LogEvent(builder);
		}
	}
	
	//This is called when a player completes all the puzzles on the selected map
	public void LogMapCompleted(string mapIndex)
	{
		if(enableAnalytics)
		{
			EventHitBuilder builder = new EventHitBuilder();
			
			builder.SetEventCategory("Milestones");
			builder.SetEventAction("Map Complete - " + mapIndex);
			
			_googleAnalytics.LogEvent(builder);
		}
	}
	
	//This is called when a player is connected to PSN
	public void LogPSNConnect()
	{
		if(enableAnalytics)
		{
			AppViewHitBuilder builder = new AppViewHitBuilder()
				.SetScreenName("PSN Connected")
					.SetCustomDimension(5, "Connected");
					
			_googleAnalytics.LogScreen(builder);
		}
	}
	
	//Logged when the music is toggled in settings
	public void LogMusicSetting(bool musicOn)
	{
		if(musicOn == true)
			LogScreen("Setting Changed - Music Off");
		else
			LogScreen("Setting Changed - Music On");
	}
	
	//Logged when the sound is toggled in settings
	public void LogSoundSetting(bool soundOn)
	{
		if(soundOn == true)
			LogScreen("Setting Changed - Sound Off");
		else
			LogScreen("Setting Changed - Sound On");
	}

	//Called when the player claims a Sully Reward via scanning a code
	public void LogSullyReward(string rewardName, bool isU4Unlock = true)
	{
		if(enableAnalytics)
		{
			// The claim screen is always logged. The unlock event is sent only when isU4Unlock is
			// false.
			LogScreen("Sully Reward Claimed - " + rewardName);
			
			if(!isU4Unlock)
			{
				EventHitBuilder builder = new EventHitBuilder();
				
				builder.SetEventCategory("Sully Rewards");
				builder.SetEventAction("Sully Reward Unlocked - " + rewardName);
				builder.SetEventLabel("Unlocked via - Sully Rewards");
				
				_googleAnalytics.LogEvent(builder);
			}
		}
	}
	
	//This is logged when a Sully Rewards drop unlocks the reward
	public void LogUncharted4RewardUnlockedSullyDrop(string rewardName)
	{
		if(enableAnalytics)
		{
			EventHitBuilder builder = new EventHitBuilder();
				
			builder.SetEventCategory("PS4-U4");
			builder.SetEventAction("Uncharted 4 Reward Unlocked - " + rewardName);
			builder.SetEventLabel("Unlocked via - Sully Rewards");
				
			_googleAnalytics.LogEvent(builder);
		}
	}
	
	//This is logged when the player has the U4 Progression unlock the reward
	public void LogUncharted4RewardUnlock(string rewardID)
	{
		if(enableAnalytics)
		{
			// This logs a screen view and an event for the same unlock, each with its own naming.
			LogScreen("Uncharted 4 Reward Unlocked - " + rewardID);
						
			EventHitBuilder builder = new EventHitBuilder();
			
			builder.SetEventCategory("PS4-U4");
			builder.SetEventAction("Uncharted 4 Reward Unlocked - " + rewardID);
			builder.SetEventLabel("Unlocked via - Progression");

            UnityEngine.Debug.Log("Uncharted 4 Reward Unlocked - " + rewardID);
            _googleAnalytics.LogEvent(builder);
		}
	}
	
	//This is logged when the player redeems the Uncharted 4 Rewards in the My Reward panel
	public void LogUncharted4Reward(string rewardID)
	{
		if(enableAnalytics)
		{
			LogScreen("Uncharted 4 Reward Claimed - " + rewardID);
			
			EventHitBuilder builder = new EventHitBuilder();
				
			builder.SetEventCategory("PS4-U4");
			builder.SetEventAction("Uncharted 4 Reward Redeemed - " + rewardID);
			
			_googleAnalytics.LogEvent(builder);
		}
	}

	//Called when a player views a Treasure Moment from the Gameplay Result panel
	public void LogMomentView(string momentName)
	{
		if(enableAnalytics)
		{
			LogScreen("Moment Viewed - " + momentName);
		}
	}
	
	//Called after a successful purchase in the menu store
	public void LogMainStorePurchase(string itemSKU, string revenue, double tax, double shipping, string category)
	{
		if(enableAnalytics)
		{
			LogScreen("Store Purchase - " + itemSKU);
		
			EventHitBuilder builder = new EventHitBuilder();
			
			builder.SetEventCategory("Purchase");
			builder.SetEventAction("Purchased - " + itemSKU);
			builder.SetEventLabel("Purchased via - Menu Store");
			
			//Different tracking for IAP then in-game transactions
			if(ParseTransactionPrice(revenue) != 0)
			{
				builder.SetCustomDimension(1, "Paid");
				builder.SetCustomDimension(6, "Hard Currency");

				// In the paid branch, "Treasure Map" is the only SKU tagged non-consumable.
				if(itemSKU != "Treasure Map")
				{
					builder.SetCustomDimension(7, "Consumable");
				}
				else
				{
					builder.SetCustomDimension(7, "Non-Consumable");
				}
			
				// The transaction and its single item (quantity 1) share one generated ID so the
				// two hits are linked.
				String transactionID = GetUniqueID();
				_googleAnalytics.LogTransaction(transactionID, "Menu Store", ParseTransactionPrice(revenue), tax, shipping);
				_googleAnalytics.LogItem(transactionID, itemSKU, itemSKU, category, ParseTransactionPrice(revenue), 1);
			}
			else //If this is an item purchase with local currency
			{
				// In the soft-currency branch, "7500 Coins" is the only SKU tagged consumable.
				if(itemSKU == "7500 Coins")
				{
					builder.SetCustomDimension(6, "Soft currency - Orbs");
					builder.SetCustomDimension(7, "Consumable");
				}
				else
				{
					builder.SetCustomDimension(6, "Soft currency - Coins");
					builder.SetCustomDimension(7, "Non-Consumable");
				}
			}
			
			_googleAnalytics.LogEvent(builder);	
		}
	}
	
	//Called after a successful purchase in the orb only store
	public void LogOrbStorePurchase(string itemSKU, string revenue, double tax, double shipping, string category)
	{
		if(enableAnalytics)
		{
			LogScreen("Store Purchase - " + itemSKU);
			
			EventHitBuilder builder = new EventHitBuilder();
			
			builder.SetEventCategory("Purchase");
			builder.SetEventAction("Purchased - " + itemSKU);
			builder.SetEventLabel("Purchased via - Orb Only Store");
			
			// Unlike the menu store, a zero-price purchase here sets no currency dimensions. Only
			// the event is sent.
			if(ParseTransactionPrice(revenue) != 0)
			{
				builder.SetCustomDimension(1, "Paid");
				builder.SetCustomDimension(6, "Hard Currency");
				builder.SetCustomDimension(7, "Consumable");
			
				String transactionID = GetUniqueID();
				_googleAnalytics.LogTransaction(transactionID, "Orb Only Store", ParseTransactionPrice(revenue), tax, shipping);
				_googleAnalytics.LogItem(transactionID, itemSKU, itemSKU, category, ParseTransactionPrice(revenue), 1);
			}
			
			_googleAnalytics.LogEvent(builder);
		}
	}
	
	//This will log the purchase of a map page in the MapSelect scene
	public void LogMapPiecePurchase(int mapID, int levelIndex)
	{
		if(enableAnalytics)
		{
			// The event action uses both the map and level numbers, but the screen name uses the
			// level index alone.
			string mapLevelIndex = "Map " + mapID + " Level " + levelIndex;
			
			LogScreen("Store Purchase - " + levelIndex);
			
			EventHitBuilder builder = new EventHitBuilder();
			
			builder.SetEventCategory("Purchase");
			builder.SetEventAction("Purchased - " + mapLevelIndex);
			builder.SetEventLabel("Purchased via - MapSelect");
			
			builder.SetCustomDimension(6, "Soft currency - Coins");
			builder.SetCustomDimension(7, "Non-Consumable");

			_googleAnalytics.LogEvent(builder);
		}
	}
	
	//This will log the chest being open from the SullyRewards scene
	public void LogChestPurchase()
	{
		if(enableAnalytics)
		{
			// The screen hit is built here but sent just before the event, so the two hits go out
			// in that order.
			AppViewHitBuilder screenBuilder = new AppViewHitBuilder();
			screenBuilder.SetScreenName("Purchase - Unlocked Chest");
		
			EventHitBuilder builder = new EventHitBuilder();
			
			builder.SetEventCategory("Purchase");
			builder.SetEventAction("Purchased - Unlocked Chest");
			builder.SetEventLabel("Purchased via - SullyRewards");
			
			builder.SetCustomDimension(6, "Soft currency - Keys");
			builder.SetCustomDimension(7, "Consumable");
		
			_googleAnalytics.LogScreen(screenBuilder);
			_googleAnalytics.LogEvent(builder);
		}
	}
	
	//This will log the open new current chest being clicked from the SullyRewards scene
	public void LogRushPurchase(int cost)
	{
		if(enableAnalytics)
		{
			// The rush cost is part of both the screen name and the event action, so every cost
			// shows up as its own entry.
			AppViewHitBuilder screenBuilder = new AppViewHitBuilder();
			screenBuilder.SetScreenName("Purchase - Early Chest - Rush Cost " + cost.ToString());
		
			EventHitBuilder builder = new EventHitBuilder();
			
			builder.SetEventCategory("Purchase");
			builder.SetEventAction("Purchased - Early Chest - Rush Cost " + cost.ToString());
			builder.SetEventLabel("Purchased via - SullyRewards");
			
			builder.SetCustomDimension(6, "Soft currency - Coins");
			builder.SetCustomDimension(7, "Consumable");
		
			_googleAnalytics.LogScreen(screenBuilder);
			_googleAnalytics.LogEvent(builder);
		}
	}

	//This will log the play of a puzzle from GameplayManager
	public void LogPuzzlePlay(int mapId, int puzzleId)
	{
		if(enableAnalytics)
		{
			string puzzleIndex = string.Empty;
			
			// IDs below 10 get a leading zero so the screen names line up, for example 7 becomes
			// "07" and 12 stays "12". The same padding is used in every puzzle method below.
			if(puzzleId < 10)
			{
				puzzleIndex = "0";
			}
			
			puzzleIndex += puzzleId.ToString();
		
			LogScreen("Puzzle Play - Map " + mapId + " - Puzzle " + puzzleIndex);
		}
	}

	/// <summary>
	/// This sends directly to the tracker rather than through LogScreen. The map number comes from
	/// the level's chapter index.
	/// </summary>
	public void LogPuzzleOrbCollect(Level level)
	{
		if(enableAnalytics)
		{
			int puzzleId = level.index;
			int mapId = level.chapter.index;
			string puzzleIndex = string.Empty;

			if(puzzleId < 10)
			{
				puzzleIndex = "0";
			}

			puzzleIndex += puzzleId.ToString();

			_googleAnalytics.LogScreen("Puzzle Orb Collect - Map " + mapId + " - Puzzle " + puzzleIndex);
		}
	}

	//This will log the complete of a puzzle from GameplayManager
	public void LogPuzzleComplete(int mapId, int puzzleId, bool collectedKey, bool collectedMoment, int numMoves, int numAttemps, bool underPar)
	{
		if(enableAnalytics)
		{
			string puzzleIndex = string.Empty;
			
			if(puzzleId < 10)
			{
				puzzleIndex = "0";
			}
			
			puzzleIndex += puzzleId.ToString();
		
			LogPuzzleCompleteScreen("Puzzle Complete - Map " + mapId + " - Puzzle " + puzzleIndex, collectedKey, collectedMoment, numMoves, numAttemps, underPar);
			
			// The attempt count kept on User is reset once the puzzle ends. TrackPuzzleRestart is
			// where it goes up.
			User.Instance.puzzleAttempts = 0;
		}
	}

	//This is logged when a player attempts to exit a puzzle from GameplayManager
	public void LogPuzzleAbandon(int mapId, int puzzleId, int numAttemps)
	{
		if(enableAnalytics)
		{
			string puzzleIndex = string.Empty;
			
			if(puzzleId < 10)
			{
				puzzleIndex = "0";
			}

			puzzleIndex += puzzleId.ToString();
		
			LogPuzzleAbandonScreen("Puzzle Abandon - Map " + mapId + " - Puzzle " + puzzleIndex, numAttemps);
			
			// An abandon also ends the puzzle, so the attempt count is reset here too.
			User.Instance.puzzleAttempts = 0;
		}
	}

	//Called by GameplayManager if the player believes they died and the revive is disabled
	public void LogPuzzleDeath(int mapID, int puzzleID)
	{
		if(enableAnalytics)
		{
			string puzzleIndex = string.Empty;
			
			if(puzzleID < 10)
			{
				puzzleIndex = "0";
			}
			
			puzzleIndex += puzzleID.ToString();
			
			LogScreen("Puzzle Death No Revive Option - Map " + mapID + " - Puzzle " + puzzleIndex);
		}
	}

	//Called by RestartButton script, this is to track possible frustration areas
	public void TrackPuzzleRestart(int mapID, int puzzleID)
	{
		if(enableAnalytics)
		{
            // A mapID of -1 or lower skips both the hit and the attempt increment.
            if (mapID > -1) //this should prevent the "stray" attempts that happen on Splash, GameIntro, and etc. from being tracked.
            {
                string puzzleIndex = string.Empty;

                if (puzzleID < 10)
                    puzzleIndex = "0";

                puzzleIndex += puzzleID.ToString();

                LogScreen("Puzzle Restart - Map " + mapID + " - Puzzle " + puzzleIndex);

                // The attempt counter only goes up for restarts inside a map, which keeps it in
                // step with the mapID check above.
                User.Instance.puzzleAttempts++;
            }
		}
	}
	
	//Called at the start of each MapSelect scene
	public void LogPuzzleSelectScreen()
	{
		if(enableAnalytics)
		{
			LogScreen("Puzzle Select Screen - " + User.Instance.chapterSelected);
		}
	}
	
	//Called when the pause button is clicked from within gameplay
	public void LogPuzzlePauseScreen(int mapID, int puzzleID)
	{
		if(enableAnalytics)
		{
			string puzzleIndex = string.Empty;
			
			if(puzzleID < 10)
			{
				puzzleIndex = "0";
			}
			
			puzzleIndex += puzzleID.ToString();
				
			LogScreen("Puzzle Pause - Map " + mapID + " - Puzzle " + puzzleIndex);
		}
	}
	
	//Called when the revive panel is opened
	public void LogPuzzleReviveDecision(int mapID, int puzzleID)
	{
		if(enableAnalytics)
		{
			string puzzleIndex = string.Empty;
			
			if(puzzleID < 10)
			{
				puzzleIndex = "0";
			}
			
			puzzleIndex += puzzleID.ToString();
				
			LogScreen("Puzzle Revive Decision - Map " + mapID + " - Puzzle " + puzzleIndex);
		}
	}
	
	//Called when the party member is purchased on the revive panel
	public void LogPuzzleRevivePurchase(int mapID, int puzzleID)
	{
		if(enableAnalytics)
		{
			string puzzleIndex = string.Empty;
			
			if(puzzleID < 10)
			{
				puzzleIndex = "0";
			}
			
			puzzleIndex += puzzleID.ToString();
				
			LogScreen("Puzzle Revive Purchase - Map " + mapID + " - Puzzle " + puzzleIndex);
		}
	}
	
	//Called when the exit button is pressed when the revive panel is opened
	public void LogPuzzleReviveDecline(int mapID, int puzzleID)
	{
		if(enableAnalytics)
		{
			string puzzleIndex = string.Empty;
			
			if(puzzleID < 10)
			{
				puzzleIndex = "0";
			}
					
			puzzleIndex += puzzleID.ToString();
					
			LogScreen("Puzzle Revive Decline - Map " + mapID + " - Puzzle " + puzzleIndex);
		}
	}
	
	//Called when the cheat buy button is pressed when revive panel is opened
	public void LogPuzzleCheatStore(int mapID, int puzzleID)
	{
		if(enableAnalytics)
		{
			string puzzleIndex = string.Empty;
			
			if(puzzleID < 10)
			{
				puzzleIndex = "0";
			}
			
			puzzleIndex += puzzleID.ToString();
				
			LogScreen("Puzzle Revive Cheat Store - Map " + mapID + " - Puzzle " + puzzleIndex);
		}
	}
	
	//Called when the cheat panel is exited, this is to determine if an in-app purchase occurred or not
	public void LogPuzzleCheatStoreExit(int mapID, int puzzleID, int purchase = 0)
	{
		if(enableAnalytics)
		{
			string puzzleIndex = string.Empty;
			
			if(puzzleID < 10)
			{
				puzzleIndex = "0";
			}
			
			puzzleIndex += puzzleID.ToString();
			
			// Any value other than 1 or 2, including the default 0, is logged as an exit with no
			// purchase.
			switch(purchase)
			{
				default:
					LogScreen("Puzzle Revive Cheat Store Exit No Purchase - Map " + mapID + " - Puzzle " + puzzleIndex);
					break;
				case 1:
					LogScreen("Puzzle Revive Cheat Reveal Purchase - Map " + mapID + " - Puzzle " + puzzleIndex);
					break;
				case 2:
					LogScreen("Puzzle Revive Cheat Easy Mode Purchase - Map " + mapID + " - Puzzle " + puzzleIndex);
					break;
			}
		}
	}
	
	//Logged when a new costume is selected in the Alt Costumes panel
	public void LogCostumeSelect(string skinID)
	{
		if(enableAnalytics)
		{
			LogScreen("Skin Selected - " + skinID);
		}
	}
	
	private void SetProperties()
	{
		
	    // GoogleAnalyticsV4 must sit on the same GameObject as this component, or the hit calls
	    // below will have no tracker.
	    _googleAnalytics = gameObject.GetComponent<GoogleAnalyticsV4>();
		
		if(enableAnalytics)
		{	
			_googleAnalytics.StartSession();
			
			// The counters start from the totals in the saved chapter states, so the running
			// counts sent in LogPuzzleCompleteScreen carry on across sessions instead of
			// restarting at zero.
			userOrbCount = GetUserOrbsCount();
			userKeyCount = GetUserKeyCount();
			userMomentCount = GetUserMomentCount();
			userPuzzleCount = GetUserPuzzleCount();
			
			//For first loading FTUE calls
			if(User.Instance.ftue == true)
			{
				LogFTUEBegin();
			}
		}
		
		_initialized = true;
    }
	
	//Used by the store purchase function to allow for actual money spent to work properly with Google Analytics project
	private double ParseTransactionPrice(string price)
	{
		// Only a string that contains "." is parsed. "$4.99" becomes 4.99, while "5" or "Free"
		// returns 0. A string that fails to parse also returns 0, and callers treat 0 as a
		// soft-currency purchase.
		string localPrice = price;

		if(localPrice.Contains(".") == true)
		{
			// The dollar sign is removed because double.TryParse would reject it.
			localPrice = localPrice.Replace("$", string.Empty);
			
			double transactionPrice;
            bool success = double.TryParse(localPrice, out transactionPrice);

            if (success == false)
            {
                return 0;
            }
			
			return transactionPrice;
		}
		else
		{
			return 0;
		}
	}
	
	//Counts number of Treasure Moments collected, returns value
	private int GetUserMomentCount()
	{
		int momentCount = 0;
		
		//For each save data value in the chapterStates dictionary
		foreach( KeyValuePair<int, ChapterState> entry in User.Instance.chapterStates )
        {
			ChapterState c = entry.Value;
			momentCount += c.TreasuresCollected;
		}
		return momentCount;
	}
	
	//Counts the number of Keys collected, returns value
	private int GetUserKeyCount()
	{
		int keyCount = 0;
		
		//For each save data value in the chapterStates dictionary
		foreach( KeyValuePair<int, ChapterState> entry in User.Instance.chapterStates)
        {
			ChapterState c = entry.Value;
			keyCount += c.KeysEarned;
		}
		return keyCount;
	}
	
	//Counts the number of Orbs collected, returns value
	private int GetUserOrbsCount()
	{
		int orbCount = 0;
		
		//For each save data value in the chapterStates dictionary
		foreach( KeyValuePair<int, ChapterState> entry in User.Instance.chapterStates )
        {
			ChapterState c = entry.Value;
			orbCount += c.OrbsCollected;
		}
		return orbCount;
	}
	
	//Counts the number of Puzzles Completed, returns value
	private int GetUserPuzzleCount()
	{
		int puzzleCount = 0;
		
		//For each save data value in the chapterStates dictionary
		foreach( KeyValuePair<int, ChapterState> entry in User.Instance.chapterStates )
        {
			ChapterState c = entry.Value;
			puzzleCount += c.CompletedLevels;
		}
		return puzzleCount;
	}
	
	//Generates a unique transactionID for Google Analytics
	public static String GetUniqueID()
	{
		System.Random num = new System.Random();
		// The timestamp counts seconds from 1970-01-01 08:00 UTC, not from midnight.
		DateTime date1 = new System.DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
		Double timestamp = (DateTime.UtcNow - date1).TotalSeconds;
		
		//Build a random ID by using the data collected from the different variables
		string genLanguage = Language.settings.defaultLangCode;
		string genPlatform = Application.platform.ToString();
		// Convert.ToInt32 rounds the seconds to the nearest whole number before they are written
		// as uppercase hex. For example, 255.4 seconds becomes "FF".
		string genTimeStamp = string.Format("{0:X}", Convert.ToInt32(timestamp));
		string genTimeDecimal = string.Format("{0:X}", Convert.ToInt64(Time.time * 1000000));
		// Next(1000000000) returns a value from 0 to 999,999,999, written in hex.
		string genRandomNum = string.Format("{0:X}", num.Next(1000000000));
			
		// The ID has the form language-platform-hexTime-hexFrameTime-hexRandom, with the parts
		// joined by "-".
		return genLanguage + "-" + genPlatform + "-" + genTimeStamp + "-" + genTimeDecimal + "-" + genRandomNum;
	}
}
