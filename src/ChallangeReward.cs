/// <summary>
/// What finishing the current circuit gives, computed by Challange when a circuit is played.
/// </summary>
public class ChallangeReward
{
    public ChallangeRewardType rewardType;
    public bool completed;
    public float money;
    public float progress;
    public float proportion;
}
