/*
 * Checks CarButtonBehaviour against a minimal NGUI setup. BuildButton assembles an inactive object
 * with an atlas holding one 48 by 32 sprite, a disabled TweenScale starting from zero, and a
 * 64-pixel box collider, then activates it. Each test calls Init with the sprite name and an
 * enabled flag. It then either runs the engine so the scale tween plays, or casts a ray through a
 * screen point to see whether the collider still takes touches.
 */
using UnityEngine;
using Xunit;

public class CarButtonTests : EngineTest
{
    private Camera uiCamera;

    // A UI camera (1 world unit a pixel, screen centre at the origin) and a 64-pixel button at (200, 0).
    private CarButtonBehaviour BuildButton()
    {
        uiCamera = BuildUICamera();
        GameObject go = new GameObject("Button");
        go.SetActive(false);
        go.transform.position = new Vector3(200f, 0f, 0f);
        // The scale starts at zero, so ShowButton's tween has to grow the button to one, and
        // HideButton must shrink it back.
        go.transform.localScale = Vector3.zero;
        UIAtlas atlas = go.AddComponent<UIAtlas>();
        atlas.spriteList.Add(new UISpriteData("Nitro", 48, 32));
        UISprite sprite = go.AddComponent<UISprite>();
        sprite.atlas = atlas;
        TweenScale tween = go.AddComponent<TweenScale>();
        tween.from = Vector3.zero;
        tween.duration = 0.2f;
        tween.enabled = false;
        go.AddComponent<BoxCollider>().size = new Vector3(64f, 64f, 1f);
        CarButtonBehaviour button = go.AddComponent<CarButtonBehaviour>();
        button.ButtonSprite = sprite;
        go.SetActive(true);
        return button;
    }

    // As NGUI's UICamera finds the object under a touch: the camera's ray hits its collider.
    private GameObject Touched(float x, float y)
    {
        RaycastHit hit;
        return Physics.Raycast(uiCamera.ScreenPointToRay(new Vector3(x, y, 0f)), out hit, 100f) ? hit.collider.gameObject : null;
    }

    [Fact]
    public void ButtonTakesItsSpriteAtPixelSizeAndShowsAndHides()
    {
        CarButtonBehaviour button = BuildButton();
        button.Init("Nitro", true);
        button.ShowButton();
        // 0.3 seconds outlasts the 0.2-second tween, so the scale has settled before it is read.
        Engine.Run(0.3f);

        // The sprite is expected to take the atlas entry's own 48 by 32 pixel size after Init.
        Assert.Equal(48, button.ButtonSprite.width);
        Assert.Equal(32, button.ButtonSprite.height);
        Assert.Equal(Vector3.one, button.transform.localScale);

        button.HideButton();
        Engine.Run(0.3f);
        Assert.Equal(Vector3.zero, button.transform.localScale);
        AssertNoError();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OnlyAnEnabledButtonTakesTouches(bool enabled)
    {
        CarButtonBehaviour button = BuildButton();
        button.Init("Nitro", enabled);

        // Screen point (840, 360) is 200 pixels right of the centre (640, 360), which is where the
        // button sits. The ray is expected to hit it only when Init was given true.
        Assert.Equal(enabled, Touched(840f, 360f) == button.gameObject);
    }
}
