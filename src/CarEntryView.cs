/// <summary>
/// How a car row is shown on the achievements screen.
/// </summary>
public enum CarEntryView
{
    Unlocked,
    OneChallenge,
    TwoChallenges,
    BuyPackAndChallenge,
    BuyPack,
    BuyOption,
    BuyOnlyChallenge
}
