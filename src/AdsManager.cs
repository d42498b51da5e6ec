// Stands in for the ad network: there is none, so ads are disabled.

/// <summary>
/// The game's ads.
/// </summary>
public class AdsManager
{
    public bool disabledAds = true;
}
