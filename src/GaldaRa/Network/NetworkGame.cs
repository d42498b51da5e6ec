using System;
using System.Collections.Generic;
using GaldaRa.Network.Minigames;
using UnityEngine;

namespace GaldaRa.Network 
{
    /// <summary>
    /// Main class that controls the network aspects inside the race and core gameplay.
    /// </summary>
    public class NetworkGame : MonoBehaviour
    {
        /* FIELDS & PROPERTIES */

        /// <summary>
        /// Dictionary that keep track of which is player's car.
        /// </summary>
        public Dictionary<NetworkPlayer, Transform> carsByPlayers;
        /// <summary>
        /// The selected minigame mode.
        /// </summary>
        public MiniGameLogic.MiniGameType miniGameSelected;
        /// <summary>
        /// Accesor to the current player list.
        /// </summary>
        public NetworkPlayer[] playerList
        {
            get
            {
                return Manager.Instance.networkManager.playerList;
            }
        }
        /// <summary>
        /// Accesor to the current player count length.
        /// </summary>
        public int playerCount
        {
            get
            {
                return Manager.Instance.networkManager.playersCount;
            }
        }
        /// <summary>
        /// Event raised when a new car is instantiated inside the minigame.
        /// </summary>
        public event RemoteCarInstantiatedCallback OnRemoteCarInstantiated;
        /// <summary>
        /// Accessor and mutator for the MiniGameLogic subclass with the specific rules that controls the minigame.
        /// </summary>
        public MiniGameLogic miniGameLogic
        {
            get
            {
                // Racing is the only minigame that returns its logic; None logs an error, and both
                // None and any other type return null.
                switch (miniGameSelected)
                {
                    case MiniGameLogic.MiniGameType.None:
                        Debug.LogError("Se ha intentado acceder a un MiniGameLogic cuando no estamos en un minijuego");
                        return null;
                    case MiniGameLogic.MiniGameType.Racing:
                        return _miniGameLogic;
                    default:
                        return null;
                }
            }
            set
            {
                _miniGameLogic = value;
            }
        }

        /// <summary>
        /// Backing field that stores the MiniGameLogic subclass with the specific rules that controls the minigame.
        /// </summary>
        private MiniGameLogic _miniGameLogic;

        public const string RACING_ADDITIVE_SCENE = "RacingMiniGame";

        /* METHODS */

        /// <summary>
        /// Method called when this component is initialized.
        /// </summary>
        void Awake()
        {
            carsByPlayers = new Dictionary<NetworkPlayer, Transform>();
            // These handlers are added in Awake and never removed.
            Manager.Instance.networkManager.OnAIMJoinedRoom += OnPlayerJoinRoom;
            Manager.Instance.networkManager.OnAIMPlayerConnected += OnPlayerConnect;
            Manager.Instance.networkManager.OnAIMPlayerDisconnected += OnPlayerDisconnect;
            Manager.Instance.networkManager.OnAIMDisconnect += OnDisconnect;
        }

        /// <summary>
        /// Method called when the player joins a new room.
        /// </summary>
        void OnPlayerJoinRoom()
        {
            //Cuando entramos a la sala comprobamos la versión de todos los jugadores
            foreach (NetworkPlayer player in Manager.Instance.networkManager.playerList)
            {
                // The local player is skipped, so only other players get version checks and
                // friend-name updates.
                if (player.isLocal)
                    continue;

                NetworkVersion.CheckPlayerVersionOf(player);
                if (Manager.Instance.networkFriends.IsFriend(player))
                {
                    UpdateNameFriend(player);
                }
            }
        }

        /// <summary>
        /// Method called when a player connects to the same room where the player is.
        /// </summary>
        /// <param name="newPlayer">The network player instance containing the data to identify him/her.</param>
        void OnPlayerConnect(NetworkPlayer newPlayer)
        {
            // Connections outside multiplayer are ignored here, but disconnects are always
            // handled.
            if (Manager.Instance.gameMode == Manager.GameMode.Multiplayer)
            {
                NetworkVersion.CheckPlayerVersionOf(newPlayer);
                Manager.Instance.guiGameLogic.pnChat.GetComponent<ChatPanel>().PlayerAddMessage(newPlayer);
                if (Manager.Instance.networkFriends.IsFriend(newPlayer))
                {
                    UpdateNameFriend(newPlayer);
                }
            }
        }

        /// <summary>
        /// Method called when a player disconnects from the same room where the player is.
        /// </summary>
        /// <param name="otherPlayer">The network player that has left the room.</param>
        void OnPlayerDisconnect(NetworkPlayer otherPlayer)
        {
            Manager.Instance.guiGameLogic.pnChat.GetComponent<ChatPanel>().PlayerLeftMessage(otherPlayer);

            // Removing a player who is not in the dictionary does nothing.
            carsByPlayers.Remove(otherPlayer);
        }

        void OnDisconnect()
        {
            carsByPlayers.Clear();
        }

        /// <summary>
        /// Method that updates the playerId and its corresponding car.
        /// </summary>
        /// <param name="car">Game object representing the car that has been instantiated.</param>
        /// <param name="player">NetworkPlayer associated to the aforementioned game object.</param>
        public void RemoteCarInstantiated(GameObject car, NetworkPlayer player)
        {
            // A respawned car replaces the earlier transform for the same player, so there is
            // always at most one car per player.
            if (carsByPlayers.ContainsKey(player))
                carsByPlayers[player] = car.transform;
            else
            {
                carsByPlayers.Add(player, car.transform);
            }
            Debug.Log("RemoteCarInstantiated " + player.ID + " " + carsByPlayers[player]);

            //His car has just been spawned
            if (OnRemoteCarInstantiated != null)
                OnRemoteCarInstantiated(car, player);
        }

        /// <summary>
        /// Ignored players are stored as one string of entries each followed by '-'. For example,
        /// "u1-u2-" holds two entries.
        /// </summary>
        public void SetIgnorePlayer(NetworkPlayer player, bool ignored)
        {
            string upid = player.UPID;
            // A '-' put in front gives every entry a '-' on both sides, so an entry is looked up and
            // removed whole, never as a part of another entry.
            string ignoredSets = "-" + SettingsManager.GetIgnorePlayers();

            if (ignored)
            {
                if (upid != "none")
                {
                    if (!ignoredSets.Contains("-" + upid + "-"))
                    {
                        ignoredSets += upid + "-";
                    }
                }
                else
                {
                    //Existen casos en los que un jugador no tiene UPID. No habría problema si solo hiciera falta añadirlo a la lista,
                    //el problema vendría en eliminarlo ya que no se puede distinguir de otro jugador con el mismo nombre (problema que no existe
                    //con el UPID) y más si estos han cambiado su nombre.
                    //Por ello, lo que se va a hacer es no AÑADIR a un jugador a la lista de jugadores ignorados, a no ser que ese nombre no
                    //esté ya en la lista, es decir, solo lo ignorará la primera vez que lo reporte. Así se asegura que si un jugador sin
                    //UPID hace algo, solo podemos ignorar el primero que encontremos
                    if (player.name != "New Player" && !ignoredSets.Contains("-" + player.name + "-"))
                        ignoredSets += player.name + "-";
                }
            }
            else
            {
                // Un-ignoring removes both the upid form and the name form, so it covers entries
                // added either way.
                ignoredSets = ignoredSets.Replace("-" + upid + "-", "-");
                ignoredSets = ignoredSets.Replace("-" + player.name + "-", "-");
            }

            SettingsManager.SetIgnorePlayers(ignoredSets.Substring(1));
        }

        /// <summary>
        /// Updates the stored name of a friend with the name this player sees.
        /// </summary>
        /// <param name="player">Network player instance.</param>
        private void UpdateNameFriend(NetworkPlayer player)
        {
            Manager.Instance.networkFriends.UpdateNameFriend(player.UPID, player.name);
        }

        public void DisableOfflineElements()
        {
            // This expects an InfoZone and a GamePersistentInfo in the scene; either missing
            // throws here.
            InfoZone infoZone = FindObjectOfType<InfoZone>();
            infoZone.DisableWorkshops();
            FindObjectOfType<GamePersistentInfo>().EnableNetworkBounds();

            if (infoZone.collectablesZoneParent != null)
            {
                infoZone.collectablesZoneParent.SetActive(false);
            }

            GamePersistentInfo pinfo = FindObjectOfType<GamePersistentInfo>();
            pinfo.collectablesAllZones.SetActive(false);

            ChallangeModeManager cmm = FindObjectOfType<ChallangeModeManager>();
            if (cmm != null)
            {
                cmm.gameObject.SetActive(false);
            }
            Manager.Instance.guiGameLogic.exclusiveFreeElements.SetActive(false);
        }

        /// <summary>
        /// Complete the race intialization by looking for the minigame scene and initializing it.
        /// </summary>
        public void InitializeMiniGame()
        {
            switch (miniGameSelected)
            {
                case MiniGameLogic.MiniGameType.Racing:
                    // The racing scene is loaded on top of the current one, keeping the open world
                    // and network objects.
                    Application.LoadLevelAdditive(RACING_ADDITIVE_SCENE);
                    break;
            }
        }

        /// <summary>
        /// Spawn the network car prefab in a random position provided at runtime by the RandomSpawns.
        /// </summary>
        public void InstantiatePlayerCar()
        {
            Vector3 pos;
            Quaternion rot;

            // A spawn point is fetched even when reconnecting; a RandomSpawns must exist in either
            // case.
            Transform randomSpawn = GameObject.FindObjectOfType<RandomSpawns>().GetSpawn();

            // After a lost connection, the car respawns where it was last saved and the flag is
            // cleared, so this happens once only.
            if (Manager.Instance.connection.connectionLost)
            {
                pos = Manager.Instance.connection.reconnectionData.position;
                rot = Manager.Instance.connection.reconnectionData.rotation;
                // The stored reconnection data keeps the restored car position, in the current room.
                Manager.Instance.connection.reconnectionData = new Connection.ReconnectData(Manager.Instance.networkRooms.currentRoom.name, Manager.Instance.networkGame.miniGameSelected, pos, rot);
                Manager.Instance.connection.connectionLost = false;
            }
            else
            {
                pos = randomSpawn.position;
                rot = randomSpawn.rotation;
            }

            Manager.Instance.networkManager.Instantiate("NetworkCarInstantiater", pos, rot, 0, null);
        }

        /// <summary>
        /// Delegate used to notify that a new car has been instantiated.
        /// </summary>
        /// <param name="car">The car that has been instantiated.</param>
        /// <param name="owner">The new hold of the car instance.</param>
        public delegate void RemoteCarInstantiatedCallback(GameObject car, NetworkPlayer owner);
    }
}
