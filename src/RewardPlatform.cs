// Where a reward is used; parsed from reward data by name.
public enum RewardPlatform
{
	U4,
	PS4
}
