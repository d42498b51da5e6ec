/*
 * Disconnects the local player for inactivity when their own car stays nearly still for longer
 * than timeout seconds of unscaled time, and records the connection as lost with that cause.
 */
using UnityEngine;
using GaldaRa.Network;

public class NetworkCarTimeout : NetworkBehaviour {

    public float lastTimeUpdated = 0f;
    public float timeout = 120;
    public float velocityThreshold = 5f;
	
    void OnEnable()
    {
        if (Manager.Instance.gameMode != Manager.GameMode.Multiplayer)
        {
            Destroy(this);
            return;
        }
        if (!isMine)
        {
            this.enabled = false;
            return;
        }
    }
	void LateUpdate () 
    {
        if (isMine)
        {
            // sqrMagnitude is squared, so the threshold of 5 means about 2.24 units per second;
            // the zero check starts the clock on the first frame.
            if (rigidbody.velocity.sqrMagnitude > velocityThreshold || lastTimeUpdated == 0f)
            {
                lastTimeUpdated = Time.unscaledTime;
            }

            if (Time.unscaledTime - lastTimeUpdated > timeout)
            {
                // Reset so the timer restarts on the next frame instead of firing on every frame.
                lastTimeUpdated = 0f;
                OnTimeOut();
            }
        }
	}

    void OnTimeOut()
    {
        Manager.Instance.connection.Disconnect(DisconnectionCause.Inactivity);
        Manager.Instance.connection.connectionLost = true;
        //Si él se desconecta al estar en la cola es porque es multiplayer.
        Manager.Instance.connection.lostInGame = Manager.Instance.gameMode == Manager.GameMode.Multiplayer;
        Manager.Instance.connection.connectionLostCause = DisconnectionCause.Inactivity;
    }
}
