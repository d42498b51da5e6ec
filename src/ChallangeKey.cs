/// <summary>
/// Challenge kinds; paired with a scene index, they key the saved bests.
/// </summary>
public enum ChallangeKey
{
    Trial,
    Radar,
    Crashable
}
