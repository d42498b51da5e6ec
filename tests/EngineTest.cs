using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test class: each test starts from a reset engine, as a freshly loaded game would.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        Engine.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
    }

    // A UI camera: 1 world unit a pixel, the screen centre at the origin.
    protected static Camera BuildUICamera()
    {
        Camera uiCamera = new GameObject("UICamera").AddComponent<Camera>();
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = 360f;
        uiCamera.transform.position = new Vector3(0f, 0f, -10f);
        return uiCamera;
    }

    protected static void AssertNoError()
    {
        Assert.DoesNotContain(Engine.log, line => line.StartsWith("Error:"));
    }
}
