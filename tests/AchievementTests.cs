/*
 * Tests AchievementManager by driving the engine loop. Build creates the manager with a panel
 * prefab that holds a UIPanel and steps the engine once. Each test then claims achievements with
 * ApplyAchivement and checks the saved claim count, the credits balance, whether a UIPanel is
 * shown and the category-completed event. The second test also rebuilds the manager to check that
 * completed categories were saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using A = AchievementManager.Achievement;
using Category = AchievementManager.AchievementCategory;

public class AchievementTests : EngineTest
{
    private const A FRIEND = A.MULTIPLAYER_PLAY_FACEBOOK_FRIEND, FULL_ROOM = A.MULTIPLAYER_PLAY_FACEBOOK_FRIEND_FULL_ROOM,
        SCREENSHOT = A.GENERAL_SHARE_SCREENSHOT_CAR_ON_FACEBOOK;

    // The scene's AchievementManager with its panel prefab, started.
    internal static AchievementManager Build()
    {
        AchievementManager manager = new GameObject("AchievementManager").AddComponent<AchievementManager>();
        manager.prefabPanelAchievement = Engine.CreatePrefab("PanelAchievement");
        manager.prefabPanelAchievement.AddComponent<UIPanel>();
        Engine.Step(0.02f);
        return manager;
    }

    [Fact]
    public void ClaimingMarksItDoneCreditsItsRewardAndShowsThePanelFor4Seconds()
    {
        AchievementManager manager = Build();
        Assert.True(manager.ApplyAchivement(FRIEND));

        // The claim count and the balance are compared as one tuple, so a failure shows both
        // values: one claim and 500 credits from FRIEND.
        Assert.Equal((1, 500m), (SettingsManager.GetAchievement(FRIEND.ToString()), Unibiller.GetCurrencyBalance("credits")));
        // 3.9 s and then 0.2 s put the two checks on either side of the 4-second display: the
        // panel is up at 3.9 s and gone at 4.1 s.
        Engine.Run(3.9f);
        UIPanel panel = Assert.Single(Object.FindObjectsOfType<UIPanel>());
        Engine.Run(0.2f);
        Assert.Empty(Object.FindObjectsOfType<UIPanel>());
        manager.ApplyAchivement(SCREENSHOT);
        // The panel that disappeared after 4 seconds is the same object shown again, so it is
        // reused and not created anew.
        Assert.Same(panel, Assert.Single(Object.FindObjectsOfType<UIPanel>()));
        AssertNoError();
    }

    [Fact]
    public void ARewardIsClaimedOnceAndACompletedCategoryIsRaisedOnceAndSaved()
    {
        AchievementManager manager = Build();
        List<Category> raised = new List<Category>();
        manager.AchievementCategoryCompleted += raised.Add;

        manager.ApplyAchivement(FRIEND);
        Assert.Empty(raised);
        Assert.False(manager.IsCategoryCompleted(Category.MULTIPLAYER));
        manager.ApplyAchivement(FULL_ROOM);
        // A repeated claim returns false. The balance of 2500 is 500 from FRIEND plus one
        // FULL_ROOM reward, so the duplicate credited nothing.
        Assert.False(manager.ApplyAchivement(FULL_ROOM));
        Assert.Equal(2500m, Unibiller.GetCurrencyBalance("credits"));
        Assert.Equal(new[] { Category.MULTIPLAYER }, raised);

        // A fresh manager only knows MULTIPLAYER is complete if that state was saved, not just
        // held by the destroyed one.
        Object.Destroy(manager.gameObject);
        AchievementManager next = Build();
        Assert.True(next.IsCategoryCompleted(Category.MULTIPLAYER));
        // Nothing listens here: completing GENERAL must not throw.
        Assert.True(next.ApplyAchivement(SCREENSHOT));
        Assert.True(next.IsCategoryCompleted(Category.GENERAL));
    }
}
