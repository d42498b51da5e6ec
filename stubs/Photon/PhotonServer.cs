// Stand-in for the Photon cloud: an in-process server holding rooms and players, with host-facing calls for the others.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonServer
{
    internal enum ClientState
    {
        Disconnected,
        Connecting,
        Connected
    }

    internal enum RoomRequest
    {
        Create,
        JoinOrCreate,
        JoinRandom
    }

    // What one local view wrote in OnPhotonSerializeView at a frame end.
    public sealed class SentState
    {
        public readonly object[] values;

        internal SentState(object[] values)
        {
            this.values = values;
        }
    }

    // A network object the local client instantiated (the others get it too).
    public sealed class SentInstantiation
    {
        public readonly Vector3 position;

        internal SentInstantiation(Vector3 position)
        {
            this.position = position;
        }
    }

    private sealed class Instantiated
    {
        public PhotonPlayer owner;
        public GameObject gameObject;
    }

    // A network object a remote player made in its room: the server keeps it for the clients that join
    // later, until its owner leaves. Its view IDs are fixed when a client first gets it.
    private sealed class KeptObject
    {
        public readonly Room room;
        public readonly PhotonPlayer owner;
        public readonly string prefabName;
        public readonly Vector3 position;
        public readonly Quaternion rotation;
        public int[] viewIds;

        public KeptObject(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
        {
            room = owner.roomField;
            this.owner = owner;
            this.prefabName = prefabName;
            this.position = position;
            this.rotation = rotation;
        }
    }

    public const int Ping = 50;

    // Photon's operation error codes, as sent in the failure callbacks' object[] { code, message }.
    private const short GameIdAlreadyExists = 32766;
    private const short GameFull = 32765;
    private const short NoRandomMatchFound = 32760;

    // ---- Server state ----
    private static readonly List<Room> rooms = new List<Room>();
    private static readonly List<PhotonPlayer> remotePlayers = new List<PhotonPlayer>();
    private static readonly List<Instantiated> instantiated = new List<Instantiated>();
    private static readonly List<KeptObject> keptObjects = new List<KeptObject>();
    private static readonly List<SentState> sentStates = new List<SentState>();
    private static readonly List<SentInstantiation> sentInstantiations = new List<SentInstantiation>();
    private static readonly List<Action> pending = new List<Action>();
    private static readonly HashSet<PhotonView> warnedViews = new HashSet<PhotonView>();

    // ---- Local client state ----
    internal static PhotonPlayer localPlayer;
    internal static ClientState state;
    internal static bool offline;
    internal static bool inLobby;
    internal static Room currentRoom;
    private static bool operationPending;
    private static bool friendsPending;
    private static bool roomListUpdatePending;
    // Changes on every disconnect, so answers to requests made before it are dropped.
    private static int generation;

    static PhotonServer()
    {
        Engine.FrameStart += DeliverPending;
        Engine.FrameEnd += SerializeViews;
        Engine.Resetting += Reset;
        Reset();
    }

    internal static void EnsureStarted()
    {
    }

    private static void Reset()
    {
        rooms.Clear();
        remotePlayers.Clear();
        instantiated.Clear();
        keptObjects.Clear();
        sentStates.Clear();
        sentInstantiations.Clear();
        pending.Clear();
        warnedViews.Clear();
        localPlayer = new PhotonPlayer(true, -1, "");
        state = ClientState.Disconnected;
        offline = false;
        inLobby = false;
        currentRoom = null;
        operationPending = false;
        friendsPending = false;
        roomListUpdatePending = false;
        generation++;
        PhotonNetwork.ResetSettings();
    }

    // ==== Host-facing: the server side, other players ====

    public static List<SentState> SentStates
    {
        get { return sentStates; }
    }

    public static List<SentInstantiation> SentInstantiations
    {
        get { return sentInstantiations; }
    }

    public static Room FindRoom(string name)
    {
        foreach (Room room in rooms)
        {
            if (room.name == name)
            {
                return room;
            }
        }
        return null;
    }

    public static PhotonPlayer FindRemotePlayer(string userId)
    {
        foreach (PhotonPlayer player in remotePlayers)
        {
            if (player.userId == userId)
            {
                return player;
            }
        }
        return null;
    }

    // Creates a room that other players hold (add them with AddRemotePlayer). It stays until it has had
    // players and the last one leaves.
    public static Room CreateRoom(string name, RoomOptions options = null, Hashtable customProperties = null)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentException("A room needs a name.", "name");
        }
        if (FindRoom(name) != null)
        {
            throw new ArgumentException("A room named '" + name + "' already exists.", "name");
        }
        Room room = NewRoom(name, options ?? new RoomOptions());
        MergeProperties(room.customProperties, customProperties);
        return room;
    }

    // A remote player comes online, in the named room (created if missing) or in no room (null). Joining
    // the local client's room raises OnPhotonPlayerConnected there. A full or closed room refuses them
    // (a warning is logged and the player stays out of any room).
    public static PhotonPlayer AddRemotePlayer(string name, string userId, string roomName = null)
    {
        PhotonPlayer player = new PhotonPlayer(false, -1, name);
        player.userIdField = userId;
        remotePlayers.Add(player);
        if (roomName != null)
        {
            JoinAsRemote(player, roomName);
        }
        return player;
    }

    // The remote player goes offline: it leaves its room (OnPhotonPlayerDisconnected and, if it was the
    // master, OnMasterClientSwitched in the local client's room; its network objects are destroyed there).
    public static void RemoveRemotePlayer(PhotonPlayer player)
    {
        CheckRemote(player);
        ServerLeave(player);
        remotePlayers.Remove(player);
    }

    public static void SetPlayerProperties(PhotonPlayer player, Hashtable properties)
    {
        CheckRemote(player);
        ApplyPlayerProperties(player, properties);
    }

    // Sets custom properties of the sender's room as that remote player.
    public static void SetRoomProperties(PhotonPlayer sender, Hashtable properties)
    {
        CheckRemote(sender);
        if (sender.roomField == null)
        {
            throw new InvalidOperationException(sender + " is not in a room.");
        }
        ApplyRoomProperties(sender.roomField, properties);
    }

    // An RPC from a remote player in the local client's room reaches the view's [RPC] methods now.
    // False (with a warning) when the view does not exist here or the sender is not in the room.
    public static bool SendRpc(PhotonPlayer sender, int viewID, string methodName, params object[] parameters)
    {
        CheckRemote(sender);
        if (!InLocalRoom(sender))
        {
            Debug.LogWarning("RPC " + methodName + " from " + sender + " dropped: the sender is not in the local room.");
            return false;
        }
        PhotonView view = FindView(viewID);
        if (view == null)
        {
            Debug.LogWarning("Received RPC \"" + methodName + "\" for viewID " + viewID
                + " but this PhotonView does not exist!");
            return false;
        }
        return ExecuteRpc(view, methodName, parameters ?? new object[0], sender, PhotonNetwork.time);
    }

    // A remote player instantiates a network object in its room (owner = them, isMine false). The local
    // client gets it now when it is in that room, else when it joins the room while the owner is there.
    public static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position,
        Quaternion rotation)
    {
        CheckRemote(owner);
        if (owner.roomField == null)
        {
            Debug.LogWarning("Instantiate of " + prefabName + " by " + owner + " dropped: the owner is not in a room.");
            return null;
        }
        KeptObject kept = new KeptObject(owner, prefabName, position, rotation);
        keptObjects.Add(kept);
        return InLocalRoom(owner) ? InstantiateKept(kept) : null;
    }

    // A serialized state from a remote player reaches the observed component of its view (a reading
    // PhotonStream with the values).
    public static bool SendSerializedState(PhotonPlayer sender, int viewID, object[] values, double timestamp)
    {
        CheckRemote(sender);
        if (!InLocalRoom(sender))
        {
            Debug.LogWarning("Serialized state from " + sender + " dropped: the sender is not in the local room.");
            return false;
        }
        PhotonView view = FindView(viewID);
        if (view == null)
        {
            Debug.LogWarning("Received OnSerialization for view ID " + viewID + ". We have no such PhotonView!");
            return false;
        }
        bool fromOwner = view.isSceneView ? sender.isMasterClient : view.ownerId == sender.ID;
        if (!fromOwner)
        {
            Debug.LogWarning("Received OnSerialization for view ID " + viewID + " from " + sender
                + ", who does not control it. Ignored.");
            return false;
        }
        PhotonStream stream = new PhotonStream(false, values);
        return Serialize(view, stream, new PhotonMessageInfo(sender, timestamp));
    }

    // The local client's connection drops: OnConnectionFail(cause) then OnDisconnectedFromPhoton
    // (OnFailedToConnectToPhoton(cause) instead while still connecting, after OnPhotonMaxCccuReached
    // when that is the cause).
    public static void DropConnection(DisconnectCause cause)
    {
        if (offline || state == ClientState.Disconnected)
        {
            Debug.LogWarning("DropConnection: the client is not connected.");
            return;
        }
        bool wasConnecting = state == ClientState.Connecting;
        ServerDisconnectLocal();
        if (wasConnecting && cause == DisconnectCause.MaxCcuReached)
        {
            Callback("OnPhotonMaxCccuReached");
        }
        Callback(wasConnecting ? "OnFailedToConnectToPhoton" : "OnConnectionFail", cause);
        Callback("OnDisconnectedFromPhoton");
    }

    // ==== Client requests (called by PhotonNetwork and friends) ====

    internal static bool Connect()
    {
        if (state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. "
                + "Current state: " + state);
            return false;
        }
        if (offline)
        {
            LocalLeaveRoom();
            offline = false;
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
        }
        state = ClientState.Connecting;
        int gen = generation;
        EnqueueAnswer(() =>
        {
            state = ClientState.Connected;
            if (localPlayer.userIdField == null)
            {
                localPlayer.userIdField = Guid.NewGuid().ToString();
            }
            Engine.SendToAll("OnConnectedToPhoton");
            if (gen != generation)
            {
                return;
            }
            EnterMaster();
        });
        return true;
    }

    // On the master server after connecting: the lobby when autoJoinLobby.
    private static void EnterMaster()
    {
        if (PhotonNetwork.autoJoinLobby)
        {
            inLobby = true;
            Engine.SendToAll("OnJoinedLobby");
            if (inLobby && state == ClientState.Connected)
            {
                Engine.SendToAll("OnReceivedRoomListUpdate");
            }
        }
        else
        {
            Engine.SendToAll("OnConnectedToMaster");
        }
    }

    internal static void DisconnectLocal()
    {
        if (offline)
        {
            LocalLeaveRoom();
            offline = false;
            generation++;
            Callback("OnDisconnectedFromPhoton");
            return;
        }
        if (state == ClientState.Disconnected)
        {
            return;
        }
        // Online the client leaves its room and the server on the next frame, as PUN completes it.
        EnqueueAnswer(() =>
        {
            ServerDisconnectLocal();
            Engine.SendToAll("OnDisconnectedFromPhoton");
        });
    }

    internal static void SetOfflineMode(bool value)
    {
        if (value == offline)
        {
            return;
        }
        if (value && state != ClientState.Disconnected)
        {
            Debug.LogError("Can't start OFFLINE mode while connected!");
            return;
        }
        if (!value)
        {
            LocalLeaveRoom();
            offline = false;
            generation++;
            return;
        }
        offline = true;
        Callback("OnConnectedToMaster");
    }

    internal static RoomInfo[] GetRoomList()
    {
        List<RoomInfo> list = new List<RoomInfo>();
        if (offline || state != ClientState.Connected)
        {
            return list.ToArray();
        }
        foreach (Room room in rooms)
        {
            list.Add(room.Snapshot());
        }
        return list.ToArray();
    }

    internal static bool RequestRoom(RoomRequest request, string roomName, RoomOptions options,
        Hashtable expectedProperties, byte expectedMaxPlayers)
    {
        if (offline)
        {
            if (currentRoom != null)
            {
                Debug.LogError(request + " failed: already in the offline room.");
                return false;
            }
            // Offline, the client makes its own room at once; only the callbacks wait for the next frame.
            Room room = new Room(roomName ?? "offline room", options);
            ServerJoin(room, localPlayer);
            currentRoom = room;
            Callback("OnCreatedRoom");
            Callback("OnJoinedRoom");
            return true;
        }
        if (state != ClientState.Connected || currentRoom != null || operationPending)
        {
            Debug.LogError(request + " failed. Client is not on Master Server or not yet ready to call operations. "
                + "Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        Hashtable expected = expectedProperties == null ? null : (Hashtable)expectedProperties.Clone();
        operationPending = true;
        EnqueueAnswer(() =>
        {
            operationPending = false;
            AnswerRoomRequest(request, roomName, options, expected, expectedMaxPlayers);
        });
        return true;
    }

    private static void AnswerRoomRequest(RoomRequest request, string roomName, RoomOptions options,
        Hashtable expected, byte expectedMaxPlayers)
    {
        if (request == RoomRequest.JoinRandom)
        {
            Room match = FindRandomRoom(expected, expectedMaxPlayers);
            if (match == null)
            {
                Engine.SendToAll("OnPhotonRandomJoinFailed", (object)new object[] { NoRandomMatchFound, "No match found" });
                return;
            }
            LocalEnterRoom(match, false);
            return;
        }

        Room room = roomName == null ? null : FindRoom(roomName);
        if (request == RoomRequest.Create || (request == RoomRequest.JoinOrCreate && room == null))
        {
            if (room != null)
            {
                Engine.SendToAll("OnPhotonCreateRoomFailed",
                    (object)new object[] { GameIdAlreadyExists, "A game with the specified id already exist." });
                return;
            }
            Room created = NewRoom(roomName ?? Guid.NewGuid().ToString(), options ?? new RoomOptions());
            LocalEnterRoom(created, true);
            return;
        }

        if (IsFull(room))
        {
            Engine.SendToAll("OnPhotonJoinRoomFailed", (object)new object[] { GameFull, "Game full" });
            return;
        }
        LocalEnterRoom(room, false);
    }

    // Rooms not full (oldest first) whose lobby-listed properties match.
    private static Room FindRandomRoom(Hashtable expected, byte expectedMaxPlayers)
    {
        // Matching looks only at fullness, maximum players and lobby-listed properties; closed or
        // hidden rooms are not filtered out, though Photon's random join leaves them out.
        foreach (Room room in rooms)
        {
            if (IsFull(room))
            {
                continue;
            }
            if (expectedMaxPlayers != 0 && room.maxPlayers != expectedMaxPlayers)
            {
                continue;
            }
            if (expected != null)
            {
                Hashtable listed = room.Snapshot().customProperties;
                bool matches = true;
                foreach (KeyValuePair<object, object> pair in expected)
                {
                    if (!listed.ContainsKey(pair.Key) || !Equals(listed[pair.Key], pair.Value))
                    {
                        matches = false;
                        break;
                    }
                }
                if (!matches)
                {
                    continue;
                }
            }
            return room;
        }
        return null;
    }

    private static void LocalEnterRoom(Room room, bool created)
    {
        inLobby = false;
        ServerJoin(room, localPlayer);
        currentRoom = room;
        if (created)
        {
            Engine.SendToAll("OnCreatedRoom");
        }
        Engine.SendToAll("OnJoinedRoom");
        foreach (KeptObject kept in keptObjects.ToArray())
        {
            if (ReferenceEquals(kept.room, room))
            {
                InstantiateKept(kept);
            }
        }
    }

    internal static bool SetMasterClient(PhotonPlayer player)
    {
        if (offline || currentRoom == null || player == null || player.roomField != currentRoom)
        {
            return false;
        }
        currentRoom.masterClientId = player.ID;
        Callback("OnMasterClientSwitched", player);
        return true;
    }

    internal static bool FindFriends(string[] friendsToFind)
    {
        if (offline || state != ClientState.Connected || friendsPending || friendsToFind == null)
        {
            return false;
        }
        string[] names = (string[])friendsToFind.Clone();
        friendsPending = true;
        EnqueueAnswer(() =>
        {
            friendsPending = false;
            List<FriendInfo> answer = new List<FriendInfo>();
            foreach (string name in names)
            {
                FriendInfo info = new FriendInfo();
                info.Name = name;
                PhotonPlayer known = FindOnline(name);
                info.IsOnline = known != null;
                info.Room = known != null && known.roomField != null ? known.roomField.name : "";
                answer.Add(info);
            }
            PhotonNetwork.Friends = answer;
            Engine.SendToAll("OnUpdatedFriendList");
        });
        return true;
    }

    private static PhotonPlayer FindOnline(string userId)
    {
        if (userId == null)
        {
            return null;
        }
        if (!offline && state == ClientState.Connected && localPlayer.userId == userId)
        {
            return localPlayer;
        }
        return FindRemotePlayer(userId);
    }

    // ==== Properties ====

    // Merges string-keyed entries into the target (a null value removes the key); returns what was set.
    internal static Hashtable MergeProperties(Hashtable target, Hashtable changes)
    {
        Hashtable applied = new Hashtable();
        if (changes == null)
        {
            return applied;
        }
        foreach (KeyValuePair<object, object> pair in changes)
        {
            if (!(pair.Key is string))
            {
                continue;
            }
            applied[pair.Key] = pair.Value;
            if (pair.Value == null)
            {
                target.Remove(pair.Key);
            }
            else
            {
                target[pair.Key] = pair.Value;
            }
        }
        return applied;
    }

    internal static void ApplyPlayerProperties(PhotonPlayer player, Hashtable properties)
    {
        Hashtable applied = MergeProperties(player.customPropertiesField, properties);
        if (applied.Count == 0)
        {
            return;
        }
        if (player.isLocal || InLocalRoom(player))
        {
            Callback("OnPhotonPlayerPropertiesChanged", (object)new object[] { player, applied });
        }
    }

    internal static void ApplyRoomProperties(Room room, Hashtable properties)
    {
        Hashtable applied = MergeProperties(room.customProperties, properties);
        if (applied.Count == 0)
        {
            return;
        }
        if (ReferenceEquals(room, currentRoom))
        {
            Callback("OnPhotonCustomRoomPropertiesChanged", applied);
        }
        foreach (string key in room.propertiesListedInLobby)
        {
            if (key != null && applied.ContainsKey(key))
            {
                RoomListChanged();
                break;
            }
        }
    }

    // ==== Network objects, RPCs and serialization ====

    private static GameObject InstantiateKept(KeptObject kept)
    {
        GameObject go = InstantiateFor(kept.owner, kept.prefabName, kept.position, kept.rotation, kept.viewIds);
        if (go != null && kept.viewIds == null)
        {
            kept.viewIds = Array.ConvertAll(go.GetComponentsInChildren<PhotonView>(true), view => view.viewID);
        }
        return go;
    }

    // Given view IDs are reused (an object the server kept); else the owner's next ones are taken.
    internal static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position,
        Quaternion rotation, int[] viewIds = null)
    {
        GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName
                + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        if (prefabViews.Length == 0)
        {
            Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. "
                + "This prefab does not have one: " + prefabName);
            return null;
        }
        int[] ids = viewIds;
        if (ids == null)
        {
            ids = new int[prefabViews.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                owner.lastViewSubId++;
                // Sub-IDs here only count up from 1 after each room join, never reusing the IDs of
                // destroyed objects and never capped. PUN instead takes a free sub-ID below 1000
                // and throws when none is left. So here player 1's 1001st view gets 2001, which is
                // player 2's first ID.
                ids[i] = owner.ID * 1000 + owner.lastViewSubId;
            }
        }

        // The prefab's views carry the network values while it is copied, so the copy's Awake sees them.
        int[] oldIds = new int[prefabViews.Length];
        int[] oldOwners = new int[prefabViews.Length];
        GameObject go;
        try
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                oldIds[i] = prefabViews[i].viewID;
                oldOwners[i] = prefabViews[i].ownerId;
                prefabViews[i].viewID = ids[i];
                prefabViews[i].ownerId = owner.ID;
            }
            go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                prefabViews[i].viewID = oldIds[i];
                prefabViews[i].ownerId = oldOwners[i];
            }
        }
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < views.Length && i < ids.Length; i++)
        {
            views[i].viewID = ids[i];
            views[i].ownerId = owner.ID;
        }

        Instantiated record = new Instantiated();
        record.owner = owner;
        record.gameObject = go;
        instantiated.Add(record);
        double now = PhotonNetwork.time;
        if (owner.isLocal && !offline)
        {
            sentInstantiations.Add(new SentInstantiation(position));
        }

        PhotonMessageInfo info = new PhotonMessageInfo(owner, now);
        foreach (UnityEngine.MonoBehaviour behaviour in go.GetComponents<UnityEngine.MonoBehaviour>())
        {
            Engine.CallMethod(behaviour, "OnPhotonInstantiate", new object[] { info });
        }
        return go;
    }

    internal static void SendLocalRpc(PhotonView view, string methodName, object[] parameters)
    {
        if (currentRoom == null)
        {
            Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped: " + methodName);
            return;
        }
        if (view.viewID == 0)
        {
            Debug.LogError("Illegal view ID:0 method: " + methodName + " GO:" + view.gameObject.name);
            return;
        }
        if (parameters == null)
        {
            parameters = new object[0];
        }
        double now = PhotonNetwork.time;
        // The RPC runs on this client at once, and nothing is recorded or delivered for the other
        // players, where PUN also sends it to the others in the room.
        ExecuteRpc(view, methodName, parameters, localPlayer, now);
    }

    // Calls the [RPC] method of that name on each MonoBehaviour of the view's GameObject, with the
    // PhotonMessageInfo appended when the method takes one. False (and an error) when none has it.
    private static bool ExecuteRpc(PhotonView view, string methodName, object[] args, PhotonPlayer sender,
        double timestamp)
    {
        bool found = false;
        PhotonMessageInfo info = new PhotonMessageInfo(sender, timestamp);
        foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            bool withInfo;
            MethodInfo method = FindRpcMethod(behaviour.GetType(), methodName, args, out withInfo);
            if (method == null)
            {
                continue;
            }
            found = true;
            object[] callArgs = args;
            if (withInfo)
            {
                callArgs = new object[args.Length + 1];
                Array.Copy(args, callArgs, args.Length);
                callArgs[args.Length] = info;
            }
            Invoke(method, behaviour, callArgs);
        }
        if (!found)
        {
            List<string> types = new List<string>();
            foreach (object arg in args)
            {
                types.Add(arg == null ? "null" : arg.GetType().Name);
            }
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName
                + "\" marked with the [RPC] property! Args: " + string.Join(", ", types));
        }
        return found;
    }

    private static MethodInfo FindRpcMethod(Type type, string name, object[] args, out bool withInfo)
    {
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            MethodInfo[] methods = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public
                | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            foreach (MethodInfo method in methods)
            {
                if (method.Name != name || !method.IsDefined(typeof(RPC), true))
                {
                    continue;
                }
                ParameterInfo[] ps = method.GetParameters();
                if (ps.Length == args.Length && ArgsFit(ps, args))
                {
                    withInfo = false;
                    return method;
                }
                if (ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo)
                    && ArgsFit(ps, args))
                {
                    withInfo = true;
                    return method;
                }
            }
        }
        withInfo = false;
        return null;
    }

    private static bool ArgsFit(ParameterInfo[] ps, object[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            Type pt = ps[i].ParameterType;
            if (args[i] == null)
            {
                if (pt.IsValueType && Nullable.GetUnderlyingType(pt) == null)
                {
                    return false;
                }
            }
            else if (!pt.IsInstanceOfType(args[i]))
            {
                return false;
            }
        }
        return true;
    }

    private static void Invoke(MethodInfo method, object target, object[] args)
    {
        try
        {
            method.Invoke(method.IsStatic ? null : target, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
        }
    }

    // At each frame end, in an online room: each local view with an observed component writes its state,
    // which is recorded as sent to the others.
    private static void SerializeViews()
    {
        if (currentRoom == null || offline)
        {
            return;
        }
        // This runs at every frame end rather than PhotonNetwork.sendRateOnSerialize times a
        // second as in PUN, so each local observed view records a state every frame.
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view == null || view.observed == null || !view.gameObject.activeInHierarchy || !view.isMine)
            {
                continue;
            }
            double now = PhotonNetwork.time;
            PhotonStream stream = new PhotonStream(true, null);
            Serialize(view, stream, new PhotonMessageInfo(localPlayer, now));
            if (stream.Count > 0)
            {
                sentStates.Add(new SentState(stream.ToArray()));
            }
        }
    }

    private static bool Serialize(PhotonView view, PhotonStream stream, PhotonMessageInfo info)
    {
        Component observed = view.observed;
        if (observed == null)
        {
            Debug.LogError("PhotonView " + view.viewID + " observes nothing: the state is dropped.");
            return false;
        }
        MethodInfo method = null;
        for (Type t = observed.GetType(); t != null && method == null; t = t.BaseType)
        {
            method = t.GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public
                | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null,
                new Type[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
        }
        if (method == null)
        {
            if (warnedViews.Add(view))
            {
                Debug.LogError("The observed component (" + observed.GetType().Name + ") of PhotonView "
                    + view.viewID + " does not implement OnPhotonSerializeView()!");
            }
            return false;
        }
        Invoke(method, observed, new object[] { stream, info });
        return true;
    }

    // The view with that ID among the live scene objects and the network objects.
    internal static PhotonView FindView(int viewID)
    {
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view != null && view.viewID == viewID)
            {
                return view;
            }
        }
        foreach (Instantiated record in instantiated)
        {
            if (record.gameObject == null)
            {
                continue;
            }
            foreach (PhotonView view in record.gameObject.GetComponentsInChildren<PhotonView>(true))
            {
                if (view.viewID == viewID)
                {
                    return view;
                }
            }
        }
        return null;
    }

    // ==== Rooms and players on the server ====

    internal static PhotonPlayer FindPlayerInLocalRoom(int id)
    {
        if (localPlayer.ID == id)
        {
            return localPlayer;
        }
        return currentRoom == null ? null : FindInRoom(currentRoom, id);
    }

    private static Room NewRoom(string name, RoomOptions options)
    {
        Room room = new Room(name, options);
        rooms.Add(room);
        RoomListChanged();
        return room;
    }

    private static bool IsFull(Room room)
    {
        return room.maxPlayers > 0 && room.players.Count >= room.maxPlayers;
    }

    private static void JoinAsRemote(PhotonPlayer player, string roomName)
    {
        Room room = FindRoom(roomName) ?? NewRoom(roomName, new RoomOptions());
        if (IsFull(room))
        {
            Debug.LogWarning(player + " could not join room '" + roomName + "': it is full.");
            return;
        }
        ServerJoin(room, player);
    }

    private static void ServerJoin(Room room, PhotonPlayer player)
    {
        player.actorId = room.nextActorId++;
        player.lastViewSubId = 0;
        player.roomField = room;
        room.players.Add(player);
        room.UpdatePlayerCount();
        if (FindInRoom(room, room.masterClientId) == null)
        {
            room.masterClientId = LowestActor(room);
        }
        if (!player.isLocal && ReferenceEquals(room, currentRoom))
        {
            Callback("OnPhotonPlayerConnected", player);
        }
        RoomListChanged();
    }

    // The player leaves its room. Its actor ID stays as it was, so the callbacks can name it.
    private static void ServerLeave(PhotonPlayer player)
    {
        Room room = player.roomField;
        if (room == null)
        {
            return;
        }
        room.players.Remove(player);
        room.UpdatePlayerCount();
        player.roomField = null;
        // A leaving player's kept objects, and its objects in the local room, always go with it
        // here, whereas Photon keeps them when the room was created with cleanupCacheOnLeave set
        // to false.
        keptObjects.RemoveAll(kept => ReferenceEquals(kept.owner, player));
        bool wasMaster = room.masterClientId == player.ID;
        if (wasMaster)
        {
            room.masterClientId = LowestActor(room);
        }
        if (!player.isLocal && ReferenceEquals(room, currentRoom))
        {
            if (wasMaster && room.masterClientId != 0)
            {
                Callback("OnMasterClientSwitched", FindInRoom(room, room.masterClientId));
            }
            Enqueue(() =>
            {
                DestroyObjectsOf(player);
                Engine.SendToAll("OnPhotonPlayerDisconnected", player);
            });
        }
        if (room.players.Count == 0)
        {
            rooms.Remove(room);
        }
        RoomListChanged();
    }

    // The local client leaves its room: its ID goes back to -1 and every network object is destroyed.
    private static void LocalLeaveRoom()
    {
        Room room = currentRoom;
        if (room == null)
        {
            return;
        }
        currentRoom = null;
        if (offline)
        {
            room.players.Remove(localPlayer);
            localPlayer.roomField = null;
        }
        else
        {
            ServerLeave(localPlayer);
        }
        localPlayer.actorId = -1;
        foreach (Instantiated record in instantiated)
        {
            if (record.gameObject != null)
            {
                UnityEngine.Object.Destroy(record.gameObject);
            }
        }
        instantiated.Clear();
    }

    private static void ServerDisconnectLocal()
    {
        LocalLeaveRoom();
        state = ClientState.Disconnected;
        inLobby = false;
        operationPending = false;
        friendsPending = false;
        generation++;
    }

    private static void DestroyObjectsOf(PhotonPlayer player)
    {
        for (int i = instantiated.Count - 1; i >= 0; i--)
        {
            if (ReferenceEquals(instantiated[i].owner, player))
            {
                if (instantiated[i].gameObject != null)
                {
                    UnityEngine.Object.Destroy(instantiated[i].gameObject);
                }
                instantiated.RemoveAt(i);
            }
        }
    }

    private static PhotonPlayer FindInRoom(Room room, int id)
    {
        foreach (PhotonPlayer player in room.players)
        {
            if (player.ID == id)
            {
                return player;
            }
        }
        return null;
    }

    private static int LowestActor(Room room)
    {
        int lowest = 0;
        foreach (PhotonPlayer player in room.players)
        {
            if (lowest == 0 || player.ID < lowest)
            {
                lowest = player.ID;
            }
        }
        return lowest;
    }

    private static bool InLocalRoom(PhotonPlayer player)
    {
        return player != null && !player.isLocal && currentRoom != null
            && ReferenceEquals(player.roomField, currentRoom);
    }

    private static void CheckRemote(PhotonPlayer player)
    {
        if (player == null)
        {
            throw new ArgumentNullException("player");
        }
        if (player.isLocal || !remotePlayers.Contains(player))
        {
            throw new ArgumentException(player + " is not a remote player on the server.", "player");
        }
    }

    // While the local client is in the lobby, a change to the listed rooms sends OnReceivedRoomListUpdate
    // (once for all the changes before the next frame).
    internal static void RoomListChanged()
    {
        if (roomListUpdatePending || offline || state != ClientState.Connected || !inLobby)
        {
            return;
        }
        roomListUpdatePending = true;
        Enqueue(() =>
        {
            roomListUpdatePending = false;
            if (!offline && state == ClientState.Connected && inLobby)
            {
                Engine.SendToAll("OnReceivedRoomListUpdate");
            }
        });
    }

    // ==== Delivery ====

    private static void Enqueue(Action action)
    {
        pending.Add(action);
    }

    // The server's answer on the next frame; dropped when the client disconnected in between.
    private static void EnqueueAnswer(Action answer)
    {
        // Answers arrive at the next frame start whatever Ping says, where Photon's answers take a
        // real network round trip.
        int gen = generation;
        Enqueue(() =>
        {
            if (gen == generation)
            {
                answer();
            }
        });
    }

    private static void Callback(string method, params object[] args)
    {
        Enqueue(() => Engine.SendToAll(method, args));
    }

    // At each frame start: what the server answered since the last one, in order. What these answers
    // cause waits for the next frame.
    private static void DeliverPending()
    {
        if (pending.Count == 0)
        {
            return;
        }
        List<Action> batch = new List<Action>(pending);
        pending.Clear();
        int i = 0;
        try
        {
            for (; i < batch.Count; i++)
            {
                batch[i]();
            }
        }
        finally
        {
            if (i < batch.Count - 1)
            {
                pending.InsertRange(0, batch.GetRange(i + 1, batch.Count - i - 1));
            }
        }
    }
}
