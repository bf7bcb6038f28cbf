/// <summary>
/// Rich-text helpers for UI labels.
/// </summary>
public static class UIUtil
{
	/// <summary>
	/// Wraps text in a colour tag, e.g. ("Hi", "#FFBB00FF") gives "&lt;color=#FFBB00FF&gt;Hi&lt;/color&gt;".
	/// </summary>
	public static string GetColorText(string text, string hexColor)
	{
		return "<color=" + hexColor + ">" + text + "</color>";
	}
}
