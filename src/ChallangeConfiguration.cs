/*
 * Holds the fixed tables of the challenge mode. They list the four scene indexes in each of the
 * Trial, Radar and Crashable challenges, and for each key and scene index give its localization
 * keys, ordinal, progress share, money and leaderboard id. InitializePlayerPrefs seeds the
 * dictionary of stored results with one entry per pairing. The Format methods convert scores into
 * the whole numbers sent to game services leaderboards. Adding a circuit means adding its scene
 * index to each of these switches.
 */
using System;
using System.Collections.Generic;


public static class ChallangeConfiguration
{
	public static ChallangeSceneIndex[] GetChallangeCircuitsSceneIndex(ChallangeKey key)
	{
		// Returns a new array on each call, in order 01 to 04. An unlisted key gives an empty
		// array, so callers loop zero times.
		switch ( key )
		{
			case ChallangeKey.Trial :
				return new ChallangeSceneIndex[]{ ChallangeSceneIndex._2Game_Trial_01, ChallangeSceneIndex._2Game_Trial_02, ChallangeSceneIndex._2Game_Trial_03, ChallangeSceneIndex._2Game_Trial_04 }; 

			case ChallangeKey.Radar :
				return new ChallangeSceneIndex[]{ ChallangeSceneIndex._2Game_Radar_01, ChallangeSceneIndex._2Game_Radar_02, ChallangeSceneIndex._2Game_Radar_03, ChallangeSceneIndex._2Game_Radar_04 }; 

			case ChallangeKey.Crashable:
				return new ChallangeSceneIndex[] { ChallangeSceneIndex._2Game_Crashable_01, ChallangeSceneIndex._2Game_Crashable_02, ChallangeSceneIndex._2Game_Crashable_03, ChallangeSceneIndex._2Game_Crashable_04 };
		}

		return new ChallangeSceneIndex[]{};
	}

	public static string GetChallangeLocalizationKey_Name(ChallangeKey key)
	{
		// Keys for the localized challenge name; an unlisted key returns an empty string rather
		// than throwing.
		switch ( key )
		{
			case ChallangeKey.Trial :
				return "challange_trial_name";

			case ChallangeKey.Radar :
				return "challange_radar_name";

			case ChallangeKey.Crashable:
				return "challange_crashable_name";
		}

		return string.Empty;
	}

	public static string GetChallangeLocalizationKey_Resume(ChallangeKey key)
	{
		// The same pattern, for the summary text that Challange.GetResume localizes.
		switch ( key )
		{
			case ChallangeKey.Trial :
				return "challange_trial_resume";

			case ChallangeKey.Radar :
				return "challange_radar_resume";

			case ChallangeKey.Crashable:
				return "challange_crashable_resume";
		}

		return string.Empty;
	}

	public static int GetChallangeCircuit_Index(ChallangeKey key, ChallangeSceneIndex sceneIndex)
	{
		// Gives the zero-based position of the scene within its challenge. A scene index that does
		// not belong to the key, or an unlisted key, also yields 0, which cannot be told apart
		// from the first circuit.
		switch (key)
		{
			case ChallangeKey.Trial:
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Trial_01 :
						return 0;
					case ChallangeSceneIndex._2Game_Trial_02 :
						return 1;
					case ChallangeSceneIndex._2Game_Trial_03 :
						return 2;
					case ChallangeSceneIndex._2Game_Trial_04 :
						return 3;
				}
				break;

			case ChallangeKey.Radar :
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Radar_01 :
						return 0;
					case ChallangeSceneIndex._2Game_Radar_02 :
						return 1;
					case ChallangeSceneIndex._2Game_Radar_03 :
						return 2;
					case ChallangeSceneIndex._2Game_Radar_04 :
						return 3;
				}
				break;

			case ChallangeKey.Crashable:
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Crashable_01:
						return 0;
					case ChallangeSceneIndex._2Game_Crashable_02:
						return 1;
					case ChallangeSceneIndex._2Game_Crashable_03:
						return 2;
					case ChallangeSceneIndex._2Game_Crashable_04:
						return 3;
				}
				break;
		}

		return 0;
	}
	
	/// <summary>
	/// Trial and Crashable circuits yield 25 here; any other key returns 0.
	/// </summary>
	public static int GetChallangeCircuit_Proportion(ChallangeKey key, ChallangeSceneIndex sceneIndex)
	{
		switch (key)
		{
			case ChallangeKey.Trial:
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Trial_01 :
					case ChallangeSceneIndex._2Game_Trial_02 :
					case ChallangeSceneIndex._2Game_Trial_03 :
					case ChallangeSceneIndex._2Game_Trial_04 :
						return 25;
				}
				break;

			case ChallangeKey.Crashable:
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Crashable_01:
					case ChallangeSceneIndex._2Game_Crashable_02:
					case ChallangeSceneIndex._2Game_Crashable_03:
					case ChallangeSceneIndex._2Game_Crashable_04:
						return 25;
				}
				break;
		}

		return 0;
	}
	
	public static float GetChallangeCircuit_Money(ChallangeKey key, ChallangeSceneIndex sceneIndex)
	{
		// Every listed circuit of the three challenges is worth 50; a mismatched key and scene
		// index, or an unlisted key, returns 0. Challange copies this value onto each enabled
		// circuit as its money.
		switch (key)
		{
			case ChallangeKey.Trial:
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Trial_01 :
					case ChallangeSceneIndex._2Game_Trial_02 :
					case ChallangeSceneIndex._2Game_Trial_03 :
					case ChallangeSceneIndex._2Game_Trial_04 :
						return 50;
				}
				break;
				
			case ChallangeKey.Radar:
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Radar_01 :
					case ChallangeSceneIndex._2Game_Radar_02 :
					case ChallangeSceneIndex._2Game_Radar_03 :
					case ChallangeSceneIndex._2Game_Radar_04 :
						return 50;
				}
				break;

			case ChallangeKey.Crashable:
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Crashable_01:
					case ChallangeSceneIndex._2Game_Crashable_02:
					case ChallangeSceneIndex._2Game_Crashable_03:
					case ChallangeSceneIndex._2Game_Crashable_04:
						return 50;
				}
				break;
		}
		
		return 0;
	}

	public static string GetChallangeCircuit_LeaderboardId(ChallangeKey key, ChallangeSceneIndex sceneIndex)
	{
		// Unlike the other lookups, this one throws NotImplementedException for any pairing it
		// does not list, including an unlisted key. So sharing a score or showing a leaderboard
		// with a mismatched pair throws instead of falling back to a default.
		switch (key)
		{
			case ChallangeKey.Trial :
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Trial_01 :
						return ChallangeManager.LEADERBOARDID_TRIAL_1;

					case ChallangeSceneIndex._2Game_Trial_02 :
						return ChallangeManager.LEADERBOARDID_TRIAL_2;

					case ChallangeSceneIndex._2Game_Trial_03 :
						return ChallangeManager.LEADERBOARDID_TRIAL_3;

					case ChallangeSceneIndex._2Game_Trial_04 :
						return ChallangeManager.LEADERBOARDID_TRIAL_4;

					default :
						throw new NotImplementedException("GetChallangeCircuit_LeaderboardId :: killo, te falta configurar esta parte");
				}

			case ChallangeKey.Radar :
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Radar_01 :
						return ChallangeManager.LEADERBOARDID_RADAR_1;

					case ChallangeSceneIndex._2Game_Radar_02 :
						return ChallangeManager.LEADERBOARDID_RADAR_2;

					case ChallangeSceneIndex._2Game_Radar_03 :
						return ChallangeManager.LEADERBOARDID_RADAR_3;

					case ChallangeSceneIndex._2Game_Radar_04 :
						return ChallangeManager.LEADERBOARDID_RADAR_4;

					default :
						throw new NotImplementedException("GetChallangeCircuit_LeaderboardId :: killo, te falta configurar esta parte");
				}

			case ChallangeKey.Crashable:
				switch (sceneIndex)
				{
					case ChallangeSceneIndex._2Game_Crashable_01:
						return ChallangeManager.LEADERBOARDID_CRASHABLE_1;

					case ChallangeSceneIndex._2Game_Crashable_02:
						return ChallangeManager.LEADERBOARDID_CRASHABLE_2;

					case ChallangeSceneIndex._2Game_Crashable_03:
						return ChallangeManager.LEADERBOARDID_CRASHABLE_3;

					case ChallangeSceneIndex._2Game_Crashable_04:
						return ChallangeManager.LEADERBOARDID_CRASHABLE_4;

					default:
						throw new NotImplementedException("GetChallangeCircuit_LeaderboardId :: killo, te falta configurar esta parte");
				}
		}

		throw new NotImplementedException("GetChallangeCircuit_LeaderboardId :: killo, te falta configurar esta parte");
	}
	
	public static string GetChallangeCircuitName(ChallangeKey key, ChallangeSceneIndex sceneIndex)
	{
		// The index is zero-based, so 1 is added: Trial_02 gives the localized Trial name followed
		// by 2.
		return String.Format( "{0} {1}", Localization.Get( GetChallangeLocalizationKey_Name(key) ), GetChallangeCircuit_Index(key, sceneIndex) + 1 );
	}

	/// <summary>
	/// Seeds the dictionary with a new entry for each of the twelve circuits. Dictionary.Add throws
	/// if an equal identifier is already present, so the dictionary must not already hold these
	/// entries.
	/// </summary>
	public static void InitializePlayerPrefs(Dictionary<ChallangePlayerPrefIdentifier, ChallangePlayerPref> playerPrefs)
	{
		// TRIAL
		AddPlayerPrefs(ChallangeKey.Trial, ChallangeSceneIndex._2Game_Trial_01, playerPrefs);
		AddPlayerPrefs(ChallangeKey.Trial, ChallangeSceneIndex._2Game_Trial_02, playerPrefs);
		AddPlayerPrefs(ChallangeKey.Trial, ChallangeSceneIndex._2Game_Trial_03, playerPrefs);
		AddPlayerPrefs(ChallangeKey.Trial, ChallangeSceneIndex._2Game_Trial_04, playerPrefs);

		// RADAR
		AddPlayerPrefs(ChallangeKey.Radar, ChallangeSceneIndex._2Game_Radar_01, playerPrefs);
		AddPlayerPrefs(ChallangeKey.Radar, ChallangeSceneIndex._2Game_Radar_02, playerPrefs);
		AddPlayerPrefs(ChallangeKey.Radar, ChallangeSceneIndex._2Game_Radar_03, playerPrefs);
		AddPlayerPrefs(ChallangeKey.Radar, ChallangeSceneIndex._2Game_Radar_04, playerPrefs);

		// CRASHABLE
		AddPlayerPrefs(ChallangeKey.Crashable, ChallangeSceneIndex._2Game_Crashable_01, playerPrefs);
		AddPlayerPrefs(ChallangeKey.Crashable, ChallangeSceneIndex._2Game_Crashable_02, playerPrefs);
		AddPlayerPrefs(ChallangeKey.Crashable, ChallangeSceneIndex._2Game_Crashable_03, playerPrefs);
		AddPlayerPrefs(ChallangeKey.Crashable, ChallangeSceneIndex._2Game_Crashable_04, playerPrefs);
	}

	private static void AddPlayerPrefs(ChallangeKey key, ChallangeSceneIndex sceneIndex, Dictionary<ChallangePlayerPrefIdentifier, ChallangePlayerPref> playerPrefs)
	{
		// The same identifier object becomes the dictionary key and is also passed to the entry's
		// constructor.
		var identifier = new ChallangePlayerPrefIdentifier(key, sceneIndex);
		
		playerPrefs.Add( identifier, new ChallangePlayerPref( identifier ) );
	}

	public static long FormatElapsedTimeToGameServices(float elapsedSecondsTime)
	{
		// Converts seconds to whole milliseconds, truncated: 12.3456 s becomes 12345.
		return (long)(elapsedSecondsTime * 1000);
	}

	public static long FormatSpeedToGameServices(float totalSpeed)
	{
		// Drops the fractional part: 87.9 becomes 87.
		return (long)totalSpeed;

	}
	public static long FormatCrashablesToGameServices(int totalCrashables)
	{
		// Widened to long unchanged, so all three formats feed the same leaderboard call.
		return totalCrashables;
	}
}
