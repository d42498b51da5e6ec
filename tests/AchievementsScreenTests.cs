/*
 * Tests the achievements screen from start to finish. Each test first seeds the shared Manager,
 * the saved challenge bests and the achievement state. It then switches on a screen object whose
 * AchievementsPanelLogic fills the lists on UIAchievementsBehaviour, and reads those lists back.
 * The constructor runs before every test, so each test starts with one Star collectable counted
 * and the achievements rebuilt. Car builds catalogue prefabs that set only the fields the car
 * branches read. SaveBest writes one challenge best through the same pref class the game uses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Reward = InfoCar.ChallengeRewardType;
using Pack = InfoCar.PurchasablePack;
using View = CarEntryView;
using Kind = Collectables.CollectableType;

public class AchievementsScreenTests : EngineTest
{
    private readonly Manager manager;

    public AchievementsScreenTests()
    {
        manager = new GameObject("Manager").AddComponent<Manager>();
        // The counter holds the collected IDs for each kind. With 7 recorded, a zone listing Star
        // IDs 7 and 8 reads as 1 of 2, and a car that needs stars counts 1.
        manager.stats.collectablesCounter[Kind.Star] = new List<int> { 7 };
        AchievementTests.Build();
    }

    private static InfoCar Car(int id, float price = 0, Reward reward = Reward.NONE, Pack pack = Pack.none, bool purchasable = false)
    {
        InfoCar car = CarCatalogueTests.Prefab(id);
        car.price = price;
        car.challegeRewardType = reward;
        car.purchasablePack = pack;
        car.purchasable = purchasable;
        return car;
    }

    private static void SaveBest(ChallangeKey key, int circuit, float best)
    {
        // Scene indices run four to a challenge key, so the index is key * 4 + circuit - 1. For
        // example, key value 1 and circuit 4 give index 7.
        ChallangeSceneIndex scene = (ChallangeSceneIndex)((int)key * 4 + circuit - 1);
        ChallangePlayerPref pref = new ChallangePlayerPref(new ChallangePlayerPrefIdentifier(key, scene))
            { bestTime = best, totalSpeed = best, totalCrashables = (int)best };
        if (key == ChallangeKey.Trial) pref.SaveBestTime(key, scene);
        else if (key == ChallangeKey.Radar) pref.SaveBestSpeed(key, scene);
        else pref.SaveBestCrashables(key, scene);
    }

    private static UIAchievementsBehaviour OpenScreen()
    {
        GameObject screen = new GameObject("Screen");
        // The screen is built inactive and switched on only after UIref is set, so the panel logic
        // already has its UI reference when activation fills the lists.
        screen.SetActive(false);
        AchievementsPanelLogic logic = screen.AddComponent<AchievementsPanelLogic>();
        logic.UIref = screen.AddComponent<UIAchievementsBehaviour>();
        screen.SetActive(true);
        return logic.UIref;
    }

    [Fact]
    public void OpeningTheScreenHandsInitTheFourListsOnce()
    {
        manager.carsInfoPrefabs = new[] { Car(1) };
        CollectablesInfoList city = new CollectablesInfoList { categoryName = "collection_city" };
        foreach (int id in new[] { 7, 8 })
            city.collectablesList.Add(new CollectablesInfo { collectableType = Kind.Star, collectableID = id });
        manager.collectablesZone1.Add(city);
        // Marks the share achievement as done, so its row is expected to be completed with a
        // reward of 500.
        AchievementManager.Instance.ApplyAchivement(AchievementManager.Achievement.GENERAL_SHARE_SCREENSHOT_CAR_ON_FACEBOOK);

        UIAchievementsBehaviour ui = OpenScreen();

        Assert.Equal(View.Unlocked, Assert.Single(ui.cars).entryView);
        // Expects three challenge lists, one per key, each with four circuits, matching the four
        // scene indices per key used by SaveBest.
        Assert.Equal(new[] { 4, 4, 4 }, ui.challenges.Select(list => list.Count));
        CollectablesEntryInfo zone = Assert.Single(Assert.Single(ui.collectables));
        // The category name "collection_city" is expected to show as "City". The count is 1 of 2
        // because only ID 7 is counted.
        Assert.Equal(("City", 1, 2), (zone.categoryName, zone.collectablesGot, zone.collectablesTotal));
        AchievementsEntryInfo shot = Assert.Single(Assert.Single(ui.achievements));
        Assert.Equal(("General", true, 500), (shot.categoryName, shot.completed, shot.reward));
        AssertNoError();

        // Clearing cars and toggling activation checks that the lists are handed over only once. A
        // second activation is expected to leave cars null.
        ui.cars = null;
        ui.gameObject.SetActive(false);
        ui.gameObject.SetActive(true);
        Assert.Null(ui.cars);
    }

    [Fact]
    public void EachCarBranchGetsItsViewAndUnlockData()
    {
        InfoCar stars = Car(3, 8000);
        stars.collectableType = Kind.Star;
        stars.quantity = 3;
        // Cars 1 to 8 each hit a different branch: the first entry, price only, price plus stars,
        // reward with a pack, a purchasable pack, a plain purchasable car, a pack only, and a
        // reward only.
        manager.carsInfoPrefabs = new[] { Car(1), Car(2, 5000), stars, Car(4, 0, Reward.TRIAL, Pack.pack1),
            Car(5, 0, Reward.NONE, Pack.pack2, true), Car(6, 0, Reward.NONE, Pack.none, true), Car(7, 0, Reward.NONE, Pack.pack3),
            Car(8, 0, Reward.CRASHABLE), Car(9) };
        manager.stats.metersDrove = 1234f;
        BillingManager.CreditBalance(700);
        SaveBest(ChallangeKey.Trial, 1, 50f);

        List<CarEntryInfo> cars = OpenScreen().cars;

        // Car 9 fits no branch: logged, left out.
        Assert.Single(Engine.log, line => line.StartsWith("Error:"));
        Assert.Equal(new[] { View.Unlocked, View.OneChallenge, View.TwoChallenges, View.BuyPackAndChallenge,
            View.BuyPack, View.BuyOption, View.BuyPack, View.BuyOnlyChallenge }, cars.Select(row => row.entryView));
        // Rows 3 to 6 (cars 4 to 7) carry their purchase entry first. The expected prices are 5500
        // for pack1 and pack3, and 3500 for pack2 and for the plain purchasable car.
        UnlockInfo[] pack = cars.Skip(3).Take(4).Select(row => row.unlockInfo[0]).ToArray();
        Assert.Equal(new[] { 5500, 3500, 3500, 5500 }, pack.Select(info => info.carPrice));
        // The money shown is the 700 credits added through BillingManager above.
        Assert.All(pack, info => Assert.Equal(700, info.playerMoney));
        // Car 2's distance entry has its price 5000 as the target and metersDrove 1234 as the
        // progress. Car 3's second entry targets quantity 3 with 1 Star collected. Car 4's trial
        // entry counts 1 of 4 circuits, from the best saved for circuit 1.
        UnlockInfo distance = cars[1].unlockInfo[0], collect = cars[2].unlockInfo[1], trial = cars[3].unlockInfo[1];
        Assert.Equal((5000f, 1234f, 3f, 1f), (distance.challengeTarget, distance.challengePogress, collect.challengeTarget, collect.challengePogress));
        Assert.Equal((1, 4, "icon_trialchagenge"), (trial.challengesCompleted, trial.challengesTotal, trial.iconUnlockOptionName));
    }

    [Theory]
    [InlineData(ChallangeKey.Trial, 2, 75.5f, true)]
    [InlineData(ChallangeKey.Radar, 4, 180f, true)]
    [InlineData(ChallangeKey.Crashable, 1, 9f, false)]
    [InlineData(ChallangeKey.Crashable, 1, 10f, true)]
    public void ChallengeRowsFollowSavedBests(ChallangeKey key, int circuit, float best, bool completed)
    {
        // The row is looked up by key value, then by zero-based circuit. The score echoes the
        // saved best. For crashable circuit 1, a best of 9 is expected to be incomplete and 10
        // complete.
        SaveBest(key, circuit, best);

        ChallengeEntryInfo row = OpenScreen().challenges[(int)key][circuit - 1];

        Assert.Equal((completed, best), (row.challengeCompleted, row.challengeScore));
    }

    [Theory]
    [InlineData(true, new[] { "Multiplayer", "General" })]
    [InlineData(false, new[] { "General" })]
    public void MultiplayerCategoryIsHiddenWhenUnavailable(bool available, string[] categories)
    {
        // Each achievements list names its category in its first entry. The Multiplayer list is
        // expected to come before General, and only when multiplayer is available.
        manager.isMultiplayerAvailable = available;

        Assert.Equal(categories, OpenScreen().achievements.Select(list => list[0].categoryName));
    }
}
