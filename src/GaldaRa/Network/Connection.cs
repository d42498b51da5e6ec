using UnityEngine;
using GaldaRa.Network.Minigames;

namespace GaldaRa.Network
{
    /// <summary>
    /// State of the player's connection: why it was lost and where to come back after a reconnect.
    /// </summary>
    public class Connection
    {
        public ReconnectData reconnectionData;
        public DisconnectionCause connectionLostCause;
        public bool connectionLost;
        public bool lostInGame;
        public int maxPlayersPerRoom = 8;

        public void Disconnect(DisconnectionCause cause)
        {
            connectionLostCause = cause;
            Manager.Instance.networkManager.Disconnect();
        }

        /// <summary>
        /// The room, minigame and place of the player's car, saved while connected.
        /// </summary>
        public class ReconnectData
        {
            public string roomName;
            public MiniGameLogic.MiniGameType miniGame;
            public Vector3 position;
            public Quaternion rotation;

            public ReconnectData(string roomName, MiniGameLogic.MiniGameType miniGame, Vector3 position, Quaternion rotation)
            {
                this.roomName = roomName;
                this.miniGame = miniGame;
                this.position = position;
                this.rotation = rotation;
            }
        }
    }
}
