using System.Collections.Generic;

// Stands in for the game services (leaderboards and their sign-in): scores are kept in memory and
// sign-in succeeds at once.

/// <summary>
/// Leaderboards: posts the player's scores and shows a leaderboard, signing in first when needed.
/// </summary>
public class GameServicesManager
{
    public delegate void LoginSucceedCallback();

    /// <summary>
    /// Raised when a sign-in started by ShowLeaderboardOrLogin succeeds, before the leaderboard shows.
    /// </summary>
    public event LoginSucceedCallback loginSucceedBeforeShowLeaderboardEvent;

    public bool isLoggedIn;
    /// <summary>
    /// The last score reported to each leaderboard.
    /// </summary>
    public Dictionary<string, long> leaderboardScores = new Dictionary<string, long>();
    public string shownLeaderboard;

    public void ShareLeaderboardScore(string leaderboardId, long score)
    {
        leaderboardScores[leaderboardId] = score;
    }

    public void ShowLeaderboardOrLogin(string leaderboardId)
    {
        if (!isLoggedIn)
        {
            isLoggedIn = true;
            if (loginSucceedBeforeShowLeaderboardEvent != null)
            {
                loginSucceedBeforeShowLeaderboardEvent();
            }
        }
        shownLeaderboard = leaderboardId;
    }
}
