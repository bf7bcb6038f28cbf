using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orb-only store that any scene can open when orbs run short (hint, revive, drop now). It lists
/// the three orb packs like the orb row of StoreUpgradeScreen and buys them the same way. The
/// header's back button closes it, and closing raises OnOverlayClose so the opener can retry.
/// </summary>
public class OrbStoreOverlay : BaseOverlay
{
	public RectTransform content;

	private List<StoreUpgradeData> _data;
	private List<StoreUpgradeItem> _items;
	private HeaderType _formerHeaderType;
	private float _itemXSpacing = 460f;

	protected override void OnShow()
	{
		HeaderScreen header = ApplicationManager.instance.ui.header;

		// The opener's header comes back when the store closes.
		_formerHeaderType = header.headerType;
		header.SetHeader(HeaderType.Back | HeaderType.Orbs, true, false);
		header.OnBackButtonClick += OnHeaderBackButtonClick;

		ApplicationManager.instance.ui.footer.Disable();

		CreateItems();

		IAPManager.Instance.OnProductsFound += OnIAPProductsFound;
		IAPManager.Instance.GetProducts();

		ApplicationManager.instance.analyticsManager.LogScreen("Store - Orb Store");
	}

	protected override void OnHide()
	{
		RemoveItems();

		IAPManager.Instance.OnProductsFound -= OnIAPProductsFound;

		HeaderScreen header = ApplicationManager.instance.ui.header;
		header.OnBackButtonClick -= OnHeaderBackButtonClick;
		header.SetHeader(_formerHeaderType, true, true);

		// The openers disable the footer before showing the store.
		ApplicationManager.instance.ui.footer.Enable();
	}

	/// <summary>
	/// Items come from the Application pool, since the store also opens in the Puzzle scene.
	/// </summary>
	private void CreateItems()
	{
		_items = new List<StoreUpgradeItem>();
		_data = new List<StoreUpgradeData>();
		_data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_20orbs_name"), ApplicationGlobals.ORB_PURCHASE_AMT_SMALL.ToString(), IAPManager.Instance.GetLocalizedPrice(ApplicationGlobals.IAP_ID_ORB_SMALL), 0, 0, StoreUpgradeData.StoreItemType.Price, OnPurchaseOrbs20ButtonClick));
		_data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_50orbs_name"), ApplicationGlobals.ORB_PURCHASE_AMT_MED.ToString(), IAPManager.Instance.GetLocalizedPrice(ApplicationGlobals.IAP_ID_ORB_MED), 1, 1, StoreUpgradeData.StoreItemType.Price, OnPurchaseOrbs50ButtonClick));
		_data.Add(new StoreUpgradeData(Lingo.localization.Get("store_item_150orbs_name"), ApplicationGlobals.ORB_PURCHASE_AMT_LARGE.ToString(), IAPManager.Instance.GetLocalizedPrice(ApplicationGlobals.IAP_ID_ORB_LARGE), 2, 2, StoreUpgradeData.StoreItemType.Price, OnPurchaseOrbs150ButtonClick));

		float itemsY = -160f;

		for (int i = 0; i < _data.Count; i++)
		{
			StoreUpgradeItem storeItem = ApplicationManager.instance.pool.Spawn("Store Upgrade Item Vertical").GetComponent<StoreUpgradeItem>();
			storeItem.name = "Store Upgrade Item";

			storeItem.rectTransform.SetParent(content);
			storeItem.rectTransform.localScale = new Vector3(1, 1, 1);
			storeItem.rectTransform.localPosition = Vector3.zero;
			// Three columns on one line, at -460, 0 and +460, as in the main store.
			storeItem.rectTransform.anchoredPosition = new Vector2((i - 1) * _itemXSpacing, itemsY);

			storeItem.Initialize(_data[i], 1);
			storeItem.Show();
			storeItem.rectTransform.SetHeight(storeItem.rectTransform.sizeDelta.y);
			// Same sashes as the main store: the middle pack is the best value, the large one a bonus.
			storeItem.SetNotification(i == 1 ? 2 : (i == 2 ? 1 : 0));

			_items.Add(storeItem);
		}

		if (_items.Count > 0)
		{
			itemsY -= Mathf.Round(_items[0].rectTransform.GetHeight() + 20);
		}

		content.sizeDelta = new Vector2(content.sizeDelta.x, -itemsY);
	}

	private void RemoveItems()
	{
		if (_items != null)
		{
			foreach (StoreUpgradeItem item in _items)
			{
				item.Remove(true);
			}
			_items.Clear();
		}
	}

	private void Refresh()
	{
		RemoveItems();
		CreateItems();
	}

	private void BuyOrbs(string productId, int amount)
	{
		if (ApplicationGlobals.useIAPSystem)
		{
			// Not from the main store, so IAPManager logs it as an orb-store purchase.
			IAPManager.Instance.BuyProduct(productId, false);
		}
		else
		{
			User.Instance.AddOrbs(amount);
			ApplicationManager.instance.ui.header.UpdateStats(true);
		}
	}

	public void OnPurchaseOrbs20ButtonClick()
	{
		BuyOrbs(ApplicationGlobals.IAP_ID_ORB_SMALL, ApplicationGlobals.ORB_PURCHASE_AMT_SMALL);
	}

	public void OnPurchaseOrbs50ButtonClick()
	{
		BuyOrbs(ApplicationGlobals.IAP_ID_ORB_MED, ApplicationGlobals.ORB_PURCHASE_AMT_MED);
	}

	public void OnPurchaseOrbs150ButtonClick()
	{
		BuyOrbs(ApplicationGlobals.IAP_ID_ORB_LARGE, ApplicationGlobals.ORB_PURCHASE_AMT_LARGE);
	}

	/// <summary>
	/// Prices are fixed when a row is built, so the rows are rebuilt once products arrive.
	/// </summary>
	public void OnIAPProductsFound()
	{
		Refresh();
	}

	public void OnHeaderBackButtonClick()
	{
		// Hide raises OnOverlayClose after OnHide has restored the header.
		Hide();
	}
}
