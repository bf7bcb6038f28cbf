/*
 * Builds and runs the main store screen, which has a row of three orb packs, a treasure map and a
 * coin chest paid for in orbs, and a list of costumes bought with coins. OnShow fills _data with
 * one entry per offer and calls CreateItems, which spawns pooled UI items from that data and
 * stacks them down the scroll content by lowering a running Y value. OnHide hands every item back
 * through RemoveItems. Store events (products found, purchases restored) rebuild the whole list
 * through Refresh, and a treasure-map purchase only locks that item. The index fields tie three
 * things together: positions in _data, positions in _items or _costumeItems, and the cases in
 * LogItemPurchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


/// <summary>
/// Store upgrade screen
/// </summary>
public class StoreUpgradeScreen : BaseScreen
{
    [Header("IDs")]
    private int orbItem00Index = 0;
    /// <summary>
    /// Positions 0 to 2 are the orb packs, which share one row; 3 is the treasure map and 4 the
    /// coin chest, and both are full-width rows.
    /// </summary>
    private int orbItem01Index = 1;
    private int orbItem02Index = 2;
    private int treasureMapIndex = 3;
    private int coinsIndex = 4;

    /// <summary>
    /// Used as the first costume position, so from here on CreateItems spawns costume rows. It has
    /// the same value as u2CostumeIndex, so Classy and U2 share position 5 in _data and in
    /// LogItemPurchase.
    /// </summary>
    private int costumeClassyIndex = 5;
    private int u2CostumeIndex = 5;
    private int u3CostumeIndex = 6;
    private int u4CostumeIndex = 7;
    /// <summary>
    /// Positions 5 to 12 follow the order of the _data.Add calls for costumes, not the order of
    /// _costumeTypes.
    /// </summary>
    private int bigCostumeIndex = 8;
    private int costumeMimeIndex = 9;
    private int costumeMocapIndex = 10;
    private int costumePirateIndex = 11;
    private int costumeArmoredIndex = 12;

    [Header("Data")]
    public RectTransform scrollView;
    public RectTransform content;
    private List<StoreUpgradeData> _data;
    private ScrollRect _scrollRect;
    /// <summary>
    /// Passed to each StoreUpgradeItem on Initialize. A new value set through SetMoveDirection only
    /// takes effect on the next CreateItems.
    /// </summary>
    int _moveDirection = 1;
    private List<StoreUpgradeItem> _items;
    /// <summary>
    /// Holds costume rows in creation order: U2, U3, U4, Big, Mime, Mocap, Pirate, Armored. The
    /// purchase handlers use fixed positions 0 to 7 in this list that depend on that order.
    /// </summary>
    private List<StoreCostumeItem> _costumeItems;
    private List<Costume> _costumeTypes;
    /// <summary>
    /// The equip button of each costume row. Every costume row gets the whole list, so it can work
    /// with the buttons of the other rows.
    /// </summary>
    private List<StoreCostumeButton> _costumeButtons;
    public Image orbsBackground;
    public Image seperator1;
    public Image seperator2;
    bool showComingSoon;
    public RectTransform comingSoonItem;
    public Text orbHeader;
    public Text equipmentHeader; // "Equipment"
    public Text costumeHeader; // "Costume":
    /// <summary>
    /// Horizontal offset of the left and right orb columns from the centre. The three orb items sit
    /// at x = -460, 0 and +460 on the same Y.
    /// </summary>
    float verticalItemXSpacing = 460f;
    public LabelButton restorePurchasesButton;
    public void SetMoveDirection (int newDirection)
    {
        _moveDirection = newDirection;
    }

	public void DisableScreenInput ()
	{
		// Only the StoreUpgradeItem rows are disabled here; costume rows keep their input. The
		// null check covers calls made before the first CreateItems.
		if (_items != null)
		{
			foreach (StoreUpgradeItem item in _items)
			{
				item.DisableInput ();
			}
		}
	}
	
	protected override void OnInitialize ()
	{
        _scrollRect = scrollView.GetComponent<ScrollRect>();

        // Has to run before the first OnShow, because CreateItems reads _costumeTypes by index for
        // every costume row.
        InitializeCostumeTypes();

        showComingSoon = ApplicationGlobals.STORE_SHOW_COMING_SOON;
        if (!showComingSoon)
        {
            // When the flag is off, the item stays hidden and CreateItems neither positions it nor
            // reparents it.
            comingSoonItem.Hide();
        }

        ScaleScrollView();
	}
    
	protected override void OnShow ()
	{
        // Items are built before the store is asked for products, so the first layout shows
        // whatever prices GetLocalizedPrice returns at that moment. OnIAPProductsFound then
        // rebuilds the list once products arrive.
        CreateItems();

		ApplicationManager.instance.ui.header.SetHeader (HeaderType.Coins | HeaderType.Orbs | HeaderType.Settings);
        ApplicationManager.instance.analyticsManager.LogScreen("Store - Menu Store");
        // Every += in OnShow has a matching -= in OnHide. If either side changes alone, handlers
        // will stack or a hidden screen will keep rebuilding.
        IAPManager.Instance.OnProductsFound += OnIAPProductsFound;
        IAPManager.Instance.OnPurchasesRestored += OnPurchasesRestored;

        IAPManager.Instance.OnTreasureMapPurchased += OnTreasureMapBought;
        
        // Subscribed before this call, so a products-found event raised from inside GetProducts
        // still reaches Refresh.
        IAPManager.Instance.GetProducts ();
        restorePurchasesButton.OnButtonClick += OnRestorePurchasesButtonClick;
    }

    protected override void OnHide ()
    {
        // Sets the scroll back to the top, so the next OnShow starts at the orb row.
        _scrollRect.verticalNormalizedPosition = 1f;

        this.RemoveItems ();
        ApplicationManager.instance.ui.footer.SetVisible (true);
        IAPManager.Instance.OnProductsFound -= OnIAPProductsFound;
        IAPManager.Instance.OnPurchasesRestored -= OnPurchasesRestored;
        
        IAPManager.Instance.OnTreasureMapPurchased -= OnTreasureMapBought;
        restorePurchasesButton.OnButtonClick -= OnRestorePurchasesButtonClick;

    }

    void ScaleScrollView ()
    {
        // Set scroll view to fill full screen
        Vector2 sizeDelta = scrollView.sizeDelta;
        // The height is worked out from the view's anchored Y before SetY moves it. For example, a
        // device height of 1920 and an anchored Y of -100 give 1920 - 100 - 250 = 1570.
        sizeDelta.y = Device.height + scrollView.anchoredPosition.y - 250f;
        scrollView.sizeDelta = sizeDelta;

        scrollView.SetY(-210f);


        Vector2 verticalScrollBarSizeDelta = _scrollRect.verticalScrollbar.GetComponent<RectTransform>().sizeDelta;
        // The scrollbar is kept 82 units shorter than the view. For the 1570 example above, that
        // is 1488.
        verticalScrollBarSizeDelta.y = sizeDelta.y-82f;
        _scrollRect.verticalScrollbar.GetComponent<RectTransform>().sizeDelta = verticalScrollBarSizeDelta;
    }

    // Orb items are laid out in three columns.
    void CreateItems ()
    {
        // Fresh lists are made on every call. Callers must run RemoveItems first, or the items
        // still on screen are no longer tracked and never go back to the pool.
        _items = new List<StoreUpgradeItem>();
        _costumeItems = new List<StoreCostumeItem>();
        _costumeButtons = new List<StoreCostumeButton>();
        _data = new List<StoreUpgradeData>();
        // Each entry is (name, description, price text, a small integer, list position, currency
        // kind, click handler). For the orb packs and the map, the price text is a store price;
        // for the coin chest it is a fixed "10" orbs; for costumes it is the coin cost.
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_20orbs_name"), ApplicationGlobals.ORB_PURCHASE_AMT_SMALL.ToString(), IAPManager.Instance.GetLocalizedPrice(ApplicationGlobals.IAP_ID_ORB_SMALL), 0, orbItem00Index, StoreUpgradeData.StoreItemType.Price, OnPurchaseOrbs20ButtonClick));
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_50orbs_name"), ApplicationGlobals.ORB_PURCHASE_AMT_MED.ToString(), IAPManager.Instance.GetLocalizedPrice(ApplicationGlobals.IAP_ID_ORB_MED), 1, orbItem01Index, StoreUpgradeData.StoreItemType.Price, OnPurchaseOrbs50ButtonClick));
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_150orbs_name"), ApplicationGlobals.ORB_PURCHASE_AMT_LARGE.ToString(), IAPManager.Instance.GetLocalizedPrice(ApplicationGlobals.IAP_ID_ORB_LARGE), 2, orbItem02Index, StoreUpgradeData.StoreItemType.Price, OnPurchaseOrbs150ButtonClick));
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_map_name"), Lingo.localization.Get("store_item_map_description"), IAPManager.Instance.GetLocalizedPrice (ApplicationGlobals.IAP_ID_TREASURE_MAP), 0, treasureMapIndex, StoreUpgradeData.StoreItemType.Price, OnPurchaseTreasureMap));
        // The price text "10" has to match the orbCost literal in OnPurchaseCoins7500ButtonClick,
        // because what is shown and what is charged are set separately.
        _data.Add(new StoreUpgradeData(ApplicationGlobals.COIN_PURCHASE_AMT.ToString() + " " + Lingo.localization.Get("store_item_chest_name"), Lingo.localization.Get("store_item_chest_description"), "10", 1, coinsIndex, StoreUpgradeData.StoreItemType.Orbs, OnPurchaseCoins7500ButtonClick));

        // For costumes, the fourth argument matches positions in _costumeTypes. Big passes 6,
        // which is Costume.NateConcept, the costume that OnPurchaseBig grants.
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_U2Costume_title"), Lingo.localization.Get("store_item_U2Costume_description"), ApplicationGlobals.COSTUME_U2_COST.ToString(), 0, u2CostumeIndex, StoreUpgradeData.StoreItemType.Gold, OnPurchaseU2));
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_U3Costume_title"), Lingo.localization.Get("store_item_U3Costume_description"), ApplicationGlobals.COSTUME_U3_COST.ToString(), 1, u3CostumeIndex, StoreUpgradeData.StoreItemType.Gold, OnPurchaseU3));
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_U4Costume_title"), Lingo.localization.Get("store_item_U4Costume_description"), ApplicationGlobals.COSTUME_U4_COST.ToString(), 2, u4CostumeIndex, StoreUpgradeData.StoreItemType.Gold, OnPurchaseU4));
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_big_name"), Lingo.localization.Get("store_item_big_description"), ApplicationGlobals.COSTUME_BIG_COST.ToString(), 6, bigCostumeIndex, StoreUpgradeData.StoreItemType.Gold, OnPurchaseBig));
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_mime_name"), Lingo.localization.Get("store_item_mime_description"), ApplicationGlobals.COSTUME_MIME_COST.ToString(), 3, costumeMimeIndex, StoreUpgradeData.StoreItemType.Gold, OnPurchaseMime));
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_mocap_name"), Lingo.localization.Get("store_item_mocap_description"), ApplicationGlobals.COSTUME_MOCAP_COST.ToString(), 4, costumeMocapIndex, StoreUpgradeData.StoreItemType.Gold, OnPurchaseMocap));
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_pirate_name"), Lingo.localization.Get("store_item_pirate_description"), ApplicationGlobals.COSTUME_PIRATE_COST.ToString(), 5, costumePirateIndex, StoreUpgradeData.StoreItemType.Gold, OnPurchasePirate));
        _data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_armor_name"), Lingo.localization.Get("store_item_armor_description"), ApplicationGlobals.COSTUME_ARMORED_COST.ToString(), 7, costumeArmoredIndex, StoreUpgradeData.StoreItemType.Gold, OnPurchaseArmored));

        orbHeader.rectTransform.localPosition = Vector3.zero;
        // Y decreases downward: the orb header sits at -80 and the orb row at -160. Each section
        // then subtracts its own height plus padding.
        float itemsY = -80;
        orbHeader.rectTransform.anchoredPosition = new Vector2(0, itemsY);

        itemsY -= 80;

        int counter = 0;

        foreach (StoreUpgradeData itemData in _data)
        {
            // The costume branch relies on _data listing every costume entry after all non-costume
            // entries.
            if (counter >= costumeClassyIndex)
            {

                if (counter == costumeClassyIndex)
                {
                    // When the costume block opens: drop 50, place separator2, drop by the
                    // separator height plus 70 (measured from seperator1), then place the costume
                    // header and drop 50 more before the first costume row.
                    itemsY -= 50; // extra padding
                                  // Seperator
                    seperator2.rectTransform.localPosition = Vector3.zero;

                    seperator2.rectTransform.anchoredPosition = new Vector2(0, itemsY);

                    seperator2.rectTransform.SetParent(content);

                    // nudge down before we create the costume options header.
                    itemsY -= Mathf.Round(seperator1.rectTransform.GetHeight() + 70);

                    costumeHeader.rectTransform.localPosition = Vector3.zero;

                    costumeHeader.rectTransform.anchoredPosition = new Vector2(0, itemsY);
                    itemsY -= 50;

                    costumeHeader.rectTransform.SetParent(content);
                }
                StoreCostumeItem costumeItem = MainManager.instance.pool.Spawn("Store Costume Item").GetComponent<StoreCostumeItem>();

                costumeItem.name = "Store Costume Item";
            
                costumeItem.rectTransform.SetParent(content);

                costumeItem.rectTransform.localScale = new Vector3(1, 1, 1);

                costumeItem.rectTransform.localPosition = Vector3.zero;

                costumeItem.rectTransform.anchoredPosition = new Vector2(0, itemsY);
               
                // Each costume row moves Y down by its rounded height plus 20. For example, a
                // 180-unit row lowers itemsY by 200.
                itemsY -= Mathf.Round(costumeItem.rectTransform.GetHeight() + 20);

                // Picks the costume shown in this row by the entry's small integer, not by the
                // row's position. An integer outside 0 to 7 would throw here.
                costumeItem.Initialize(itemData, _costumeTypes[itemData.imgNum]);
                costumeItem.Show();
                _costumeItems.Add(costumeItem);
                _costumeButtons.Add(costumeItem.equipButton);
                costumeItem.rectTransform.SetHeight(costumeItem.rectTransform.sizeDelta.y);

            } 
            else
            {

                StoreUpgradeItem storeItem;
                // Positions 3 and 4 use the full-width prefab. Positions 0 to 2 use the vertical
                // prefab laid out in columns.
                if (counter >= treasureMapIndex)
                {
                    storeItem = MainManager.instance.pool.Spawn("Store Upgrade Item").GetComponent<StoreUpgradeItem>();
                    if (counter == treasureMapIndex)
                    {
                        // When the equipment block opens: drop 90, place separator1, drop by its
                        // height plus 70, place the equipment header and drop 50. The map row then
                        // goes below it.
                        itemsY -= 90; // extra padding

                        // Seperator
                        seperator1.rectTransform.localPosition = Vector3.zero;

                        seperator1.rectTransform.anchoredPosition = new Vector2(0, itemsY);

                        seperator1.rectTransform.SetParent(content);

                        // nudge down before we create the equipment header.
                        itemsY -= Mathf.Round(seperator1.rectTransform.GetHeight() + 70);

                        equipmentHeader.rectTransform.localPosition = Vector3.zero;

                        equipmentHeader.rectTransform.anchoredPosition = new Vector2(0, itemsY);
                        itemsY -= 50;

                        equipmentHeader.rectTransform.SetParent(content);
                    }
                } 
                else
                {
                    storeItem = MainManager.instance.pool.Spawn("Store Upgrade Item Vertical").GetComponent<StoreUpgradeItem>();
                }
                storeItem.name = "Store Upgrade Item";
            
                storeItem.rectTransform.SetParent(content);

                storeItem.rectTransform.localScale = new Vector3(1, 1, 1);

                storeItem.rectTransform.localPosition = Vector3.zero;

                // Only full-width rows and the last orb column move Y down. The first two orb
                // items leave it unchanged, so all three share one row.
                if (counter >= treasureMapIndex)
                {
                    storeItem.rectTransform.anchoredPosition = new Vector2(0, itemsY);
                    itemsY -= Mathf.Round(storeItem.rectTransform.GetHeight() + 20);
                }
                else if (counter == orbItem00Index)
                {
                    storeItem.rectTransform.anchoredPosition = new Vector2(-verticalItemXSpacing, itemsY);
                }
                else if (counter == orbItem01Index)
                {
                    storeItem.rectTransform.anchoredPosition = new Vector2(0, itemsY);
                }
                else if (counter == orbItem02Index)
                {
                    storeItem.rectTransform.anchoredPosition = new Vector2(verticalItemXSpacing, itemsY);
                    // The whole orb row advances Y once, by the height of the third item plus 20.
                    itemsY -= Mathf.Round(storeItem.rectTransform.GetHeight() + 20);
                    // Put gray bubble behind orbs.
                    if (_data.IndexOf(itemData) == 2)
                    {
                        orbsBackground.rectTransform.localPosition = Vector3.zero;
                        // The grey background is centred horizontally and set half an item height
                        // below the orb row's Y, so it lines up with the row it sits behind.
                        orbsBackground.rectTransform.anchoredPosition = new Vector2(0, storeItem.rectTransform.GetY() - storeItem.rectTransform.GetHeight() / 2f);
                        orbsBackground.rectTransform.SetParent(content);
                    }
                }

                storeItem.Initialize(itemData, _moveDirection);
                storeItem.Show();
                _items.Add(storeItem);
                storeItem.rectTransform.SetHeight(storeItem.rectTransform.sizeDelta.y);
                // The middle orb pack gets notification value 2, the right one gets 1, and every
                // other row gets 0.
                if (counter == orbItem01Index)
                {
                    storeItem.SetNotification(2);
                }
                else if (counter == orbItem02Index)
                {
                    storeItem.SetNotification(1);
                }
                else
                {
                    storeItem.SetNotification(0);
                }
            }

            counter++;
        }

        // This runs only after the loop, so each costume row receives the complete button list.
        foreach (StoreCostumeItem storeCostumeItem in _costumeItems)
        {
            storeCostumeItem.AddEquipButtonReference(_costumeButtons);
        }

        // Add ComingSoon now
        //Item needs to be available for all Screens
        if (comingSoonItem != null && showComingSoon)
        {   
            comingSoonItem.localPosition = Vector3.zero;
            // Placed at the current Y and then counted into the layout, so the restore button ends
            // up below it.
            comingSoonItem.anchoredPosition = new Vector2(0, itemsY);
            comingSoonItem.SetParent(content);
            itemsY -= comingSoonItem.GetHeight() + 20;
        }

        // Displacing for restore purchases button  
        itemsY -= 120;
        // Needs _items to hold the treasure map at position 3, so it must run after the loop has
        // filled _items.
        LockOneTimePurchases();
        
        restorePurchasesButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, itemsY);
        itemsY -= 800;
        // The content height is the distance down to the last Y. It includes the 800 units
        // subtracted just above as space below the restore button.
        content.sizeDelta = new Vector2(content.sizeDelta.x, -itemsY);
    }

    void RemoveItems ()
    {
        if (_items != null)
        {
            foreach (StoreUpgradeItem item in _items)
            {
                // Items are passed back to their owners with Remove(false) rather than destroyed
                // here. The lists are then cleared, so a second call does nothing.
                item.Remove (false);
            }
            _items.Clear ();
        }

        if (_costumeItems != null)
        {
            foreach (StoreCostumeItem item in _costumeItems)
            {
                item.Remove(false);
            }
            _costumeItems.Clear();
        }

        if (_costumeButtons != null)
        {
            _costumeButtons.Clear();
        }

    }

    void Refresh()
    {
        // Removing first returns the current items to the pool before CreateItems spawns new ones.
        // This is how new prices or restored purchases show up.
        this.RemoveItems();
        this.CreateItems();
    }

    void LogItemPurchase (int itemIndex)
    {
        // Indexing happens before the switch, so any itemIndex outside _data throws even for the
        // cases that log nothing.
        StoreUpgradeData itemData = _data[itemIndex];

        switch (itemIndex)
        {
            // Positions 0 to 3 (orb packs and treasure map) send no store-purchase event from
            // here.
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                ApplicationManager.instance.analyticsManager.LogMainStorePurchase("7500 Coins", itemData.price, 0d, 0d, "Consumable");
                break;
            case 5:
                ApplicationManager.instance.analyticsManager.LogMainStorePurchase("Train-Wrecked Nate", itemData.price, 0d, 0d, "Non-Consumable");
                break;
            case 6:
                ApplicationManager.instance.analyticsManager.LogMainStorePurchase("Plane-Wrecked Nate", itemData.price, 0d, 0d, "Non-Consumable");
                break;
            case 7:
                ApplicationManager.instance.analyticsManager.LogMainStorePurchase("Ship-Wrecked Nate", itemData.price, 0d, 0d, "Non-Consumable");
                break;
            case 8:
                ApplicationManager.instance.analyticsManager.LogMainStorePurchase("\"Big\" Nate", itemData.price, 0d, 0d, "Non-Consumable");
                break;
            case 9:
                ApplicationManager.instance.analyticsManager.LogMainStorePurchase("Mime Nate", itemData.price, 0d, 0d, "Non-Consumable");
                break;
            case 10:
                ApplicationManager.instance.analyticsManager.LogMainStorePurchase("Mo-Cap Nate", itemData.price, 0d, 0d, "Non-Consumable");
                break;
            case 11:
                ApplicationManager.instance.analyticsManager.LogMainStorePurchase("Pirate Nate", itemData.price, 0d, 0d, "Non-Consumable");
                break;
            case 12:
                ApplicationManager.instance.analyticsManager.LogMainStorePurchase("Armored Nate", itemData.price, 0d, 0d, "Non-Consumable");
                break;
            default:
                ApplicationManager.instance.analyticsManager.LogMainStorePurchase(itemData.name, itemData.price, 0d, 0d, "Non-Consumable");
                break;
        }
    }

    void InitializeCostumeTypes()
    {
        _costumeTypes = new List<Costume>();
        // CAUTION - THIS ORDER MATTERS! Do not rearrange.
        _costumeTypes.Add(Costume.NateU2);
        _costumeTypes.Add(Costume.NateU3);
        _costumeTypes.Add(Costume.NateU4);
        _costumeTypes.Add(Costume.Mime);
        _costumeTypes.Add(Costume.Mocap);
        _costumeTypes.Add(Costume.Pirate);
        _costumeTypes.Add(Costume.NateConcept);
        _costumeTypes.Add(Costume.Armored);
    }

    void RefreshAllBuyButtons()
    {
        // Asks every row to refresh, both upgrade and costume rows, so their buy state reflects
        // the new balances after any purchase.
        foreach (StoreUpgradeItem item in _items)
        {
            item.Refresh();
        }

        foreach (StoreCostumeItem costumeItem in _costumeItems)
		{
			costumeItem.Refresh ();
		}
    }

    void LockOneTimePurchases()
    {
        // _items[3] is always the treasure map row, because costume rows go into _costumeItems and
        // _items gets positions 0 to 4 in order. Once the user owns the map, its purchase stays
        // locked.
        if (_items[treasureMapIndex] != null && User.Instance.hasTreasureMap)
        {
            _items[treasureMapIndex].LockPurchase();
        }
    }

    public void OnPurchaseOrbs20ButtonClick()
    {
        // With the IAP system on, the orbs come through the store. Without it, PurchaseOrbs adds
        // them at once. In both cases the refresh and logging run right after the call returns.
        if (ApplicationGlobals.useIAPSystem)
        {
            IAPManager.Instance.BuyProduct(ApplicationGlobals.IAP_ID_ORB_SMALL, true);
        }
        else
        {
            PurchaseOrbs(ApplicationGlobals.ORB_PURCHASE_AMT_SMALL);
        }
        RefreshAllBuyButtons();
        LogItemPurchase(orbItem00Index);
    }

    public void OnPurchaseOrbs50ButtonClick()
    {
        if (ApplicationGlobals.useIAPSystem)
        {
            IAPManager.Instance.BuyProduct(ApplicationGlobals.IAP_ID_ORB_MED, true);
        }
        else
        {
            PurchaseOrbs(ApplicationGlobals.ORB_PURCHASE_AMT_MED);
        }
        RefreshAllBuyButtons();
        LogItemPurchase(orbItem01Index);
    }

    public void OnPurchaseOrbs150ButtonClick()
    {
        if (ApplicationGlobals.useIAPSystem)
        {
            IAPManager.Instance.BuyProduct(ApplicationGlobals.IAP_ID_ORB_LARGE, true);
        }
        else
        {
            PurchaseOrbs(ApplicationGlobals.ORB_PURCHASE_AMT_LARGE);
        }
        RefreshAllBuyButtons();
        LogItemPurchase(orbItem02Index);
    }

    public void OnPurchaseTreasureMap()
    {
        if (ApplicationGlobals.useIAPSystem)
        {
            IAPManager.Instance.BuyProduct(ApplicationGlobals.IAP_ID_TREASURE_MAP, true);
        }
        else
        {
            IAPManager.Instance.HandPurchaseTreasureMap(null, null);
        }
        RefreshAllBuyButtons();
        LogItemPurchase(treasureMapIndex);
    }

    
    /// <summary>
    /// Charges the Classy cost and uses the first costume row for the equip or failure effect.
    /// Position 5 is shared with U2 in LogItemPurchase.
    /// </summary>
    public void OnPurchaseClassy()
    {
        if (User.Instance.coins >= ApplicationGlobals.COSTUME_CLASSY_COST)
        {
            User.Instance.AddCostume(Costume.Classy);
            User.Instance.UseCoins(ApplicationGlobals.COSTUME_CLASSY_COST);
            LogItemPurchase(costumeClassyIndex);

            _costumeItems[0].OnEquipClick();
            ApplicationManager.instance.ui.header.UpdateStats(true);
            RefreshAllBuyButtons();
        }
        else
        {
            _costumeItems[0].BadClickEffect();
        }
    }
    
    public void OnPurchaseU2()
    {
        // Each costume handler follows one pattern: check coins against the cost, add the costume,
        // spend the coins, log it, equip it through its row, then update the header and the
        // buttons. If coins are short, the row only plays BadClickEffect.
        if (User.Instance.coins >= ApplicationGlobals.COSTUME_U2_COST)
        {
            User.Instance.AddCostume(Costume.NateU2);
            User.Instance.UseCoins(ApplicationGlobals.COSTUME_U2_COST);
            LogItemPurchase(u2CostumeIndex);

            _costumeItems[0].OnEquipClick();
            ApplicationManager.instance.ui.header.UpdateStats(true);
            RefreshAllBuyButtons();
        }
        else
        {
            _costumeItems[0].BadClickEffect();
        }
    }
    
    public void OnPurchaseU3()
    {
        if (User.Instance.coins >= ApplicationGlobals.COSTUME_U3_COST)
        {
            User.Instance.AddCostume(Costume.NateU3);
            User.Instance.UseCoins(ApplicationGlobals.COSTUME_U3_COST);
            LogItemPurchase(u3CostumeIndex);

            _costumeItems[1].OnEquipClick();
            ApplicationManager.instance.ui.header.UpdateStats(true);
            RefreshAllBuyButtons();
        }
        else
        {
            _costumeItems[1].BadClickEffect();
        }
    }
    
    public void OnPurchaseU4()
    {
        if (User.Instance.coins >= ApplicationGlobals.COSTUME_U4_COST)
        {
            User.Instance.AddCostume(Costume.NateU4);
            User.Instance.UseCoins(ApplicationGlobals.COSTUME_U4_COST);
            LogItemPurchase(u4CostumeIndex);

            _costumeItems[2].OnEquipClick();
            ApplicationManager.instance.ui.header.UpdateStats(true);
            RefreshAllBuyButtons();
        }
        else
        {
            _costumeItems[2].BadClickEffect();
        }
    }
    
    public void OnPurchaseBig()
    {
        if (User.Instance.coins >= ApplicationGlobals.COSTUME_BIG_COST)
        {
            User.Instance.AddCostume(Costume.NateConcept);
            User.Instance.UseCoins(ApplicationGlobals.COSTUME_BIG_COST);
            LogItemPurchase(bigCostumeIndex);

            // Position 3 in _costumeItems is the Big row, because it was the fourth costume entry
            // added to _data.
            _costumeItems[3].OnEquipClick();
            ApplicationManager.instance.ui.header.UpdateStats(true);
            RefreshAllBuyButtons();
        }
        else
        {
            _costumeItems[3].BadClickEffect();
        }
    }
    
    public void OnPurchaseMime()
    {
        if (User.Instance.coins >= ApplicationGlobals.COSTUME_MIME_COST)
        {
            User.Instance.AddCostume(Costume.Mime);
            User.Instance.UseCoins(ApplicationGlobals.COSTUME_MIME_COST);
            LogItemPurchase(costumeMimeIndex);

            _costumeItems[4].OnEquipClick();
            ApplicationManager.instance.ui.header.UpdateStats(true);
            RefreshAllBuyButtons();
        }
        else
        {
            _costumeItems[4].BadClickEffect();
        }
    }
    
    public void OnPurchaseMocap()
    {
        if (User.Instance.coins >= ApplicationGlobals.COSTUME_MOCAP_COST)
        {
            User.Instance.AddCostume(Costume.Mocap);
            User.Instance.UseCoins(ApplicationGlobals.COSTUME_MOCAP_COST);
            LogItemPurchase(costumeMocapIndex);

            _costumeItems[5].OnEquipClick();
            ApplicationManager.instance.ui.header.UpdateStats(true);
            RefreshAllBuyButtons();
        }
        else
        {
            _costumeItems[5].BadClickEffect();
        }
    }
    
    public void OnPurchasePirate()
    {
        if (User.Instance.coins >= ApplicationGlobals.COSTUME_PIRATE_COST)
        {
            User.Instance.AddCostume(Costume.Pirate);
            User.Instance.UseCoins(ApplicationGlobals.COSTUME_PIRATE_COST);
            LogItemPurchase(costumePirateIndex);

            _costumeItems[6].OnEquipClick();
            ApplicationManager.instance.ui.header.UpdateStats(true);
            RefreshAllBuyButtons();
        }
        else
        {
            _costumeItems[6].BadClickEffect();
        }
    }

    public void OnPurchaseArmored()
    {
        if (User.Instance.coins >= ApplicationGlobals.COSTUME_ARMORED_COST)
        {
            User.Instance.AddCostume(Costume.Armored);
            User.Instance.UseCoins(ApplicationGlobals.COSTUME_ARMORED_COST);
            LogItemPurchase(costumeArmoredIndex);

            _costumeItems[7].OnEquipClick();
            ApplicationManager.instance.ui.header.UpdateStats(true);
            RefreshAllBuyButtons();
        }
        else
        {
            _costumeItems[7].BadClickEffect();
        }
    }

    public void PurchaseOrbs(int amount)
    {
        // Saves right after changing orbs. The header and buttons are then refreshed to show the
        // new count.
        User.Instance.orbs += amount;
        User.Save();
        RefreshAllBuyButtons();

        ApplicationManager.instance.ui.header.UpdateStats(true);
    }

    public void OnPurchaseCoins7500ButtonClick()
    {
        // Costs 10 orbs. Logging runs whether or not PurchaseCoins went through, because
        // PurchaseCoins returns no result.
        PurchaseCoins(ApplicationGlobals.COIN_PURCHASE_AMT, 10);
        LogItemPurchase(coinsIndex);
    }

    public void PurchaseCoins(int amount, int orbCost)
    {
        // Orbs are checked before anything changes, so a failed purchase leaves both balances as
        // they were. For example, with 12 orbs and a cost of 10, the user keeps 2 orbs and gains
        // COIN_PURCHASE_AMT coins.
        if (User.Instance.orbs >= orbCost)
        {
            User.Instance.orbs -= orbCost;
            User.Instance.coins += amount;
            User.Save();
            RefreshAllBuyButtons();
            ApplicationManager.instance.ui.header.UpdateStats(true);
        }
        else
        {
            // _items[4] is the coin chest row, so the failure effect plays on the button that was
            // pressed.
            _items[coinsIndex].BadClickEffect();
        } 
    }

    public void OnIAPProductsFound ()
    {
        // Rebuilds the whole list, so rows created earlier with unknown prices pick up the prices
        // the store has just found.
        this.Refresh();
        
    }

    public void OnPurchasesRestored ()
    {
        // A rebuild also runs LockOneTimePurchases, so a restored treasure map shows as locked.
        this.Refresh ();
    }

    void OnRestorePurchasesButtonClick ()
    {
        // Only starts the restore. The screen updates later, when OnPurchasesRestored fires.
        IAPManager.Instance.RestoreCompletedTransactions ();
    }
    public void OnTreasureMapBought()
    {
        // Locks only the map row instead of rebuilding the whole list; the other rows and the
        // scroll position stay as they are.
        LockOneTimePurchases();
    }
}
