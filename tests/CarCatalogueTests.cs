/*
 * Checks InfoCar.Initialize, which copies data from a catalogue prefab onto a live car. It covers
 * the paint colour applied to the body and LOD meshes, the challenge circuit status loaded from a
 * saved best, and the bought flag. Prefab is also used by AchievementsScreenTests to make
 * catalogue entries with only an id set. Mesh adds a child with a MeshRenderer so the colour can
 * be read back from its material.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class CarCatalogueTests : EngineTest
{
    internal static InfoCar Prefab(int id)
    {
        InfoCar car = Engine.CreatePrefab("Car" + id).AddComponent<InfoCar>();
        car.id = id;
        return car;
    }

    private static GameObject Mesh(GameObject car)
    {
        GameObject mesh = NGUITools.AddChild(car);
        mesh.AddComponent<MeshRenderer>();
        return mesh;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void InitializeCopiesThePrefabPaintsTheCarAndLoadsItsChallenge(bool colourSaved)
    {
        // Stores a trial best ahead of time. The asserts below expect only _2Game_Trial_01 to read
        // as completed, which leaves the challenge incomplete.
        ObscuredPrefs.SetFloat("chgBest_Trial__2Game_Trial_01", 50f);
        Manager manager = new GameObject("Manager").AddComponent<Manager>();
        manager.challangeManager = new GameObject("ChallangeManager").AddComponent<ChallangeManager>();
        InfoCar prefab = Prefab(3);
        // Car 3 is second in the catalogue, so it is not the first-entry car that counts as
        // bought.
        manager.carsInfoPrefabs = new[] { Prefab(1), prefab };
        prefab.paintable = true;
        prefab.defaultColor = Color.red;
        prefab.challegeRewardType = InfoCar.ChallengeRewardType.TRIAL;
        prefab.challangeExtension = new ChallangeInfoCarExtension { challangeKey = ChallangeKey.Trial };
        // A colour saved for car 3 is expected to win over the prefab's default red. Without one,
        // red is applied.
        if (colourSaved) SettingsManager.SetCarColor(3, Color.blue);
        GameObject car = new GameObject("Car");
        car.SetActive(false);
        CarVisuals visuals = car.AddComponent<CarVisuals>();
        visuals.Body = Mesh(car);
        visuals.paintableLODMesh = new[] { Mesh(car) };
        InfoCar info = car.AddComponent<InfoCar>();
        car.SetActive(true);

        info.Initialize(prefab);

        Color colour = colourSaved ? Color.blue : Color.red;
        Assert.All(new[] { visuals.Body, visuals.paintableLODMesh[0] }, mesh => Assert.Equal(colour, mesh.renderer.material.color));
        Assert.True(info.challangeExtension.circuitsStatus[ChallangeSceneIndex._2Game_Trial_01]);
        Assert.False(info.challangeExtension.circuitsStatus[ChallangeSceneIndex._2Game_Trial_02]);
        Assert.False(info.challangeExtension.completed);
        // Bought: the first prefab, or once its purchase is saved.
        Assert.True(manager.carsInfoPrefabs[0].isBought);
        Assert.False(info.isBought);
        // Setting isBought on the prefab afterwards is expected to show on the initialized car, so
        // the test requires the flag to follow the prefab.
        prefab.isBought = true;
        Assert.True(info.isBought);
    }
}
