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
}
