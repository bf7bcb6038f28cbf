// Rich-text helpers for UI labels.
public static class UIUtil
{
	// ("Hi", "#FFBB00FF") gives "<color=#FFBB00FF>Hi</color>".
	public static string GetColorText(string text, string hexColor)
	{
		return "<color=" + hexColor + ">" + text + "</color>";
	}
}
