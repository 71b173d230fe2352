/*
 * Runs the boot scene end to end against a local VersionServer serving the bundles folder, and
 * either a port with no listener or a GameServer. Each test boots through Boot or BootScene.Build
 * and advances the engine with Engine.RunFrames or WaitFor. It then checks the requests the
 * servers saw, the log lines captured by PlayerTest, and the state left in GNet and LCC. Because
 * PlayerTest restarts the player for each test, every test starts with no socket, no key and empty
 * queues.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LightJson;
using Servers;
using UnityEngine;
using Xunit;

/// <summary>The game client's boot, hot update, Lua and game server connection.</summary>
public class ClientTests : PlayerTest
{
    /// <summary>
    /// Given to GameServer and expected in the log as onNetMessageIn once per connection, so twice
    /// after the reconnect test closes the socket.
    /// </summary>
    const string Welcome = "{\"cmd\":\"welcome\"}";

    [Fact]
    public void WithoutNetworkTheBootStopsWithAMessage()
    {
        using (VersionServer versions = Versions())
        {
            // Set before BootScene.Build so the very first frames see no network; the boot must
            // then show its message without ever asking the server for a file or starting
            // loadingview.
            Application.internetReachability = NetworkReachability.NotReachable;
            GNet gnet = BootScene.Build(versions.Url, ClosedPort());
            // At the 1/60 step Restart sets, 120 frames is two seconds of game time.
            Engine.RunFrames(120);
            Assert.Equal("无网络", gnet.text_Debug.text);
            Assert.Empty(versions.Requests);
            Assert.False(Logged("loadingview start"));
        }
    }

    [Fact]
    public void HotUpdateDownloadsCachesAndReplacesBundles()
    {
        using (VersionServer versions = Versions())
        {
            GNet gnet = Boot(versions, ClosedPort());
            // The first boot has nothing cached, so it asks for version.json and then lua.ab, and
            // the progress bar must be full once loadingview has started.
            Assert.Equal(new string[] { "/version.json", "/lua.ab" }, versions.Requests);
            Assert.Equal(1f, gnet.image_progress.fillAmount);
            Engine.RunFrames(300);
            // Log is locked as everywhere in PlayerTest; the console must show exactly the last
            // six captured lines, each followed by a newline.
            lock (Log)
            {
                Assert.Equal(string.Concat(Log.Skip(Log.Count - 6).Select(line => line + "\n")), gnet.text_Console.text);
            }

            // Restart keeps persistentDataPath, so the second boot finds lua.ab cached and asks
            // only for version.json.
            Restart();
            Boot(versions, ClosedPort());
            Assert.Equal(new string[] { "/version.json", "/lua.ab", "/version.json" }, versions.Requests);

            string cached = Path.Combine(Persistent, "lua.ab");
            // Overwriting the cached bundle makes its MD5 differ, so the third boot downloads
            // lua.ab again as request 4 (after version.json at 3), and the file on disk must again
            // hash to the md5 that version.json lists.
            File.WriteAllBytes(cached, new byte[] { 1, 2, 3 });
            Restart();
            Boot(versions, ClosedPort());
            Assert.Equal("/lua.ab", versions.Requests[4]);
            string md5 = JsonValue.Parse(new HttpClient().GetStringAsync(versions.Url + "/version.json").Result)["lua.ab"]["md5"].AsString;
            Assert.Equal(md5, GNet.MD5(File.ReadAllBytes(cached)));
        }
    }

    [Fact]
    public void LuaRunsOnBothThreadsAndGetsTheEnginesCalls()
    {
        using (VersionServer versions = Versions())
        {
            Boot(versions, ClosedPort());
            // The line for update 60 must be missing after 59 frames and present after one more.
            Engine.RunFrames(59);
            Assert.False(Logged("loadingview update 60"));
            Engine.RunFrames(1);
            Assert.True(Logged("loadingview update 60"));
            // The ping answer has to come back through onMainLuaMessage; CallLogicLua then sends a
            // second message whose answer must come back the same way.
            WaitFor(() => Logged("onMainLuaMessage {\"answer\":\"ping\"}"));
            LCC.CallLogicLua("again");
            WaitFor(() => Logged("onMainLuaMessage {\"answer\":\"again\"}"));

            // The bridge call, pause, focus and quit are all sent first, and each must have
            // reached Lua by the time Engine.Quit returns.
            UnityBridge.Instance.BridgeTOLua("from the activity");
            Engine.SendPause(true);
            Engine.SendFocus(false);
            Engine.Quit();
            Assert.True(Logged("CallBridgeMethod from the activity"));
            Assert.True(Logged("onApplicationPause true"));
            Assert.True(Logged("onApplicationFocus false"));
            Assert.True(Logged("onApplicationQuit"));
        }
    }

    [Fact]
    public void EditorModeBootsFromTheBundleInPersistentData()
    {
        using (VersionServer versions = Versions())
        {
            // The bundle is placed in persistentDataPath as GNet.ab using the test's own download,
            // so the single lua.ab request counted is that download and the boot itself fetches
            // none.
            File.WriteAllBytes(Path.Combine(Persistent, "GNet.ab"), new HttpClient().GetByteArrayAsync(versions.Url + "/lua.ab").Result);
            Boot(versions, ClosedPort(), true);
            Assert.Equal(1, versions.Requests.Count(path => path == "/lua.ab"));
            WaitFor(() => Logged("onMainLuaMessage {\"answer\":\"ping\"}"));
            Assert.Equal(1, versions.Requests.Count(path => path == "/version.json"));
        }
    }

    [Fact]
    public void AfterReloginTheVersionIsCheckedEveryMinuteOfGameTime()
    {
        using (VersionServer versions = Versions())
        {
            Boot(versions, ClosedPort());
            // With FrameStep 1 every frame is one second: for checks 2, one version.json request
            // (the boot's) must remain after 59 frames and a 200 ms pause, and the 60th frame must
            // bring a second within 5 s; checks 3 repeats this for the third.
            LCC.ReloginCheckVersion();
            Engine.FrameStep = 1f;
            for (int checks = 2; checks <= 3; checks++)
            {
                Engine.RunFrames(59);
                Thread.Sleep(200);
                Assert.Equal(checks - 1, versions.Requests.Count(path => path == "/version.json"));
                Engine.RunFrames(1);
                Assert.True(SpinWait.SpinUntil(() => versions.Requests.Count(path => path == "/version.json") == checks, 5000));
            }
        }
    }

    [Fact]
    public void KeyExchangeWelcomeEchoAndReconnect()
    {
        using (VersionServer versions = Versions())
        using (GameServer game = new GameServer(Welcome))
        {
            // The client must send a PEM public key, adopt the session key the server chose, and
            // get its hello echoed back before the welcome is checked.
            Boot(versions, game.Address);
            WaitFor(() => Logged("onNetMessageIn {\"cmd\":\"hello\"}"));
            Assert.True(Logged("onRelogin"));
            Assert.StartsWith("-----BEGIN PUBLIC KEY-----", game.ClientKeys[0]);
            Assert.Equal(game.SessionKeys[0], LCC.key);
            Assert.Equal(new string[] { "{\"cmd\":\"hello\"}" }, game.Received);
            Assert.True(Logged("onNetMessageIn " + Welcome));

            LCC.Send("{\"cmd\":\"again\"}");
            WaitFor(() => Logged("onNetMessageIn {\"cmd\":\"again\"}"));
            Assert.True(LCC.NetConnected());
            // CloseSocket drops the link at once; the client must reconnect by itself, doing a
            // second key exchange and getting a second welcome, and take the new session key.
            LCC.CloseSocket();
            Assert.False(LCC.NetConnected());
            WaitFor(() => game.ClientKeys.Count == 2 && LCC.NetConnected() && LoggedCount(line => line == "onNetMessageIn " + Welcome) == 2);
            Assert.Equal(game.SessionKeys[1], LCC.key);
        }
    }

    [Fact]
    public void WithTheServerDownTheClientKeepsTryingAndFramesGoOn()
    {
        using (VersionServer versions = Versions())
        {
            GNet gnet = Boot(versions, ClosedPort());
            // Log lines starting with gs are counted as connection attempts; 180 more frames must
            // add at least two while frames keep running, as the update 180 line shows.
            int attempts = LoggedCount(line => line.StartsWith("gs"));
            Engine.RunFrames(180);
            Assert.True(LoggedCount(line => line.StartsWith("gs")) >= attempts + 2);
            Assert.False(LCC.NetConnected());
            Assert.True(Logged("loadingview update 180"));

            // A live listener at GameServer[0] lets a later attempt connect; the socket is read
            // once the accept is done.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            gnet.GameServer[0] = listener.LocalEndpoint.ToString();
            Task<Socket> accepted = listener.AcceptSocketAsync();
            WaitFor(() => accepted.IsCompleted);
            Socket client = GNet.socket;
            // After 2 bytes are read, a zero linger makes Close send a reset, and the client must
            // close its own socket within 5 s.
            accepted.Result.Receive(new byte[2]);
            accepted.Result.LingerState = new LingerOption(true, 0);
            accepted.Result.Close();
            Assert.True(SpinWait.SpinUntil(() => client.SafeHandle.IsClosed, 5000));
            listener.Stop();
        }
    }
}
