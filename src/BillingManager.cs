/// <summary>
/// Credits the player's "credits" currency.
/// </summary>
public static class BillingManager
{
    public const string CURRENCY_CREDITS = "credits";

    public static void CreditBalance(decimal amount)
    {
        Unibiller.CreditBalance(CURRENCY_CREDITS, amount);
    }
}
