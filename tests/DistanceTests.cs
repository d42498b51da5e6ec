/*
 * Drives a bare car at a constant 10 m/s in 0.15 s engine steps and checks the metersDrove
 * statistic that ends up on the Manager. All four wheel colliders are switched grounded or
 * airborne together to model a jump. Each tick at this speed is worth 10 * 0.15 = 1.5 m, so every
 * expected total is a multiple of SPEED * TICK.
 */
using UnityEngine;
using Xunit;

public class DistanceTests : EngineTest
{
    private const float SPEED = 10f;
    private const float TICK = 0.15f;

    private readonly WheelCollider[] wheels = new WheelCollider[4];
    private Rigidbody body;

    private void BuildCar()
    {
        new GameObject("Manager").AddComponent<Manager>();
        GameLogic gameLogic = new GameObject("GameLogic").AddComponent<GameLogic>();
        GameObject car = new GameObject("Car");
        // The car is kept inactive while its body, wheels and CarLogic are attached and
        // gameLogic.currentCar is set, so none of its components start half-wired.
        car.SetActive(false);
        body = car.AddComponent<Rigidbody>();
        body.velocity = new Vector3(0, 0, SPEED);
        CarControl carControl = car.AddComponent<CarControl>();
        Transform[] wheelTransforms = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject wheel = new GameObject("Wheel" + i);
            wheel.transform.parent = car.transform;
            wheels[i] = wheel.AddComponent<WheelCollider>();
            // Every wheel starts grounded; SetGrounded later flips all four at once.
            wheels[i].isGrounded = true;
            wheelTransforms[i] = wheel.transform;
        }
        carControl.WheelFL = wheelTransforms[0];
        carControl.WheelFR = wheelTransforms[1];
        carControl.WheelRL = wheelTransforms[2];
        carControl.WheelRR = wheelTransforms[3];
        car.AddComponent<CarLogic>();
        gameLogic.currentCar = car.transform;
        car.SetActive(true);
    }

    private void SetGrounded(bool grounded)
    {
        foreach (WheelCollider wheel in wheels)
        {
            wheel.isGrounded = grounded;
        }
    }

    // One frame per 0.15 s tick: the car moves one tick's distance and CarLogic samples once.
    private static void Ticks(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step(TICK);
        }
    }

    private static float MetersDrove()
    {
        return Manager.Instance.stats.metersDrove;
    }

    [Fact]
    public void GroundedCarReportsTheDistanceItCovered()
    {
        BuildCar();
        // The first tick only stores the position; the next ten each report one tick of driving.
        Ticks(11);

        // Ten reporting ticks of 1.5 m give 15 m, compared to one decimal place.
        Assert.Equal(SPEED * TICK * 10, MetersDrove(), 1);
    }

    [Fact]
    public void AirborneStretchIsNotCountedNorTheTickAfterLanding()
    {
        BuildCar();
        Ticks(5);
        float beforeJump = MetersDrove();
        // Five ticks report only four of them, so 4 * 1.5 = 6 m is on the counter before the jump.
        Assert.Equal(SPEED * TICK * 4, beforeJump, 1);

        SetGrounded(false);
        Ticks(4);
        // Four airborne ticks leave the total unchanged, to three decimals.
        Assert.Equal(beforeJump, MetersDrove(), 3);

        // The first grounded tick starts a new segment and reports nothing; the next reports one tick.
        SetGrounded(true);
        Ticks(1);
        Assert.Equal(beforeJump, MetersDrove(), 3);
        Ticks(1);
        Assert.Equal(beforeJump + SPEED * TICK, MetersDrove(), 1);
    }
}
