/*
 * Builds an inactive row with a title label and an amount label, puts them into UIRewardRowInApp's
 * private fields by reflection, then activates the row and steps one frame. It checks the texts
 * shown for each pack and whether the amount label keeps its offset.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using Item = UIRewardRowInApp.Item;

public class CoinPackRowTests : EngineTest
{
    [Theory]
    [InlineData(Item.miniPack, "Mini pack", "1000", false)]
    [InlineData(Item.exclusivePack, "Exclusive pack", "200000", true)]
    public void RowShowsThePacksNameAndCoins(Item item, string title, string coins, bool autoResize)
    {
        GameObject row = new GameObject("Row");
        // The row stays inactive until the private label fields are set, so its components start
        // with both labels already in place.
        row.SetActive(false);
        UILabel titleLabel = NGUITools.AddChild(row).AddComponent<UILabel>();
        UILabel amount = NGUITools.AddChild(row).AddComponent<UILabel>();
        amount.transform.localPosition = new Vector3(40, 5, 0);
        if (autoResize) amount.gameObject.AddComponent<UIAutoResizeLabel>();
        UIRewardRowInApp logic = row.AddComponent<UIRewardRowInApp>();
        logic.item = item;
        foreach (var (field, label) in new[] { ("taskTitle", titleLabel), ("reward", amount) })
            typeof(UIRewardRowInApp).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(logic, label);
        row.SetActive(true);

        Engine.Step(0.02f);

        Assert.Equal((title, coins), (titleLabel.text, amount.text));
        // With UIAutoResizeLabel on the amount label, its x offset of 40 is expected to become 0,
        // while y stays at 5.
        Assert.Equal(new Vector3(autoResize ? 0 : 40, 5, 0), amount.transform.localPosition);
    }
}
