/*
 * Builds a card record from a parsed JSON node by copying its text fields and turning the class,
 * frame and series strings into enum values. The constructor is the only caller of the three
 * static converters, and each converter handles bad input its own way.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class Card
{
	public string name;
	public string category;
	public string cardId;
	public string image;
	public string rarity;
    public CardType cardType;
    public CardFrameType frameType;
    public CardSeries series;

	public Card(JSONNode json) {
		name = json["cardTitle"];
		category = json["setName"];
		cardId = json["card"];
		// The image key is derived from the id, so a card id of "42" gives "card-42".
		image = "card-" + cardId;
		rarity = json["rarity"];

        // Enum.Parse ignores case here, so "Hero" and "hero" give the same value, but a name that
        // no member matches throws.
        cardType = GetCardType(json["class"]);
        frameType = GetCardFrame(json["frameId"]);
        series = GetCardSeries(json["series"].Value.ToLower());
	}

    static CardType GetCardType(string value)
    {
        return (CardType)System.Enum.Parse(typeof(CardType), value, true);
    }

    static CardFrameType GetCardFrame(string value)
    {
        // Only the first character counts: "3b" gives frame 3. An empty string or a non-digit
        // first character falls back to Standard.
        if (value.Length >= 1) {
            int num;
            if (int.TryParse(value[0].ToString(), out num)) {
                return (CardFrameType)num;
            }
        }
        return CardFrameType.Standard;
    }

    static CardSeries GetCardSeries(string value)
    {
        // The constructor lowercases the value before this switch, so "U2" also maps to
        // Uncharted2. Any other text gives None.
        switch (value) {
            case "u1":
                return CardSeries.Uncharted1;
            case "u2":
                return CardSeries.Uncharted2;
            case "u3":
                return CardSeries.Uncharted3;
            case "u4":
                return CardSeries.Uncharted4;
            default :
                return CardSeries.None;
        }
    }

    // Used to check if the card is not null
    public static implicit operator bool(Card card) { return !(card == null); }
    static Dictionary<string, int> pn;
}
