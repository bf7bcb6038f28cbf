/// <summary>
/// Equip toggle of one costume row. Every row holds the list of all rows' buttons, so equipping
/// one refreshes them all: the equipped costume's button is selected, the others are not.
/// </summary>
public class StoreCostumeButton : CommonButton
{
	private Costume _costume;

	public Costume costume { get { return _costume; } }

	public void SetCostume(Costume value)
	{
		_costume = value;
		Refresh();
	}

	public void Refresh()
	{
		if (User.Instance.costume == _costume)
		{
			Select();
		}
		else
		{
			Deselect();
		}
	}
}
