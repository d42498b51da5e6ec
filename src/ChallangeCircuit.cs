/*
 * Represents one circuit of a challenge: a trigger zone in the world that the car drives into, and
 * a scene loaded additively when the circuit is played. The trigger callbacks set
 * isInActivationZone, and each call to CheckIsInActivationZone turns changes of that flag into
 * enter, stay and exit events. LoadCircuitAsync starts the scene load, and
 * CheckEnterAsyncOperation, polled afterwards, raises the entered event once the load finishes.
 * UnloadCircuit tears the scene down and shows the zone again. The public result fields are filled
 * by Challange, and the leaderboard methods send scores or open a leaderboard through the game
 * services manager.
 */
using UnityEngine;

public class ChallangeCircuit : MonoBehaviour 
{
	[Tooltip("")]
	public Transform activationZone;
	
	[Tooltip("")]
	public ChallangeSceneIndex sceneIndex;

	public event ChallangeCircuitEventCallback OnEnterInActivationZoneEvent;
	public event ChallangeCircuitEventCallback OnStayInActivationZoneEvent;
	public event ChallangeCircuitEventCallback OnExitInActivationZoneEvent;

	public event ChallangeCircuitEventCallback OnEnteringEvent;
	public event ChallangeCircuitEventCallback OnEnteredEvent;
	public event ChallangeCircuitEventCallback OnLeaveEvent;

	[HideInInspector]
	public float proportion;
	[HideInInspector]
	public float money;

	[HideInInspector]
	public bool isInActivationZone;
	[HideInInspector]
	public bool earnProportion = true;
	[HideInInspector]
	public bool completed;
	[HideInInspector]
	public bool isLoaded;
	[HideInInspector]
	public float bestTime;
	[HideInInspector]
	public float bestSpeed;
	[HideInInspector]
	public int bestCrashable;

	/// <summary>
	/// Records whether the last CheckIsInActivationZone call saw the car inside, so that enter and
	/// exit fire once per transition.
	/// </summary>
	private bool _hasEnteredInActivationZone;

	private AsyncOperation _asyncOperation;
	private string _sceneName;

	private void Awake()
	{
		this.SetSceneName();
	}
	
	public void CheckIsInActivationZone(Vector3 position)
	{
		// While inside, the first call raises enter and later calls raise stay. While outside,
		// only the first call after being inside raises exit; further calls do nothing.
		if (this.isInActivationZone)
		{
			if ( _hasEnteredInActivationZone == false )
			{
				_hasEnteredInActivationZone = true;

				if (this.OnEnterInActivationZoneEvent != null)
				{
					this.OnEnterInActivationZoneEvent(this);
				}
			}
			else
			{
				if (this.OnStayInActivationZoneEvent != null)
				{
					this.OnStayInActivationZoneEvent(this);
				}
			}
		}
		else 
		{
			if ( _hasEnteredInActivationZone == true )
			{
				_hasEnteredInActivationZone = false;

				if (this.OnExitInActivationZoneEvent != null)
				{
					this.OnExitInActivationZoneEvent(this);
				}
			}
		}
	}

	public void LoadCircuitAsync()
	{
		this.isLoaded = false;
		// Switching the zone off stops its trigger while the circuit is played. The flag is
		// cleared directly so that GetCircuitsInActivationZone no longer lists this circuit during
		// play.
		this.isInActivationZone = false;
		this.activationZone.gameObject.SetActive(false);

		if (this.OnEnteringEvent != null)
		{
			this.OnEnteringEvent(this);
		}

		// The additive load returns an AsyncOperation that CheckEnterAsyncOperation polls. The
		// scene is named by the string built in Awake.
		_asyncOperation = Application.LoadLevelAdditiveAsync(_sceneName);
	}

	public void UnloadCircuit()
	{
		// Finds the loaded content by a GameObject named exactly like the scene, so the circuit
		// scene's content must sit under such an object. Assets no longer referenced are then
		// freed.
		Destroy( GameObject.Find(_sceneName) );
		Resources.UnloadUnusedAssets();

		this.isLoaded = false;
		this.activationZone.gameObject.SetActive(true);

		if (this.OnLeaveEvent != null)
		{
			this.OnLeaveEvent( this );
		}
	}

	public void CheckEnterAsyncOperation()
	{
		// There is nothing to do when no load is pending or the load was already reported.
		if ( _asyncOperation == null ) return;

		if ( _asyncOperation.isDone )
		{
			if (this.OnEnteredEvent != null)
			{
				this.OnEnteredEvent(this);
			}

			// Clearing the operation makes the entered event fire only once per load. isLoaded
			// becomes true only after the handlers have run.
			_asyncOperation = null;
			this.isLoaded = true;
		}
	}

	void OnTriggerEnter(Collider col)
	{
		// Only colliders tagged Car count, and each change asks the challenge GUI to refresh.
		if (col.CompareTag("Car"))
		{
			this.isInActivationZone = true;
			MySingleton<Manager>.Instance.guiChallangeModeLogic.UpdateChallangeMode();
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (col.CompareTag("Car"))
		{
			this.isInActivationZone = false;
			MySingleton<Manager>.Instance.guiChallangeModeLogic.UpdateChallangeMode();
		}
	}

	// Removes "_" at the beginning of scene name
	private void SetSceneName()
	{
		// Example: _2Game_Trial_01 becomes 2Game_Trial_01, and names without a leading underscore
		// are used as they are. This runs in Awake, so a later change of sceneIndex does not
		// update the name.
		if ( this.sceneIndex.ToString("g").IndexOf("_") == 0 )
		{
			_sceneName = this.sceneIndex.ToString("g").Substring(1);
		}
		else
		{
			_sceneName = this.sceneIndex.ToString("g");
		}
	}

	public string GetSceneName()
	{
		return _sceneName;
	}

	public void ShareScoreTrialLeaderboard(ChallangeKey key, float elapsedTime)
	{
		// Non-positive times are not sent. The time goes out in milliseconds, and nothing is sent
		// on the Amazon platform.
		if ( elapsedTime <= 0 ) return;

		if ( MySingleton<Manager>.Instance.platform != Manager.Platform.Amazon )
		{
			MySingleton<Manager>.Instance.gameServicesManager.ShareLeaderboardScore
			(
				ChallangeConfiguration.GetChallangeCircuit_LeaderboardId(key, this.sceneIndex),
				ChallangeConfiguration.FormatElapsedTimeToGameServices(elapsedTime)
			);
		}
	}
	
	public void ShareScoreRadarLeaderboard(ChallangeKey key, float totalSpeed)
	{
		// Non-positive speeds are not sent, and the value is sent with its fraction dropped.
		if ( totalSpeed <= 0 ) return;

		if ( MySingleton<Manager>.Instance.platform != Manager.Platform.Amazon )
		{
			MySingleton<Manager>.Instance.gameServicesManager.ShareLeaderboardScore
			(
				ChallangeConfiguration.GetChallangeCircuit_LeaderboardId(key, this.sceneIndex),
				ChallangeConfiguration.FormatSpeedToGameServices(totalSpeed)
			);
		}
	}
	
	public void ShareScoreCrashablesLeaderboard(ChallangeKey key, int totalCrashables)
	{
		// Runs below the crashable minimum are not sent.
		if (totalCrashables < CrashableChallangeManager.CRASHABLE_MINIMUM_SCORE) return;

		if (MySingleton<Manager>.Instance.platform != Manager.Platform.Amazon)
		{
			MySingleton<Manager>.Instance.gameServicesManager.ShareLeaderboardScore
				(
					ChallangeConfiguration.GetChallangeCircuit_LeaderboardId(key, this.sceneIndex),
					ChallangeConfiguration.FormatCrashablesToGameServices(totalCrashables)
				);
		}
	}

	public void ShowLeaderboard(ChallangeKey key)
	{
		// Subscribed once at a time; the handler unsubscribes itself when the login succeeds.
		MySingleton<Manager>.Instance.gameServicesManager.loginSucceedBeforeShowLeaderboardEvent -= OnLoginSucceedBeforeShowLeaderboard;
		MySingleton<Manager>.Instance.gameServicesManager.loginSucceedBeforeShowLeaderboardEvent += OnLoginSucceedBeforeShowLeaderboard;
		Debug.Log(ChallangeConfiguration.GetChallangeCircuit_LeaderboardId(key, this.sceneIndex));
		// Shows the leaderboard, or asks for a login first; after a successful login the handler
		// below runs.
		MySingleton<Manager>.Instance.gameServicesManager.ShowLeaderboardOrLogin(ChallangeConfiguration.GetChallangeCircuit_LeaderboardId(key, this.sceneIndex));
	}

	private void OnLoginSucceedBeforeShowLeaderboard()
	{
		MySingleton<Manager>.Instance.gameServicesManager.loginSucceedBeforeShowLeaderboardEvent -= OnLoginSucceedBeforeShowLeaderboard;
		// After the login, the challenge manager is asked to report all scores.
		MySingleton<Manager>.Instance.challangeManager.ReportAllScoresWhenLoginSucceed();
	}
}
