/*
 * Builds one record per challenge kind and scene in Awake, filled by
 * ChallangeConfiguration.InitializePlayerPrefs, and hands those records to callers. After a login,
 * ReportAllScoresWhenLoginSucceed walks every record, gets its leaderboard id from
 * ChallangeConfiguration, turns the stored best into a long with the matching Format method and
 * passes it to the Manager singleton's game services manager. Both public methods read the
 * dictionary that Awake creates, so calling either one before Awake throws NullReferenceException.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the bests of every challenge circuit and the leaderboard ids they are posted to.
/// </summary>
public class ChallangeManager : MonoBehaviour
{
    // Suffix k is circuit k of the challenge.
    public const string LEADERBOARDID_TRIAL_1 = "leaderboard_trial_1";
    public const string LEADERBOARDID_TRIAL_2 = "leaderboard_trial_2";
    public const string LEADERBOARDID_TRIAL_3 = "leaderboard_trial_3";
    public const string LEADERBOARDID_TRIAL_4 = "leaderboard_trial_4";
    public const string LEADERBOARDID_RADAR_1 = "leaderboard_radar_1";
    public const string LEADERBOARDID_RADAR_2 = "leaderboard_radar_2";
    public const string LEADERBOARDID_RADAR_3 = "leaderboard_radar_3";
    public const string LEADERBOARDID_RADAR_4 = "leaderboard_radar_4";
    public const string LEADERBOARDID_CRASHABLE_1 = "leaderboard_crashable_1";
    public const string LEADERBOARDID_CRASHABLE_2 = "leaderboard_crashable_2";
    public const string LEADERBOARDID_CRASHABLE_3 = "leaderboard_crashable_3";
    public const string LEADERBOARDID_CRASHABLE_4 = "leaderboard_crashable_4";

    /// <summary>
    /// One entry per key and scene index pair. It is null until Awake runs, and only
    /// ChallangeConfiguration adds entries to it.
    /// </summary>
    private Dictionary<ChallangePlayerPrefIdentifier, ChallangePlayerPref> _playerPrefs;

    private void Awake()
    {
        _playerPrefs = new Dictionary<ChallangePlayerPrefIdentifier, ChallangePlayerPref>();

        ChallangeConfiguration.InitializePlayerPrefs(_playerPrefs);
    }

    /// <summary>
    /// Returns the shared entry, so changes made to it are seen by every later caller.
    /// </summary>
    public ChallangePlayerPref GetPlayerPref(ChallangeKey key, ChallangeSceneIndex sceneIndex)
    {
        // A fresh identifier is built on every call, so this finds an entry only if
        // ChallangePlayerPrefIdentifier compares by key and scene index; a pair with no entry
        // throws KeyNotFoundException.
        return _playerPrefs[new ChallangePlayerPrefIdentifier(key, sceneIndex)];
    }

    /// <summary>
    /// Posts every saved best, with the same formats, thresholds and Amazon skip as ChallangeCircuit.
    /// </summary>
    public void ReportAllScoresWhenLoginSucceed()
    {
        if (MySingleton<Manager>.Instance.platform == Manager.Platform.Amazon) return;

        foreach (KeyValuePair<ChallangePlayerPrefIdentifier, ChallangePlayerPref> entry in _playerPrefs)
        {
            ChallangeKey key = entry.Key.key;
            string leaderboardId = ChallangeConfiguration.GetChallangeCircuit_LeaderboardId(key, entry.Key.sceneIndex);

            switch (key)
            {
                case ChallangeKey.Trial:
                    // A best time of 0 or less counts as no run, so it is never posted.
                    if (entry.Value.bestTime > 0)
                    {
                        ShareScore(leaderboardId, ChallangeConfiguration.FormatElapsedTimeToGameServices(entry.Value.bestTime));
                    }
                    break;

                case ChallangeKey.Radar:
                    if (entry.Value.totalSpeed > 0)
                    {
                        ShareScore(leaderboardId, ChallangeConfiguration.FormatSpeedToGameServices(entry.Value.totalSpeed));
                    }
                    break;

                case ChallangeKey.Crashable:
                    // Crashables are posted only from
                    // CrashableChallangeManager.CRASHABLE_MINIMUM_SCORE up, while the other two
                    // kinds only need a positive value.
                    if (entry.Value.totalCrashables >= CrashableChallangeManager.CRASHABLE_MINIMUM_SCORE)
                    {
                        ShareScore(leaderboardId, ChallangeConfiguration.FormatCrashablesToGameServices(entry.Value.totalCrashables));
                    }
                    break;
            }
        }
    }

    private void ShareScore(string leaderboardId, long score)
    {
        MySingleton<Manager>.Instance.gameServicesManager.ShareLeaderboardScore(leaderboardId, score);
    }
}
