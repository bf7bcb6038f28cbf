/*
 * Maps a card rarity to the strings, colors and sprite names used to draw it, maps a card series
 * to a logo sprite name, and formats a time span for display. Each mapping is a switch that starts
 * from a fallback and overwrites it on a match, so an enum value with no case returns the fallback
 * rather than throwing. GetFrameCorner builds on GetRarityName, so the corner sprite names depend
 * on those display strings. The class holds no state: the plain and hex rarity colors come from
 * ApplicationGlobals, while the frame colors are written inline.
 */
using System;
using UnityEngine;

/// <summary>
/// Utility class with helper methods
/// </summary>
public static class CardHelper
{
    /// <summary>
    /// Get human readable string from rarity enum
    /// </summary>
    /// <param name="rarity"></param>
    /// <returns></returns>
    public static string GetRarityName(CardType rarity)
    {
        // Stays empty for a rarity with no case below; GetFrameCorner lowercases whatever comes
        // back here, so renaming a case here also changes the corner sprite name it builds.
        string value = string.Empty;

        switch (rarity)
        {
            case CardType.Common: value = "Common"; break;
            case CardType.Bronze: value = "Bronze"; break;
            case CardType.Silver: value = "Silver"; break;
            case CardType.Gold: value = "Gold"; break;
            case CardType.Legend: value = "Legend"; break;
        }

        return value;
    }

    /// <summary>
    /// Get color of rarity type
    /// </summary>
    /// <param name="rarity">rarity type</param>
    /// <returns>color of rarity</returns>
    public static Color GetRarityColor(CardType rarity)
    {
        // Black is returned for any rarity not listed; the hex variant below uses an opaque black
        // string as its matching fallback.
        Color result = Color.black;
        switch (rarity)
        {
            case CardType.Bronze: result = ApplicationGlobals.COLOR_UI_CARD_BRONZE; break;
            case CardType.Silver: result = ApplicationGlobals.COLOR_UI_CARD_SILVER; break;
            case CardType.Gold: result = ApplicationGlobals.COLOR_UI_CARD_GOLD; break;
            case CardType.Legend: result = ApplicationGlobals.COLOR_UI_CARD_LEGEND; break;
            case CardType.Common: result = ApplicationGlobals.COLOR_UI_CARD_COMMON; break;
        }

        return result;
    }

    /// <summary>
    /// Get color of rarity type in html format
    /// </summary>
    /// <param name="rarity">rarity type</param>
    /// <returns>color of rarity</returns>
    public static string GetRarityColorHex(CardType rarity)
    {
        // Fallback for an unlisted rarity, kept in step with the black fallback of GetRarityColor.
        string result = "#000000FF";
        switch (rarity)
        {
            case CardType.Bronze: result = ApplicationGlobals.COLOR_UI_CARD_BRONZE_HEX; break;
            case CardType.Silver: result = ApplicationGlobals.COLOR_UI_CARD_SILVER_HEX; break;
            case CardType.Gold: result = ApplicationGlobals.COLOR_UI_CARD_GOLD_HEX; break;
            case CardType.Legend: result = ApplicationGlobals.COLOR_UI_CARD_LEGEND_HEX; break;
            case CardType.Common: result = ApplicationGlobals.COLOR_UI_CARD_COMMON_HEX; break;
        }

        return result;
    }

    /// <summary>
    /// Get frame colors of rarity type
    /// </summary>
    /// <param name="rarity">rarity type</param>
    /// <returns>frame colors of rarity</returns>
    public static Color[] GetRarityFrameColors(CardType rarity, CardFrameType frame)
    {
        // Always two entries, both black until a rarity and frame case overwrites them, so callers
        // can read index 0 and 1 without a length check even for an unlisted rarity or frame
        // style.
        Color[] result = new Color[] { Color.black, Color.black };

        switch (rarity)
        {
            case CardType.Common:
                switch (frame)
                {
                    case CardFrameType.Thin:            result[0] = new Color32(245, 232, 221, 255);    result[1] = new Color32(244, 221, 176, 255); break;
                    // Stacked case labels share the pair set under the last label, so for Common
                    // the ThinPlusInner, Standard and Thick styles all get the same two colors
                    // while Thin has its own.
                    case CardFrameType.ThinPlusInner:   
                    case CardFrameType.Standard:        
                    case CardFrameType.Thick:           result[0] = new Color32(99, 93, 82, 255);       result[1] = new Color32(145, 135, 115, 255); break;
                }
                break;


            case CardType.Bronze:
                switch (frame)
                {
                    case CardFrameType.Thin:            result[0] = new Color32(216, 107, 59, 255);    result[1] = new Color32(242, 191, 146, 255); break;
                    case CardFrameType.ThinPlusInner:   result[0] = new Color32(146, 47, 12, 255);    result[1] = new Color32(167, 110, 70, 255); break;
                    // Standard falls through to Thick, so both styles share this pair; Silver,
                    // Gold and Legend group them the same way.
                    case CardFrameType.Standard:        
                    case CardFrameType.Thick:           result[0] = new Color32(78, 22, 2, 255);       result[1] = new Color32(101, 40, 19, 255); break;
                }
                break;

            case CardType.Silver:
                switch (frame)
                {
                    case CardFrameType.Thin:            result[0] = new Color32(164, 176, 182, 255);    result[1] = new Color32(208, 218, 220, 255); break;
                    case CardFrameType.ThinPlusInner:   result[0] = new Color32(106, 114, 118, 255);    result[1] = new Color32(62, 70, 74, 255); break;
                    case CardFrameType.Standard:        
                    case CardFrameType.Thick:           result[0] = new Color32(62, 70, 74, 255);       result[1] = new Color32(11, 21, 26, 255); break;
                }
                break;

            case CardType.Gold:
                switch (frame)
                {
                    case CardFrameType.Thin: result[0] = new Color32(204, 170, 42, 255); result[1] = new Color32(217, 193, 128, 255); break;
                    case CardFrameType.ThinPlusInner: result[0] = new Color32(171, 131, 34, 255); result[1] = new Color32(153, 139, 105, 255); break;
                    case CardFrameType.Standard:
                    case CardFrameType.Thick: result[0] = new Color32(55, 39, 7, 255); result[1] = new Color32(83, 73, 52, 255); break;
                }
                break;

            case CardType.Legend:
                switch (frame)
                {
                    case CardFrameType.Thin: result[0] = new Color32(64, 169, 181, 255); result[1] = new Color32(102, 150, 156, 255); break;
                    case CardFrameType.ThinPlusInner: result[0] = new Color32(27, 128, 141, 255); result[1] = new Color32(102, 150, 156, 255); break;
                    case CardFrameType.Standard:
                    case CardFrameType.Thick: result[0] = new Color32(27, 128, 141, 255); result[1] = new Color32(102, 150, 156, 255); break;
                }
                break;
        }

        return result;
    }

    /// <summary>
    /// Get the Uncharted logo for the specified series
    /// </summary>
    /// <param name="series"></param>
    /// <returns></returns>
    public static string GetFrameLogo(CardSeries series)
    {
        // Each of the four listed series appends its digit, e.g. the third gives "card-logo-U3";
        // any other series returns the base name unchanged.
        string result = "card-logo-U";

        switch (series)
        {
            case CardSeries.Uncharted1: result += "1"; break;
            case CardSeries.Uncharted2: result += "2"; break;
            case CardSeries.Uncharted3: result += "3"; break;
            case CardSeries.Uncharted4: result += "4"; break;
        }

        return result;
    }

    /// <summary>
    /// Get the corner sprite for the specified type
    /// </summary>
    /// <returns></returns>
    public static string GetFrameCorner(CardType rarity, bool isLandscape)
    {
        // Joins the lowercased display name with an orientation suffix, e.g. Gold in landscape
        // gives "corner-gold-hor" and in portrait "corner-gold-ver".
        return "corner-" + GetRarityName(rarity).ToLower() + "-" + (isLandscape ? "hor" : "ver");
    }

    /// <summary>
    /// Format a TimeSpan in hh : mm : ss format
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static string FormatTime(TimeSpan time)
    {
        string result = string.Empty;

        // These are the components of the span, not totals, so whole days are not part of the
        // hours shown.
        int hours = time.Hours;
        int minutes = time.Minutes;
        int seconds = time.Seconds;

        // Pads single digits with a leading zero, e.g. 1 h 5 min 30 s becomes "01 : 05 : 30";
        // values of 10 and above are written as they are.
        string strHours   = (hours < 10) ? "0" + hours : hours.ToString();
        string strMinutes = (minutes < 10) ? "0" + minutes : minutes.ToString();
        string strSeconds = (seconds < 10) ? "0" + seconds : seconds.ToString();

        result = strHours + " : " + strMinutes + " : " + strSeconds;

        return result;
    }
}
