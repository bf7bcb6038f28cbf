/*
 * Holds shared 32-bit UI colours for the level view, grouped by background, label and connecting
 * line. Locked levels use the same colour for background and label, and the incomplete line reuses
 * that colour as well.
 */
using UnityEngine;

public static class MainGlobals
{
	// NORMAL
	public static Color32 COLOR_UI_LEVEL_LOCKED_BACKGROUND = new Color32(175, 145, 112, 255);	//AF9170
	/// <summary>
	/// The current, complete and locked backgrounds differ so that each state can be told apart at
	/// a glance.
	/// </summary>
	public static Color32 COLOR_UI_LEVEL_CURRENT_BACKGROUND = new Color32(54, 50, 108, 255);	//36326C
	public static Color32 COLOR_UI_LEVEL_COMPLETE_BACKGROUND = new Color32(143, 38, 40, 255);	//8F2628

	// TEXT
	public static Color32 COLOR_UI_LEVEL_LOCKED_LABEL = new Color32(175, 145, 112, 255);	//AF9170
	public static Color32 COLOR_UI_LEVEL_CURRENT_LABEL = new Color32(136, 97, 74, 255);	//88614A
	public static Color32 COLOR_UI_LEVEL_COMPLETE_LABEL = new Color32(218, 196, 158, 255);	//DAC49E

	// LINE
	public static Color32 COLOR_UI_LINE_COMPLETE = new Color32(150, 61, 56, 255);	//963D38
	/// <summary>
	/// This is the same colour as the locked background.
	/// </summary>
	public static Color32 COLOR_UI_LINE_INCOMPLETE = new Color32(175, 145, 112, 255);	//AF9170
	public static Color32 COLOR_UI_LINE_NEXT = new Color32(89, 81, 116, 255);	//595174
}
