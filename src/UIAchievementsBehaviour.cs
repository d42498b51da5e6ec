/*
 * Keeps the lists passed to Init by reference, so any later change the caller makes to them shows
 * through these public fields.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievements screen; Init hands it the rows of its four tabs.
/// </summary>
public class UIAchievementsBehaviour : MonoBehaviour
{
    public List<CarEntryInfo> cars;
    public List<List<ChallengeEntryInfo>> challenges;
    public List<List<CollectablesEntryInfo>> collectables;
    public List<List<AchievementsEntryInfo>> achievements;

    /// <summary>
    /// Each argument, null included, replaces its field as given; nothing is checked or copied, and
    /// inner lists keep the caller's nesting.
    /// </summary>
    public void Init(List<CarEntryInfo> cars, List<List<ChallengeEntryInfo>> challenges,
                     List<List<CollectablesEntryInfo>> collectables, List<List<AchievementsEntryInfo>> achievements)
    {
        this.cars = cars;
        this.challenges = challenges;
        this.collectables = collectables;
        this.achievements = achievements;
    }
}
