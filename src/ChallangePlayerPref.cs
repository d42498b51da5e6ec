using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The bests of one circuit, kept in ObscuredPrefs under "chgBest_" + key + "_" + sceneIndex, e.g.
/// "chgBest_Trial__2Game_Trial_01": a float time for Trial, a float total speed for Radar and an
/// int crash count for Crashable.
/// </summary>
public class ChallangePlayerPref
{
    public float bestTime;
    public float totalSpeed;
    public int totalCrashables;

    public ChallangePlayerPref(ChallangePlayerPrefIdentifier identifier)
    {
        string prefKey = GetPrefKey(identifier.key, identifier.sceneIndex);

        switch (identifier.key)
        {
            case ChallangeKey.Trial:
                bestTime = ObscuredPrefs.GetFloat(prefKey);
                break;

            case ChallangeKey.Radar:
                totalSpeed = ObscuredPrefs.GetFloat(prefKey);
                break;

            case ChallangeKey.Crashable:
                totalCrashables = ObscuredPrefs.GetInt(prefKey);
                break;
        }
    }

    private static string GetPrefKey(ChallangeKey key, ChallangeSceneIndex sceneIndex)
    {
        return "chgBest_" + key + "_" + sceneIndex;
    }

    public void SaveBestTime(ChallangeKey key, ChallangeSceneIndex sceneIndex)
    {
        ObscuredPrefs.SetFloat(GetPrefKey(key, sceneIndex), bestTime);
    }

    public void SaveBestSpeed(ChallangeKey key, ChallangeSceneIndex sceneIndex)
    {
        ObscuredPrefs.SetFloat(GetPrefKey(key, sceneIndex), totalSpeed);
    }

    public void SaveBestCrashables(ChallangeKey key, ChallangeSceneIndex sceneIndex)
    {
        ObscuredPrefs.SetInt(GetPrefKey(key, sceneIndex), totalCrashables);
    }
}
