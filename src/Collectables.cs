/// <summary>
/// The kinds of collectables.
/// </summary>
public static class Collectables
{
    public enum CollectableType
    {
        None,
        Coin,
        Star,
        Key
    }
}
