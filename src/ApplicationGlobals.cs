using UnityEngine;

/// <summary>
/// Global settings kept as mutable static fields rather than constants, so any script can change
/// them while the game runs.
/// </summary>
public static class ApplicationGlobals {
    public static bool isUpdateAvailable = false;


    public static string APP_VERSION = "1.2.2";



    public static bool ENABLE_DEBUG = false;

    /// <summary>
    /// An alpha of 76 is about 30% opacity (76 / 255 ≈ 0.30), so buttons stay see-through. The down
    /// state is the same alpha in black.
    /// </summary>
    public static Color32 COLOR_UI_BUTTON_UP = new Color32(47, 40, 38, 76);
    public static Color32 COLOR_UI_BUTTON_DOWN = new Color32(0, 0, 0, 76);

    public static Color32 COLOR_UI_YELLOW_LIGHT = new Color32(205, 186, 144, 255);
    public static Color32 COLOR_UI_YELLOW_BRIGHT = new Color32(255, 187, 0, 255);
    public static Color32 COLOR_UI_GREEN = new Color32(52, 129, 54, 255);
    public static Color32 COLOR_UI_GREY = new Color32(79, 79, 79, 255); // #4f4f4f
    public static Color32 COLOR_UI_RED = new Color32(129, 52, 52, 255);
    public static Color32 COLOR_UI_RED_ERROR = new Color32(209, 46, 44, 255); // #d12e2c
    public static Color32 COLOR_UI_BROWN_LIGHT = new Color32(130, 98, 79, 255);
    public static Color32 COLOR_UI_BROWN = new Color32(47, 40, 38, 255);
    public static Color32 COLOR_UI_BROWN_DARK = new Color32(63, 53, 52, 255);
    public static Color32 COLOR_UI_DARK_RED = new Color32(143, 38, 40, 255);

    /// <summary>
    /// Hex strings kept by hand beside the Color32 values. Changing one does not update the other.
    /// </summary>
    public static string COLOR_UI_YELLOW_LIGHT_HEX = "#CDBA90FF";
    public static string COLOR_UI_YELLOW_BRIGHT_HEX = "#FFBB00FF";
    public static string COLOR_UI_GREEN_HEX = "#3E8E2AFF";
    public static string COLOR_UI_GREY_HEX = "#4F4F4FFF";
    public static string COLOR_UI_RED_HEX = "#813434FF";
    public static string COLOR_UI_RED_ERROR_HEX = "CE2E2CFF";
    public static string COLOR_UI_BROWN_LIGHT_HEX = "#82624FFF";
    public static string COLOR_UI_BROWN_HEX = "#2F2826FF";
    public static string COLOR_UI_BROWN_DARK_HEX = "#3F3534FF";

    public static Color32 COLOR_UI_CARD_BRONZE = new Color32(163, 106, 97, 255);
    public static Color32 COLOR_UI_CARD_SILVER = new Color32(137, 137, 127, 255);
    public static Color32 COLOR_UI_CARD_GOLD = new Color32(187, 151, 67, 255);
    public static Color32 COLOR_UI_CARD_COMMON = new Color32(255, 238, 214, 255);
    public static Color32 COLOR_UI_CARD_LEGEND = new Color32(197, 186, 142, 255); // #C5BA8E

    public static string COLOR_UI_CARD_BRONZE_HEX = "#A36A61FF";
    public static string COLOR_UI_CARD_SILVER_HEX = "#898989FF";
    public static string COLOR_UI_CARD_GOLD_HEX = "#BB9743FF";
    public static string COLOR_UI_CARD_COMMON_HEX = "#FFEED6FF";
    public static string COLOR_UI_CARD_LEGEND_HEX = "#C5BA8EFF";

    public static int USER_INITIAL_COINS = 1000;

    /// <summary>
    /// Prices in coins, taken from the USER_INITIAL_COINS balance above. With 1000 coins, a player
    /// can afford 250 reveals at 2 each before buying more.
    /// </summary>
    public static int HINT_REVEAL_COST = 2;
    public static int HINT_RESOLVE_COST = 4;
    
    /// <summary>
    /// A global check to keep the coming soon alerts from showing for now.
    /// </summary>
    public static bool STORE_SHOW_COMING_SOON = false;

    public static int ORB_PURCHASE_AMT_SMALL = 20; 
    public static int ORB_PURCHASE_AMT_MED = 50; 
    public static int ORB_PURCHASE_AMT_LARGE = 150;

    public static int COIN_PURCHASE_AMT = 7500; 
    /// <summary>
    /// Goes with COIN_PURCHASE_AMT: one exchange gives 7500 coins for 10 orbs.
    /// </summary>
    public static int COIN_PURCHASE_ORB_COST = 10;

    public static int COSTUME_CLASSY_COST = 2500;
    public static int COSTUME_MIME_COST = 5000;
    public static int COSTUME_MOCAP_COST = 10000;
    public static int COSTUME_PIRATE_COST = 15000;
    public static int COSTUME_ARMORED_COST = 15000;

    public static int COSTUME_U2_COST = 1000;
    public static int COSTUME_U3_COST = 2000;
    public static int COSTUME_U4_COST = 3000;
    public static int COSTUME_BIG_COST = 7500;


    /// <summary>
    /// These ids have to match the product ids registered in each app store exactly. Otherwise the
    /// purchase lookup finds no product.
    /// </summary>
    public static string IAP_ID_ORB_SMALL = "com.meltanor.u4.orbpile";
    public static string IAP_ID_ORB_MED = "com.meltanor.u4.orbbag";
    public static string IAP_ID_ORB_LARGE = "com.meltanor.u4.orbchest";
    public static string IAP_ID_TREASURE_MAP = "com.meltanor.u4.treasuremap";

    public static int LOOT_CRATE_GOLD_REGULAR_AMT = 200;
    public static int LOOT_CRATE_GOLD_RICH_AMT = 600;

    public static int LOOT_CRATE_ORB_REGULAR_AMT = 1;
    public static int LOOT_CRATE_ORB_RICH_AMT = 5;

    public static int LOOT_CRATE_RELICS_REGULAR_AMT = 250;
    public static int LOOT_CRATE_RELICS_SMALL_AMT = 125;


    public static int COST_TO_RUSH_PER_20_MIN = 50;

    /// <summary>
    /// Define the use of the Internal Purchase System for production or to test canned purchase processes.
    /// If 'true' is used, the canned system will be invoked.
    /// If 'false' is used, the actual IAP process is triggered calling each native version of the OS.
    /// </summary>
    public static bool useIAPSystem = true;
    

    /// <summary>
    /// The safe PSN server id to use when not developing. 0 = Beta , 1 = Production
    /// </summary>
    public static int psnServerToUse = 1;


    /// <summary>
    /// Create links to each store front for app. These are used in the native plugins to open the corresponding
    /// online store URL. 
    /// </summary>
    public static string itunesStoreURL = "https://itunes.apple.com/us/app/uncharted-fortune-hunter/id1104415942?ls=1&mt=8";
    public static string androidStoreURL = "https://play.google.com/store/apps/details?id=com.meltanor.U4";

    /// <summary>
    /// If false, no excessive level editor script compoenents will be added to the level world.
    /// Should be set to 'false' by default for coding and final releases. When its true, it slows down the
    /// development process. 
    /// </summary>
    public static bool isLevelEditor = false;
    public static bool debugLevel = false;

    /// <summary>
    /// None is the first enum value. Leaving it here means no start scene is forced.
    /// </summary>
    public static SceneType initialScene = SceneType.None;
    public static World levelEditorWorld = World.Madagascar;

    /// <summary>
    /// The enum numbers follow declaration order, starting with None = 0. Adding new values at the
    /// end keeps the numbers already in use.
    /// </summary>
    public enum SceneType {None, Main, PuzzleLevel, Puzzle, Card, PuzzleDemo, LevelEditor, BlackMarket, Start, Title = Main };

    /// <summary>
    /// For the application, defines the first main screen to load if none has been defined. This is
    /// mainly for testing or development.
    /// </summary>
    public static System.Type initialMainScreen = typeof(HomeScreen);
}
