/// <summary>
/// An achievement row of the achievements screen.
/// </summary>
public class AchievementsEntryInfo
{
    public string categoryName;
    public string description;
    public bool completed;
    public int reward;
}
