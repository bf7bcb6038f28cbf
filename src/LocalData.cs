/*
 * A ScriptableObject singleton, loaded from Resources on first access to Instance, that builds the
 * game's content: chapters, cards, dialogue groups and rewards. Chapter JSON comes from the string
 * held by AWSManager when present, else from an encrypted cache in the persistent data path, else
 * from the bundled Data/Chapters resource; a server copy is encrypted and written to that cache.
 * The first element of the chapter JSON holds settings that overwrite ApplicationGlobals values
 * and drive the update check, and the rest are chapters. The static accessors all go through
 * Instance, and Reload rebuilds everything.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Jalvivo.Crypto;
using Malee.Hive;
using SimpleJSON;
using Amazon.S3;
using Amazon.S3.Util;
using Amazon.S3.Model;

[CreateAssetMenu]
public class LocalData : ScriptableObject
{
    /// <summary>
    /// Set by the first Instance access; after that Initialize runs again only through Reload.
    /// </summary>
    private static LocalData instance;

    [SerializeField]
    private ChapterMap[] chapterMaps;
    [SerializeField]
    private LevelCutscene[] levelCutscenes;

    [SerializeField]
    private Dictionary<int, RewardData> rewards;

    [NonSerialized]
    private Dictionary<int, Chapter> chapters;
    [NonSerialized]
    private Dictionary<string, Card> cards;

    [NonSerialized]
    private Chapter tutorialChapter;
    [NonSerialized]
    private Dictionary<string, DialogueGroup> dialogue;

    /// <summary>
    /// Readable note of where chapter data came from, followed by "- v" and the data version,
    /// rebuilt on each LoadChapters.
    /// </summary>
    public static string chapterDataResult;
    public static string chapterDataVersion;

    /// <summary>
    /// Created first in Initialize; the chapter cache methods rely on it.
    /// </summary>
    private Salt dataEncryption;

    public static LocalData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<LocalData>("LocalData");
                instance.Initialize();
            }

            return instance;
        }
    }

    public static ChapterMap[] ChapterMaps
    {
        get { return Instance.chapterMaps; }
    }
    
    public static LevelCutscene[] LevelCutscenes
    {
        get { return Instance.levelCutscenes; }
    }

    public static Dictionary<int, RewardData> Rewards
    {
        get { return Instance.rewards; }
    }

    public static Dictionary<int, Chapter> Chapters
    {
        get { return Instance.chapters; }
    }

    public static Dictionary<string, Card> Cards
    {
        get { return Instance.cards; }
    }

    public static Chapter TutorialChapter
    {
        get { return Instance.tutorialChapter; }
    }

    public static Dictionary<string, DialogueGroup> Dialogue
    {
        get { return Instance.dialogue; }
    }
    
    public static void Reload()
    {
        Instance.Initialize();
    }

    public static List<Chapter> GetAvailableChapters()
    {
        return Chapters.Values.Where(t => t.available).ToList();
    }

    public static Chapter GetChapter(int index)
    {
        // Any index not in the dictionary, negative included, falls back to the tutorial chapter,
        // which is null if the data held none.
        return Chapters.ContainsKey(index) ? Chapters[index] : TutorialChapter;
    }

    public static ChapterMap GetChapterMap(int index)
    {
        // Out-of-range indices return null instead of throwing.
        return index >= 0 && index < ChapterMaps.Length ? ChapterMaps[index] : null;
    }

    public static bool HasRewardByTreasure(int treasures)
    {
        return GetRewardByTreasure(treasures) != null;
    }
    
    public static bool HasRewardByChapter(int chapter)
    {
        return GetRewardByChapter(chapter) != null;
    }

    public static RewardData GetRewardByTreasure(int treasures)
    {
        // Only Exclusive rewards count; with several matches the first in dictionary enumeration
        // order wins.
        return Rewards.Values.FirstOrDefault(t => t.rewardType == RewardType.Exclusive && t.treasuresNeeded == treasures);
    }
    
    public static RewardData GetRewardByChapter(int chapter)
    {
        return Rewards.Values.FirstOrDefault(t => t.rewardType == RewardType.Exclusive && t.chapter == chapter);
    }

    public static LevelCutscene GetCutscene(Level level)
    {
        // Returns null unless both the level and its chapter pass the bool test; otherwise gives
        // the first cutscene matching both the chapter index and the level index, or null.
        if (level && level.chapter)
        {
            return LevelCutscenes.FirstOrDefault(t => t.chapter == level.chapter.index && t.level == level.index);
        }

        return null;
    }

    private void Initialize()
    {
        // Must run before chapters load, because reading and writing the chapter cache decrypts
        // and encrypts with it.
        dataEncryption = new Salt("CHAPTER_DATA_SALT_PLACEHOLDER");

        chapters = LoadChaptersFromServer();
        cards = LoadCards();
        dialogue = LoadDialogue();
        // Replaces whatever rewards were serialized on the asset.
        rewards = LoadRewards();
    }

    private Dictionary<string, DialogueGroup> LoadDialogue()
    {
        JSONNode json = LoadJson("Data/Dialogue");
        Dictionary<string, DialogueGroup> groupsDictionary = new Dictionary<string, DialogueGroup>();

        // Groups are keyed by their header node, and each member list keeps file order.
        Dictionary<JSONNode, List<JSONNode>> groups = new Dictionary<JSONNode, List<JSONNode>>();
        JSONNode currentNode = null;

        // sort dialogue into groups by name.
        for (int i = 0; i < json.Count; i++)
        {
            JSONNode node = json[i];

            // A node with a group key opens a new group, and later nodes join it until the next
            // header. Example: [G1, a, b, G2, c] gives G1 with a and b, and G2 with c; nodes
            // before the first header are dropped.
            if (node["group"] != null)
            {
                currentNode = node;
                groups[currentNode] = new List<JSONNode>();
            }
            else if (currentNode != null)
            {
                groups[currentNode].Add(node);
            }
        }

        // create dialogue groups.
        foreach (JSONNode node in groups.Keys)
        {
            DialogueGroup group = new DialogueGroup(node, groups[node]);
            // Groups sharing a name overwrite each other, leaving one.
            groupsDictionary[group.name] = group;
        }

        return groupsDictionary;
    }

    private Dictionary<string, Card> LoadCards()
    {
        // Sorted by the card string before insertion, so among duplicate card ids the one sorting
        // last is kept.
        List<JSONNode> nodes = LoadJsonArray("Data/Cards", (t1, t2) => t1["card"].Value.CompareTo(t2["card"].Value));
        Dictionary<string, Card> cards = new Dictionary<string, Card>();

        for (int i = 0; i < nodes.Count; i++)
        {
            Card card = new Card(nodes[i]);
            cards[card.cardId] = card;
        }

        return cards;
    }

    private Dictionary<int, RewardData> LoadRewards()
    {
        List<JSONNode> nodes = LoadJsonArray("Data/Rewards");
        Dictionary<int, RewardData> rewards = new Dictionary<int, RewardData>();

        for (int i = 0; i < nodes.Count; i++)
        {
            RewardData reward = new RewardData(nodes[i]);
            // A duplicate rewardId replaces the earlier entry.
            rewards[reward.rewardId] = reward;
        }

        return rewards;
    }

    private static JSONNode LoadJson(string path)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(path);

        if (!textAsset)
        {            
            // A missing resource throws rather than returning null, unlike
            // LoadJsonFromPersistentDataPath.
            throw new ArgumentException("Could not load json at path: " + path);
        }

        return JSON.Parse(textAsset.text);
    }

    private static JSONNode LoadJsonFromPersistentDataPath(string path)
    {
        if (File.Exists(path))
        {
            string json = File.ReadAllText(path);
            return JSON.Parse(json);
        }

        return null;
    }

    private static JSONNode LoadJsonFromString(string json)
    {
        return JSON.Parse(json);
    }

    private static List<JSONNode> LoadJsonArray(string path)
    {
        return LoadJsonArray(path, null);
    }

    private static List<JSONNode> LoadJsonArray(string path, Comparison<JSONNode> sort)
    {
        // A root that is not an array gives null rather than an empty list.
        JSONArray array = LoadJson(path).AsArray;

        if (array != null)
        {
            List<JSONNode> nodes = new List<JSONNode>(array.Childs);

            if (sort != null)
            {
                nodes.Sort(sort);
            }

            return nodes;
        }

        return null;
    }

    private Dictionary<int, Chapter> LoadChapters(string chaptersJson = "")
    {
        // A fresh node has Count 0, which later signals that no cached data was read.
        JSONNode json = new JSONNode();
        Dictionary<int, Chapter> chapters = new Dictionary<int, Chapter>();

        bool useDev = false;
        // Chooses between the dev and prod cache files for both writing and reading.
        if(User.Instance.loadChaptersFromDev)
        {
          useDev = true;
        }

        chapterDataResult = string.Empty;

        //loads chapters from the server and caches them locally
        if (chaptersJson != null && chaptersJson != string.Empty)
        {
            json = LoadJsonFromString(chaptersJson);

            if (useDev)
            {
                chapterDataResult += "Chapters loaded from server (dev)";
                // The cache receives the encrypted AWSManager string, which LoadChaptersFromServer
                // also passes in as chaptersJson.
                string encryptedJson = EncryptChapterJSON(AWSManager.instance.chaptersJson);
                File.WriteAllText(Application.persistentDataPath + "/ChaptersDev.txt", encryptedJson);
            }
            else
            {                
                chapterDataResult += "Chapters loaded from server (prod)";
                string encryptedJson = EncryptChapterJSON(AWSManager.instance.chaptersJson);
                File.WriteAllText(Application.persistentDataPath + "/Chapters.txt", encryptedJson);
            }
        }
        //checks if the chapter data has already been downloaded for this build
        else
        {
            string filePath = Application.persistentDataPath + "/Chapters.txt";
            if (useDev)
            {
                filePath = Application.persistentDataPath + "/ChaptersDev.txt";
            }

            if (File.Exists(filePath))
            {
                chaptersJson = File.ReadAllText(filePath);
                // A failed decrypt returns an empty string, so json stays empty and the bundled
                // resource is loaded below.
                chaptersJson = DecryptChapterJSON(chaptersJson);
                if(chaptersJson != string.Empty && chaptersJson != null)
                {
                    json = LoadJsonFromString(chaptersJson);
                }
                Debug.Log("file exists");
            }

            //Chapters loaded from Resources folder
            if (json.Count == 0)
            {
                json = LoadJson("Data/Chapters");
                chapterDataResult += "Chapters loaded from Resources Folder";
                Debug.Log("loading from resources");
            }
            //Chapters loaded from previously downloaded file
            else
            {
                if (useDev)
                {
                    chapterDataResult += "Chapters loaded from previously downloaded file (dev)";
                }
                else
                {                
                    chapterDataResult += "Chapters loaded from previously downloaded file (prod)";
                }
                Debug.Log("loading from previously downloaded");  
            }
        }

        // Starts at 1 because element 0 is the settings block read below; each later element is
        // one chapter array.
        for (int i = 1; i < json.Count; i++)
        {
            Chapter chapter = new Chapter(json[i].AsArray);

            // Tutorial chapters go to their own field, so several in the data leave the last one;
            // other chapters sharing an index also keep the last.
            if (!chapter.IsTutorial)
            {
                chapters[chapter.index] = chapter;
            }
            else
            {
                tutorialChapter = chapter;
            }
        }   

        JSONArray dataArray = json[0].AsArray;
        // Settings are the first object of the first array; both the store values and the update
        // check read from it.
        JSONNode dataNode = dataArray[0];
        SetApplicationGlobalsData(dataNode);
        CheckIfUpdateIsAvailable(dataNode);
        chapterDataResult += "- v" + (string)dataNode["levelDataVersion"];
        chapterDataVersion = (string)dataNode["levelDataVersion"];
        
        return chapters;
    }

    private void SetApplicationGlobalsData(JSONNode dataNode)
    {
        //set values from data file in to the game from a remote AWS bucket
        if (GetIntFromJSON(dataNode["storeOrbsPileQty"]) != -1)            
            ApplicationGlobals.ORB_PURCHASE_AMT_SMALL = GetIntFromJSON(dataNode["storeOrbsPileQty"]);            

        if (GetIntFromJSON(dataNode["storeOrbsBagQty"]) != -1)
            ApplicationGlobals.ORB_PURCHASE_AMT_MED = GetIntFromJSON(dataNode["storeOrbsBagQty"]);
            
        if (GetIntFromJSON(dataNode["storeOrbsChestQty"]) != -1)
            ApplicationGlobals.ORB_PURCHASE_AMT_LARGE = GetIntFromJSON(dataNode["storeOrbsChestQty"]);            

        if (GetIntFromJSON(dataNode["storeGold1Qty"]) != -1)            
            ApplicationGlobals.COIN_PURCHASE_AMT = GetIntFromJSON(dataNode["storeGold1Qty"]);            
        
        if (GetIntFromJSON(dataNode["storeGold1CostOrbs"]) != -1)            
            ApplicationGlobals.COIN_PURCHASE_ORB_COST = GetIntFromJSON(dataNode["storeGold1CostOrbs"]);            
        
        if (GetIntFromJSON(dataNode["storeCostumeMimeCostGold"]) != -1)            
            ApplicationGlobals.COSTUME_MIME_COST = GetIntFromJSON(dataNode["storeCostumeMimeCostGold"]);            
        
        if (GetIntFromJSON(dataNode["storeCostumeMocapCostGold"]) != -1)            
            ApplicationGlobals.COSTUME_MOCAP_COST = GetIntFromJSON(dataNode["storeCostumeMocapCostGold"]);            
        
        if (GetIntFromJSON(dataNode["storeCostumePirateCostGold"]) != -1)            
            ApplicationGlobals.COSTUME_PIRATE_COST = GetIntFromJSON(dataNode["storeCostumePirateCostGold"]);            
        
        if (GetIntFromJSON(dataNode["storeCostumeU2CostGold"]) != -1)            
            ApplicationGlobals.COSTUME_U2_COST = GetIntFromJSON(dataNode["storeCostumeU2CostGold"]);            
        
        if (GetIntFromJSON(dataNode["storeCostumeU3CostGold"]) != -1)            
            ApplicationGlobals.COSTUME_U3_COST = GetIntFromJSON(dataNode["storeCostumeU3CostGold"]);            
        
        if (GetIntFromJSON(dataNode["storeCostumeU4CostGold"]) != -1)            
            ApplicationGlobals.COSTUME_U4_COST = GetIntFromJSON(dataNode["storeCostumeU4CostGold"]);            
        
        if (GetIntFromJSON(dataNode["storeCostumeBigNateGold"]) != -1)            
            ApplicationGlobals.COSTUME_BIG_COST = GetIntFromJSON(dataNode["storeCostumeBigNateGold"]);            
        
        if (GetIntFromJSON(dataNode["lootCrateGoldRegularQty"]) != -1)
            ApplicationGlobals.LOOT_CRATE_GOLD_REGULAR_AMT = GetIntFromJSON(dataNode["lootCrateGoldRegularQty"]);

        if (GetIntFromJSON(dataNode["lootCrateGoldRichQty"]) != -1)            
            ApplicationGlobals.LOOT_CRATE_GOLD_RICH_AMT = GetIntFromJSON(dataNode["lootCrateGoldRichQty"]);            
        

        if (GetIntFromJSON(dataNode["lootCrateOrbsRegularQty"]) != -1)
            ApplicationGlobals.LOOT_CRATE_ORB_REGULAR_AMT = GetIntFromJSON(dataNode["lootCrateOrbsRegularQty"]);

        if (GetIntFromJSON(dataNode["lootCrateOrbsRichQty"]) != -1)            
            ApplicationGlobals.LOOT_CRATE_ORB_RICH_AMT = GetIntFromJSON(dataNode["lootCrateOrbsRichQty"]);            
        
        if (GetIntFromJSON(dataNode["lootCrateU4RelicsQty"]) != -1)
            ApplicationGlobals.LOOT_CRATE_RELICS_REGULAR_AMT = GetIntFromJSON(dataNode["lootCrateU4RelicsQty"]);

        if (GetIntFromJSON(dataNode["lootCrateU4RelicsQtySmall"]) != -1)
            ApplicationGlobals.LOOT_CRATE_RELICS_SMALL_AMT = GetIntFromJSON(dataNode["lootCrateU4RelicsQtySmall"]);

        if (GetIntFromJSON(dataNode["costToRushLootPer20Min"]) != -1)            
            ApplicationGlobals.COST_TO_RUSH_PER_20_MIN = GetIntFromJSON(dataNode["costToRushLootPer20Min"]);            
    }

    private void CheckIfUpdateIsAvailable(JSONNode dataNode)
    {
        string updateVersion = string.Empty;//loads the version from the data file that the player needs to upgrade to from the app store
        if (dataNode["androidVersionUpdateReminder"] != (string.Empty) && dataNode["androidVersionUpdateReminder"] != null)
        {
            updateVersion = dataNode["androidVersionUpdateReminder"];
        }

        // Both versions must split into exactly three parts, or the flag keeps its previous value;
        // an empty update string splits into one part and is skipped.
        string[] updateSplit = updateVersion.Split('.');
        string[] currentSplit = ApplicationGlobals.APP_VERSION.Split('.');
        List<int> lstUpdate = new List<int>();
        List<int> lstCurrent = new List<int>();

        //compare the app version with the version given in the data file
        if (updateSplit.Length == 3 && currentSplit.Length == 3)
        {
            for (int i = 0; i < 3; i++)
            {
                int updateInt = -1;
                int currentInt = -1;
                // On a failed parse TryParse stores 0, not the -1 set above, so a non-numeric part
                // compares as 0.
                int.TryParse(updateSplit[i], out updateInt);
                int.TryParse(currentSplit[i], out currentInt);
                lstUpdate.Add(updateInt);
                lstCurrent.Add(currentInt);
            }

            bool completed = false;
            // Compares part by part and stops at the first difference. Example: current 1.3.9
            // against update 1.4.0 ties on 1, then 3 < 4 sets the flag true. Equal versions leave
            // the flag unchanged.
            for (int i = 0; i < 3 && !completed; i++)
            {
                if (lstCurrent[i] < lstUpdate[i])
                {
                    ApplicationGlobals.isUpdateAvailable = true;
                    completed = true;
                }
                else if (lstCurrent[i] > lstUpdate[i])
                {
                    ApplicationGlobals.isUpdateAvailable = false;
                    completed = true;
                }
                //if the numbers are the same, keep checking
            }
        }

        if (ApplicationGlobals.isUpdateAvailable)
            Debug.Log("Update is required");
        else
            Debug.Log("No update is required");
    }

    /// <summary>
    /// Returns -1 for a null node or text that is not an integer, which SetApplicationGlobalsData
    /// treats as absent.
    /// </summary>
    private int GetIntFromJSON(JSONNode node)
    {
        if (node != null)
        {
            int temp = 0;
            if (int.TryParse(node, out temp))
            {
                return temp;
            }
        }
        return -1;
    }

    private Dictionary<int, Chapter> LoadChaptersFromServer()
    {
        Dictionary<int, Chapter> chapters = new Dictionary<int, Chapter>();

        // Server data is used only when AWSManager exists and holds a non-empty string; otherwise
        // LoadChapters reads the cache or the bundled resource.
        if (AWSManager.instance && AWSManager.instance.chaptersJson != null && AWSManager.instance.chaptersJson != string.Empty)
        {
            chapters = LoadChapters(AWSManager.instance.chaptersJson);
        }
        else
        {
            chapters = LoadChapters();
        }
        return chapters;
    }

    private string DecryptChapterJSON(string encrypted)
    {
        // Any exception from Decrypt is logged and becomes an empty string, which LoadChapters
        // treats as no cached data.
        try
        {
            return dataEncryption.Decrypt(encrypted);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Chapter JSON has been hacked! "+e.Message);
            return string.Empty;
        }
    }

    private string EncryptChapterJSON(string value)
    {
        return dataEncryption.Encrypt(value);
    }
}
