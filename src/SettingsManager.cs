/*
 * Stores the player's achievements, bought cars, car colours, ignored players and friends as
 * PlayerPrefs entries, with each getter giving a default when its key was never written. Nothing
 * here calls PlayerPrefs.Save, so writes reach disk when Unity saves PlayerPrefs, such as on quit.
 */
using UnityEngine;
using GaldaRa.Network;

/// <summary>
/// Keeps the player's settings and progress in PlayerPrefs.
/// </summary>
public static class SettingsManager
{
    private const string KEY_CAR_COLOR = "carColor";
    private const string KEY_IGNORE_PLAYERS = "ignorePlayers";
    private const string KEY_FRIENDS = "friends";

    // "none" marks an empty friend list, since Friend.StringToFriends can't read an empty string.
    private const string NO_FRIENDS = "none";

    /// <summary>
    /// 0 = reward not claimed, 1 = done.
    /// </summary>
    public static int GetAchievement(string achievement)
    {
        return PlayerPrefs.GetInt(achievement, 0);
    }

    public static void SetAchievement(string achievement, int value)
    {
        PlayerPrefs.SetInt(achievement, value);
    }

    public static int GetAchievementCategory(string category)
    {
        return PlayerPrefs.GetInt(category, 0);
    }

    public static void SetAchievementCategory(string category)
    {
        // Always stores 1, so a category can be marked here but never unmarked;
        // GetAchievementCategory reads 0 until then.
        PlayerPrefs.SetInt(category, 1);
    }

    public static bool IsCarBought(string key)
    {
        // Only a stored 1 counts as bought; a missing key or any other number reads as false.
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    public static void SetCarBought(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static Color GetCarColor(int carId, Color defaultColor)
    {
        // Car 3 uses the keys carColor3_r, carColor3_g, carColor3_b and carColor3_a, one float per
        // channel.
        string key = KEY_CAR_COLOR + carId;
        // Only the red key is checked: SetCarColor always writes all four, so a colour counts as
        // saved once SetCarColor has run for this car.
        if (!PlayerPrefs.HasKey(key + "_r"))
        {
            return defaultColor;
        }
        return new Color(PlayerPrefs.GetFloat(key + "_r"), PlayerPrefs.GetFloat(key + "_g"),
                         PlayerPrefs.GetFloat(key + "_b"), PlayerPrefs.GetFloat(key + "_a"));
    }

    public static void SetCarColor(int carId, Color color)
    {
        string key = KEY_CAR_COLOR + carId;
        PlayerPrefs.SetFloat(key + "_r", color.r);
        PlayerPrefs.SetFloat(key + "_g", color.g);
        PlayerPrefs.SetFloat(key + "_b", color.b);
        PlayerPrefs.SetFloat(key + "_a", color.a);
    }

    public static string GetIgnorePlayers()
    {
        return PlayerPrefs.GetString(KEY_IGNORE_PLAYERS, string.Empty);
    }

    public static void SetIgnorePlayers(string ignored)
    {
        PlayerPrefs.SetString(KEY_IGNORE_PLAYERS, ignored);
    }

    public static Friend[] GetFriends()
    {
        return Friend.StringToFriends(PlayerPrefs.GetString(KEY_FRIENDS, NO_FRIENDS));
    }

    public static void SetFriends(Friend[] friends)
    {
        PlayerPrefs.SetString(KEY_FRIENDS, friends.Length == 0 ? NO_FRIENDS : Friend.FriendsToString(friends));
    }
}
