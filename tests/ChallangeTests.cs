/*
 * Runs the challenge mode flow in a built scene. Build wires up Manager, ChallangeManager, the GUI
 * logic with its radar and crashable managers, a ChallangeModeManager with one Challange per
 * requested type, a final point, and a collider tagged "Car". Trigger sends trigger messages with
 * that collider, so the zone, checkpoint and final-point handlers run as if the car drove in or
 * out. Store and Best read and write saved bests directly, while Save goes through Challange's own
 * save methods, so tests can compare both sides. Most tests step one FRAME before playing so
 * components finish starting.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class ChallangeTests : EngineTest
{
    /// <summary>
    /// Step size for every engine run. The polling tests run two of these per phase.
    /// </summary>
    private const float FRAME = 0.25f;
    /// <summary>
    /// Indexed by (int)type, so the order Trial, Radar, Crashable must match the ChallangeType
    /// values. A circuit number is appended to form each saved key.
    /// </summary>
    private static readonly string[] BEST_KEYS =
    {
        AchievementsPanelLogic.TRIAL_CHALLENGE_NAMEBASE_KEY,
        AchievementsPanelLogic.RADAR_CHALLENGE_NAMEBASE_KEY,
        AchievementsPanelLogic.CRASHABLES_CHALLENGE_NAMEBASE_KEY
    };

    private Manager manager;
    /// <summary>
    /// Maps leaderboard ID to the score last posted, which is how tests see what was shared.
    /// </summary>
    private Dictionary<string, long> Scores { get { return manager.gameServicesManager.leaderboardScores; } }
    private GUIChallangeModeLogic gui;
    private Collider car;
    private ChallangeFinalPoint finalPoint;

    // The host's scene: Manager, ChallangeManager, the GUI logic, the car, a challenge of two circuits per type.
    private Challange[] Build(params ChallangeType[] types)
    {
        manager = new GameObject("Manager").AddComponent<Manager>();
        manager.challangeManager = new GameObject("ChallangeManager").AddComponent<ChallangeManager>();
        GameObject guiObject = new GameObject("GUIChallangeMode");
        // The GUI object stays inactive until all its references and the challenges are set, so it
        // starts with everything wired.
        guiObject.SetActive(false);
        gui = manager.guiChallangeModeLogic = guiObject.AddComponent<GUIChallangeModeLogic>();
        gui.crashableChallengeManager = guiObject.AddComponent<CrashableChallangeManager>();
        gui.radarManager = guiObject.AddComponent<RadarChallangeManager>();
        gui.radarManager.lastCheckpoint = new GameObject("LastCheckpoint");
        gui.radarManager.lastCheckpoint.AddComponent<CheckpointScript>();
        gui.challangePrompt = new GameObject("Prompt");
        gui.circuitNameLabel = gui.challangePrompt.AddComponent<UILabel>();
        gui.resumeLabel = new GameObject("Resume").AddComponent<UILabel>();
        manager.challangeModeManager = new GameObject("ChallangeModeManager").AddComponent<ChallangeModeManager>();
        // Challanges are kept in the order the types were passed. Build() with no types leaves an
        // empty array.
        manager.challangeModeManager.challanges = types.Select(BuildChallange).ToArray();
        guiObject.SetActive(true);
        finalPoint = new GameObject("FinalPoint").AddComponent<ChallangeFinalPoint>();
        car = new GameObject("Car").AddComponent<BoxCollider>();
        car.tag = "Car";
        return manager.challangeModeManager.challanges;
    }

    private static Challange BuildChallange(ChallangeType type)
    {
        GameObject go = new GameObject(type.ToString());
        go.SetActive(false);
        Challange challange = go.AddComponent<Challange>();
        // The key is cast straight from the type, which relies on both enums sharing values.
        challange.key = (ChallangeKey)type;
        challange.type = type;
        challange.circuits = new ChallangeCircuit[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject circuitObject = new GameObject("Circuit" + i);
            circuitObject.transform.parent = go.transform;
            challange.circuits[i] = circuitObject.AddComponent<ChallangeCircuit>();
            // Circuit i takes the i-th scene index configured for its key, and each circuit gets
            // its own activation zone child.
            challange.circuits[i].sceneIndex = ChallangeConfiguration.GetChallangeCircuitsSceneIndex(challange.key)[i];
            challange.circuits[i].activationZone = new GameObject("ActivationZone").transform;
            challange.circuits[i].activationZone.parent = circuitObject.transform;
        }
        go.SetActive(true);
        return challange;
    }

    private void Trigger(Component target, bool enter = true)
    {
        target.SendMessage(enter ? "OnTriggerEnter" : "OnTriggerExit", car);
    }

    private static void Store(ChallangeType type, int circuit, float best)
    {
        // Crashable bests are stored as ints and the others as floats. Best reads them back the
        // same way, returning a float either way so asserts compare alike.
        if (type == ChallangeType.Crashable) ObscuredPrefs.SetInt(BEST_KEYS[(int)type] + circuit, (int)best);
        else ObscuredPrefs.SetFloat(BEST_KEYS[(int)type] + circuit, best);
    }

    private static float Best(ChallangeType type, int circuit)
    {
        string key = BEST_KEYS[(int)type] + circuit;
        return type == ChallangeType.Crashable ? ObscuredPrefs.GetInt(key) : ObscuredPrefs.GetFloat(key);
    }

    private static void Save(Challange challange, ChallangeType type, float result)
    {
        if (type == ChallangeType.Trial) challange.SaveCurrentCircuitPlayerPrefs(result);
        else if (type == ChallangeType.Radar) challange.SaveRadarsScorePlayerPrefs(result);
        else challange.SaveCrashableScorePlayerPrefs((int)result);
    }

    private static string LeaderboardId(ChallangeType type, int circuit)
    {
        ChallangeKey key = (ChallangeKey)type;
        // The circuit number is one-based here, so circuit 1 maps to the first configured scene
        // index.
        return ChallangeConfiguration.GetChallangeCircuit_LeaderboardId(key, ChallangeConfiguration.GetChallangeCircuitsSceneIndex(key)[circuit - 1]);
    }

    [Fact]
    public void ZonePromptShowsTheChallangeEnteredLastAndHidesOutsideEveryZone()
    {
        Challange[] challanges = Build(ChallangeType.Trial, ChallangeType.Radar);
        Engine.Step(FRAME);

        // Entering two zones shows the later one, Radar circuit 1. Leaving it falls back to Trial
        // circuit 2, which is still entered. Leaving that hides the prompt.
        Trigger(challanges[0].circuits[1]);
        Trigger(challanges[1].circuits[0]);
        Assert.True(gui.challangePrompt.activeSelf);
        Assert.Equal("Speed Radar 1", gui.circuitNameLabel.text);
        Assert.Equal("Pass the speed radars as fast as you can.", gui.resumeLabel.text);

        Trigger(challanges[1].circuits[0], false);
        Assert.Equal("Time Trial 2", gui.circuitNameLabel.text);
        Trigger(challanges[0].circuits[1], false);
        Assert.False(gui.challangePrompt.activeSelf);
        AssertNoError();
    }

    [Fact]
    public void PollingTurnsTheZoneIntoEnterStayAndExitEvents()
    {
        ChallangeCircuit circuit = Build(ChallangeType.Trial)[0].circuits[0];
        List<string> events = new List<string>();
        circuit.OnEnterInActivationZoneEvent += c => events.Add("enter");
        circuit.OnStayInActivationZoneEvent += c => events.Add("stay");
        circuit.OnExitInActivationZoneEvent += c => events.Add("exit");

        // Enter, two polling frames inside, exit, then two more frames. Exactly one stay event is
        // expected between enter and exit, not one per frame.
        Trigger(circuit);
        Engine.Run(2 * FRAME, FRAME);
        Trigger(circuit, false);
        Engine.Run(2 * FRAME, FRAME);

        Assert.Equal(new[] { "enter", "stay", "exit" }, events);
    }

    [Fact]
    public void PlayingACircuitLoadsItsSceneAndRaisesStarted()
    {
        Challange challange = Build(ChallangeType.Trial)[0];
        manager.isNewGUI = true;
        List<bool> started = new List<bool>();
        Challange.ChallengeHasStarted handler = started.Add;
        Challange.OnChallengeStarted += handler;
        Engine.Step(FRAME);
        // The circuit's scene object is expected to exist right after PlayCircuit and its zone to
        // be hidden. isLoaded is only expected after the next step.
        challange.PlayCircuit(challange.circuits[1]);
        Challange.OnChallengeStarted -= handler;

        Assert.NotNull(GameObject.Find("2Game_Trial_02"));
        Assert.False(challange.circuits[1].activationZone.gameObject.activeSelf);
        // No circuit is completed yet, so the reward is expected to be a proportion.
        Assert.Equal(ChallangeRewardType.Proportion, challange.GetReward().rewardType);
        Assert.Equal(new[] { true }, started);
        Engine.Step(FRAME);
        Assert.True(challange.circuits[1].isLoaded);
    }

    // Speed 87.9 and 12 crashes are kept by the GUI; only the played kind's value is used and then reset.
    [Theory]
    [InlineData(ChallangeType.Trial, 1f, 1000L)]
    [InlineData(ChallangeType.Radar, 87.9f, 87L)]
    [InlineData(ChallangeType.Crashable, 12f, 12L)]
    public void FinalPointSavesSharesAndLeavesTheCircuit(ChallangeType type, float best, long posted)
    {
        Challange challange = Build(type)[0];
        Engine.Step(FRAME);
        Trigger(challange.circuits[0]);
        challange.PlayCircuit(challange.circuits[0]);
        gui.totalSpeed = 87.9f;
        gui.totalCrashables = 12;
        Engine.Step(FRAME);
        // A collider without the Car tag reaching the final point is ignored, so the circuit is
        // still running a second later.
        finalPoint.SendMessage("OnTriggerEnter", new GameObject("Debris").AddComponent<BoxCollider>());
        Engine.Run(1f, FRAME);
        Assert.True(challange.IsInCircuit());

        // Entering twice must still finish once. The trial time of 1 is posted as 1000 and the
        // radar speed of 87.9 as 87.
        Trigger(finalPoint);
        Trigger(finalPoint);
        Engine.Run(2 * FRAME, FRAME);

        Assert.Equal(best, Best(type, 1));
        Assert.Equal(posted, Scores[LeaderboardId(type, 1)]);
        Assert.False(challange.IsInCircuit());
        Assert.Null(GameObject.Find("2Game_" + type + "_01"));
        Assert.True(challange.circuits[0].activationZone.gameObject.activeSelf);
        // Only the counter of the kind just played is expected to be reset. The others keep the
        // values set above.
        Assert.Equal(type == ChallangeType.Radar ? 0f : 87.9f, gui.totalSpeed);
        Assert.Equal(type == ChallangeType.Crashable ? 0 : 12, gui.totalCrashables);
        AssertNoError();
    }

    [Theory]
    [InlineData(ChallangeType.Trial, 10f, 12f, 8f)]
    [InlineData(ChallangeType.Radar, 50f, 40f, 60f)]
    [InlineData(ChallangeType.Crashable, 12f, 11f, 15f)]
    public void OnlyABetterResultReplacesTheSavedBest(ChallangeType type, float first, float worse, float better)
    {
        Challange challange = Build(type)[0];
        Engine.Step(FRAME);
        challange.PlayCircuit(challange.circuits[0]);

        // Lower times beat higher ones for Trial, while higher values win for Radar and Crashable.
        // That is why each row lists a worse and a better value to suit its type.
        Save(challange, type, first);
        Save(challange, type, worse);
        Assert.Equal(first, Best(type, 1));
        Save(challange, type, better);
        Assert.Equal(better, Best(type, 1));
    }

    [Theory]
    [InlineData(ChallangeType.Trial, false, 0, ChallangeRewardType.Proportion, 50f, 0)]
    [InlineData(ChallangeType.Trial, true, 0, ChallangeRewardType.Money, 50f, 50)]
    [InlineData(ChallangeType.Trial, true, 1, ChallangeRewardType.Car, 100f, 0)]
    [InlineData(ChallangeType.Radar, true, 0, ChallangeRewardType.Money, 50f, 50)]
    [InlineData(ChallangeType.Crashable, true, 1, ChallangeRewardType.Car, 100f, 0)]
    public void RewardFollowsWhichCircuitsAreCompleted(ChallangeType type, bool firstCompleted, int played, ChallangeRewardType reward, float progress, int credited)
    {
        // A stored best of 12 marks circuit 1 completed beforehand. With nothing done, the reward
        // is a 50 percent proportion. Replaying a done circuit gives Money and credits 50 on save.
        // Finishing the last open circuit gives the Car at 100.
        if (firstCompleted) Store(type, 1, 12f);
        Challange challange = Build(type)[0];
        Engine.Step(FRAME);
        challange.PlayCircuit(challange.circuits[played]);

        Assert.Equal(reward, challange.GetReward().rewardType);
        Assert.Equal(progress, challange.GetReward().progress);
        Save(challange, type, 12f);
        Assert.Equal(credited, Unibiller.GetCurrencyBalance(BillingManager.CURRENCY_CREDITS));
    }

    [Fact]
    public void AnInactiveCircuitIsLeftOutOfTheReward()
    {
        Challange challange = Build(ChallangeType.Trial)[0];
        // Deactivating circuit 0 before the first step leaves circuit 1 as the only one counted,
        // so playing it alone earns the car.
        challange.circuits[0].gameObject.SetActive(false);
        Engine.Step(FRAME);
        challange.PlayCircuit(challange.circuits[1]);

        Assert.Equal(ChallangeRewardType.Car, challange.GetReward().rewardType);
        Assert.Equal(100f, challange.GetReward().progress);
        Assert.Equal(50f, challange.circuits[1].money);
    }

    [Theory]
    [InlineData(ChallangeType.Trial, 1.5f, Manager.Platform.Android, 1500L)]
    [InlineData(ChallangeType.Trial, 0f, Manager.Platform.Android, -1L)]
    [InlineData(ChallangeType.Trial, 1.5f, Manager.Platform.Amazon, -1L)]
    [InlineData(ChallangeType.Radar, 87.9f, Manager.Platform.IOS, 87L)]
    [InlineData(ChallangeType.Radar, 0f, Manager.Platform.IOS, -1L)]
    [InlineData(ChallangeType.Crashable, 10f, Manager.Platform.Android, 10L)]
    [InlineData(ChallangeType.Crashable, 9f, Manager.Platform.Android, -1L)]
    public void ScoresArePostedFromTheirThresholdsExceptOnAmazon(ChallangeType type, float score, Manager.Platform platform, long posted)
    {
        ChallangeCircuit circuit = Build(type)[0].circuits[0];
        manager.platform = platform;

        if (type == ChallangeType.Trial) circuit.ShareScoreTrialLeaderboard(ChallangeKey.Trial, score);
        else if (type == ChallangeType.Radar) circuit.ShareScoreRadarLeaderboard(ChallangeKey.Radar, score);
        else circuit.ShareScoreCrashablesLeaderboard(ChallangeKey.Crashable, (int)score);

        long shared;
        Assert.Equal(posted, Scores.TryGetValue(LeaderboardId(type, 1), out shared) ? shared : -1);
    }

    [Fact]
    public void ShowingALeaderboardSignsInAndReportsEverySavedBest()
    {
        // A crashable best of 9 sits below the posting threshold, so only three of the four stored
        // bests are expected to be reported.
        Store(ChallangeType.Trial, 1, 12.5f);
        Store(ChallangeType.Radar, 2, 80.4f);
        Store(ChallangeType.Crashable, 3, 9);
        Store(ChallangeType.Crashable, 4, 10);
        Challange challange = Build(ChallangeType.Trial)[0];

        challange.ShowCircuitLeaderboard(challange.circuits[1]);

        // The leaderboard shown is the one for the circuit passed in, here trial circuit 2.
        Assert.Equal(LeaderboardId(ChallangeType.Trial, 2), manager.gameServicesManager.shownLeaderboard);
        Assert.Equal(
            new[] { LeaderboardId(ChallangeType.Crashable, 4) + "=10", LeaderboardId(ChallangeType.Radar, 2) + "=80", LeaderboardId(ChallangeType.Trial, 1) + "=12500" },
            Scores.Select(e => e.Key + "=" + e.Value).OrderBy(s => s));
    }

    [Fact]
    public void RewardCarStatusFollowsTheSavedBests()
    {
        // Expects a trial best of 30 on circuit 2 to complete only that circuit. Crashable bests
        // of 11 and 10 both meet the threshold. Statuses are compared in scene-index order.
        Store(ChallangeType.Trial, 2, 30f);
        Store(ChallangeType.Crashable, 1, 11);
        Store(ChallangeType.Crashable, 2, 10);
        Build(ChallangeType.Trial);
        ChallangeInfoCarExtension trial = new ChallangeInfoCarExtension { challangeKey = ChallangeKey.Trial };
        ChallangeInfoCarExtension crashable = new ChallangeInfoCarExtension { challangeKey = ChallangeKey.Crashable };

        trial.LoadPlayerPref();
        crashable.LoadPlayerPref();

        Assert.Equal(new[] { false, true, false, false }, trial.circuitsStatus.OrderBy(e => e.Key).Select(e => e.Value));
        Assert.Equal(new[] { true, true, false, false }, crashable.circuitsStatus.OrderBy(e => e.Key).Select(e => e.Value));
        Assert.False(trial.completed);
    }

    [Fact]
    public void CarThroughACheckpointShowsTheNextWrappingAfterTheLast()
    {
        // Build with no types gives the Manager and the final point but no challenges. The final
        // point's object then lends a non-Car collider.
        Build();
        GameObject root = new GameObject("Checkpoints");
        CheckpointLogic logic = root.AddComponent<CheckpointLogic>();
        logic.checkpointsSorted = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            logic.checkpointsSorted[i] = new GameObject("Checkpoint" + i).transform;
            logic.checkpointsSorted[i].parent = root.transform;
            logic.checkpointsSorted[i].gameObject.AddComponent<Checkpoint>();
            logic.checkpointsSorted[i].gameObject.SetActive(i == 0);
        }
        Engine.Step(FRAME);
        // A collider without the Car tag must not advance the checkpoints, so actualIndex stays 0.
        logic.checkpointsSorted[0].SendMessage("OnTriggerEnter", finalPoint.gameObject.AddComponent<BoxCollider>());
        Assert.Equal(0, logic.actualIndex);

        // Each pass through the active checkpoint is expected to hide it and show the next. After
        // the third, the first is shown again.
        for (int i = 1; i <= 3; i++)
        {
            Trigger(logic.checkpointsSorted[i - 1]);
            Engine.Step(FRAME);
            Assert.Equal(new[] { i == 3, i == 1, i == 2 }, logic.checkpointsSorted.Select(t => t.gameObject.activeSelf));
        }
        AssertNoError();
    }
}
