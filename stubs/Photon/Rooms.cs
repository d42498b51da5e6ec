// Stand-in for PUN 1.x's RoomInfo, Room, RoomOptions, TypedLobby and FriendInfo.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomInfo
{
    protected string nameField;
    protected Hashtable customPropertiesField = new Hashtable();
    protected int maxPlayersField;
    protected int playerCountField;

    protected RoomInfo(string roomName)
    {
        nameField = roomName;
    }

    // A snapshot as the lobby lists it: only the custom properties listed for the lobby.
    internal RoomInfo(string roomName, Hashtable lobbyProperties, int playerCount, int maxPlayers)
    {
        nameField = roomName;
        customPropertiesField = lobbyProperties;
        playerCountField = playerCount;
        maxPlayersField = maxPlayers;
    }

    public string name
    {
        get { return nameField; }
    }

    public int playerCount
    {
        get { return playerCountField; }
    }

    public int maxPlayers
    {
        get { return maxPlayersField; }
    }

    public Hashtable customProperties
    {
        get { return customPropertiesField; }
    }

    public override string ToString()
    {
        // The text always says visible,open in this stub, unlike PUN, which prints visible or
        // hidden and open or closed from the room's flags.
        return string.Format("Room: '{0}' visible,open {1}/{2} players.", nameField, playerCountField, maxPlayersField);
    }

    public string ToStringFull()
    {
        return ToString() + "\ncustomProps: " + customPropertiesField.ToStringFull();
    }
}

// A room on the in-process server; PhotonNetwork.room is the room the local client is in.
public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterClientId;
    internal int nextActorId = 1;
    internal string[] lobbyKeys = new string[0];

    internal Room(string roomName, RoomOptions options) : base(roomName)
    {
        if (options != null)
        {
            maxPlayersField = options.maxPlayers;
            if (options.customRoomPropertiesForLobby != null)
            {
                lobbyKeys = (string[])options.customRoomPropertiesForLobby.Clone();
            }
            PhotonServer.MergeProperties(customPropertiesField, options.customRoomProperties);
        }
    }

    public string[] propertiesListedInLobby
    {
        get { return lobbyKeys; }
    }

    // Merges the string-keyed entries (a null value removes the key); every client in the room is told.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (!ReferenceEquals(this, PhotonNetwork.room))
        {
            UnityEngine.Debug.LogError("Room.SetCustomProperties() can only be called for the room the client is in: "
                + nameField);
            return;
        }
        PhotonServer.ApplyRoomProperties(this, propertiesToSet);
    }

    internal void UpdatePlayerCount()
    {
        playerCountField = players.Count;
    }

    internal RoomInfo Snapshot()
    {
        Hashtable lobbyProperties = new Hashtable();
        foreach (string key in lobbyKeys)
        {
            object value;
            if (key != null && customPropertiesField.TryGetValue(key, out value))
            {
                lobbyProperties[key] = value;
            }
        }
        return new RoomInfo(nameField, lobbyProperties, players.Count, maxPlayersField);
    }
}

public class RoomOptions
{
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby = new string[0];
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class FriendInfo
{
    public string Name { get; internal set; }
    public bool IsOnline { get; internal set; }
    public string Room { get; internal set; }

    public bool IsInRoom
    {
        get { return IsOnline && !string.IsNullOrEmpty(Room); }
    }
}
