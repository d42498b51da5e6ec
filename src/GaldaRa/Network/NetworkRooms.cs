using UnityEngine;
using ExitGames.Client.Photon;

namespace GaldaRa.Network
{
    /// <summary>
    /// Reads and writes the current room's custom properties; "customFull", "gameStatus" and "track"
    /// are bytes, "gameMode" an int (a MiniGameType).
    /// </summary>
    public class NetworkRooms
    {
        private const string CUSTOM_FULL_KEY = "customFull";
        private const string GAME_STATUS_KEY = "gameStatus";
        private const string TRACK_KEY = "track";
        private const string GAME_MODE_KEY = "gameMode";

        public Room currentRoom { get { return PhotonNetwork.room; } }

        /// <summary>
        /// Options for a new room of the selected minigame; its mode and fullness are shown in the
        /// lobby so friends can read them.
        /// </summary>
        public RoomOptions defaultRoomOptions
        {
            get
            {
                RoomOptions options = new RoomOptions();
                options.maxPlayers = (byte)Manager.Instance.connection.maxPlayersPerRoom;
                options.customRoomProperties = new Hashtable();
                options.customRoomProperties[GAME_MODE_KEY] = (int)Manager.Instance.networkGame.miniGameSelected;
                options.customRoomProperties[CUSTOM_FULL_KEY] = (byte)0;
                options.customRoomPropertiesForLobby = new string[] { GAME_MODE_KEY, CUSTOM_FULL_KEY };
                return options;
            }
        }

        /// <summary>
        /// The room of that name in the lobby's room list, or null.
        /// </summary>
        public RoomInfo GetRoom(string roomName)
        {
            if (string.IsNullOrEmpty(roomName))
                return null;

            foreach (RoomInfo room in PhotonNetwork.GetRoomList())
            {
                if (room.name == roomName)
                    return room;
            }
            return null;
        }

        /// <summary>
        /// x = players in the room, y = its maximum; 0 of the connection's room size when the room is
        /// unknown.
        /// </summary>
        public Vector2 GetPlayersInRoom(string roomName)
        {
            RoomInfo room = GetRoom(roomName);
            if (room == null)
                return new Vector2(0f, Manager.Instance.connection.maxPlayersPerRoom);
            return new Vector2(room.playerCount, room.maxPlayers);
        }

        public bool GetCustomFull()
        {
            return GetByte(CUSTOM_FULL_KEY) == 1;
        }

        public void SetCustomFull(bool full)
        {
            SetProperty(CUSTOM_FULL_KEY, (byte)(full ? 1 : 0));
        }

        public int GetGameStatus()
        {
            return GetByte(GAME_STATUS_KEY);
        }

        public void SetGameStatus(byte status)
        {
            SetProperty(GAME_STATUS_KEY, status);
        }

        public int GetSelectedTrack()
        {
            return GetByte(TRACK_KEY);
        }

        public void SetTrackSelected(byte track)
        {
            SetProperty(TRACK_KEY, track);
        }

        // A missing property (or no room) reads 0.
        private byte GetByte(string key)
        {
            Room room = currentRoom;
            if (room == null)
                return 0;
            object value = room.customProperties[key];
            return value == null ? (byte)0 : (byte)value;
        }

        private void SetProperty(string key, object value)
        {
            Room room = currentRoom;
            if (room != null)
            {
                Hashtable changed = new Hashtable();
                changed[key] = value;
                room.SetCustomProperties(changed);
            }
        }
    }
}
