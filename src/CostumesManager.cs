/*
 * Static helpers around User.Instance.costume: GetCostumePath builds a resource path from the
 * chosen costume, and the Is checks tie single costumes to gameplay effects.
 */
using UnityEngine;

public class CostumesManager {

	private static bool _initialized = false;


	public static void	Initialize () {
		if (!_initialized) SetProperties();
	}

	/// <summary>
	/// Pirate with isGame false gives "Home Costumes/Pirate Home"; an unlisted costume leaves only
	/// the folder prefix, plus " Home" when isGame is false.
	/// </summary>
	public static string	GetCostumePath (bool isGame = true) {
		string url = isGame ? "Costumes/" : "Home Costumes/";
		switch (User.Instance.costume) {
		case Costume.Nate:
			url += "Nate";
			break;
		case Costume.NateU2:
			url += "Nate U2";
			break;
		case Costume.NateU3:
			url += "Nate U3";
			break;
		case Costume.NateU4:
			url += "Nate U4";
			break;
		case Costume.Mime:
			url += "Mime";
			break;
		case Costume.Mocap:
			url += "Mocap";
			break;
		case Costume.Pirate:
			url += "Pirate";
			break;
		case Costume.Classy:
			url += "Classy";
			break;
		case Costume.NateConcept:
			url += "Nate Concept";
			break;
		case Costume.Armored:
			url += "Armored";
			break;
		}
		if (!isGame) {
			url += " Home";
		}
		return url;
	}

	public static bool	IsCostumeMoreCoins () {
		return User.Instance.costume == Costume.Pirate;
	}

	public static bool	IsCostumeMoreMoves () {
		return User.Instance.costume == Costume.Mocap;
	}

	public static bool	IsCostumeExtraHit () {
		return User.Instance.costume == Costume.Armored;
	}

	private static void SetProperties () {
		_initialized = true;
	}
}
