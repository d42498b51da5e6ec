/*
 * Plays whole racing rounds against remote players. Build assembles the main scene and a car
 * prefab with visuals, cameras and a radar marker. It also builds a racing content prefab with
 * four spawn points and two three-point tracks, which LoadRaceData reads from its Tracks children.
 * A copy of this prefab is placed in the racing scene whenever NetworkGame loads it. Join
 * connects, enters room "race", drops the own car in and starts the mini-game; AddPlayer brings in
 * opponents, and Drive moves the own car through the selected track's points. Time advances in 0.1
 * s frames while the tests follow the phases from Waiting through Preparing, Running, Finishing
 * and ShowingAds, plus spectators and full rooms.
 */
using System.Reflection;
using ExitGames.Client.Photon;
using GaldaRa.Network;
using GaldaRa.Network.Minigames;
using UnityEngine;
using Xunit;
using Phase = GaldaRa.Network.Minigames.RacingMiniGameLogic.MiniGamePhase;

public class RacingRoundTests : EngineTest
{
    private const string ROOM = "race";
    private GUIRacingMiniGameLogic gui;
    private RacingMiniGameLogic race;

    private static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    // Fills the inspector fields left empty (panels, labels, sprites) with child objects.
    private static void Fill(Component c, bool active = false)
    {
        foreach (FieldInfo f in c.GetType().GetFields())
        {
            // A field counts when it holds a GameObject or any Component type.
            bool part = f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType);
            // Fields whose names start with "current" are skipped, so
            // gui.currentTargetArrowTransform stays empty for the game to set. Equals(null) also
            // catches Unity objects that only compare equal to null.
            if (part && !f.Name.StartsWith("current") && (f.GetValue(c) == null || f.GetValue(c).Equals(null)))
            {
                GameObject go = Child(c.transform, f.Name);
                // Children start inactive unless active is true, so panels begin hidden and the
                // tests can watch them being switched on.
                go.SetActive(active);
                Transform t = go.transform;
                // A Transform field gets the child's own transform, since a Transform cannot be
                // added as a component; other component types are added to the new child.
                f.SetValue(c, f.FieldType == typeof(GameObject) ? go : f.FieldType == typeof(Transform) ? t : go.AddComponent(f.FieldType));
            }
        }
    }

    // The main scene (Manager, GameLogic, GUI with chat, radar and the inactive racing panel), the car
    // and marker prefabs, and the racing scene, whose tracks the editor's "Load Race Data" filled.
    private void Build()
    {
        Manager manager = new GameObject("Manager").AddComponent<Manager>();
        manager.gameMode = Manager.GameMode.Multiplayer;
        manager.gameLogic = new GameObject("GameLogic").AddComponent<GameLogic>();
        GUIGameLogic guiGame = new GameObject("GUI").AddComponent<GUIGameLogic>();
        guiGame.gameObject.AddComponent<Camera>();
        // The GUI's own children start active, while the ChatPanel and racing GUI fields below
        // start inactive.
        Fill(guiGame, true);
        Fill(guiGame.pnChat.AddComponent<ChatPanel>());
        manager.guiGameLogic = guiGame;
        // The racing panel sits under miniGamesParent and stays inactive until the mini-game shows
        // it.
        GameObject panel = Child(guiGame.miniGamesParent, "pnRacingMiniGame");
        panel.SetActive(false);
        gui = panel.AddComponent<GUIRacingMiniGameLogic>();
        gui.rankingRows = new RankingPosition[4];
        for (int i = 0; i < 4; i++)
        {
            gui.rankingRows[i] = Child(panel.transform, "row" + i).AddComponent<RankingPosition>();
            // myPositionColor marks the own row; a test expects it as that row's background.
            gui.rankingRows[i].myPositionColor = Color.green;
            Fill(gui.rankingRows[i]);
        }
        Fill(gui);
        Engine.CreatePrefab("Marker").AddComponent<UITexture>();

        GameObject car = Engine.CreatePrefab("NetworkCarInstantiater");
        car.AddComponent<PhotonView>();
        car.AddComponent<Rigidbody>();
        car.AddComponent<CarControl>();
        car.AddComponent<CarLogic>().airState = 1;
        CarVisuals visuals = car.AddComponent<CarVisuals>();
        visuals.colliderBase = Child(car.transform, "collider").AddComponent<BoxCollider>();
        Fill(visuals, true);
        // This body child is the one later checked for moving from RemoteCar to the Spectator
        // layer.
        Child(visuals.exteriorRoot.transform, "body").layer = LayerMask.NameToLayer("RemoteCar");
        Camera cam = Child(car.transform, "cam").AddComponent<Camera>();
        // The fixed camera starts with an empty mask; SeesSpectators checks whether the Spectator
        // layer gets added.
        cam.cullingMask = 0;
        car.AddComponent<CarCameras>().FixedCameras = new[] { cam };
        car.AddComponent<NetworkCarRadarMarker>();
        car.AddComponent<NetworkCarInstantiater>();

        GameObject content = Engine.CreatePrefab("RacingMiniGameContent");
        // View 1 is the view the tests send RPC_GoalReached to.
        content.AddComponent<PhotonView>().viewID = 1;
        RacingMiniGameLogic logic = content.AddComponent<RacingMiniGameLogic>();
        logic.spawnPoints = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            logic.spawnPoints[i] = Child(content.transform, "spawn" + i).transform;
            // Spawn i sits at x = 10 * i, z = -50; the own car takes spawn 0 and Bob spawn 1.
            logic.spawnPoints[i].position = new Vector3(10 * i, 0, -50);
        }
        logic.playerCars = new Transform[4];
        Transform tracks = Child(content.transform, "Tracks").transform;
        for (int t = 0; t < 2; t++)
        {
            Transform track = Child(tracks, "track" + t).transform;
            track.gameObject.AddComponent<Track>();
            for (int p = 0; p < 3; p++)
            {
                // Track t's points lie at x = 100 * t and z = 100, 200 and 300, the order in which
                // Drive visits them.
                Child(track, "p" + p).transform.position = new Vector3(100 * t, 0, 100 * (p + 1));
            }
        }
        logic.LoadRaceData();
        // When the racing scene loads, a copy of the content goes under its root and becomes race.
        Engine.RegisterScene(NetworkGame.RACING_ADDITIVE_SCENE, root =>
        {
            race = ((GameObject)Object.Instantiate(content)).GetComponent<RacingMiniGameLogic>();
            race.transform.parent = root.transform;
        });
    }

    // Connects, joins (or creates) the room, drops the own car in and loads the minigame.
    private void Join()
    {
        Build();
        Manager.Instance.networkGame.miniGameSelected = MiniGameLogic.MiniGameType.Racing;
        Manager.Instance.networkManager.Connect(true);
        Engine.Step(0.1f);
        Manager.Instance.networkManager.JoinRoom(ROOM);
        Engine.Step(0.1f);
        // The own car starts at the origin, and the round later moves it to a spawn point.
        Manager.Instance.networkManager.Instantiate("NetworkCarInstantiater", Vector3.zero, Quaternion.identity);
        Manager.Instance.networkGame.InitializeMiniGame();
        Engine.Step(0.1f);
    }

    // Another player joins (with its car), and sets ready.
    private static PhotonPlayer AddPlayer(string name, bool ready = true)
    {
        PhotonPlayer p = PhotonServer.AddRemotePlayer(name, name, ROOM);
        PhotonServer.Instantiate(p, "NetworkCarInstantiater", Vector3.zero, Quaternion.identity);
        if (ready)
        {
            SetReady(p, true);
        }
        return p;
    }

    private static void SetReady(PhotonPlayer p, bool ready)
    {
        PhotonServer.SetPlayerProperties(p, new Hashtable { { "ready", ready } });
    }

    private static void Run(float seconds)
    {
        // The given seconds are advanced in 0.1 s frames.
        Engine.Run(seconds, 0.1f);
    }

    private static Transform OwnCar
    {
        get { return Manager.Instance.gameLogic.currentCar; }
    }

    // The own car passes the selected track's points in order.
    private void Drive()
    {
        foreach (Transform point in race.tracks[race.selectedTrack].points)
        {
            OwnCar.position = point.position;
            Engine.Step(0.1f);
        }
    }

    [Fact]
    public void TwoPlayersRaceBothFinishAndTheRoundComesBackToWaiting()
    {
        Join();
        Assert.Equal(Phase.Waiting, race.currentPhase);
        Assert.True(gui.pnWaitingForPlayers.activeSelf);

        PhotonPlayer bob = AddPlayer("Bob");
        // With two ready players, the waiting countdown replaces the waiting panel within a
        // second.
        Run(1);
        Assert.True(gui.pnWaitCountdown.activeSelf);
        Assert.False(gui.pnWaitingForPlayers.activeSelf);

        // Ten seconds on, the round prepares: cars stand on their spawns, control is off and the
        // body is constrained.
        Run(9);
        Assert.Equal(Phase.Preparing, race.currentPhase);
        Assert.Equal(race.spawnPoints[0].position, OwnCar.position);
        Assert.Equal(race.spawnPoints[1].position, Manager.Instance.networkGame.carsByPlayers[new NetworkPlayer(bob)].position);
        Assert.False(OwnCar.GetComponent<CarControl>().enabled);
        Assert.NotEqual(RigidbodyConstraints.None, OwnCar.rigidbody.constraints);

        // Four seconds later the race runs. Control and physics are released, the Car and
        // RemoteCar layers stop colliding, and the arrow points at the track's first point.
        Run(4);
        Assert.Equal(Phase.Running, race.currentPhase);
        Assert.True(OwnCar.GetComponent<CarControl>().enabled);
        Assert.Equal(RigidbodyConstraints.None, OwnCar.rigidbody.constraints);
        Assert.True(Physics.GetIgnoreLayerCollision(LayerMask.NameToLayer("Car"), LayerMask.NameToLayer("RemoteCar")));
        Assert.Same(race.tracks[race.selectedTrack].transform.GetChild(0), gui.currentTargetArrowTransform);

        Drive();
        Assert.Equal(Phase.Finishing, race.currentPhase);
        Assert.Equal("1", gui.lbFinalPosition.text);
        // First place pays 50.
        Assert.Equal("50", gui.lbFinalReward.text);
        // Bob's goal message to view 1 ranks him second.
        PhotonServer.SendRpc(bob, 1, "RPC_GoalReached", PhotonNetwork.time);
        Assert.Equal("Bob", gui.rankingRows[1].lbPlayerName.text);
        Assert.Equal("2.", gui.rankingRows[1].lbPosition.text);

        Run(10);
        // Bob drops his ready flag, so the next round cannot start at once.
        SetReady(bob, false);
        Assert.Equal(50m, Unibiller.GetCurrencyBalance("credits"));
        Run(2);
        Assert.Equal(Phase.ShowingAds, race.currentPhase);
        Run(50);
        Assert.Equal(Phase.Waiting, race.currentPhase);
        Assert.Equal(1, Manager.Instance.networkRooms.GetGameStatus());
        Assert.True(gui.pnWaitingForPlayers.activeSelf);
        Assert.False(gui.pnFinalResults.gameObject.activeSelf);
        // The balance is still 50 after the ads and the return to Waiting, so the reward is
        // credited once.
        Assert.Equal(50m, Unibiller.GetCurrencyBalance("credits"));
        AssertNoError();
    }

    [Theory]
    [InlineData(0, false, true, 50)]
    [InlineData(1, false, true, 30)]
    [InlineData(2, true, true, 20)]
    [InlineData(3, false, true, 10)]
    [InlineData(1, false, false, 0)]
    public void RewardFollowsTheFinishingPosition(int before, bool tie, bool finishes, int reward)
    {
        Join();
        PhotonPlayer[] others = { AddPlayer("A"), AddPlayer("B"), AddPlayer("C") };
        // Fourteen seconds cover the ten of waiting and the four of preparing, so the race is
        // running.
        Run(14);
        // A tie is pushed back behind the finish that came first.
        for (int i = 0; i < before; i++)
        {
            PhotonServer.SendRpc(others[i], 1, "RPC_GoalReached", tie ? 5.0 : 5.0 + i);
        }
        // The won panel appears as soon as another player reaches the goal first.
        Assert.Equal(before > 0, gui.pnPlayerWon.activeSelf);
        if (finishes)
        {
            Drive();
            for (int i = 0; i < before; i++)
            {
                Assert.Equal(others[i].name, gui.rankingRows[i].lbPlayerName.text);
            }
            RankingPosition own = gui.rankingRows[before];
            // The own row comes right after the others; finishing behind two shows "3.".
            Assert.Equal(before + 1 + ".", own.lbPosition.text);
            Assert.Equal(own.myPositionColor, own.spBackground.color);
        }
        Run(11);
        // Places pay 50, 30, 20 and 10, and not finishing pays nothing.
        Assert.Equal(reward, Unibiller.GetCurrencyBalance("credits"));
        Assert.False(gui.pnPlayerWon.activeSelf);
        AssertNoError();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WaitingCountdownStopsWhenTheReadyPlayersDropToOne(bool leaves)
    {
        Join();
        PhotonPlayer bob = AddPlayer("Bob");
        Run(3);
        if (leaves)
        {
            PhotonServer.RemoveRemotePlayer(bob);
        }
        else
        {
            SetReady(bob, false);
        }
        // Twelve more seconds would have run the countdown out, yet with one ready player the
        // round stays Waiting.
        Run(12);
        Assert.Equal(Phase.Waiting, race.currentPhase);
        Assert.False(gui.pnWaitCountdown.activeSelf);
        Assert.True(gui.pnWaitingForPlayers.activeSelf);
        AssertNoError();
    }

    private static bool SeesSpectators
    {
        // True when the own car's first fixed camera renders the Spectator layer.
        get { return (OwnCar.GetComponent<CarCameras>().FixedCameras[0].cullingMask & LayerMask.GetMask("Spectator")) != 0; }
    }

    [Theory]
    [InlineData(Phase.Preparing)]
    [InlineData(Phase.Running)]
    [InlineData(Phase.Finishing)]
    public void LateJoinerSpectatesUntilTheNextWaiting(Phase phase)
    {
        // The room already reports a phase past Waiting on track 1, so the joiner is expected to
        // spectate.
        PhotonServer.CreateRoom(ROOM, null, new Hashtable { { "gameStatus", (byte)phase }, { "track", (byte)1 } });
        PhotonPlayer bob = PhotonServer.AddRemotePlayer("Bob", "Bob", ROOM);
        SetReady(bob, true);
        Join();
        Engine.Step(0.1f);
        Assert.Equal(phase, race.currentPhase);
        Assert.True(Manager.Instance.networkManager.player.isSpectator);
        Assert.True(gui.pnSpectatorMode.activeSelf);
        Assert.True(SeesSpectators);

        // The master opens the next round.
        PhotonServer.SetRoomProperties(bob, new Hashtable { { "gameStatus", (byte)Phase.Waiting } });
        Engine.Step(0.1f);
        // Two steps let the property change arrive and the spectator state clear, after which the
        // player is expected to be ready for the new round.
        Engine.Step(0.1f);
        Assert.Equal(Phase.Waiting, race.currentPhase);
        Assert.False(Manager.Instance.networkManager.player.isSpectator);
        Assert.True(Manager.Instance.networkManager.player.isReady);
        Assert.False(gui.pnSpectatorMode.activeSelf);
        Assert.False(SeesSpectators);
        AssertNoError();
    }

    [Fact]
    public void MasterSetsCustomFullWithTheSpectatorsAndClearsItBelow()
    {
        Join();
        AddPlayer("A");
        AddPlayer("B");
        Run(14);
        // Three racers leave customFull clear.
        Assert.False(Manager.Instance.networkRooms.GetCustomFull());

        PhotonPlayer late = AddPlayer("Late", false);
        // Once a spectator is present, this client, which created the room, sets customFull, and
        // it clears the flag again when the spectator leaves.
        PhotonServer.SetPlayerProperties(late, new Hashtable { { "spectator", true } });
        Engine.Step(0.1f);
        Assert.True(Manager.Instance.networkRooms.GetCustomFull());
        CarVisuals car = Manager.Instance.networkGame.carsByPlayers[new NetworkPlayer(late)].GetComponent<CarVisuals>();
        int spectator = LayerMask.NameToLayer("Spectator");
        // The spectator's collider and car body move to the Spectator layer, and its name marker
        // is hidden.
        Assert.Equal(spectator, car.colliderBase.gameObject.layer);
        Assert.Equal(spectator, car.exteriorRoot.transform.GetChild(0).gameObject.layer);
        Assert.False(car.nameMarker.activeSelf);

        PhotonServer.RemoveRemotePlayer(late);
        Engine.Step(0.1f);
        Assert.False(Manager.Instance.networkRooms.GetCustomFull());
        AssertNoError();
    }

    [Theory]
    [InlineData(Phase.Waiting, 1)]
    [InlineData(Phase.ShowingAds, 0)]
    public void JoinerOfAFullRoomLeaves(Phase phase, int customFull)
    {
        // Either customFull set during Waiting or the ShowingAds phase with customFull clear is
        // expected to send the joiner out with DisconnectBecauseOfRoomIsFull.
        PhotonServer.CreateRoom(ROOM, null, new Hashtable { { "gameStatus", (byte)phase }, { "customFull", (byte)customFull } });
        PhotonServer.AddRemotePlayer("Bob", "Bob", ROOM);
        Join();
        Assert.Equal(DisconnectionCause.DisconnectBecauseOfRoomIsFull, Manager.Instance.connection.connectionLostCause);
        Assert.False(PhotonNetwork.inRoom);
        AssertNoError();
    }
}
