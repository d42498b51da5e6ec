/*
 * Checks how CarLightRay drives a body material's _LightIntensity. A directional sun sets the ray
 * direction. A box on the shadow layer at height 10 and a box on the LampLight layer at height 4
 * sit over the road. Each car gets a Rigidbody speed, a body raised one unit, and a 50-unit ray
 * masked to the shadow layer. Tests run the engine and read the float back from the material.
 */
using UnityEngine;
using Xunit;

public class CarLightTests : EngineTest
{
    /// <summary>
    /// Layer of the shadow box. The ray's mask is built from it as the bit 1 &lt;&lt; 9.
    /// </summary>
    private const int SHADOW_LAYER = 9;
    private const string LIGHT = "_LightIntensity";

    // The sun shines from above and behind (-z), the shadow ray goes up and back; boxes long along the road.
    private GameObject shadow, lamp;

    private void BuildScene()
    {
        GameObject sun = new GameObject("Sun");
        sun.AddComponent<Light>().type = LightType.Directional;
        sun.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
        shadow = Box(SHADOW_LAYER, 10f);
        lamp = Box(LayerMask.NameToLayer("LampLight"), 4f);
    }

    private static GameObject Box(int layer, float height)
    {
        GameObject go = new GameObject("Box");
        go.layer = layer;
        go.transform.position = new Vector3(0f, height, 0f);
        // Each box is 4 wide and 1000 long, so cars at x 0 or 1 stay under it as they move along
        // z.
        go.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 1000f);
        return go;
    }

    private Material BuildCar(float x, float speed)
    {
        GameObject root = new GameObject("Car");
        root.SetActive(false);
        root.transform.position = new Vector3(x, 0f, 0f);
        root.AddComponent<Rigidbody>().velocity = new Vector3(0f, 0f, speed);
        root.AddComponent<CarControl>();
        GameObject body = new GameObject("Body");
        body.transform.parent = root.transform;
        // The body starts at intensity 1, the value expected once neither box is active.
        body.AddComponent<MeshRenderer>().material.SetFloat(LIGHT, 1f);
        root.AddComponent<CarVisuals>().Body = body;
        body.transform.localPosition = Vector3.up;
        CarLightRay ray = body.AddComponent<CarLightRay>();
        ray.rayOrigin = body.transform;
        ray.rayDistance = 50f;
        ray.layerMask = 1 << SHADOW_LAYER;
        root.SetActive(true);
        // Returns the renderer's own material instance, the same one the ray changes, so the test
        // reads what the car shows.
        return body.renderer.material;
    }

    [Fact]
    public void CarDarkensInShadowFasterWhenFaster()
    {
        BuildScene();
        lamp.SetActive(false);
        // Two cars side by side, under the shadow only. After 0.2 seconds the still car should
        // have dimmed partly, and the car at speed 30 by at least 0.2 more.
        Material slow = BuildCar(0f, 0f);
        Material fast = BuildCar(1f, 30f);

        Engine.Run(0.2f);
        Assert.InRange(slow.GetFloat(LIGHT), 0.5f, 0.95f);
        Assert.InRange(fast.GetFloat(LIGHT), 0.3f, slow.GetFloat(LIGHT) - 0.2f);
        AssertNoError();
    }

    [Fact]
    public void LampWinsOverShadowAndLightReturnsToReferenceUnderNeither()
    {
        BuildScene();
        Material car = BuildCar(0f, 20f);

        Engine.Run(2f);
        // Expected settled values are 1.4 under the lamp, 0.3 in shadow alone, and 1 under
        // neither. The shadow box is still active in the first and third phases, so the lamp takes
        // precedence.
        Assert.Equal(1.4f, car.GetFloat(LIGHT), 2);

        lamp.SetActive(false);
        Engine.Run(2f);
        Assert.Equal(0.3f, car.GetFloat(LIGHT), 2);

        lamp.SetActive(true);
        Engine.Run(2f);
        Assert.Equal(1.4f, car.GetFloat(LIGHT), 2);

        lamp.SetActive(false);
        shadow.SetActive(false);
        Engine.Run(2f);
        Assert.Equal(1f, car.GetFloat(LIGHT), 2);
    }
}
