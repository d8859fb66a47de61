/*
 * Runs a new FPS component through the engine and checks the last GUI label it drew.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SmokeTests
{
    [Fact]
    public void J19_FpsReadoutRunsThroughFrames()
    {
        Engine.Reset();
        GameObject go = new GameObject("FPS");
        go.AddComponent<FPS>();
        Engine.Run(2f);
        // The expected text pairs 60 fps with 1000 / 60 ≈ 16.7 ms per frame.
        Assert.Equal("16.7 ms (60 fps)", GUI.lastLabel);
    }
}
