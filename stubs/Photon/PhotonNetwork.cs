// Stand-in for PUN 1.x's PhotonNetwork: the client API, talking to the in-process server (PhotonServer).
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    public static int sendRate;
    public static int sendRateOnSerialize;

    private static bool autoJoinLobbyField;
    private static List<FriendInfo> friendsField;

    static PhotonNetwork()
    {
        PhotonServer.EnsureStarted();
    }

    // Resets the client settings to PUN's defaults (called by PhotonServer on Engine.Resetting).
    internal static void ResetSettings()
    {
        sendRate = 20;
        sendRateOnSerialize = 10;
        autoJoinLobbyField = true;
        friendsField = null;
    }

    // ---- State ----

    public static bool autoJoinLobby
    {
        get { return autoJoinLobbyField; }
        set { autoJoinLobbyField = value; }
    }

    public static bool offlineMode
    {
        get { return PhotonServer.offline; }
        set { PhotonServer.SetOfflineMode(value); }
    }

    public static bool connected
    {
        get { return PhotonServer.offline || PhotonServer.state == PhotonServer.ClientState.Connected; }
    }

    public static bool connecting
    {
        get { return !PhotonServer.offline && PhotonServer.state == PhotonServer.ClientState.Connecting; }
    }

    public static bool insideLobby
    {
        get { return !PhotonServer.offline && PhotonServer.state == PhotonServer.ClientState.Connected && PhotonServer.inLobby; }
    }

    public static bool inRoom
    {
        get { return PhotonServer.currentRoom != null; }
    }

    public static Room room
    {
        get { return PhotonServer.currentRoom; }
    }

    public static PhotonPlayer player
    {
        get { return PhotonServer.localPlayer; }
    }

    public static bool isMasterClient
    {
        get
        {
            return PhotonServer.offline || PhotonServer.localPlayer.isMasterClient;
        }
    }

    // The players of the current room by actor ID (just the local player outside a room).
    public static PhotonPlayer[] playerList
    {
        get
        {
            Room current = PhotonServer.currentRoom;
            if (current == null)
            {
                return new PhotonPlayer[] { PhotonServer.localPlayer };
            }
            List<PhotonPlayer> list = new List<PhotonPlayer>(current.players);
            list.Sort((a, b) => a.ID.CompareTo(b.ID));
            return list.ToArray();
        }
    }

    public static List<FriendInfo> Friends
    {
        get { return friendsField; }
        internal set { friendsField = value; }
    }

    // Server time: the engine clock.
    public static double time
    {
        get { return (double)Time.time; }
    }

    public static int GetPing()
    {
        // Always PhotonServer.Ping, a fixed 50, where PUN returns the measured round-trip time.
        return PhotonServer.Ping;
    }

    public static void SendOutgoingCommands()
    {
        // Everything is handed to the in-process server as it is called: nothing waits to be sent.
    }

    // ---- Connection and matchmaking ----

    public static bool ConnectUsingSettings(string gameVersion)
    {
        // gameVersion is ignored here; PUN uses it to keep clients of different game versions
        // apart.
        return PhotonServer.Connect();
    }

    public static void Disconnect()
    {
        PhotonServer.DisconnectLocal();
    }

    public static RoomInfo[] GetRoomList()
    {
        return PhotonServer.GetRoomList();
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        // typedLobby is ignored, so every room sits in one list, where PUN puts the room into the
        // given lobby.
        return PhotonServer.RequestRoom(PhotonServer.RoomRequest.Create, roomName, roomOptions, null, 0);
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return PhotonServer.RequestRoom(PhotonServer.RoomRequest.JoinOrCreate, roomName, roomOptions, null, 0);
    }

    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        return PhotonServer.RequestRoom(PhotonServer.RoomRequest.JoinRandom, null, null,
            expectedCustomRoomProperties, expectedMaxPlayers);
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        return PhotonServer.SetMasterClient(masterClientPlayer);
    }

    public static bool FindFriends(string[] friendsToFind)
    {
        return PhotonServer.FindFriends(friendsToFind);
    }

    // ---- Objects ----

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group,
        object[] data)
    {
        if (PhotonServer.currentRoom == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }
        // group and data are dropped, where PUN hands data to the new object as its instantiation
        // data.
        return PhotonServer.InstantiateFor(PhotonServer.localPlayer, prefabName, position, rotation);
    }

    // ---- Levels ----

    public static void LoadLevel(string levelName)
    {
        Application.LoadLevel(levelName);
    }

    public static void LoadLevel(int levelNumber)
    {
        // Scenes are registered by name only (there are no build settings to number them).
        Debug.LogError("PhotonNetwork.LoadLevel(" + levelNumber + "): scenes can only be loaded by name here.");
    }
}
