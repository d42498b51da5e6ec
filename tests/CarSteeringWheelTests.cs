/*
 * Checks CarSteeringWheel's touch handling with the wheel at the screen centre. BuildWheel sets
 * the UI camera and the maximum angle, then steps once so the wheel starts up. Touch copies how
 * UICamera delivers input: it sets lastTouchPosition relative to the centre, then sends OnPress or
 * OnDrag. Tests read wheelAngleScaledToOne, the turn divided by the maximum, and the wheel's z
 * rotation.
 */
using UnityEngine;
using Xunit;

public class CarSteeringWheelTests : EngineTest
{
    // The UI camera shows 1 world unit a pixel with the origin at the screen centre (640, 360), where the wheel is.
    private CarSteeringWheel BuildWheel(float angleMax)
    {
        Camera uiCamera = BuildUICamera();
        GameObject go = new GameObject("Wheel");
        go.SetActive(false);
        go.AddComponent<UIWidget>();
        CarSteeringWheel wheel = go.AddComponent<CarSteeringWheel>();
        wheel.camera = uiCamera;
        wheel.wheelAngleMax = angleMax;
        go.SetActive(true);
        Engine.Step(0.02f);
        return wheel;
    }

    // As UICamera delivers a touch: the position is set, then the pressed object gets the message.
    private static void Touch(CarSteeringWheel wheel, string message, object arg, float x, float y)
    {
        UICamera.lastTouchPosition = new Vector2(640f + x, 360f + y);
        wheel.SendMessage(message, arg);
    }

    [Fact]
    public void DraggedWheelTurnsAndSpringsBackWhenReleased()
    {
        CarSteeringWheel wheel = BuildWheel(500f);
        // Press 100 above the centre, then drag to 100 right of it. That is a quarter turn
        // clockwise, expected as 90 / 500 = 0.18 and a z angle of 270.
        Touch(wheel, "OnPress", true, 0f, 100f);
        Touch(wheel, "OnDrag", Vector2.zero, 100f, 0f);

        Assert.Equal(90f / 500f, wheel.wheelAngleScaledToOne, 3);
        Assert.Equal(270f, wheel.transform.eulerAngles.z, 1);

        // After release, two 0.02-second steps are expected to bring the angle from 90 back to 70,
        // and 0.2 more seconds to bring it to zero.
        Touch(wheel, "OnPress", false, 100f, 0f);
        Engine.Step(0.02f);
        Engine.Step(0.02f);
        Assert.Equal(70f / 500f, wheel.wheelAngleScaledToOne, 3);

        Engine.Run(0.2f);
        Assert.Equal(0f, wheel.wheelAngleScaledToOne);
        Assert.Equal(0f, wheel.transform.eulerAngles.z, 1);

        Touch(wheel, "OnPress", true, 0f, 100f);
        Touch(wheel, "OnDrag", Vector2.zero, -100f, 0f);
        // reset is expected to zero the angle even in the middle of a drag.
        wheel.reset();
        Assert.Equal(0f, wheel.wheelAngleScaledToOne);
        AssertNoError();
    }

    /// <summary>
    /// With a maximum of 60, a 90-degree drag either way clamps to 1 or -1. A touch at (6, 6),
    /// close to the centre, is expected to leave the angle at 0.
    /// </summary>
    [Theory]
    [InlineData(60f, 100f, 0f, 1f)]
    [InlineData(60f, -100f, 0f, -1f)]
    [InlineData(500f, 6f, 6f, 0f)]
    public void WheelClampsAtItsMaximumAndIgnoresTouchesNearTheCentre(float angleMax, float x, float y, float expected)
    {
        CarSteeringWheel wheel = BuildWheel(angleMax);
        Touch(wheel, "OnPress", true, 0f, 100f);
        Touch(wheel, "OnDrag", Vector2.zero, x, y);

        Assert.Equal(expected, wheel.wheelAngleScaledToOne, 3);
    }
}
