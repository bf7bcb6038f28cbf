using System;
using UnityEngine;

/// <summary>
/// Simple data structure containing information about a card state (count, seen, etc.)
/// </summary>
[Serializable]
public class CardState
{
    /// <summary>
    /// ID of the card
    /// </summary>
    public string cardId;

    /// <summary>
    /// How many of this card does the player have in his binder?
    /// </summary>
    public int count;

    /// <summary>
    /// Has the player seen this new card(s)?
    /// </summary>
    public bool viewed;

    /// <summary>
    /// Card data
    /// </summary>
    public Card card { get { return LocalData.Cards[cardId]; } }

    /// <summary>
    /// Default constructor
    /// </summary>
    public CardState(string cardId)
    {
        // The count and viewed fields keep their defaults of 0 and false.
        this.cardId = cardId;
    }

    /// <summary>
    /// Is this card state valid?
    /// </summary>
    /// <param name="state"></param>
    public static implicit operator bool(CardState state)
    {
        // Lets a state be tested directly in an if, true only when it is not null.
        return state != null;
    }
}
