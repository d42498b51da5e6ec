/// <summary>
/// A challenge row of the achievements screen.
/// </summary>
public class ChallengeEntryInfo
{
    public ChallengeKind challengeCategory;
    public string challengeName;
    public string challengeCategoryIconName;
    public bool challengeCompleted;
    public float challengeScore;
    public InfoCar carRewardInfo;
    public string challengeLeaderboardKey;
}
