using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the scene tests: a fresh engine, seeded random numbers, and no exception logged.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly List<string> exceptions = new List<string>();

    protected SceneTest()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        Application.logMessageReceived += (condition, stack, type) =>
        {
            if (type == LogType.Exception)
            {
                exceptions.Add(condition + "\n" + stack);
            }
        };
    }

    /// <summary>
    /// Runs frames of dt seconds until the given time has passed.
    /// </summary>
    protected static void Run(float seconds, float dt = 0.02f)
    {
        for (float t = 0; t < seconds - dt / 2; t += dt)
        {
            Engine.Frame(dt);
        }
    }

    public virtual void Dispose()
    {
        Assert.Empty(exceptions);
    }
}
