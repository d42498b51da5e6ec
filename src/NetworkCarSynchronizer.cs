/*
 * Keeps a car's pose in step across the network. The owner writes its position, rotation and a
 * running tick on each serialization. Every other client buffers those snapshots and moves its
 * copy of the car toward them in Update. Snapshots are kept newest-first in a fixed buffer. Update
 * takes the oldest snapshot newer than the one last reached and interpolates from the car's
 * current pose to it. If interpolation yields NaN positions for long enough, the component falls
 * back to snapping onto the newest snapshot. The owner also saves its pose every two seconds for
 * reconnection.
 */
using UnityEngine;
using System.Collections;
using GaldaRa.Network;

public class NetworkCarSynchronizer : NetworkBehaviour {

	//State buffers
	/// <summary>
	/// Estructura que define una foto instantánea del estado de la entidad en un momento dado
	/// </summary>
	[SerializeField]
	public struct Snapshot
	{
		public Vector3 syncPosition;
		public Quaternion syncRotation;
		public double timeStamp;
		public int tick;

		// Constructor for easy creation of a snapshot struct
		public Snapshot(Vector3 syncPosition, Quaternion syncRotation, double timeStamp, int tick)
		{
			this.syncPosition = syncPosition;
			this.syncRotation = syncRotation;
			this.timeStamp = timeStamp;
			this.tick = tick;
		}
	}
	
	public enum SynchronizationType { None, InterpolationWithLerp };
	
	[HideInInspector]
	private Rigidbody sharedRigidbody;
	
	[HideInInspector]
	private Transform sharedTransform;
	
	[HideInInspector]
	private bool thereIsUpdate = false;

	//Interpolation
	public SynchronizationType synchronizationType = SynchronizationType.InterpolationWithLerp;
	/// <summary>
	/// Replaced by 1/50 minus spareLerp each time a new target is chosen, so it sets the duration
	/// of each interpolation step.
	/// </summary>
	public float interpolationBackTime = 0.1f; //100ms
	public float syncDelay = 0.0f; //The time when we recieve the actual value (after waiting in the buffer)
	private float syncTime = 0.0f; //The current LERP timestamp
	
	/// <summary>
	/// Slot 0 holds the newest snapshot; bufferLength must match this array's length, since the
	/// shift and search loops index by it.
	/// </summary>
	public Snapshot[] buffer = new Snapshot[25];
	private int bufferLength = 25;
	/// <summary>
	/// Raised by each new snapshot, up to 25, and lowered by each target search.
	/// </summary>
	public int statesCount = 0;

	private int ticks = 0;
	private float lastNaNErrorTimestamp = 0f;
    private bool hasNaNError = false;
    private float maxTimeWithNaNErrors = 1.5f; //The maximum time allowed to have an NaN position
    private float spareLerp = 0f;
    private bool lastSnapshotReached = true;

	private bool statusReset = false;
	private Snapshot lastState;
	private Snapshot targetState;

	private float t = 0.0f;

	//Ping calculation
	private double lastPing;
	private double averagePing;
	private int pingSamples;

	private double averageJitter;
	private int jitterSamples;


    #region Hidden state
    [HideInInspector]
    public int currentIndex = -1;
    [HideInInspector]
    public float averageFactor = 1f;

    #endregion
    #region Initialization

    protected override void Awake() 
	{
		base.Awake();
        if (Manager.Instance.gameMode != Manager.GameMode.Multiplayer)
        {
            DestroyImmediate(this);
            return;
        }

        if (observed == null)
		{
			observed = this;
		}
		
		if (sharedRigidbody == null)
		{
			sharedRigidbody = this.rigidbody;
		}
		
		if (sharedTransform == null)
		{
			sharedTransform = this.transform;
		}
		
		// Remote copies are kinematic and ignore gravity, so physics does not fight the pose that
		// Update writes.
		if (!isMine && sharedRigidbody)
		{
			//Disables remote rigidbodies
			sharedRigidbody.useGravity = false;
			sharedRigidbody.isKinematic = true;
		}


	}

	void Start()
	{
		//Autosave position as leaving data just if we are the owner
		if (isMine)
		{
            // Started by name so that the StopCoroutine call in OnDestroy, which also uses the
            // name, can stop it.
            StartCoroutine("SaveMyTransform");
		}
	}

	#endregion
	
	#region  Send and Receive
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			SendProperties(ref stream);
		}
		else
		{
			ReceiveProperties(ref stream, info);
		}		
	}
	
	private void SendProperties(ref PhotonStream stream)
	{		
		// The order here must match ReceiveProperties: position, rotation, then tick.
		stream.SendNext(sharedTransform.position);
		stream.SendNext(sharedTransform.rotation);
		stream.SendNext(ticks);
		ticks++;
	}
	
	private void ReceiveProperties(ref PhotonStream stream, PhotonMessageInfo info)
	{
		// Receive latest state information
		Snapshot recivedState = new Snapshot((Vector3) stream.ReceiveNext(), (Quaternion) stream.ReceiveNext(), info.timestamp, (int) stream.ReceiveNext());

		// Once more than one state is held, a state older than slot 0 is dropped.
		if(statesCount > 1 && recivedState.timeStamp < buffer[0].timeStamp)
		{
			return;
		}

		if(synchronizationType == SynchronizationType.None)
		{
			// Without interpolation only the latest state matters, so it simply overwrites slot 0
			// and statesCount is not raised.
			buffer[0] = recivedState;
			return;
		}

		// A repeated timestamp replaces slot 0. Otherwise every entry shifts one slot older,
		// dropping slot 24, and the new state goes into slot 0.
		if(recivedState.timeStamp == buffer[0].timeStamp)
		{
			buffer[0] = recivedState;
		}
		else
		{
			for(int i = bufferLength - 1; i >= 1; i--)
			{
				buffer[i] = buffer[i-1];
			}
			
			buffer[0] = recivedState;
			statesCount = Mathf.Min(statesCount + 1, bufferLength);
		}
	}
	#endregion
    /// <summary>
    /// Método auxiliar usado para detectar posibles anomalias en la posicion del jugador remoto debido a fallos de interpolacion
    /// </summary>
    private void CheckNanValues()
    {
        Vector3 position = sharedTransform.position;
        if (float.IsNaN(position.x) || float.IsNaN(position.y) || float.IsNaN(position.z))
        {
            if (hasNaNError)
            {
                // Measured from the first frame of the current NaN streak. NaN must therefore last
                // 1.5 seconds without a clean frame before interpolation is switched off for the
                // rest of this component's life.
                float diff = Time.time - lastNaNErrorTimestamp;
                if (diff >= maxTimeWithNaNErrors)
                {
                    Debug.LogWarning("La posicion interpolada tiene anomalias. Desactivando interpolacion");
                    synchronizationType = SynchronizationType.None;
                }
            }
            else
            {
                hasNaNError = true;
                lastNaNErrorTimestamp = Time.time;
            }
        }
        else
        {
            hasNaNError = false;
        }
    }

    #region Move Remote Objects
    private void Update()
	{
		if(!isMine)
		{
			if(synchronizationType == SynchronizationType.None)
			{
				sharedTransform.position = buffer[0].syncPosition;
				sharedTransform.rotation = buffer[0].syncRotation;
			}
			else if(synchronizationType == SynchronizationType.InterpolationWithLerp)
			{
				if(lastSnapshotReached)
				{
					if(!statusReset)
					{
						// Interpolation restarts from where the car is now. It carries the
						// timestamp of the snapshot just reached, so the search finds only later
						// ones.
						lastState = new Snapshot(sharedTransform.position, sharedTransform.rotation, targetState.timeStamp, targetState.tick);
						statusReset = true;
					}
					bool foundTarget = false;

					spareLerp = Mathf.Max(syncDelay - interpolationBackTime, 0f);
		
					foundTarget = GetNextSnapshot(ref targetState, lastState.timeStamp);
		
					if(foundTarget)
					{
                        //Añadimos el "sobrante" que nos ha sobrado porque un paquete ha llegado despues (hemos dado tiempo de más)
                        float referenceBackTime = 1f/50f;
                        // With syncDelay at 0, spareLerp is 0 and each step lasts 0.02 seconds.
                        interpolationBackTime = referenceBackTime - spareLerp;
						syncTime = 0f;
						t = 0f;
						lastSnapshotReached = false;
                        statusReset = false;
					}
				}
				
				if(!lastSnapshotReached)
				{
					syncTime += Time.deltaTime;
					t = syncTime / (interpolationBackTime);
					
					// Position is not clamped, so on a frame where t passes 1 it overshoots the
					// target (t = 1.6 moves 60% past it), while Quaternion.Slerp clamps rotation
					// at the target.
					sharedTransform.position = Vector3LerpUnclamped(lastState.syncPosition, targetState.syncPosition, t);
					sharedTransform.rotation = Quaternion.Slerp(lastState.syncRotation, targetState.syncRotation, t);
				
					lastSnapshotReached = (t >= 1f);
				}
			}

            if (synchronizationType == SynchronizationType.InterpolationWithLerp)
            {
                CheckNanValues();
            }
		}
	}
	
	Vector3 Vector3LerpUnclamped(Vector3 from, Vector3 to, float t)
	{
	     return new Vector3(from.x +(to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
	}
	
	private bool GetNextSnapshot(ref Snapshot nextSnapShot, double timeStamp)
	{
		bool foundASnapshot = false;
		
		if (statesCount == 0)
		{
			return false;
		}

		// Scans from the oldest slot toward slot 0, so it picks the oldest snapshot still newer
		// than timeStamp rather than the newest.
		for (int i = bufferLength - 1; i >= 0; i--)
		{
			if (buffer[i].timeStamp > timeStamp)
			{
				// whe found a new one!
				nextSnapShot = buffer[i];
				foundASnapshot = true;
				currentIndex = i;
				break;
			}
		}
		// When nothing is newer, the target is still set to slot 0, but returning false keeps
		// Update waiting for a later snapshot.
		if (!foundASnapshot)
		{
			// Arriving here means no new snapshot was added, so take the most recently added
			// (there will be some dejitter stability here as well)
			nextSnapShot = buffer[0];
		}

		// Lowered on every call, whether or not a snapshot was found, and never below zero.
		statesCount = Mathf.Max(statesCount - 1, 0);

		return foundASnapshot;
	}
	#endregion


	private void CalculateAveragePing(double newPing)
	{
		// Running mean: with 2 samples averaging 100 and a new ping of 130, the mean becomes
		// (2×100 + 130)/3 = 110.
		averagePing = ((pingSamples * averagePing) + newPing) / (pingSamples + 1);
		pingSamples ++;
		// Jitter is the running mean of the absolute change between consecutive pings.
		double auxJitter = lastPing - newPing;
		if(auxJitter < 0) auxJitter *= -1;
		averageJitter = ((jitterSamples * averageJitter) + auxJitter) / (jitterSamples + 1);
		jitterSamples ++;
		lastPing = newPing;
	}

    /// <summary>
    /// Método corutina que se ejecuta periodicamente guardando la posición del jugador para poder reconectarse
    /// </summary>
    /// <returns></returns>
    IEnumerator SaveMyTransform()
    {
        // Stops once disconnected, so the last saved pose is the one from before the connection
        // dropped.
        while (Manager.Instance.networkManager.connected)
        {
            Manager.Instance.connection.reconnectionData = new Connection.ReconnectData(Manager.Instance.networkRooms.currentRoom.name, Manager.Instance.networkGame.miniGameSelected, this.transform.position, this.transform.rotation);
            yield return new WaitForSeconds(2);
        }
    }
    #region network callbacks
    void OnEnable()
    {
        if (Manager.Instance.gameMode != Manager.GameMode.Multiplayer)
        {
            observed = null;
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        StopCoroutine("SaveMyTransform");
    }

    #endregion
}
