/// <summary>
/// Per-reward status record keyed by reward id. Claimed holds for Owned and any status ordered
/// after it, Transferred only for that status, and null converts to false.
/// </summary>
public class RewardState
{
    public RewardStatus status;
    public int rewardId;

    public RewardState(int rewardId)
    {
        this.rewardId = rewardId;
    }

    public bool Claimed {
        get { return status >= RewardStatus.Owned; }
    }

    public bool Transferred {
        get { return status == RewardStatus.Transferred; }
    }

    public static implicit operator bool(RewardState rewardState)
    {
        return (rewardState != null);
    }
}
