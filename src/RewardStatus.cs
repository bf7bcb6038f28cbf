// Reward progress. Order matters: every status at or after Owned counts as claimed.
public enum RewardStatus
{
	Unclaimed,
	Owned,
	Transferred
}
