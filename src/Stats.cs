using System.Collections.Generic;

/// <summary>
/// The player's totals: metres driven and the ids collected for each kind of collectable.
/// </summary>
public class Stats
{
    public float metersDrove;
    public Dictionary<Collectables.CollectableType, List<int>> collectablesCounter =
        new Dictionary<Collectables.CollectableType, List<int>>();

    /// <summary>
    /// How many of the car's quantity are still to collect; never below 0.
    /// </summary>
    public int GetCollectablesRemainingForThisCar(InfoCar car)
    {
        List<int> collectedIds;
        int collected = collectablesCounter.TryGetValue(car.collectableType, out collectedIds) ? collectedIds.Count : 0;
        return collected >= car.quantity ? 0 : car.quantity - collected;
    }
}
