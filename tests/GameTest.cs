using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The stand-in is one engine for the process: each test starts from a reset engine with its own
/// save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    }

    public void Dispose()
    {
        if (Directory.Exists(EngineHost.PersistentDataPath)) Directory.Delete(EngineHost.PersistentDataPath, true);
        // A fault that the engine logged fails the test, unless the test took it from the log.
        Assert.Empty(EngineHost.LoggedExceptions);
    }

    protected static StartScene OpenStart()
    {
        EngineHost.SceneBuilders["Start"] = () => StartSceneHost.Build();
        EngineHost.OpenScene("Start");
        EngineHost.Step();
        return UnityEngine.Object.FindObjectOfType<StartScene>();
    }
}
