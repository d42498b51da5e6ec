/// <summary>
/// One way to unlock a car: a challenge with its target and progress, or a price.
/// </summary>
public class UnlockInfo
{
    public bool completed;
    public Challenge challengeKind;
    public float challengeTarget;
    public float challengePogress;
    public int challengesCompleted;
    public int challengesTotal;
    public string iconUnlockOptionName;
    public int carPrice;
    public int playerMoney;
}
