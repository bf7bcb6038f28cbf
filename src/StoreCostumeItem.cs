using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// One costume row of the store. Until the costume is owned it shows its coin price and the buy
/// button runs the row's purchase action; once owned it shows the equip button instead.
/// </summary>
public class StoreCostumeItem : BaseComponent
{
	public Text titleLabel;
	public Text descriptionLabel;
	public IconLabelButton buyButton;
	public StoreCostumeButton equipButton;

	private StoreUpgradeData _data;
	private Costume _costume;
	private List<StoreCostumeButton> _equipButtons;

	public void Initialize(StoreUpgradeData data, Costume costume)
	{
		_data = data;
		_costume = costume;

		titleLabel.text = _data.name;
		descriptionLabel.text = _data.description;
		buyButton.label.text = _data.price;

		// Remove unsubscribes both, so a pooled row never fires twice.
		buyButton.OnButtonClick += OnBuyClick;
		equipButton.OnButtonClick += OnEquipButtonClick;
		equipButton.SetCostume(_costume);

		Refresh();
	}

	public void AddEquipButtonReference(List<StoreCostumeButton> buttons)
	{
		_equipButtons = buttons;
	}

	/// <summary>
	/// Owned rows show the equip button; the others show the price, greyed out while the player
	/// has too few coins.
	/// </summary>
	public void Refresh()
	{
		bool owned = User.Instance.costumes.Contains(_costume);

		buyButton.SetVisible(!owned);
		equipButton.SetVisible(owned);
		equipButton.Refresh();

		if (!owned)
		{
			bool affordable = User.Instance.coins >= int.Parse(_data.price);
			buyButton.label.color = affordable ? buyButton.colorBorderUp : buyButton.colorButtonDisabled;
			buyButton.icon.color = affordable ? ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT : buyButton.colorButtonDisabled;
		}
	}

	/// <summary>
	/// Equips this row's costume and refreshes every row's equip button.
	/// </summary>
	public void OnEquipClick()
	{
		Equip(_costume);
	}

	private void Equip(Costume costume)
	{
		User.Instance.SetCostume(costume);
		ApplicationManager.instance.analyticsManager.LogCostumeSelect(costume.ToString());

		foreach (StoreCostumeButton button in _equipButtons)
		{
			button.Refresh();
		}
	}

	/// <summary>
	/// Tapping the equipped costume again takes it off, back to the default outfit.
	/// </summary>
	private void OnEquipButtonClick()
	{
		Equip(User.Instance.costume == _costume ? Costume.Nate : _costume);
	}

	private void OnBuyClick()
	{
		if (_data.onPurchaseAction != null)
		{
			_data.onPurchaseAction();
		}
	}

	/// <summary>
	/// Flashes the price and the header's coins red when the player can't afford the costume.
	/// </summary>
	public void BadClickEffect()
	{
		buyButton.DisableClick();

		buyButton.label.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
		buyButton.icon.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic).OnComplete(buyButton.EnableClick);

		ApplicationManager.instance.ui.header.coinsLabel.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
		ApplicationManager.instance.ui.header.coinsIcon.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
	}

	/// <summary>
	/// Returns the row to the pool it came from, like StoreUpgradeItem.Remove.
	/// </summary>
	public void Remove(bool globalStore)
	{
		buyButton.OnButtonClick -= OnBuyClick;
		equipButton.OnButtonClick -= OnEquipButtonClick;

		titleLabel.text = string.Empty;
		descriptionLabel.text = string.Empty;

		_data = null;
		_equipButtons = null;

		if (globalStore)
		{
			ApplicationManager.instance.pool.Despawn(transform);
		}
		else
		{
			MainManager.instance.pool.Despawn(transform);
		}
	}

	protected override void OnShow()
	{
		buyButton.EnableClick();
		equipButton.EnableClick();
	}
}
