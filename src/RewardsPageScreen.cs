using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Base of the two rewards screens: one reward per page, with its name, description, status and
/// the page number.
/// </summary>
public abstract class RewardsPageScreen<T> : BaseScreen
{
	public Text nameLabel;
	public Text descriptionLabel;
	public Text statusLabel;
	public Text pageLabel;

	protected List<T> _rewards;
	protected int _page;

	// Fills the name, description and status labels.
	protected abstract void ShowReward(T reward);

	// The status is the language table's text for the key, in capitals like the name.
	protected void SetStatus(string key)
	{
		statusLabel.text = Lingo.localization.Get(key).ToUpper();
	}

	protected void ShowPage(int page)
	{
		_page = page;
		UpdatePage();
	}

	protected void UpdatePage()
	{
		if (_rewards.Count == 0)
		{
			nameLabel.text = string.Empty;
			descriptionLabel.text = string.Empty;
			statusLabel.text = string.Empty;
			pageLabel.text = string.Empty;
			return;
		}

		pageLabel.text = (_page + 1) + " / " + _rewards.Count;
		ShowReward(_rewards[_page]);
	}

	public void OnNextClick()
	{
		if (_page < _rewards.Count - 1)
		{
			ShowPage(_page + 1);
		}
	}

	public void OnPreviousClick()
	{
		if (_page > 0)
		{
			ShowPage(_page - 1);
		}
	}
}
