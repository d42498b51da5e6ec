/// <summary>
/// The three reward kinds a challenge can be set to give.
/// </summary>
public enum ChallangeRewardType
{
    Proportion,
    Money,
    Car
}
