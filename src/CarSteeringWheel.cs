/*
 * Turns touch drags on an NGUI widget into a steering angle clamped to ±wheelAngleMax degrees. It
 * rotates the widget to match and exposes the angle normalised to -1..1 in wheelAngleScaledToOne.
 * OnPress records the widget's screen centre and the starting touch angle, and OnDrag adds up
 * angle changes. After release, Update turns the wheel back to zero at speedRotateBack degrees per
 * second; reset clears the state.
 */
using UnityEngine;
using System;

public class CarSteeringWheel: MonoBehaviour
{
    #region Vars

    public Camera camera;
    private UIWidget uiWidget;

    private Vector3 wheelCenter;
    private float wheelAngle;
    private float wheelOldAngle;
    public float wheelAngleMax = 500f;
    public float wheelAngleScaledToOne = 0f;

    private bool isReset;
    private bool isPressed;
    public float speedRotateBack = 1000f;

    #endregion

    void Start ()
    {
        uiWidget = GetComponent<UIWidget>(); 
    }

    void Update()
    {
        if (!isPressed && !isReset)
        {
            resetWheel();
        }
    }

    void OnPress(bool isPressed)
    {
        wheelCenter = camera.WorldToScreenPoint(uiWidget.worldCenter);
        log("Widget Center: " + wheelCenter.ToString());

        this.isPressed = isPressed;
        // Vector2.Angle is unsigned (0 to 180 from screen up), so touches mirrored left and right
        // give the same value; doSteeringCalculations uses the touch's side of the centre to
        // restore direction.
        wheelOldAngle = Vector2.Angle(Vector2.up, new Vector3(UICamera.lastTouchPosition.x - wheelCenter.x,
                                                              UICamera.lastTouchPosition.y - wheelCenter.y,
                                                              0));
        isReset = false;
    }

    void OnDrag(Vector2 delta)
    {
        if (isPressed)
        {
            doSteeringCalculations();

            doSteeringWidgetRotation();
        }
    }

    private void doSteeringCalculations()
    {
        float wheelNewAngle = Vector2.Angle(Vector2.up, new Vector3(UICamera.lastTouchPosition.x - wheelCenter.x,
                                                                    UICamera.lastTouchPosition.y - wheelCenter.y,
                                                                    0));

        // Touches within 10 pixels of the centre are ignored, because the angle there swings
        // sharply with tiny movements.
        if (Vector2.Distance(new Vector2(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y),
                             new Vector2(wheelCenter.x, wheelCenter.y)) > 10)
        {
            // Example: on the right side, a touch moving from 30° to 60° off up subtracts 30. That
            // gives wheelAngle -30 and a Z rotation of -30, which is wheelAngleScaledToOne 0.06
            // with a max of 500.
            if ((UICamera.lastTouchPosition.x) > wheelCenter.x)
            {
                wheelAngle -= wheelNewAngle - wheelOldAngle;
            }
            else
            {
                wheelAngle += wheelNewAngle - wheelOldAngle;
            }
        }

        if (wheelAngle > wheelAngleMax)
        {
            wheelAngle = wheelAngleMax;
        }
        else if (wheelAngle < -wheelAngleMax)
        {
            wheelAngle = -wheelAngleMax;
        }

        // The reference angle is updated even inside the dead zone, so the next drag is measured
        // from here.
        wheelOldAngle = wheelNewAngle;

        log("Wheel Angle: " + wheelAngle);
    }

    private void doSteeringWidgetRotation()
    {
        transform.rotation = Quaternion.Euler(0f, 0f, wheelAngle);

        if (wheelAngle != 0)
        {
            wheelAngleScaledToOne = -wheelAngle/wheelAngleMax;
        }
        else
        {
            wheelAngleScaledToOne = 0;
        }

        log("Wheel Angle Scale To One: " + wheelAngleScaledToOne);
    }

    private void resetWheel()
    {
        if (!Mathf.Approximately(0f, wheelAngle))
        {
            log("Resetting wheel angle: " + wheelAngle);
            // The widget is rotated before this frame's step, so the shown rotation trails the
            // angle by one frame.
            doSteeringWidgetRotation();

            float deltaRotation = speedRotateBack*Time.deltaTime;

            // Example: at 1000 °/s and deltaTime 0.016 the step is 16, so an angle of 10 snaps to
            // 0. The next frame takes the final branch and sets isReset.
            if (Mathf.Abs(deltaRotation) > Mathf.Abs(wheelAngle))
            {
                wheelAngle = 0;
            }
            else
            {
                if (wheelAngle > 0)
                {
                    wheelAngle -= deltaRotation;
                }
                else
                {
                    wheelAngle += deltaRotation;
                }
            }
        }
        else
        {
            wheelAngle = 0;
            wheelAngleScaledToOne = 0;
            doSteeringWidgetRotation();
            isReset = true;
        }
    }

    /// <summary>
    /// Does not rotate the widget itself; clearing isReset lets the next Update run resetWheel,
    /// which applies rotation 0 and sets isReset.
    /// </summary>
    public void reset()
    {
        wheelAngleScaledToOne = 0;
        wheelAngle = 0;
        wheelOldAngle = 0;
        isReset = false;
        isPressed = false;
    }

    private void log(String info)
    {
    }

}
