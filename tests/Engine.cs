using System;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Test helpers: a fresh engine, and frames run until a condition holds.</summary>
static class Engine
{
    public static void Reset()
    {
        EngineLoop.Reset();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.RunFrame();
        }
    }

    /// <summary>Runs frames until the condition holds, for at most ten seconds.</summary>
    public static void Until(Func<bool> done, string what)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.Now < end, "timed out waiting for " + what);
            EngineLoop.RunFrame();
            System.Threading.Thread.Sleep(5);
        }
    }
}
