using System;
using UnityEngine;

namespace GaldaRa.Network.Minigames
{
    /// <summary>
    /// Base of the minigames: registers itself as the network game's minigame logic and hands the
    /// room's player and car events to its subclass.
    /// </summary>
    public abstract class MiniGameLogic : Photon.MonoBehaviour
    {
        public enum MiniGameType
        {
            None,
            Lobby,
            Racing
        }

        /// <summary>
        /// Where the cars stand at the start; car slot i stands on spawn point i.
        /// </summary>
        public Transform[] spawnPoints = new Transform[0];

        /// <summary>
        /// The car slots of a race, as many as the scene gives.
        /// </summary>
        public Transform[] playerCars = new Transform[0];

        /// <summary>
        /// The local player has finished the minigame.
        /// </summary>
        protected bool finished;

        /// <summary>
        /// Someone has finished the minigame.
        /// </summary>
        protected bool hasWinner;

        private NetworkManager networkManager;
        private NetworkGame networkGame;

        protected virtual void Awake()
        {
            networkManager = Manager.Instance.networkManager;
            networkGame = Manager.Instance.networkGame;

            networkGame.miniGameLogic = this;
            networkManager.OnAIMPlayerConnected += OnNewPlayerJoin;
            networkManager.OnAIMPlayerDisconnected += OnPlayerLeft;
            networkGame.OnRemoteCarInstantiated += OnNewCarInstantiated;
        }

        protected virtual void OnDestroy()
        {
            if (networkManager != null)
            {
                networkManager.OnAIMPlayerConnected -= OnNewPlayerJoin;
                networkManager.OnAIMPlayerDisconnected -= OnPlayerLeft;
            }
            if (networkGame != null)
            {
                networkGame.OnRemoteCarInstantiated -= OnNewCarInstantiated;
            }
        }

        protected virtual void OnNewPlayerJoin(NetworkPlayer player)
        {
        }

        protected virtual void OnPlayerLeft(NetworkPlayer player)
        {
        }

        protected virtual void OnNewCarInstantiated(GameObject car, NetworkPlayer owner)
        {
        }

        /// <summary>
        /// Empties the car slots.
        /// </summary>
        protected virtual void PrepareCarsToStart()
        {
            Array.Clear(playerCars, 0, playerCars.Length);
        }

        protected virtual void StartGame()
        {
        }

        protected virtual void Finish()
        {
        }

        protected virtual void ResetGame()
        {
        }
    }
}
