/// <summary>
/// A collection row of the achievements screen.
/// </summary>
public class CollectablesEntryInfo
{
    public string categoryName;
    public string categoryIconName;
    public string collectableIconName;
    public int collectablesGot;
    public int collectablesTotal;
}
