/// <summary>
/// Challenge types, declared in the same order as ChallangeKey's members.
/// </summary>
public enum ChallangeType
{
    Trial,
    Radar,
    Crashable
}
