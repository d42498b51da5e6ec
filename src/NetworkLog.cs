/*
 * Writes a console line for each network event it subscribes to, and draws an on-screen debug
 * overlay each GUI pass. Start fetches the shared NetworkManager from the Manager singleton and
 * hooks private handlers onto its events. Every console line starts with the same tag. OnGUI picks
 * its layout from the selected minigame: a list of connection, lobby and room state for Lobby, or
 * a grid of players and room properties for Racing.
 */
using UnityEngine;
using System.Collections;

using GaldaRa.Network;

public class NetworkLog : MonoBehaviour {

	/// <summary>
	/// Put at the front of every console line so network messages can be filtered out of the rest
	/// of the log.
	/// </summary>
	private const string TAG = "[NET] ";

	private NetworkManager networkManager;

	void Awake () {
		DestroyImmediate (this);
	}

	/// <summary>
	/// Subscribes in Start, not Awake, so the Manager singleton and its networkManager have had
	/// their own Awake run first.
	/// </summary>
	void Start ()
	{
		// Set network log.
		networkManager = Manager.Instance.networkManager;

		// Unity's bool conversion on an Object is false for both a null reference and a destroyed
		// component, so neither case gets subscribed.
		if(networkManager)
		{
			networkManager.OnAIMConnect += OnConnectLog;
			networkManager.OnAIMDisconnect += OnDisconnectLog;

			networkManager.OnAIMConnectToMasterServer += OnConnectToMasterServerLog;
			networkManager.OnAIMConnectionFail += OnConnectionFailLog;
			networkManager.OnAIMFailedToConnect += OnFailedToConnectLog;

			networkManager.OnAIMCreateRoom += OnCreateRoomLog;
			networkManager.OnAIMLeftRoom += OnLeftRoomLog;

			networkManager.OnAIMCreateRoomFailed += OnCreateRoomFailedLog;
			networkManager.OnAIMJoinRoomFailed += OnJoinRoomFailedLog;

			networkManager.OnAIMJoinedLobby += OnJoinedLobbyLog;
			networkManager.OnAIMLeftLobby += OnLeftLobbyLog;

			networkManager.OnAIMMasterClientSwitched += OnMasterClientSwitchedLog;

			networkManager.OnAIMReceiveRoomListUpdate += OnReceiveRoomListUpdateLog;

			networkManager.OnAIMPlayerConnected += OnPlayerConnectedLog;
			networkManager.OnAIMPlayerDisconnected += OnPlayerDisconnectedLog;

			networkManager.OnAIMRandomJoinFailed += OnRandomJoinFailedLog;

			networkManager.OnAIMMaxCccuReached += OnMaxCccuReachedLog;

			networkManager.OnAIMRoomPropertiesChanged += OnRoomPropertiesChangedLog;
			networkManager.OnAIMPlayerPropertiesChanged += OnPlayerPropertiesChangedLog;
		}
	}

	private void OnConnectLog()
	{
		Debug.Log(TAG + "Conectado a servidor");
	}

	private void OnDisconnectLog()
	{
		Debug.Log(TAG + "Desconectado del servidor");
	}

	private void OnConnectToMasterServerLog()
	{
		Debug.Log(TAG + "Conectado a MasterServer");
	}

	private void OnConnectionFailLog(DisconnectionCause cause)
	{
		Debug.Log(TAG + "La conexión actual ha fallado. Causa: " + cause);
	}

	private void OnFailedToConnectLog(DisconnectionCause cause)
	{
		Debug.Log(TAG + "Intento de conexión fallido. Causa: " + cause);
	}

	private void OnCreateRoomLog()
	{
		Debug.Log(TAG + "Room creada");
	}

	private void OnLeftRoomLog()
	{
		Debug.Log(TAG + "Room abandonada.");
	}

	/// <summary>
	/// The first element is unboxed straight to short, so it must be a boxed short; a boxed int
	/// would throw InvalidCastException. The second element is the server's message text.
	/// </summary>
	private void OnCreateRoomFailedLog(object[] codeAndMsg)
	{
		Debug.Log(TAG + "Error al crear Room. Error: " + (short)codeAndMsg[0] + " - " + codeAndMsg[1]);
	}

	private void OnJoinRoomFailedLog(object[] codeAndMsg)
	{
		// An empty array takes the branch that logs only the generic message.
		if(codeAndMsg.Length > 0)
		{
			Debug.Log(TAG + "Error al entrar en la Room. Error: " + (short)codeAndMsg[0] + " - " + codeAndMsg[1]);
		}
		else
		{
			Debug.Log(TAG + "Error al entrar en la Room.");
		}
	}

	private void OnJoinedLobbyLog()
	{
		Debug.Log(TAG + "Te has conectado al Lobby.");
	}

	private void OnLeftLobbyLog()
	{
		Debug.Log(TAG + "Te has desconectado del Lobby.");
	}

	private void OnMasterClientSwitchedLog(NetworkPlayer newMasterClient)
	{
		Debug.Log(TAG + newMasterClient.name + " es ahora el Master Client.");
	}

	private void OnReceiveRoomListUpdateLog()
	{
		Debug.Log(TAG + "Lista de Rooms actualizada.");
	}

	private void OnPlayerConnectedLog(NetworkPlayer player)
	{
		Debug.Log(TAG + "Jugador conectado. " + player.name + ":" + player.UPID);
	}

	private void OnPlayerDisconnectedLog(NetworkPlayer player)
	{
		Debug.Log(TAG + "Jugador desconectado. " + player.name + ":" + player.UPID);
	}

	private void OnRandomJoinFailedLog(object[] codeAndMsg)
	{
		Debug.Log(TAG + "Error al entrar en una Room de forma aleatoria. Error: " + (short)codeAndMsg[0] + " - " + codeAndMsg[1]);
	}

	private void OnMaxCccuReachedLog()
	{
		Debug.Log(TAG + "Limite de jugadores concurrentes alcanzado");
	}

	private void OnRoomPropertiesChangedLog(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
		Debug.Log(TAG + "Propiedades de la Room actual modificados.\n" + propertiesThatChanged.ToStringFull());
	}

	/// <summary>
	/// The array holds the PhotonPlayer at index 0 and a Hashtable of only the changed keys at
	/// index 1. The log shows both that subset and the player's full property set after the change.
	/// </summary>
	private void OnPlayerPropertiesChangedLog(object[] codeAndMsg)
	{
		string debug = TAG + "El jugador " + new NetworkPlayer((PhotonPlayer)codeAndMsg[0]).name + " ha cambiado sus propiedades";

		// The as cast yields null, not an exception, when the second element is not a Hashtable.
		var newProperties = codeAndMsg[1] as ExitGames.Client.Photon.Hashtable;

		debug += "\nPropiedades nuevas: " + newProperties.ToStringFull();
		debug += "\nPropiedades totales: " + new NetworkPlayer((PhotonPlayer)codeAndMsg[0]).properties.ToStringFull();

		Debug.Log(debug);
	}
	
	private void OnGUI()
	{
		// The style is rebuilt on every OnGUI call; labels end up bold, red, at size 25.
		var debugStyle = new GUIStyle(GUI.skin.label);
		debugStyle.fontStyle = FontStyle.Bold;
		debugStyle.fontSize = 12;
		debugStyle.normal.textColor = Color.red;

		debugStyle.fontSize = 25;

		if (Manager.Instance.networkGame.miniGameSelected == GaldaRa.Network.Minigames.MiniGameLogic.MiniGameType.Lobby)
		{	
			GUILayout.Label("Frame rate: " + GetComponent<AutoQualityChooser>().currentFramerate, debugStyle);
			GUILayout.Label("FB Logged: " + Manager.Instance.facebookManager.isLoggedIn, debugStyle);
			GUILayout.Label("Offline Mode: " + Manager.Instance.networkManager.offline, debugStyle);
			GUILayout.Label("GameMode " + Manager.Instance.gameMode, debugStyle);

			GUILayout.Label("Connection Lost: " + Manager.Instance.connection.connectionLost, debugStyle);

			// This connected value is false in offline mode even when Photon reports a connection,
			// because NetworkManager ANDs it with !offline. So ping and player details are hidden
			// offline.
			GUILayout.Label("Connected: " + Manager.Instance.networkManager.connected, debugStyle);
			GUILayout.Label("In lobby: " + Manager.Instance.networkManager.inLobby, debugStyle);

			if(networkManager.connected)
			{
				GUILayout.Label("Ping: " + networkManager.ping, debugStyle);

				GUILayout.Label("Public name: " + networkManager.player.name, debugStyle);
				GUILayout.Label("UPID: " + networkManager.player.UPID, debugStyle);
				
				// The room list and friends only show inside the lobby, where
				// PhotonNetwork.GetRoomList is filled.
				if(networkManager.inLobby)
				{
					GUILayout.Label("Rooms", debugStyle);

					foreach(var room in networkManager.roomList)
					{
						GUILayout.Label(room.ToStringFull(), debugStyle);
					}

					GUILayout.Label("Friends", debugStyle);

					foreach(var friend in Manager.Instance.networkFriends.friends)
					{
						GUILayout.Label(friend.ToString(), debugStyle);
					}
				}
				
				if(Manager.Instance.networkManager.inRoom)
				{
					GUILayout.Label("Room properties", debugStyle);
					GUILayout.Label(Manager.Instance.networkRooms.currentRoom.ToStringFull(), debugStyle);
					
					GUILayout.Label("Players count " + networkManager.playersCount, debugStyle);

					//debugging the players info
					foreach (var player in Manager.Instance.networkManager.playerList)
					{
						// A separate "Master" line is drawn just above the master client's full
						// entry.
						if(player.isMaster)
						{
							GUILayout.Label("Master", debugStyle);
						}

						GUILayout.Label(player.ToStringFull(), debugStyle);							
					}
				}
			}
		}
		else if (Manager.Instance.networkGame.miniGameSelected == GaldaRa.Network.Minigames.MiniGameLogic.MiniGameType.Racing)
		{
			// The racing view is a table built from columns: one header column, then a column of
			// "|" separators, then, for each player, a value column followed by its own separator
			// column. For example, two players give 1 + 1 + 2 × 2 = 6 columns in the first row.
			GUILayout.BeginVertical();
			
			GUILayout.BeginHorizontal(debugStyle);
			GUILayout.BeginVertical(debugStyle);
			GUILayout.Label("Name:",debugStyle);
			GUILayout.Label("UPID:",debugStyle);
			GUILayout.Label("Ready:",debugStyle);
			GUILayout.Label("Spectator:",debugStyle);
			GUILayout.Label("Master:",debugStyle);
			GUILayout.EndVertical();
			
			GUILayout.BeginVertical(debugStyle);
			GUILayout.Label("|",debugStyle);
			GUILayout.Label("|",debugStyle);
			GUILayout.Label("|",debugStyle);
			GUILayout.Label("|",debugStyle);
			GUILayout.Label("|",debugStyle);
			GUILayout.EndVertical();
			
			// The row labels stay lined up because each player column draws exactly five labels,
			// in the same order as the five headers above.
			for (int i = 0; i < Manager.Instance.networkGame.playerCount; i++)
			{
				NetworkPlayer player = Manager.Instance.networkGame.playerList[i];
				
				GUILayout.BeginVertical(debugStyle);
				GUILayout.Label(""+player.name,debugStyle);
				GUILayout.Label(""+player.UPID,debugStyle);
				GUILayout.Label(""+player.isReady,debugStyle);
				GUILayout.Label(""+player.isSpectator,debugStyle);
				GUILayout.Label(""+player.isMaster,debugStyle);
				GUILayout.EndVertical();
				
				GUILayout.BeginVertical(debugStyle);
				GUILayout.Label("|",debugStyle);
				GUILayout.Label("|",debugStyle);
				GUILayout.Label("|",debugStyle);
				GUILayout.Label("|",debugStyle);
				GUILayout.Label("|",debugStyle);
				GUILayout.EndVertical();
			}
			
			// Every Begin call needs a matching End in the same order, or Unity's GUILayout raises
			// layout errors for the frame.
			GUILayout.EndHorizontal();
			
			//custom props
			GUILayout.BeginHorizontal(debugStyle);
			// The second row has six headers for room custom properties, and the value column
			// below follows the same order.
			GUILayout.BeginVertical(debugStyle);
			GUILayout.Label("cFull:",debugStyle);
			GUILayout.Label("GStatus:",debugStyle);
			GUILayout.Label("Track:",debugStyle);
			GUILayout.Label("GMode:",debugStyle);
			GUILayout.Label("LG:",debugStyle);
			GUILayout.Label("Name:",debugStyle);
			GUILayout.EndVertical();
			
			GUILayout.BeginVertical();
			GUILayout.Label("|",debugStyle);
			GUILayout.Label("|",debugStyle);
			GUILayout.Label("|",debugStyle);
			GUILayout.Label("|",debugStyle);
			GUILayout.Label("|",debugStyle);
			GUILayout.Label("|",debugStyle);
			GUILayout.EndVertical();
			
			// Without a current room only the headers and separators are drawn. This null check
			// keeps the custom property reads below from running with no room.
			if (Manager.Instance.networkRooms.currentRoom != null)
			{
				GUILayout.BeginVertical(debugStyle);
				GUILayout.Label("" + Manager.Instance.networkRooms.GetCustomFull().ToString(), debugStyle);
				GUILayout.Label("" + Manager.Instance.networkRooms.GetGameStatus().ToString(), debugStyle);
				GUILayout.Label("" + Manager.Instance.networkRooms.GetSelectedTrack().ToString(), debugStyle);
				// Indexing customProperties returns null when the key is absent, and ToString on
				// it would then throw, so the room is expected to carry both "gameMode" and "lg".
				GUILayout.Label("" + Manager.Instance.networkRooms.currentRoom.customProperties["gameMode"].ToString(), debugStyle);
				GUILayout.Label("" + Manager.Instance.networkRooms.currentRoom.customProperties["lg"].ToString(), debugStyle);
				GUILayout.Label("" + Manager.Instance.networkRooms.currentRoom.name, debugStyle);		
				GUILayout.EndVertical();
			}
			
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
		}
	}
}
