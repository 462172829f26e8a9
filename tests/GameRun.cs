using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the host starts it: a fresh data folder, the server stand-in, the
/// scenes registered, the first scene loaded, or a later one after the managers' boot scene,
/// with the state the test set. Tests drive it with the host's typed commands and read the engine's log.
/// </summary>
public sealed class GameRun : IDisposable
{
    private readonly ContentServer server;
    public readonly string dataDir;

    public GameRun(string scene = null, Action<string> beforeStart = null)
    {
        UnityPurchasing.TestStore.SetPaid(null);
        // A new app process: the store the last run's Purchaser kept in its static field goes.
        typeof(Purchaser).GetField("m_StoreController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        Runtime.output = TextWriter.Null;
        Runtime.platform = RuntimePlatform.Android;
        Runtime.version = "1.0.0";
        Runtime.Configure(dataDir, Host.Program.FindStreamingAssets());
        Runtime.Reset();
        beforeStart?.Invoke(dataDir);
        server = Host.Program.Start(Host.Program.FindStreamingAssets(), dataDir);
        if (scene == null) SceneManager.LoadScene(0);
        else
        {
            Runtime.RegisterScene("Boot", Host.SplashScene.Managers);
            SceneManager.LoadScene("Boot");
            Runtime.Step();
            Runtime.Step(); // the store answers Initialize on the next frame, as it has by the splash's end
            SceneManager.LoadScene(scene);
        }
        Runtime.Step();
    }

    /// <summary>Runs typed commands as a user would type them into the host.</summary>
    public void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Program.Command(command);
            Runtime.Step();
        }
    }

    public bool Logged(string text) => Runtime.logLines.Any(l => l.Contains(text));

    public static GameObject Find(string name) => GameObject.Find(name);

    public void Dispose()
    {
        Runtime.Reset();
        server.Dispose();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}
