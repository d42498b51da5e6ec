/// <summary>
/// The same three challenge kinds as ChallangeKey, with the last one named Crash.
/// </summary>
public enum ChallengeKind
{
    Trial,
    Radar,
    Crash
}
