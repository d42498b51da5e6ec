/*
 * Sets up a minimal multiplayer scene around Manager, with a GUI holding a chat panel and a radar
 * under an orthographic UI camera, and one spawn point. It also adds the Marker and networked car
 * prefabs. PhotonServer then plays the other side of the connection: it adds remote players,
 * instantiates their cars, sends states and drops the link. Every test calls Build first. Join
 * connects and enters room "r", the room that remote players are added to, and JoinWithBobsCar
 * adds the own car and Bob's car on top of that.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using GaldaRa.Network;
using GaldaRa.Network.Minigames;
using GaldaRa.SocialPlugin;
using UnityEngine;
using Xunit;
using NP = GaldaRa.Network.NetworkPlayer;

public class NetworkTests : EngineTest
{
    private Manager m;
    private NetworkGame game;
    private Camera uiCamera;
    private Transform spawn;

    // The main scene's objects, then the prefabs (engine content).
    private void Build(Manager.GameMode mode = Manager.GameMode.Multiplayer)
    {
        GameObject go = new GameObject("Manager");
        // The Manager object stays inactive while its references are filled, so it starts with
        // gameLogic, guiGameLogic and the chat panel already set.
        go.SetActive(false);
        m = go.AddComponent<Manager>();
        m.gameMode = mode;
        m.gameLogic = new GameObject().AddComponent<GameLogic>();
        m.guiGameLogic = new GameObject().AddComponent<GUIGameLogic>();
        GameObject chat = m.guiGameLogic.pnChat = new GameObject("Chat");
        // The chat label sits on the chat object itself; tests read ChatPanel.lines to see join
        // and leave messages.
        chat.AddComponent<ChatPanel>().chatLabel = chat.AddComponent<UILabel>();
        uiCamera = new GameObject().AddComponent<Camera>();
        uiCamera.orthographic = true;
        m.guiGameLogic.pnNetworkRadar = new GameObject();
        // The radar panel hangs under the orthographic UI camera, so marker positions can be
        // compared with that camera's ViewportToWorldPoint.
        m.guiGameLogic.pnNetworkRadar.transform.parent = uiCamera.transform;
        spawn = new GameObject().transform;
        // The single spawn at (5,0,5) is where the own car appears unless a lost connection
        // restores a saved place.
        spawn.position = new Vector3(5, 0, 5);
        new GameObject().AddComponent<RandomSpawns>().spawns = new[] { spawn };
        go.SetActive(true);
        game = m.networkGame;
        // Other players' versions are compared against this string, and it is published under
        // NetworkVersion.VERSION_KEY.
        m.networkManager.serverVersion = "1.0";
        Engine.CreatePrefab("Marker").AddComponent<UITexture>();
        GameObject car = Engine.CreatePrefab("NetworkCarInstantiater");
        // The car prefab carries the synchronizer, timeout and radar marker parts these tests
        // exercise; its PhotonView supplies the viewID that appears in marker names.
        foreach (Type part in new[] { typeof(PhotonView), typeof(Rigidbody), typeof(NetworkCarInstantiater),
            typeof(NetworkCarSynchronizer), typeof(NetworkCarTimeout), typeof(NetworkCarRadarMarker) })
            car.AddComponent(part);
        // One step lets the whole scene start before any test acts.
        Step();
    }

    private static void Step()
    {
        Engine.Step(0.02f);
    }

    private void Join()
    {
        m.networkManager.Connect(true);
        Step();
        // Each connection call is followed by a step so its answer arrives before the next call.
        m.networkManager.JoinRoom("r");
        Step();
    }

    // Joins, spawns the own car, then Bob joins and his car arrives that far from the spawn point.
    private GameObject JoinWithBobsCar(Vector3 offset)
    {
        Join();
        // The own car is spawned before Bob's car arrives, so his marker is placed relative to it.
        game.InstantiatePlayerCar();
        PhotonPlayer bob = PhotonServer.AddRemotePlayer("Bob", "bob1", "r");
        return CarOf(bob, spawn.position + offset);
    }

    private static GameObject CarOf(PhotonPlayer owner, Vector3 place)
    {
        // The car is created as if its owner had instantiated it over the network, at the given
        // place with no rotation.
        return PhotonServer.Instantiate(owner, "NetworkCarInstantiater", place, Quaternion.identity);
    }

    [Fact]
    public void ConnectionWrapperGoesThroughPhotonAndRaisesItsEvents()
    {
        Build();
        string events = "";
        NetworkManager n = m.networkManager;
        n.OnAIMConnect += () => events += "connect ";
        n.OnAIMJoinedLobby += () => events += "lobby ";
        n.OnAIMConnectToMasterServer += () => events += "master ";
        n.OnAIMCreateRoom += () => events += "created ";
        n.OnAIMJoinedRoom += () => events += "joined ";
        game.miniGameSelected = MiniGameLogic.MiniGameType.Racing;
        Join();
        // Joining with Racing selected stores the mini-game as the int room property gameMode.
        Assert.Equal((int)MiniGameLogic.MiniGameType.Racing, n.currentRoom.customProperties["gameMode"]);
        n.Disconnect();
        Step();
        // Connect(true) goes through the lobby while Connect(false) reports the master server
        // instead, as the event string below shows.
        n.Connect(false);
        Step();
        n.CreateRoom(new RoomOptions());
        Step();
        // A room created without a name gets a GUID as its name.
        Assert.True(Guid.TryParse(n.currentRoom.name, out Guid _));
        Assert.Equal("connect lobby created joined connect master created joined ", events);
        // The client's version string ends up as a player property under VERSION_KEY.
        Assert.Equal("1.0", PhotonNetwork.player.customProperties[NetworkVersion.VERSION_KEY]);
    }

    [Theory]
    [InlineData(DisconnectCause.DisconnectByServerLogic, DisconnectionCause.DisconnectByServerLogic)]
    [InlineData(DisconnectCause.TimeoutDisconnect, DisconnectionCause.Exception)]
    public void DisconnectCauseIsMappedToTheGamesOwn(DisconnectCause cause, DisconnectionCause expected)
    {
        Build();
        DisconnectionCause? raised = null;
        m.networkManager.OnAIMConnectionFail += c => raised = c;
        m.networkManager.Connect(true);
        Step();
        // A cause with no direct counterpart, such as a timeout, is raised as
        // DisconnectionCause.Exception.
        PhotonServer.DropConnection(cause);
        Step();
        Assert.Equal(expected, raised);
    }

    [Fact]
    public void FriendsAreSavedReadBackAndRefreshedFromTheServer()
    {
        Build();
        NetworkFriends f = m.networkFriends;
        f.AddFriend("ann1", "Ann", false);
        f.AddFriend(new FBFriend { id = "fay1", firstName = "Fay" });
        f.UpdateNameFriend("ann1", "Anna");
        // Friends are saved as upid-name-flag entries joined by underscores; the flag is 0 for the
        // plain add and 1 for the FBFriend, and the rename replaces Ann's stored name.
        Assert.Equal("ann1-Anna-0_fay1-Fay-1", PlayerPrefs.GetString("friends"));

        // Racing is selected before the race room is made from the default options, and Ann's
        // minigameType later reports it.
        game.miniGameSelected = MiniGameLogic.MiniGameType.Racing;
        // The race room is marked full only through its customFull property.
        PhotonServer.CreateRoom("race", m.networkRooms.defaultRoomOptions, new Hashtable { { "customFull", (byte)1 } });
        PhotonServer.AddRemotePlayer("Anna", "ann1", "race");
        PhotonServer.AddRemotePlayer("Fay", "fay1");
        f.AddFriend("gus1", "Gus", false);
        game.miniGameSelected = MiniGameLogic.MiniGameType.Lobby;
        RoomOptions hall = m.networkRooms.defaultRoomOptions;
        // The hall room allows one player, so Gus alone fills it even without customFull.
        hall.maxPlayers = 1;
        PhotonServer.CreateRoom("hall", hall);
        PhotonServer.AddRemotePlayer("Gus", "gus1", "hall");
        int refreshed = 0;
        f.OnRefreshFriendList += () => refreshed++;
        m.networkManager.Connect(true);
        Step();
        f.RefreshOnlineFriends();
        Step();
        Friend ann = f.GetFriendByUPID("ann1");
        Assert.True(ann.isOnline && ann.isInRoom && ann.isRoomFull);
        Assert.Equal(MiniGameLogic.MiniGameType.Racing, ann.minigameType);
        // playersInRoom reads (1, 4): Ann is alone in race, out of a maximum of 4.
        Assert.Equal(new Vector2(1, 4), ann.playersInRoom);
        Friend fay = f.GetFriendByUPID("fay1");
        // Fay is online but in no room, so neither room flag is set for her.
        Assert.True(fay.isOnline && !fay.isInRoom && !fay.isRoomFull);
        Assert.True(f.GetFriendByUPID("gus1").isRoomFull);
        // One refresh raises OnRefreshFriendList exactly once.
        Assert.Equal(1, refreshed);
        f.RemoveFriend("ann1");
        f.RemoveFriend("fay1");
        f.RemoveFriend("gus1");
        Assert.Empty(f.friends);
    }

    [Fact]
    public void RoomPlayersAreCheckedGreetedAndLoseTheirCarsOnLeaving()
    {
        Build();
        // Ann is stored under an old name; meeting her in the room updates lastKnownUsername to
        // "Ann".
        m.networkFriends.AddFriend("ann1", "Old", false);
        PhotonPlayer ann = PhotonServer.AddRemotePlayer("Ann", "ann1", "r");
        // Cid has no upid but a matching version, so only Ann and Bob, who set no version, are
        // warned about with "none".
        PhotonServer.SetPlayerProperties(PhotonServer.AddRemotePlayer("Cid", "", "r"), new Hashtable { { "version", "1.0" } });
        Join();
        Assert.Equal("Ann", m.networkFriends.friends[0].lastKnownUsername);
        PhotonPlayer bob = PhotonServer.AddRemotePlayer("Bob", "bob1", "r");
        Step();
        Assert.Equal(new[] { "Warning: Player Ann plays version none, this client 1.0",
            "Warning: Player Bob plays version none, this client 1.0" }, Engine.log.FindAll(l => l.StartsWith("Warning: Player")));

        CarOf(ann, Vector3.zero);
        CarOf(bob, Vector3.zero);
        // Bob's second car replaces his first in carsByPlayers, which holds one transform per
        // player.
        GameObject bobsCar = CarOf(bob, Vector3.zero);
        Dictionary<NP, Transform> cars = game.carsByPlayers;
        Assert.Equal(2, cars.Count);
        // Lookups build a fresh NetworkPlayer from the PhotonPlayer, so the key must match by
        // value.
        Assert.Same(bobsCar.transform, cars[new NP(bob)]);
        PhotonServer.RemoveRemotePlayer(bob);
        Step();
        Assert.Equal(new[] { "Bob joined", "Bob left" }, m.guiGameLogic.pnChat.GetComponent<ChatPanel>().lines);
        Assert.Single(cars);
        // Only Ann's radar marker is left once Bob and his car are gone.
        Assert.Equal(1, m.guiGameLogic.pnNetworkRadar.transform.childCount);
        m.networkManager.Disconnect();
        Step();
        // Disconnecting empties the car map.
        Assert.Empty(cars);
    }

    [Fact]
    public void PhotonInstantiatedCarsReachTheNetworkGame()
    {
        int raised = 0;
        Build();
        // Every car that reaches the network game counts, the own car included, so two are
        // expected.
        game.OnRemoteCarInstantiated += (car, owner) => raised++;
        GameObject bobsCar = JoinWithBobsCar(Vector3.zero);
        Step();
        Assert.Same(m.gameLogic.currentCar, game.carsByPlayers[m.networkManager.player]);
        Assert.True(m.gameLogic.currentCar.GetComponent<PhotonView>().isMine);
        Assert.Equal(2, raised);
        Transform marker = m.guiGameLogic.pnNetworkRadar.transform.GetChild(0);
        Assert.Equal("Marker#" + bobsCar.GetComponent<PhotonView>().viewID, marker.name);
        // A remote car's marker is named after the car's viewID and drawn at 0.4 alpha.
        Assert.Equal(0.4f, marker.GetComponent<UITexture>().color.a);
        AssertNoError();
    }

    // Bob's car, made before this client joined, arrives on joining; the own car is spawned once it has
    // arrived (at (5,0,5) facing +z), and Bob's marker, to its left, sits at the arc's left end.
    [Fact]
    public void CarsMadeBeforeJoiningArriveAndTheirMarkersFollowTheOwnCar()
    {
        Build();
        PhotonPlayer bob = PhotonServer.AddRemotePlayer("Bob", "bob1", "r");
        CarOf(bob, spawn.position - Vector3.right);
        // The handler spawns the own car when the first car arrives, so Bob's earlier car is
        // already present when the own car appears.
        game.OnRemoteCarInstantiated += (car, owner) =>
        {
            if (!m.gameLogic.currentCar)
                game.InstantiatePlayerCar();
        };
        Join();
        Assert.True(game.carsByPlayers.ContainsKey(new NP(bob)));
        // The expected point is the viewport centre moved left by 260 / 1280, the same offset the
        // marker test uses for arcX = -1.
        Vector3 expected = uiCamera.ViewportToWorldPoint(new Vector3(0.5f - 260 / 1280f, 0.5f));
        Assert.True(Vector3.Distance(expected, m.guiGameLogic.pnNetworkRadar.transform.GetChild(0).position) < 0.001f);
        AssertNoError();
    }

    [Fact]
    public void NetworkGameTurnsOffOfflineElementsAndLoadsTheRaceOnTop()
    {
        Build();
        GameObject shop = new GameObject(), zone = new GameObject(), all = new GameObject(), free = new GameObject(),
            bounds = new GameObject(), challenges = new GameObject();
        // Bounds starts off, and the network game has to switch it on while it turns the offline
        // objects off.
        bounds.SetActive(false);
        // The challenge object is referenced only through its ChallangeModeManager component, yet
        // it too is expected to end up inactive.
        challenges.AddComponent<ChallangeModeManager>();
        InfoZone info = new GameObject().AddComponent<InfoZone>();
        info.workshops = new[] { shop };
        info.collectablesZoneParent = zone;
        GamePersistentInfo persistent = new GameObject().AddComponent<GamePersistentInfo>();
        persistent.networkBounds = bounds;
        persistent.collectablesAllZones = all;
        m.guiGameLogic.exclusiveFreeElements = free;

        game.DisableOfflineElements();
        game.miniGameSelected = MiniGameLogic.MiniGameType.Racing;
        game.InitializeMiniGame();
        Step();
        Assert.True(bounds.activeSelf);
        Assert.All(new[] { shop, zone, all, free, challenges }, g => Assert.False(g.activeSelf));
        // The racing scene is loaded on top: the Manager survives and the scene's object is found
        // by its name.
        Assert.True(m && GameObject.Find(NetworkGame.RACING_ADDITIVE_SCENE));
    }

    [Theory]
    [InlineData("", "", "", "")]
    [InlineData("abob1-Bobby-", "bob1", "Bob", "abob1-Bobby-bob1-")]
    [InlineData("abob1-Bobby-", "", "Bob", "abob1-Bobby-Bob-")]
    public void IgnoredPlayersAreSavedByUpidElseByName(string before, string userId, string name, string saved)
    {
        Build();
        SettingsManager.SetIgnorePlayers(before);
        NP player = new NP(PhotonServer.AddRemotePlayer(name, userId));
        game.SetIgnorePlayer(player, true);
        // The second identical call shows that repeating an ignore adds no second entry.
        game.SetIgnorePlayer(player, true);
        // The new entry is the upid, or the name when the upid is empty, followed by "-" and
        // appended to the existing string; with an empty name and upid nothing is saved.
        Assert.Equal(saved, SettingsManager.GetIgnorePlayers());
        game.SetIgnorePlayer(player, false);
        // Un-ignoring removes exactly the added entry and restores the earlier string.
        Assert.Equal(before, SettingsManager.GetIgnorePlayers());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CarRespawnsAtTheSavedPlaceOnlyAfterALostConnection(bool lost)
    {
        Build();
        Join();
        Vector3 saved = new Vector3(-7, 0, 3);
        // The saved data names room "old" and (-7,0,3).
        m.connection.connectionLost = lost;
        m.connection.reconnectionData = new Connection.ReconnectData("old", MiniGameLogic.MiniGameType.None, saved, Quaternion.identity);
        game.InstantiatePlayerCar();
        // After a lost connection the car is sent out at the saved place, otherwise at the spawn
        // point (5,0,5).
        Assert.Equal(lost ? saved : spawn.position, PhotonServer.SentInstantiations[0].position);
        // Only after a lost connection is the saved room rewritten to the current room "r". The
        // saved position stays either way, and connectionLost is always cleared.
        Assert.Equal(lost ? "r" : "old", m.connection.reconnectionData.roomName);
        Assert.Equal(saved, m.connection.reconnectionData.position);
        Assert.False(m.connection.connectionLost);
    }

    [Fact]
    public void OwnCarSendsItsStateAndRemoteCarMovesThroughTheReceivedOnes()
    {
        Build();
        GameObject bobsCar = JoinWithBobsCar(Vector3.zero);
        Transform own = m.gameLogic.currentCar;
        // Kinematic keeps gravity from moving the own car, so the sent position stays equal to
        // own.position.
        own.rigidbody.isKinematic = true;
        Step();
        Step();
        // Each sent state holds the position, the rotation and an int as its third value.
        Assert.Equal(new object[] { own.position, own.rotation, 1 }, PhotonServer.SentStates[1].values);
        own.position = new Vector3(9, 0, 9);
        // About two seconds later the own car's position has also been copied into
        // reconnectionData.
        Engine.Run(2.1f);
        Assert.Equal(own.position, m.connection.reconnectionData.position);

        // A remote car is kinematic and without gravity, so only received states move it.
        Assert.True(bobsCar.rigidbody.isKinematic && !bobsCar.rigidbody.useGravity);
        int id = bobsCar.GetComponent<PhotonView>().viewID;
        for (int i = 1; i <= 2; i++)
            PhotonServer.SendSerializedState(PhotonServer.FindRemotePlayer("bob1"), id, new object[] { new Vector3(0, 0, 10 * i), Quaternion.identity, i }, 5 + i / 10.0);
        List<float> path = new List<float>();
        for (int i = 0; i < 5; i++)
        {
            Engine.Step(0.01f);
            path.Add(bobsCar.transform.position.z);
        }
        // Stepping by 0.01 s, the remote car passes 7.5 and 15 between the received positions 10
        // and 20, then holds at 20.
        Assert.Equal(new float[] { 7.5f, 10, 15, 20, 20 }, path);
        AssertNoError();
    }

    [Theory]
    [InlineData(2f, false)]
    [InlineData(3f, true)]
    public void IdleOwnCarDisconnectsUnlessItMovedFasterThanTheThreshold(float speed, bool moved)
    {
        Build();
        GameObject bobsCar = JoinWithBobsCar(Vector3.zero);
        // Only the own car's timeout runs; a remote car's is disabled.
        Assert.False(bobsCar.GetComponent<NetworkCarTimeout>().enabled);
        Rigidbody car = m.gameLogic.currentCar.rigidbody;
        // With a 10 s timeout, 8 s idle plus one moving step plus 4 s idle crosses 10 s. Only a
        // speed of 3 counts as movement and restarts the count; 2 does not.
        car.GetComponent<NetworkCarTimeout>().timeout = 10;
        // Exception is set beforehand so the test can see Inactivity replace it only when the
        // timeout fires.
        m.connection.connectionLostCause = DisconnectionCause.Exception;
        Engine.Run(8);
        car.velocity = new Vector3(speed, 0, 0);
        Step();
        car.velocity = Vector3.zero;
        Engine.Run(4);
        Assert.Equal(moved, m.networkManager.connected);
        // A timeout both disconnects and marks the connection as lost in game.
        Assert.Equal(!moved, m.connection.connectionLost && m.connection.lostInGame);
        Assert.Equal(moved ? DisconnectionCause.Exception : DisconnectionCause.Inactivity, m.connection.connectionLostCause);
    }

    // Own car at (5,0,5) facing +z; the arc is 260 NGUI pixels around the radar's centre.
    [Theory]
    [InlineData(0f, 10f, 0f, 1f)]
    [InlineData(-1f, -5f, -1f, 0f)]
    [InlineData(1f, -5f, 1f, 0f)]
    public void MarkerSitsOnTheArcAtTheBearingClampedForCarsBehind(float dx, float dz, float arcX, float arcY)
    {
        Build();
        JoinWithBobsCar(new Vector3(dx, 0, dz));
        Step();
        // arcX and arcY place the marker on the arc in units of its 260-pixel radius, divided by
        // 1280 and 720 into viewport fractions. A car ahead lands at the top, and cars behind are
        // clamped to the left or right end.
        Vector3 expected = uiCamera.ViewportToWorldPoint(new Vector3(0.5f + arcX * 260 / 1280f, 0.5f + arcY * 260 / 720f));
        Transform marker = m.guiGameLogic.pnNetworkRadar.transform.GetChild(0);
        Assert.True(Vector3.Distance(expected, marker.position) < 0.001f);
        // The marker turns by -90 degrees per unit of arcX around z: a car ahead leaves it
        // upright, and one clamped left turns it by 90 degrees.
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, -90 * arcX), marker.rotation) < 0.1f);
        AssertNoError();
    }

    [Theory]
    [InlineData(typeof(NetworkCarSynchronizer))]
    [InlineData(typeof(NetworkCarTimeout))]
    [InlineData(typeof(NetworkCarRadarMarker))]
    public void OutsideMultiplayerNetworkCarPartsRemoveThemselves(Type part)
    {
        Build(Manager.GameMode.SinglePlayer);
        GameObject car = new GameObject(), marker = new GameObject();
        car.SetActive(false);
        // Only the radar marker part gets a marker object; the as-cast gives null for the other
        // two types.
        NetworkCarRadarMarker radarMarker = car.AddComponent(part) as NetworkCarRadarMarker;
        if (radarMarker)
            radarMarker.marker = marker;
        car.SetActive(true);
        Step();
        Assert.True(car.GetComponent(part) == null);
        // The radar marker part takes its marker object with it, while the marker survives for the
        // other parts.
        Assert.Equal(part != typeof(NetworkCarRadarMarker), (bool)marker);
    }
}
