/// <summary>
/// A coin reward, credited to the "credits" currency when given.
/// </summary>
public class RewardCredit
{
    public int amount;

    public RewardCredit(int amount)
    {
        this.amount = amount;
    }

    public void GiveReward()
    {
        BillingManager.CreditBalance(amount);
    }
}
