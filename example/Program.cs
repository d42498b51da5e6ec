using System;
using UnityEngine;

/// <summary>
/// The host's part: builds the objects the main scene would hold (Manager, GameLogic and the
/// player's car on the ground), runs the frame loop for a few seconds and prints what the game
/// logged and the distance it counted.
/// </summary>
public static class Program
{
    private const float SPEED = 10f;
    private const float SECONDS = 5f;

    public static void Main()
    {
        new GameObject("Manager").AddComponent<Manager>();
        GameLogic gameLogic = new GameObject("GameLogic").AddComponent<GameLogic>();

        // The car is built inactive and activated once set up, as a scene object wakes.
        GameObject car = new GameObject("Car");
        car.tag = "Car";
        car.SetActive(false);
        car.AddComponent<Rigidbody>().velocity = new Vector3(0, 0, SPEED);
        car.AddComponent<CarVisuals>();
        CarControl carControl = car.AddComponent<CarControl>();
        carControl.WheelFL = AddWheel(car, "WheelFL");
        carControl.WheelFR = AddWheel(car, "WheelFR");
        carControl.WheelRL = AddWheel(car, "WheelRL");
        carControl.WheelRR = AddWheel(car, "WheelRR");
        car.AddComponent<CarLogic>();
        gameLogic.currentCar = car.transform;
        car.SetActive(true);

        Engine.Run(SECONDS);

        Console.WriteLine("Engine time: {0:0.00} s, car speed: {1} m/s", Time.time, SPEED);
        Console.WriteLine("Distance driven (stats.metersDrove): {0:0.00} m", Manager.Instance.stats.metersDrove);
        Console.WriteLine("Game log: {0} lines", Engine.log.Count);
    }

    private static Transform AddWheel(GameObject car, string name)
    {
        GameObject wheel = new GameObject(name);
        wheel.transform.parent = car.transform;
        wheel.AddComponent<WheelCollider>().isGrounded = true;
        return wheel.transform;
    }
}
