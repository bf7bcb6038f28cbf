// Where a reward is handed out; parsed from reward data by name.
public enum RewardLocation
{
	SullyReward
}
