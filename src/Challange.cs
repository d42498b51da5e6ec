/*
 * Manages one challenge made of several circuit objects: it works out which circuit the player
 * enters, loads and unloads that circuit, and turns saved best results into a reward description.
 * PlayCircuit stores the circuit index, starts the additive load and then reloads saved results,
 * and that reload recomputes the reward. The save methods store a better result, credit money when
 * the current reward is money, and reload again. The current index is the state most methods
 * share; it is -1 when the player is outside every circuit. The reward, enabledCircuits and the
 * per-circuit result fields are all rewritten in place on each reload.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Challange : MonoBehaviour
{
	/// <summary>
	/// Because the event is static, a subscriber hears every challenge. It is raised with true when
	/// a circuit is entered and false when it is left, but only while the manager's isNewGUI flag
	/// is set.
	/// </summary>
	public static event ChallengeHasStarted OnChallengeStarted;
	public delegate void ChallengeHasStarted(bool inProgress);
	
	[Tooltip("Key utilizada para identificar en PlayerPref y escenas de menú")]
	public ChallangeKey key;

	[Tooltip("Tipo de desafío")]
	public ChallangeType type;

	[Tooltip("")]
	public ChallangeScoringSystem scoringSystem;
	
	[Tooltip("")]
	public InfoCar infoCar;
	
	[Tooltip("Circuitos del desafío")]
	public ChallangeCircuit[] circuits;
	[HideInInspector]
	public List<ChallangeCircuit> enabledCircuits;

	private List<ChallangeCircuit> _circuitsResult;
	private ChallangePlayerPref _playerPref;
	private ChallangeReward _challangeReward;

	/// <summary>
	/// -1 means no circuit is entered. Otherwise it is an index into circuits, set by PlayCircuit
	/// and reset by LeaveCircuit.
	/// </summary>
	private int _currentCircuitIndex = -1;

	private void Awake()
	{
		// Created in Awake, which Unity runs before any Start, so other scripts' Start code can
		// already call GetCircuitsInActivationZone or GetReward.
		_circuitsResult = new List<ChallangeCircuit>();
		_challangeReward = new ChallangeReward();
	}

	private void Start()
	{
		this.enabledCircuits = new List<ChallangeCircuit>();

		this.SetEnabledCircuits();
	}
	

	public void PlayCircuit(ChallangeCircuit circuit)
	{
		// Matches by reference against circuits. A circuit that is not in the array does nothing
		// and raises no event.
		for (int i = 0; i < circuits.Length; i++)
		{
			if ( circuit == circuits[i] )
			{
				// The index must be set before LoadPlayerPref runs, because its final SetReward
				// step indexes circuits with it.
				this.SetCurrentCircuit(i);
				this.EnterCircuitAsync(i);
				this.LoadPlayerPref();

				if (OnChallengeStarted != null && MySingleton<Manager>.Instance.isNewGUI)
				{
					OnChallengeStarted(true);
				}
				
				return;
			}
		}
	}

	public void LeaveCircuit()
	{
		// ExitCircuit needs the index to know which circuit to unload, so it must run before the
		// index is reset to -1.
		ExitCircuit(_currentCircuitIndex);
		UnsetCurrentCircuit();

		// Resets GUI counters for the challenge that the mode manager reports as active, chosen by
		// its key. Trial keeps no counters, so there is nothing to reset for it.
		switch (MySingleton<Manager>.Instance.challangeModeManager.GetChallangeInActivationZone().key)
		{
			case ChallangeKey.Trial :
				break;

			case ChallangeKey.Radar :
				MySingleton<Manager>.Instance.guiChallangeModeLogic.ResetRadarValues();
				break;

			case ChallangeKey.Crashable :
				MySingleton<Manager>.Instance.guiChallangeModeLogic.ResetCrashablesValues();
				break;
		}

		if (OnChallengeStarted != null && MySingleton<Manager>.Instance.isNewGUI)
		{
			OnChallengeStarted(false);
		}
	}

	private void SetCurrentCircuit(int index)
	{
		// An out-of-range value is logged and ignored, and the previous index stays in place.
		if (index <= -1 || index >= circuits.Length)
		{
			Debug.LogError(String.Format("el index pasado a EnterCircuit no es válido. Se le pasó el valor {0}", index));
			return;
		}

		_currentCircuitIndex = index;
	}

	private void UnsetCurrentCircuit()
	{
		_currentCircuitIndex = -1;
	}

	private void EnterCircuitAsync(int index)
	{
		// Uses the same range check as SetCurrentCircuit; an invalid index is logged and nothing
		// is loaded.
		if (index <= -1 || index >= circuits.Length)
		{
			Debug.LogError(String.Format("el index pasado a EnterCircuit no es válido. Se le pasó el valor {0}", index));
			return;
		}

		circuits[index].LoadCircuitAsync();
	}

	private void ExitCircuit(int index)
	{
		if (index <= -1 || index >= circuits.Length)
		{
			Debug.LogError(String.Format("el index pasado a EnterCircuit no es válido. Se le pasó el valor {0}", index));
			return;
		}

		circuits[index].UnloadCircuit();
	}

	public List<ChallangeCircuit> GetCircuitsInActivationZone()
	{
		// The same list instance is cleared and returned on every call, so a caller holding an
		// earlier result sees it replaced.
		_circuitsResult.Clear();

		for (int i = 0; i < circuits.Length; i++)
		{
			// Only active circuits whose trigger currently has the car inside are returned.
			if ( circuits[i].gameObject.activeSelf && circuits[i].isInActivationZone )
			{
				_circuitsResult.Add(circuits[i]);
			}
		}

		return _circuitsResult;
	}

	public bool IsCompleted()
	{
		// Inactive circuits are ignored. With no active circuits the loop finds nothing and the
		// challenge counts as completed.
		for (int i = 0; i < circuits.Length; i++)
		{
			if ( circuits[i].gameObject.activeSelf && circuits[i].completed == false ) 
			{
				return false;
			}
		}

		return true;
	}

	private void SetEnabledCircuits()
	{
		enabledCircuits.Clear();

		for (int i = 0; i < circuits.Length; i++)
		{
			if (circuits[i].gameObject.activeSelf)
			{
				enabledCircuits.Add(circuits[i]);
			}
		}
	}

	/// <summary>
	/// Returns the first circuit, in array order, whose sceneIndex equals the argument, or null
	/// when none does.
	/// </summary>
	public ChallangeCircuit GetFirstCircuit(ChallangeSceneIndex sceneIndex)
	{
		for (int i = 0; i < circuits.Length; i++)
		{
			if ( circuits[i].sceneIndex == sceneIndex ) 
			{
				return circuits[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Indica si el desafio está entrado en alguno de sus circuitos.
	/// </summary>
	public bool IsInCircuit()
	{
		return _currentCircuitIndex > -1;
	}

	public ChallangeCircuit GetCurrentCircuit()
	{
		// Returns null when no circuit is entered, so callers must check the result before using
		// it.
		return IsInCircuit() ? circuits[_currentCircuitIndex] : null;
	}

	public string GetCircuitName(ChallangeCircuit circuit)
	{
		// Example: for the third Radar scene index this gives the localized Radar name followed by
		// 3.
		return ChallangeConfiguration.GetChallangeCircuitName(key, circuit.sceneIndex);
	}

	public string GetResume()
	{
		return Localization.Get( ChallangeConfiguration.GetChallangeLocalizationKey_Resume(key) );
	}

	/// <summary>
	/// A circuit is completed when it has any best time (a best speed for radar), or for crashable challenges when the
	/// stored crash count reaches CRASHABLE_MINIMUM_SCORE; earnProportion is its inverse.
	/// </summary>
	public void LoadCircuitPlayerPref(ChallangeCircuit circuit)
	{
		// The stored entry comes from the challenge manager per key and scene index. Its best
		// values are copied onto the circuit so that SetReward and other readers find the
		// completed state there.
		_playerPref = MySingleton<Manager>.Instance.challangeManager.GetPlayerPref(key, circuit.sceneIndex);

		circuit.bestSpeed = _playerPref.totalSpeed;
		circuit.bestTime = _playerPref.bestTime;
		circuit.bestCrashable = _playerPref.totalCrashables;

		if (type == ChallangeType.Crashable)
		{
			circuit.completed = _playerPref.totalCrashables >= CrashableChallangeManager.CRASHABLE_MINIMUM_SCORE;
		}
		else
		{
			circuit.completed = (type == ChallangeType.Radar ? _playerPref.totalSpeed : _playerPref.bestTime) > 0;
		}

		circuit.earnProportion = !circuit.completed;
	}

	/// <summary>
	/// Reloads saved results for every enabled circuit and assigns each one its progress share and
	/// money according to the scoring system, then rebuilds the reward from those values.
	/// </summary>
	private void LoadPlayerPref()
	{
		switch (this.scoringSystem)
		{
			case ChallangeScoringSystem.AvgProportionOrMoney:
				// Each enabled circuit gets an equal share of 100: with four enabled circuits each
				// is worth 25, with three about 33.33. With no enabled circuits the loop body
				// never runs.
				float proportion = 100f / this.enabledCircuits.Count;

				for (int i = 0; i < this.enabledCircuits.Count; i++)
				{
					this.LoadCircuitPlayerPref( this.enabledCircuits[i] );

					this.enabledCircuits[i].proportion = proportion;
					this.enabledCircuits[i].money = ChallangeConfiguration.GetChallangeCircuit_Money(key, this.enabledCircuits[i].sceneIndex);
				}
				break;

			case ChallangeScoringSystem.ProportionOrMoney:
				for (int i = 0; i < this.enabledCircuits.Count; i++)
				{
					this.LoadCircuitPlayerPref( this.enabledCircuits[i] );

					// In this scoring system the share comes from the configuration table instead
					// of being split evenly.
					this.enabledCircuits[i].proportion = ChallangeConfiguration.GetChallangeCircuit_Proportion(key, this.enabledCircuits[i].sceneIndex);
					this.enabledCircuits[i].money = ChallangeConfiguration.GetChallangeCircuit_Money(key, this.enabledCircuits[i].sceneIndex);
				}
				break;

			case ChallangeScoringSystem.Proportion :
				throw new NotImplementedException("Falta programar lógica para ChallangeScoringSystem.Proportion");

			case ChallangeScoringSystem.Money:
				for (int i = 0; i < this.enabledCircuits.Count; i++)
				{
					this.LoadCircuitPlayerPref( this.enabledCircuits[i] );

					this.enabledCircuits[i].money = ChallangeConfiguration.GetChallangeCircuit_Money(key, this.enabledCircuits[i].sceneIndex);
				}
				break;
		}

		// Called last because SetReward reads the completed and proportion values written just
		// above.
		this.SetReward();
	}

	public void SaveCurrentCircuitPlayerPrefs(float elapsedTime)
	{
		_playerPref = MySingleton<Manager>.Instance.challangeManager.GetPlayerPref(key, GetCurrentCircuit().sceneIndex);

		// A best time is replaced when none is stored yet (0) or the new time is shorter. Example:
		// stored 61.2 with elapsed 58.7 saves 58.7, while elapsed 63.0 keeps 61.2.
		if (_playerPref.bestTime == 0 || _playerPref.bestTime > elapsedTime)
		{
			_playerPref.bestTime = elapsedTime;
			_playerPref.SaveBestTime(key, GetCurrentCircuit().sceneIndex);
		}
		
		// This reward type was computed at the last reload, before this run was stored. Under
		// AvgProportionOrMoney, money is credited only if the circuit already counted as completed
		// at that reload; under Money scoring it is credited on every call.
		if ( _challangeReward.rewardType == ChallangeRewardType.Money )
		{
		    BillingManager.CreditBalance((decimal)_challangeReward.money);
		}

		// Reloading makes the new best count toward completed and recomputes the reward for the
		// next run.
		this.LoadPlayerPref();
	}

	public void SaveRadarsScorePlayerPrefs(float totalSpeed)
	{
		_playerPref = MySingleton<Manager>.Instance.challangeManager.GetPlayerPref(key, GetCurrentCircuit().sceneIndex);

		// A higher total speed is better, so it replaces the stored value when it is larger or
		// when nothing is stored.
		if (_playerPref.totalSpeed == 0 || _playerPref.totalSpeed < totalSpeed)
		{
			_playerPref.totalSpeed = totalSpeed;
			_playerPref.SaveBestSpeed(key, GetCurrentCircuit().sceneIndex);
			Debug.Log("Guardado en playerpref: " + totalSpeed + " metros por segundo");
		}
		
		if ( _challangeReward.rewardType == ChallangeRewardType.Money )
		{
		    BillingManager.CreditBalance((decimal)_challangeReward.money);
		}

		this.LoadPlayerPref();
	}

	public void SaveCrashableScorePlayerPrefs(int totalCrashables)
	{
		_playerPref = MySingleton<Manager>.Instance.challangeManager.GetPlayerPref(key, GetCurrentCircuit().sceneIndex);

		// The largest crash count is kept. Example: stored 12 and a new 15 saves 15, while a new 9
		// keeps 12.
		if (_playerPref.totalCrashables == 0 || _playerPref.totalCrashables < totalCrashables)
		{
			_playerPref.totalCrashables = totalCrashables;
			_playerPref.SaveBestCrashables(key, GetCurrentCircuit().sceneIndex);
			Debug.Log("Guardado en playerpref: " + totalCrashables + " crashables");
		}
		
		if ( _challangeReward.rewardType == ChallangeRewardType.Money )
		{
		    BillingManager.CreditBalance((decimal)_challangeReward.money);
		}

		this.LoadPlayerPref();
	}

	/// <summary>
	/// Builds the reward the current circuit offers from the completion of the other enabled
	/// circuits and the current circuit's own state; it needs a valid current index.
	/// </summary>
	private void SetReward()
	{
		switch (this.scoringSystem)
		{
			case ChallangeScoringSystem.AvgProportionOrMoney :
				bool allCircuitsCompleted = true;
				float progress = 0;
				
				// The current circuit is skipped here and handled on its own below, so its share
				// is added only once.
				for (int i = 0; i < this.enabledCircuits.Count; i++)
				{
					if (this.enabledCircuits[i] == this.circuits[_currentCircuitIndex])
					{
						continue;
					}

					if (this.enabledCircuits[i].completed)
					{
						progress += this.enabledCircuits[i].proportion;
					}
					else
					{
						allCircuitsCompleted = false;
					}
				}

				_challangeReward.proportion = circuits[_currentCircuitIndex].proportion;
				_challangeReward.money = circuits[_currentCircuitIndex].money;

				// Example with four enabled circuits worth 25 each. If the other three are
				// completed and the current one is not, the reward is the car with progress 100.
				// If only two others are completed and the current one is not, it is Proportion
				// with progress 50 + 25 = 75. If the current one is already completed, it is
				// Money, with progress summed the same way.
				if (allCircuitsCompleted == true && this.circuits[_currentCircuitIndex].completed == false)
				{
					_challangeReward.completed = true;
					_challangeReward.progress = 100;

					_challangeReward.rewardType = ChallangeRewardType.Car;
				}
				else
				{
					_challangeReward.completed = false;
					_challangeReward.rewardType = ( this.circuits[_currentCircuitIndex].completed ) ? ChallangeRewardType.Money : ChallangeRewardType.Proportion;
					_challangeReward.progress = progress + circuits[_currentCircuitIndex].proportion;
				}

				break;

			case ChallangeScoringSystem.ProportionOrMoney:
				throw new NotImplementedException("Falta programar lógica para ChallangeScoringSystem.AverangeAboutCircuit");

			case ChallangeScoringSystem.Proportion:
				throw new NotImplementedException("Falta programar lógica para ChallangeScoringSystem.OnlyCircuitValue");

			case ChallangeScoringSystem.Money :
				// Money scoring always offers the circuit's money and leaves proportion, progress
				// and completed as earlier calls set them.
				_challangeReward.money = circuits[_currentCircuitIndex].money;
				_challangeReward.rewardType = ChallangeRewardType.Money;
				break;
		}
	}

	public ChallangeReward GetReward()
	{
		// Returns the shared instance, which later reloads overwrite in place.
		return _challangeReward;
	}

	public void ShareCurrentCircuitScoreLeaderboardTime(float result) 
	{
		if ( this.GetCurrentCircuit() != null )
		{
			// The share runs in a coroutine, so it happens on a later frame rather than inside the
			// caller.
			StartCoroutine( this.ShareScoreLeaderboardBackgroundTime(result) );
		}
	}
	public void ShareCurrentCircuitScoreLeaderboardSpeed(float result) 
	{
		if ( this.GetCurrentCircuit() != null )
		{
			StartCoroutine( this.ShareScoreLeaderboardBackgroundSpeed(result) );
		}
	}
	public void ShareCurrentCircuitScoreLeaderboardCrashables(int result) 
	{
		if ( this.GetCurrentCircuit() != null )
		{
			StartCoroutine( this.ShareScoreLeaderboardBackgroundCrashables(result) );
		}
	}

	private IEnumerator ShareScoreLeaderboardBackgroundTime(float result)
	{
		// Waits one frame, then looks up the current circuit again at that point.
		yield return null;

		this.GetCurrentCircuit().ShareScoreTrialLeaderboard(key, result);
	}
	private IEnumerator ShareScoreLeaderboardBackgroundSpeed(float result)
	{
		yield return null;

		this.GetCurrentCircuit().ShareScoreRadarLeaderboard(key, result);
	}
	private IEnumerator ShareScoreLeaderboardBackgroundCrashables(int result)
	{
		yield return null;


		this.GetCurrentCircuit().ShareScoreCrashablesLeaderboard(key, result);
	}

	public void ShowCurrentCircuitLeaderboard()
	{
		// Passes null when no circuit is entered, and ShowCircuitLeaderboard ignores null.
		this.ShowCircuitLeaderboard( this.GetCurrentCircuit() );
	}

	public void ShowCircuitLeaderboard(ChallangeCircuit circuit)
	{
		if ( circuit != null )
		{
			circuit.ShowLeaderboard(key);
		}
	}
	
	public int GetCurrentCircuitIndex()
	{
		return _currentCircuitIndex;
	}
}
