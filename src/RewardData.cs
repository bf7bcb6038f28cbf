/*
 * Describes one reward and how much it grants, built either from explicit values or from a
 * SimpleJSON node whose string fields are mapped onto enums and numbers. The JSON constructor sets
 * the quantity from the reward type and its quantity tier, using the ApplicationGlobals loot crate
 * amounts for currencies. CollectReward records ownership in the User singleton's reward states
 * and saves. For PS4 rewards it then hands the reward to PSNBinding through TransferReward.
 */
using SimpleJSON;
using UnityEngine;

[System.Serializable]
public class RewardData
{
    public string name;
    public int	rewardId;
	public string description;
	public int treasuresNeeded;
    public RewardQuantity rewardQuantity;
    public RewardPlatform rewardPlatform;
    public RewardType rewardType;
    public SullyRewardModel rewardModel;
    public RewardLocation rewardLocation;    

    public int quantity;
    public int chapter;

    public bool activeReward;

    public RewardData(string _name, int _rewardId, int _quantity, RewardPlatform _rewardPlatform, RewardType _rewardType, RewardLocation _rewardLocation)
	{
		name = _name;
		rewardId = _rewardId;
        quantity = _quantity;
        rewardPlatform = _rewardPlatform;
        rewardType = _rewardType;
        rewardLocation = _rewardLocation;

        activeReward = true;
	}

	public RewardData(JSONNode json)
	{
		name = (string)json["rewardName"];
		rewardId = json["rewardId"].AsInt;		
        // Enum.Parse is case-insensitive here and throws on a name that is not in the enum, so an
        // unknown quantity, platform, type or location stops construction.
        rewardQuantity = GetRewardQuantity((string)json["rewardQuantity"]);
        rewardPlatform = GetRewardPlatform((string)json["rewardPlatform"]);
        rewardType = GetRewardType((string)json["rewardType"]);
        rewardLocation = GetRewardLocation((string)json["rewardLocation"]);
        activeReward = GetRewardActive((string)json["active"]);

        // Only Exclusive rewards read treasuresNeeded and chapter. For other types both stay 0,
        // while an Exclusive with an unparsable value gets -1.
        if (rewardType == RewardType.Exclusive) {
            treasuresNeeded = GetRewardTreasuresNeeded((string)json["treasuresNeeded"]);
            chapter = GetChapter((string)json["chapter"]);
        }

        // Boosters and Exclusive always grant one. Coins and Orbs use the Regular or Rich amount,
        // and for Relics Rich maps to the regular amount and Regular to the small one. Any type or
        // tier not listed leaves quantity at 0.
        switch (rewardType) {
            case RewardType.GearBooster:
            case RewardType.HeavyWeaponBooster:
            case RewardType.MysticalsBooster:
            case RewardType.SidekicksBooster:
            case RewardType.Exclusive:
                quantity = 1;
                break;

            case RewardType.Coins :
                if(rewardQuantity == RewardQuantity.Regular)
                {
                    quantity = ApplicationGlobals.LOOT_CRATE_GOLD_REGULAR_AMT;
                }
                else if(rewardQuantity == RewardQuantity.Rich)
                {
                    quantity = ApplicationGlobals.LOOT_CRATE_GOLD_RICH_AMT;
                }
                break;
            case RewardType.Orbs:
                if(rewardQuantity == RewardQuantity.Regular)
                {
                    quantity = ApplicationGlobals.LOOT_CRATE_ORB_REGULAR_AMT;
                }
                else if(rewardQuantity == RewardQuantity.Rich)
                {
                    quantity = ApplicationGlobals.LOOT_CRATE_ORB_RICH_AMT;
                }
                break;
            case RewardType.Relics:
                 if(rewardQuantity == RewardQuantity.Rich)
                {
                    quantity = ApplicationGlobals.LOOT_CRATE_RELICS_REGULAR_AMT;
                }
                else if(rewardQuantity == RewardQuantity.Regular)
                {
                    quantity = ApplicationGlobals.LOOT_CRATE_RELICS_SMALL_AMT;
                }
                break;

        }
	}

    static RewardPlatform GetRewardPlatform(string value) {

        return (RewardPlatform)System.Enum.Parse(typeof(RewardPlatform), value, true);

    }

    static RewardType GetRewardType(string value) {

        return (RewardType)System.Enum.Parse(typeof(RewardType), value, true);

    }

    static RewardLocation GetRewardLocation(string value) {

        return (RewardLocation)System.Enum.Parse(typeof(RewardLocation), value, true);
    }

    static RewardQuantity GetRewardQuantity(string value) {

        return (RewardQuantity)System.Enum.Parse(typeof(RewardQuantity), value, true);
    }

    /// <summary>
    /// A failed TryParse sets the out value to false, so a missing or unparsable value returns
    /// true explicitly.
    /// </summary>
    static bool GetRewardActive(string value) {

        bool active = true;
        if (System.Boolean.TryParse(value, out active)) {
            return active;
        }

        return true;
    }

    /// <summary>
    /// -1 marks a missing or unparsable count, which keeps it apart from the 0 left in
    /// non-Exclusive rewards.
    /// </summary>
    static int GetRewardTreasuresNeeded(string value) {

        int treasures = 0;
        if (System.Int32.TryParse(value, out treasures)) {
            return treasures;
        }

        return -1;
    }

    /// <summary>
    /// Uses the same -1 rule as GetRewardTreasuresNeeded.
    /// </summary>
    static int GetChapter(string value) {

        int chapter = 0;
        if (System.Int32.TryParse(value, out chapter)) {
            return chapter;
        }

        return -1;
    }

    /// <summary>
    /// THIS FUNCTION ASSUMES A REWARD REQUEST HAS BEEN MADE
    /// AND WILL HANDLE ADDING THE REWARD TO THE USER DATA
    /// </summary>
    public void CollectReward() {
		
		// A state is created as Owned and saved only when none exists. An existing state, such as
		// a transferred one, is left unchanged.
		RewardState state = User.Instance.GetRewardState(rewardId);

		if (state == null) {		
		
			state = new RewardState(rewardId);
			state.status = RewardStatus.Owned;
			User.Instance.rewardStates.Add(rewardId, state);
			User.Save();
		}


		// PS4 rewards are transferred on every call, whether or not the state already existed.
		if (rewardPlatform == RewardPlatform.PS4) {

			TransferReward();

		}
	}

	public void TransferReward() {		
		string packName = name;
		// Booster and Relics rewards are sent with their enum name as the pack name, and other
		// types use the reward's own name.
		if(rewardType == RewardType.GearBooster || rewardType == RewardType.HeavyWeaponBooster
		   || rewardType == RewardType.MysticalsBooster || rewardType == RewardType.Relics
		   || rewardType == RewardType.SidekicksBooster)
		{
			packName = this.rewardType.ToString();
		}
		
		PSNBinding.Instance.TransferRewardToU4(rewardId, packName);
	}

    /// <summary>
    /// Lets callers write if (reward) as a null check.
    /// </summary>
    public static implicit operator bool(RewardData rewardData)
    {
        return (rewardData != null);
    }
}
