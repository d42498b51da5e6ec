/// <summary>
/// Scoring choices for a challenge; the members take the default values 0 to 3.
/// </summary>
public enum ChallangeScoringSystem
{
    AvgProportionOrMoney,
    ProportionOrMoney,
    Proportion,
    Money
}
