using UnityEngine;
using System.Collections;
using System;

namespace GaldaRa.Network
{
	public class NetworkManager : MonoBehaviour {
		
		public bool _connected = false;
		public bool _connecting = false;
		public bool _offline = false;
		
		public bool _inLobby = false;
		
		/*
		 * There should only be one 'version' used in a game.
		 * For example, if the game is version 1.0, then they say: "If you want to play, upgrade to version 1.0."
		 * If your game is under active development, it's best to always change to a new version for each build and to ask players to update as needed.
		 */
		public string serverVersion;
		
		public PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;
		public int sendRate = 20;
		public int sendRateOnSerialize = 10;
		
		/// <summary>
		/// Reports false while offline mode is active, even if PhotonNetwork itself says it is
		/// connected.
		/// </summary>
		public bool connected { get { return PhotonNetwork.connected && !offline; } }
		public bool connecting { get { return PhotonNetwork.connecting; } }
		
		public bool offline
		{
			get { return PhotonNetwork.offlineMode; }
			set { PhotonNetwork.offlineMode = value; }
		}
		
		public bool inLobby { get { return PhotonNetwork.insideLobby; } }
		public bool inRoom { get { return PhotonNetwork.inRoom; } }
		
		public int ping { get { return PhotonNetwork.GetPing(); } }

		/// <summary>
		/// A new wrapper is built on every read, so two reads do not give the same instance.
		/// </summary>
		public NetworkPlayer player { get { return new NetworkPlayer(PhotonNetwork.player); } }

		public int playersCount { get { return PhotonNetwork.playerList.Length; } }

		public NetworkPlayer[] playerList
		{
			get
			{
				// PhotonNetwork.playerList is read on each pass through the loop; the result array
				// always has the same length as that list.
				NetworkPlayer[] players = new NetworkPlayer[PhotonNetwork.playerList.Length];

				for(int i = 0; i < PhotonNetwork.playerList.Length; i++)
				{
					players[i] = new NetworkPlayer(PhotonNetwork.playerList[i]);
				}

				return players;
			}
		}

		public Room currentRoom { get { return PhotonNetwork.room; } }

		public RoomInfo[] roomList { get { return PhotonNetwork.GetRoomList(); } }
		
		/// <summary>
		/// Delegate for most callbacks without parameters.
		/// </summary>
		public delegate void NetworkCallback();

		/// <summary>
		/// Delegate for callbacks when Network status is modified.
		/// </summary>
		public delegate void NetworkCallbackWithCause(DisconnectionCause cause);
		
		/// <summary>
		/// Delegate for OnCreateRoomFailed and OnJoinRoomFailed callbacks.
		/// </summary>
		public delegate void NetworkCallbackWithMsg(object[] codeAndMsg);
		
		/// <summary>
		/// Delegate for PlayerConnected and PlayerDisconnected callbacks.
		/// </summary>
		public delegate void NetworkCallbackWithPlayer(NetworkPlayer player);
		
		/// <summary>
		/// Delegate for OnPhotonCustomRoomPropertiesChanged callbacks.
		/// </summary>
		public delegate void NetworkCallbackWithProperties(ExitGames.Client.Photon.Hashtable propertiesThatChanged);
		
		public event NetworkCallback OnAIMConnect;
		public event NetworkCallback OnAIMDisconnect;
		
		public event NetworkCallback OnAIMConnectToMasterServer;
		
		/// <summary>
		/// Called when a PUN connection gets lost. The parameter cause holds the parsed DisconnectCause.
		/// </summary>
		public event NetworkCallbackWithCause OnAIMConnectionFail;
		public event NetworkCallbackWithCause OnAIMFailedToConnect;

		public event NetworkCallback OnAIMCreateRoom;
		public event NetworkCallback OnAIMJoinedRoom;
		public event NetworkCallback OnAIMLeftRoom;
		public event NetworkCallbackWithMsg OnAIMCreateRoomFailed;
		public event NetworkCallbackWithMsg OnAIMJoinRoomFailed;

		public event NetworkCallback OnAIMJoinedLobby;
		public event NetworkCallback OnAIMLeftLobby;
		public event NetworkCallbackWithPlayer OnAIMMasterClientSwitched;

		public event NetworkCallback OnAIMReceiveRoomListUpdate;
		
		public event NetworkCallbackWithPlayer OnAIMPlayerConnected;
		public event NetworkCallbackWithPlayer OnAIMPlayerDisconnected;

		public event NetworkCallbackWithMsg OnAIMRandomJoinFailed;
		public event NetworkCallback OnAIMMaxCccuReached;

		/// <summary>
		/// Called when the Room properties are changed by a client. 
		/// </summary>
		public event NetworkCallbackWithProperties OnAIMRoomPropertiesChanged;
		public event NetworkCallbackWithMsg OnAIMPlayerPropertiesChanged;

		public event NetworkCallback OnAIMUpdateFriendsList;
		
		/// <summary>
		/// Send rates are pushed to PhotonNetwork in Awake, so edits to these fields after startup
		/// have no effect unless applied again.
		/// </summary>
		void Awake()
		{
			PhotonNetwork.sendRate = sendRate;
			PhotonNetwork.sendRateOnSerialize = sendRateOnSerialize;
		}
		
		#region Photon Callbacks
		
		
		
		/// <summary>
		/// Empty Update, kept inside the Photon callback region.
		/// </summary>
		void Update()
		{

		}
		
		/// <summary>
		/// Each Photon callback below is invoked by PUN by method name; renaming one silently stops
		/// that event. Every raise checks for null, so an event with no subscribers is a no-op.
		/// </summary>
		void OnConnectedToPhoton()
		{
			if(OnAIMConnect != null)
			{
				OnAIMConnect();
			}
		}
		
		void OnLeftRoom()
		{
			if(OnAIMLeftRoom != null)
			{
				OnAIMLeftRoom();
			}
		}
		
		void OnMasterClientSwitched(PhotonPlayer newMasterClient)
		{
			if(OnAIMMasterClientSwitched != null)
			{
				OnAIMMasterClientSwitched(new NetworkPlayer(newMasterClient));
			}
		}
		
		void OnPhotonCreateRoomFailed(object[] codeAndMsg)
		{
			if(OnAIMCreateRoomFailed != null)
			{
				OnAIMCreateRoomFailed(codeAndMsg);
			}
		}

		void OnPhotonJoinRoomFailed(object[] codeAndMsg)
		{
			if(OnAIMJoinRoomFailed != null)
			{
				OnAIMJoinRoomFailed(codeAndMsg);
			}
		}
		
		void OnCreatedRoom()
		{
			if(OnAIMCreateRoom != null)
			{
				OnAIMCreateRoom();
			}
		}

		void OnJoinedLobby()
		{
			if(OnAIMJoinedLobby != null)
			{
				OnAIMJoinedLobby();
			}
		}
		
		void OnLeftLobby()
		{
			if(OnAIMLeftLobby != null)
			{
				OnAIMLeftLobby();
			}
		}
		
		/// <summary>
		/// Photon's DisconnectCause is converted into the game's own DisconnectionCause, so
		/// listeners never depend on the Photon enum.
		/// </summary>
		void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
			if(OnAIMFailedToConnect != null)
			{
				OnAIMFailedToConnect(ParseDisconnectionCause(cause));
			}
		}
		
		void OnConnectionFail(DisconnectCause cause)
		{
			if(OnAIMConnectionFail != null)
			{
				OnAIMConnectionFail(ParseDisconnectionCause(cause));
			}
		}

		void OnDisconnectedFromPhoton()
		{
			if(OnAIMDisconnect != null)
			{
				OnAIMDisconnect();
			}
		}
		
		void OnReceivedRoomListUpdate()
		{
			if(OnAIMReceiveRoomListUpdate != null)
			{
				OnAIMReceiveRoomListUpdate();
			}
		}
		
		void OnJoinedRoom()
		{
			if(OnAIMJoinedRoom != null)
			{
				OnAIMJoinedRoom();
			}
		}

		void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
		{
			if(OnAIMPlayerConnected != null)
			{
				OnAIMPlayerConnected(new NetworkPlayer(newPlayer));
			}
		}

		void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
		{
			if(OnAIMPlayerDisconnected != null)
			{
				OnAIMPlayerDisconnected(new NetworkPlayer(otherPlayer));
			}
		}
		
		void OnPhotonRandomJoinFailed(object[] codeAndMsg)
		{
			if(OnAIMRandomJoinFailed != null)
			{
				OnAIMRandomJoinFailed(codeAndMsg);
			}
		}

		/// <summary>
		/// Register the first entry point for the server connection (It is also called when the player joins a room from the lobby)
		/// </summary>
		void OnConnectedToMaster()
		{
			if(OnAIMConnectToMasterServer != null)
			{
				OnAIMConnectToMasterServer();
			}
		}

		void OnPhotonMaxCccuReached()
		{
			if(OnAIMMaxCccuReached != null)
			{
				OnAIMMaxCccuReached();
			}
		}
		
		void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
		{
			if(OnAIMRoomPropertiesChanged != null)
			{
				OnAIMRoomPropertiesChanged(propertiesThatChanged);
			}
		}
		
		/// <summary>
		/// PUN sends the player and the changed properties together in one array: element 0 is the
		/// PhotonPlayer and element 1 the updated Hashtable; listeners index it the same way.
		/// </summary>
		void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
		{
			if(OnAIMPlayerPropertiesChanged != null)
			{
				OnAIMPlayerPropertiesChanged(playerAndUpdatedProps);
			}
		}

		void OnUpdatedFriendList()
		{
			if(OnAIMUpdateFriendsList != null)
			{
				OnAIMUpdateFriendsList();
			}
		}
		
		#endregion
		
		#region Connection and Lobby Callbacks
		
		/// <summary>
		/// Connects the client to PUN Cloud and sets auto-join lobby's value.
		/// </summary>
		/// <param name="autoJoinLobby">If set to <c>true</c> auto join lobby.</param>
		public void Connect(bool autoJoinLobby)
		{
			// autoJoinLobby must be set before ConnectUsingSettings so that it applies to this
			// connection.
			PhotonNetwork.autoJoinLobby = autoJoinLobby;

			// The version string keeps players on different builds apart; clients only meet others
			// that use the same serverVersion.
			PhotonNetwork.ConnectUsingSettings(serverVersion);
			// Published as a player property, read by NetworkVersion on the other clients.
			PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { NetworkVersion.VERSION_KEY, serverVersion } });
		}
		
		public void Disconnect()
		{
			PhotonNetwork.Disconnect();
		}
		
		#endregion
		
		#region Room Callbacks
		
		/// <summary>
		/// Creates a game room with the default room options.
		/// </summary>
		/// <param name="roomOptions">Room options.</param>
		/// <param name="roomName">Room name.</param>
		/// <param name="typedLobby">Typed lobby.</param>
		public void CreateRoom(RoomOptions roomOptions, string roomName = null, TypedLobby typedLobby = null)
		{
			// A null name becomes a fresh GUID string, e.g.
			// "3f2504e0-4f89-11d3-9a0c-0305e82c3301", so unnamed rooms never share a name.
			string finalRoomName = roomName == null ? Guid.NewGuid().ToString() : roomName;
			TypedLobby finalLobby = typedLobby == null ? TypedLobby.Default : typedLobby;
			
			PhotonNetwork.CreateRoom(finalRoomName, roomOptions, finalLobby);
		}


		/// <summary>
		/// Join to room with fallback room options (if the room doesn't exist)
		/// </summary>
		/// <param name="roomName">Name of the Room to Join.</param>
		/// <param name="fallbackRoomOptions">Fallback option to create a room if no game or match found with the appropiate roomName.</param>
		public void JoinRoom(string roomName, RoomOptions fallbackRoomOptions = null)
		{
			// The OnJoinedRoom is called on the player side
			// TypedLobby.Default is the default option, could be changed to filter a custom lobby defined server-side

			RoomOptions finalRoomOptions = fallbackRoomOptions == null ? Manager.Instance.networkRooms.defaultRoomOptions : fallbackRoomOptions;
			
			// Joins the room if it exists, otherwise creates it with the fallback options; with no
			// fallback given, the options come from networkRooms, so Manager.Instance must be set
			// up.
			PhotonNetwork.JoinOrCreateRoom(roomName, finalRoomOptions, TypedLobby.Default);
		}
		
		public void JoinRandomRoom()
		{
			PhotonNetwork.JoinRandomRoom();
		}
		
		public void JoinRandomRoom(ExitGames.Client.Photon.Hashtable filter, byte maxPlayers)
		{
			PhotonNetwork.JoinRandomRoom(filter, maxPlayers);
		}
		
		#endregion
		
		#region Level Loading Methods
		
		public void LoadLevel(string sceneName)
		{
			PhotonNetwork.LoadLevel(sceneName);
		}
		
		public void LoadLevel(int sceneNumber)
		{
			PhotonNetwork.LoadLevel(sceneNumber);
		}
		
		#endregion
		
		#region Object Instantiation
		
		public GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group = 0,
		                              object[] data = null)
		{
			return PhotonNetwork.Instantiate(prefabName, position, rotation, group, data);
		}
		
		#endregion

		#region Friends

		public System.Collections.Generic.List<FriendInfo> friends { get { return PhotonNetwork.Friends; } }
		
		public void FindFriends(string[] friendsToFind)
		{
			PhotonNetwork.FindFriends(friendsToFind);
		}

		#endregion

		#region Useful Methods
		
		/// <summary>
		/// Each known cause maps to the member with the same name; any cause not listed, including
		/// values added to Photon later, is reported as Exception.
		/// </summary>
		private DisconnectionCause ParseDisconnectionCause(DisconnectCause cause)
		{
			switch(cause)
			{
				case DisconnectCause.Inactivity:                       
					return DisconnectionCause.Inactivity;
				case DisconnectCause.LatencyTooHigh:                   
					return DisconnectionCause.LatencyTooHigh;
				case DisconnectCause.ExceptionOnConnect:               
					return DisconnectionCause.ExceptionOnConnect;
				case DisconnectCause.DisconnectByClientTimeout:        
					return DisconnectionCause.DisconnectByClientTimeout;
				case DisconnectCause.InternalReceiveException:         
					return DisconnectionCause.InternalReceiveException;
				case DisconnectCause.DisconnectByServerTimeout:        
					return DisconnectionCause.DisconnectByServerTimeout;
				case DisconnectCause.DisconnectByServerLogic:          
					return DisconnectionCause.DisconnectByServerLogic;
				case DisconnectCause.DisconnectByServerUserLimit:      
					return DisconnectionCause.DisconnectByServerUserLimit;
				case DisconnectCause.Exception:                        
					return DisconnectionCause.Exception;
				case DisconnectCause.InvalidRegion:                    
					return DisconnectionCause.InvalidRegion;
				case DisconnectCause.MaxCcuReached:                    
					return DisconnectionCause.MaxCcuReached;
				case DisconnectCause.InvalidAuthentication:            
					return DisconnectionCause.InvalidAuthentication;
				default:   
					return DisconnectionCause.Exception;
			}
		}

		#endregion
	}
}
