// Size of a reward; parsed from reward data by name.
public enum RewardQuantity
{
	Regular,
	Rich
}
