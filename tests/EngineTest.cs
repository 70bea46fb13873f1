// Shared set-up: saved data in a temporary folder, and every test starts from an empty engine
// with the host's scene table.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
    [ModuleInitializer]
    internal static void Init()
    {
        string dir = Path.Combine(Path.GetTempPath(), "cakeshop-tests-" + Environment.ProcessId);
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dir);
        Environment.SetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH", Path.Combine(dir, "StreamingAssets"));
    }
}

public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        EngineLoop.Reset();
        LoadingScene.IsLoading = false;
        PlayerPrefs.DeleteAll();
        UnityEngine.SceneManagement.SceneManager.SceneTable.Clear();
        Host.RegisterScenes();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }
}
