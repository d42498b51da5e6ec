using System;
using System.Collections.Generic;
using UnityEngine;
using GaldaRa;
using GaldaRa.SocialPlugin;
using GaldaRa.Network.Minigames;

namespace GaldaRa.Network
{
    /// <summary>
    /// Network data associated to a friend.
    /// </summary>
    public class Friend
    {
        /// <summary>
        /// Last known username of the friend, according to player preferences in the minigame selection room.
        /// </summary>
        public string lastKnownUsername;
        /// <summary>
        /// Unique player ID.
        /// </summary>
        public string upid;
        /// <summary>
        /// Checks if the player is online within network, regardless which minigame is it playing.
        /// </summary>
        public bool isOnline;
        /// <summary>
        /// Checks if the player is playing a minigame.
        /// </summary>
        public bool isInRoom;
        /// <summary>
        /// Name of the minigame room the player is into.
        /// </summary>
        public string roomName;
        /// <summary>
        /// Type of the minigame the player is playing.
        /// </summary>
        public MiniGameLogic.MiniGameType minigameType;
        /// <summary>
        /// Minigame room properties.
        /// </summary>
        public ExitGames.Client.Photon.Hashtable roomProperties;
        /// <summary>
        /// Checks if the minigame room the player is into is full (or not).
        /// </summary>
        public bool isRoomFull;
        /// <summary>
        /// Checks if the friend is a Facebook friend.
        /// </summary>
        public bool isFBFriend;
        /// <summary>
        /// Players in room, [x] actual, [y] max
        /// </summary>
        public Vector2 playersInRoom;

        /// <summary>
        /// The room capacity defaults to the connection's maximum until server data arrives.
        /// </summary>
        public Friend(string upid, string lastKnownUsername, bool fbFriend)
        {
            this.upid = upid;
            this.lastKnownUsername = lastKnownUsername;
            this.isFBFriend = fbFriend;
            isOnline = false;
            isInRoom = false;
            roomName = null;
            minigameType = MiniGameLogic.MiniGameType.None;
            roomProperties = null;
            isRoomFull = false;
            playersInRoom = new Vector2(0f, Manager.Instance.connection.maxPlayersPerRoom);
        }
        /// <summary>
        /// Format is upid-name-flag, with entries joined by '_'. For example, two friends give
        /// "a-Bob-1_b-Ann-0". Names containing '-' or '_' break this parsing.
        /// </summary>
        public static string FriendsToString(Friend[] friends)
        {
            string result = String.Empty;
            for (int i = 0; i < friends.Length; i++)
            {
                result += friends[i].upid 
                    + "-" + friends[i].lastKnownUsername 
                    + "-" + (friends[i].isFBFriend ? "1" : "0");
                if(i < (friends.Length - 1)){
                    result += '_';
                }
            }

            return result;
        }
        public static Friend[] StringToFriends(string rawData)
        {
            // "none" is the marker for an empty stored list. An empty string is not handled here
            // and would be split into one malformed entry.
            if (rawData == "none")
                return new Friend[0];
            string[] friendsRaw = rawData.Split('_');
            Friend[] result = new Friend[friendsRaw.Length];
            for (int i = 0; i < friendsRaw.Length; i++)
            {
                string[] friendRaw = friendsRaw[i].Split('-');
                // Only the first three fields are read; anything past them is ignored, and fewer
                // than three fields throws.
                result[i] = new Friend(friendRaw[0], friendRaw[1], 
                    friendRaw[2] == "1");
            }

            return result;
        }

        /// <summary>
        /// Updates the online status of the friend.
        /// </summary>
        /// <param name="info">The value retrieved by the server.</param>
        public void UpdateData(FriendInfo info)
        {
            //SET VARIABLES
            isOnline = info.IsOnline;
            isInRoom = info.IsInRoom;
            roomName = info.Room;

            //GET ROOM INFO
            RoomInfo room = Manager.Instance.networkRooms.GetRoom(roomName);
            //GET IS PLAYING ROOM
            playersInRoom = Manager.Instance.networkRooms.GetPlayersInRoom(roomName);

            //IF PHOTON ROOM NOT NULL -> GET PROPERTIES AND SET PLAYERS VARIABLE
            //ELSE SET VARIABLE WITH PLAYER IN ROOM API
            //IF ROOM IS FULL SET VALUE
            if (room != null)
            {
                //SET PROPERTIES
                roomProperties = room.customProperties;
                // The room must have "gameMode" stored as an int and, for racing, "customFull"
                // stored as a byte, or the casts throw.
                minigameType = (MiniGameLogic.MiniGameType)(int)roomProperties["gameMode"];
                //RACING VALUES
                if (minigameType == MiniGameLogic.MiniGameType.Racing)
                {
                    // Racing rooms always report MAX_REAL_PLAYER_COUNT as the maximum, whatever the API returned.
                    playersInRoom.y = RacingMiniGameLogic.MAX_REAL_PLAYER_COUNT;
                     byte full = (byte)roomProperties["customFull"];
                    isRoomFull = (full == 1);
                }
                else
                {
                    isRoomFull = (playersInRoom.x == playersInRoom.y);
                }
            }
            else
            {
                // Without Photon room info, the room is full only when the current and maximum
                // player counts are exactly equal.
                isRoomFull = (playersInRoom.x == playersInRoom.y);
            }
        }

        public override string ToString()
        {
            return lastKnownUsername +
                " " + upid +
                (isFBFriend ? " FB" : String.Empty) +
                (isOnline ? " ONLINE" : String.Empty) +
                (isInRoom ? " PLAYING" : String.Empty) +
                (isOnline ? isRoomFull ? " ROOM_FULL" : "ROOM_AVAILABLE" : String.Empty);
        }
    }

    /// <summary>
    /// Main class that handles the friend list within network.
    /// </summary>
    public class NetworkFriends : MonoBehaviour
    {
        /* FIELDS & PROPERTIES */

        /// <summary>
        /// List of friends.
        /// </summary>
        public List<Friend> friends;

        /* METHODS */

        /// <summary>
        /// Method called when this component is initialized.
        /// </summary>
        void Start()
        {
            // The subscription is skipped when there is no network manager, but the stored friends
            // still load.
            if (Manager.Instance.networkManager)
                Manager.Instance.networkManager.OnAIMUpdateFriendsList += OnUpdateFriendsListCallback;
            LoadPlayerPrefsFriends();
        }

        public event OnRefreshFriendListDelegate OnRefreshFriendList;

        /// <summary>
        /// Loads friends from PlayerPrefs.
        /// </summary>
        public void LoadPlayerPrefsFriends()
        {
            // Rebuilding from storage replaces every Friend object, so online and room status
            // gathered earlier is lost.
            friends = new List<Friend>(SettingsManager.GetFriends());
        }

        /// <summary>
        /// Updates the friends currently stored in the PlayerPrefs.
        /// </summary>
        public void UpdatePlayerPrefs()
        {
            SettingsManager.SetFriends(friends.ToArray());
        }

        /// <summary>
        /// Creates a new Friend instance and adds it to the friends collection.
        /// </summary>
        /// <param name="upid">Unique user ID.</param>
        /// <param name="name">First name of the facebook friend.</param>
        public void AddFriend(string upid, string name, bool isFBFriend)
        {
            // Duplicates are not checked; the same upid can be added twice.
            friends.Add(new Friend(upid, name, isFBFriend));
            UpdatePlayerPrefs();
            // Reloading after saving keeps the list exactly as it is stored, and resets live
            // status.
            LoadPlayerPrefsFriends();
        }

        /// <summary>
        /// Creates a new FBFriend instance and adds it to the friends collection.
        /// </summary>
        /// <param name="fbFriend"> The FBFriend instance from where to copy the data.</param>
        public void AddFriend(FBFriend fbFriend)
        {
            AddFriend(fbFriend.id, fbFriend.firstName, true);
        }

        /// <summary>
        /// Removes the friend with matching unique user ID if any.
        /// </summary>
        /// <param name="upid">Unique user ID.</param>
        public void RemoveFriend(string upid)
        {
            bool found = false;
            Friend friendToRemove = null;

            foreach (Friend friend in friends)
            {
                if (friend.upid.Equals(upid))
                {
                    friendToRemove = friend;
                    found = true;
                    break;
                }
            }

            if (found)
            {
                // Only the first matching entry is removed.
                friends.Remove(friendToRemove);
                UpdatePlayerPrefs();
                LoadPlayerPrefsFriends();
            }
        }

        public bool IsFriend(NetworkPlayer player)
        {
            foreach (Friend friend in friends)
            {
                if (friend.upid.Equals(player.UPID))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the last known username of the friend with the given unique ID.
        /// </summary>
        /// <param name="friendUpid">Unique ID of the friend.</param>
        /// <param name="name">Username currently used by the friend.</param>
        public void UpdateNameFriend(string friendUpid, string name)
        {
            bool found = false;
            bool changed = false;

            foreach (Friend friend in friends)
            {
                if (friend.upid.Equals(friendUpid))
                {
                    found = true;
                    // Storage is written only if the name actually changed; the list is not
                    // reloaded, so live status is kept.
                    if (friend.lastKnownUsername != name)
                    {
                        Debug.Log("El jugador amigo " + friend.lastKnownUsername + " ha actualizado su nombre a " + name);
                        friend.lastKnownUsername = name;
                        changed = true;
                    }
                    break;
                }
            }

            if (!found)
                Debug.LogWarning("El jugador con nombre " + name + " y UPID " + friendUpid + " no está en la lista de amigos. ¿Seguro que es tu amigo?");

            if (found && changed)
                UpdatePlayerPrefs();
        }

        public Friend GetFriendByUPID(string upid)
        {
            foreach (Friend friend in friends)
            {
                if (friend.upid.Equals(upid))
                    return friend;
            }
            return null;
        }

        public bool ContainsFBFriend(FBFriend fbFriend)
        {
            foreach (Friend friend in friends)
            {
                if (friend.upid.Equals(fbFriend.id))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the list of friends to the server using FindFriends to get updated their online status.
        /// </summary>
        public void RefreshOnlineFriends()
        {
            // The server is not asked when the list is empty.
            if (friends.Count > 0)
            {
                string[] upidList = new string[friends.Count];

                for (int i = 0; i < friends.Count; i++)
                {
                    upidList[i] = friends[i].upid;
                }
                Manager.Instance.networkManager.FindFriends(upidList);
            }
        }

        /// <summary>
        /// Receives the OnAIMUpdateFriendsList callback and sends the data retrieved to the friends.
        /// </summary>
        private void OnUpdateFriendsListCallback()
        {
            foreach (FriendInfo newData in Manager.Instance.networkManager.friends)
            {
                foreach (Friend friend in friends)
                {
                    // FriendInfo.Name holds the upid sent in RefreshOnlineFriends, not a display
                    // name. Entries with no matching friend are ignored.
                    if (friend.upid.Equals(newData.Name))
                    {
                        friend.UpdateData(newData);
                        break;
                    }
                }
            }
            // Subscribers are told after every callback, even when nothing matched.
            if (OnRefreshFriendList != null)
                OnRefreshFriendList();
        }
    }
}
