/*
 * Provides the base class of every test, and turns off parallel runs because the player's state is
 * static. Each test gets a fresh temporary persistentDataPath, then Restart quits the engine,
 * resets the GNet, LCC, UnityBridge and AndroidDevice statics and hooks the engine log into Log;
 * Dispose quits again. The helpers read Log under its lock, run frames until a condition holds,
 * start a VersionServer on the bundles folder, and pick a local port with no listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Servers;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the player afresh, as a new process would, with the engine's log captured and
/// its own persistentDataPath; it quits the player at the end.
/// </summary>
public abstract class PlayerTest : IDisposable
{
    /// <summary>
    /// The handler added in Restart writes to Log, so every read and write takes its lock.
    /// </summary>
    protected readonly List<string> Log = new List<string>();
    protected readonly string Persistent = TempFolder();

    protected PlayerTest()
    {
        Application.persistentDataPath = Persistent;
        Restart();
    }

    public void Dispose()
    {
        Engine.Quit();
        Thread.Sleep(100);
    }

    public static string TempFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>Quits and starts the player again; files in persistentDataPath stay.</summary>
    protected void Restart()
    {
        Engine.Quit();
        Thread.Sleep(100);
        Engine.FrameStep = 1f / 60f;
        Engine.FrameSleep = 2;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        LCC.running = true;
        LCC.key = null;
        GNet.socket = null;
        GNet.luaMainQueue.Clear();
        GNet.luaLogicQueue.Clear();
        GNet.socketRecvQueue.Clear();
        // These GNet collections are private, so each is cleared by calling its Clear method
        // through reflection.
        foreach (string field in new string[] { "LocalFileMD5", "LocalFileData", "LuaFileData", "LogList" })
        {
            object collection = typeof(GNet).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            collection.GetType().GetMethod("Clear").Invoke(collection, null);
        }
        typeof(UnityBridge).GetField("extra", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        AndroidDevice.Calls.Clear();
        lock (Log)
        {
            Log.Clear();
        }
        Application.logMessageReceived += (message, stackTrace, type) =>
        {
            lock (Log)
            {
                Log.Add(message);
            }
        };
    }

    protected bool Logged(string message)
    {
        lock (Log)
        {
            return Log.Contains(message);
        }
    }

    protected int LoggedCount(Func<string, bool> match)
    {
        lock (Log)
        {
            return Log.Count(match);
        }
    }

    /// <summary>
    /// Runs engine frames until done holds, and fails the test if maxFrames pass first.
    /// </summary>
    protected static void WaitFor(Func<bool> done, int maxFrames = 3000)
    {
        Assert.True(Engine.RunUntil(done, maxFrames));
    }

    protected static VersionServer Versions()
    {
        return new VersionServer(Path.Combine(AppContext.BaseDirectory, "bundles"), "1");
    }

    protected static string ClosedPort()
    {
        // Binding port 0 gets a free port from the OS, and releasing it at once leaves nothing
        // listening there, so connections are normally refused.
        TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return "127.0.0.1:" + port;
    }

    /// <summary>The boot scene of the example, run until loadingview's start() has run.</summary>
    protected GNet Boot(VersionServer versions, string gameServer, bool editor = false)
    {
        GNet gnet = BootScene.Build(versions.Url, gameServer);
        // Set before WaitFor runs any frame, so the boot already reads it.
        gnet.LoadfromEditor = editor;
        WaitFor(() => Logged("loadingview start"));
        return gnet;
    }

    /// <summary>A GNet that does not boot, for the calls that run on GNet.Instance.</summary>
    protected static GNet IdleGNet()
    {
        // Disabled, so the engine never runs this GNet's own updates.
        GNet.Instance = new GameObject("GNet").AddComponent<GNet>();
        GNet.Instance.enabled = false;
        return GNet.Instance;
    }
}
