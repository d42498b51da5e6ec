/*
 * Per-car record of one challenge's progress. LoadPlayerPref reads the stored result for each
 * circuit of the challenge, marks which circuits pass, and sets completed only when every circuit
 * has a best time. Only challangeKey is serialized; the other fields are rebuilt on each load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class ChallangeInfoCarExtension 
{
	public ChallangeKey challangeKey;

	[NonSerialized]
	public Dictionary<ChallangeSceneIndex, bool> circuitsStatus;

	[NonSerialized]
	public bool completed;
	
	private ChallangePlayerPref _playerPref;
    
	public void LoadPlayerPref()
	{
	    this.completed = true;

		this.circuitsStatus = new Dictionary<ChallangeSceneIndex, bool>();

		ChallangeSceneIndex[] circuitsSceneIndex = ChallangeConfiguration.GetChallangeCircuitsSceneIndex(this.challangeKey);

		for (int i = 0; i < circuitsSceneIndex.Length; i++)
		{
			_playerPref = MySingleton<Manager>.Instance.challangeManager.GetPlayerPref(this.challangeKey, circuitsSceneIndex[i]);

			// Only Crashable and Trial fill circuitsStatus, so Radar circuits get no entry.
			switch (this.challangeKey)
			{
				case ChallangeKey.Crashable:
					var minimumCrashes = MySingleton<Manager>.Instance.guiChallangeModeLogic.crashableChallengeManager.minimumCrashesLocal;
					// Reaching the local minimum counts, as Challange counts reaching CRASHABLE_MINIMUM_SCORE.
					this.circuitsStatus.Add(circuitsSceneIndex[i], _playerPref.totalCrashables >= minimumCrashes);
					break;

				case ChallangeKey.Trial :
					this.circuitsStatus.Add(circuitsSceneIndex[i], _playerPref.bestTime > 0);
					break;
			}
			
			// completed checks the best time for every key, Crashable included.
			if (_playerPref.bestTime <= 0)
			{
				this.completed = false;
			}
		}
	}
}
