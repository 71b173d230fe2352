/*
 * Checks the LCC utilities reachable from Lua and C#: HTTP and image requests answered through Lua
 * callbacks, timers, hashing, network labels, pointer math, device and clipboard access, text
 * width, prefab lookup, tweens, button scaling, the frame-counting and coroutine helpers,
 * Singleton and streamed asset reads. Requests go to a local VersionServer, and WaitFor polls
 * until the Lua globals are set. Frame-driven checks step Engine.RunFrames, and the helper test
 * sets FrameStep so that its frame counts map to seconds.
 */
using System.Collections;
using System.IO;
using System.Threading;
using DG.Tweening;
using Servers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using XLua;
using Xunit;

/// <summary>HTTPRequest, the LCC utilities that Lua calls, and the helper components.</summary>
public class UtilityTests : PlayerTest
{
    /// <summary>
    /// An empty Singleton subclass, so the test can add two instances and see which one survives.
    /// </summary>
    class Director : Singleton<Director>
    {
    }

    [Fact]
    public void HttpRequestsCallLuaBackWithTextImageOrNil()
    {
        string content = TempFolder();
        File.WriteAllText(Path.Combine(content, "hello.txt"), "hello");
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "Assets/LevelEditor/Textures/bg_grass.png"), Path.Combine(content, "icon.png"));
        using (VersionServer server = new VersionServer(content, "1"))
        {
            IdleGNet();
            LuaEnv lua = new LuaEnv();
            // Three requests run: text, image and a missing file whose callback receives nil,
            // which tostring turns into the string "nil".
            lua.DoString("CS.LCC.CreateHTTPRequest('" + server.Url + "/hello.txt', 'GET', function(body) text = body end)\n"
                + "CS.LCC.CreateIMGRequest('" + server.Url + "/icon.png', 'GET', function(image) icon = image end)\n"
                + "CS.LCC.CreateHTTPRequest('" + server.Url + "/missing', 'GET', function(body) missing = tostring(body) end)", "chunk", null);
            // Callbacks arrive asynchronously; polling until all three globals are set makes sure
            // both the success and the failure paths have run.
            WaitFor(() => lua.Global.Get<string>("text") != null && lua.Global.Get<Texture2D>("icon") != null && lua.Global.Get<string>("missing") != null);
            Assert.Equal("hello", lua.Global.Get<string>("text"));
            // 64 is the width of the copied bg_grass.png.
            Assert.Equal(64, lua.Global.Get<Texture2D>("icon").width);
            Assert.Equal("nil", lua.Global.Get<string>("missing"));
            Assert.Equal(1, LoggedCount(line => line.StartsWith("HTTPRequest " + server.Url + "/missing: HTTP/1.1 404")));
        }
    }

    [Fact]
    public void LuaUtilitiesAnswer()
    {
        IdleGNet();
        // Key "1" starts a timer and "2" returns the elapsed seconds as a string, at least 0.02
        // after a 20 ms sleep; after "3", key "2" answers "0".
        LCC.OpenTimer("1");
        Thread.Sleep(20);
        Assert.True(double.Parse(LCC.OpenTimer("2")) >= 0.02);
        LCC.OpenTimer("3");
        Assert.Equal("0", LCC.OpenTimer("2"));
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", LCC.MD5Cryp("abc"));
        // The default reachability after IdleGNet reads as "wifi", and no network gives a single
        // space rather than an empty string.
        Assert.Equal("wifi", LCC.GetNetWork());
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Assert.Equal("2G/3G/4G", LCC.GetNetWork());
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.Equal(" ", LCC.GetNetWork());
        Assert.Equal("0", LCC.GetQDCode());
        Assert.True(LCC.GetDebugModel());

        RectTransform rect = new GameObject("Panel").AddComponent<RectTransform>();
        rect.position = new Vector3(100, 50, 0);
        rect.localScale = new Vector3(2, 2, 1);
        Input.mousePosition = new Vector3(300, 250, 0);
        // The expected (100,100) is the mouse position minus the rect position, divided by the
        // scale: (300-100)/2 and (250-50)/2.
        Assert.Equal(new Vector2(100, 100), LCC.GetRectTransformUtility(rect));

        LCC.SetUserId("player-7");
        Assert.Equal("player-7", BuglyAgent.UserId);
        SkeletonGraphic skeleton = rect.gameObject.AddComponent<SkeletonGraphic>();
        LCC.PlaySpineAnimation(rect, "idle", true);
        Assert.Equal("idle", skeleton.AnimationState.GetCurrent(0).Animation);
        // A transform without a SkeletonGraphic is passed, and the test requires only that the
        // call does not throw.
        LCC.PlaySpineAnimation(new GameObject("Plain").transform, "idle", true);

        AndroidDevice.IMEI = "imei-1";
        AndroidDevice.MEID = "meid-1";
        Assert.Equal("imei-1", LCC.GetPhoneImei());
        Assert.Equal("meid-1", LCC.GetPhoneMeid());
        Assert.Equal("invite 42", LCC.CopyStr("invite 42"));
        Assert.Equal("invite 42", AndroidDevice.Clipboard);

        Text label = rect.gameObject.AddComponent<Text>();
        label.fontSize = 20;
        // The expected 80 is four visible characters at the label's size of 20, so the markup tags
        // add no width.
        Assert.Equal(80, LCC.CalculateLengthOfText("<color=#ff0000>ab</color><b>c</b><size=30>d</size>", label));
        // A miss returns null and logs a message naming the key; once the object is registered in
        // GNet.PrefabsInstance, the same object comes back.
        Assert.Null(LCC.FindPrefabInstance("absent"));
        Assert.True(Logged("CS.LCC.FindPrefabInstance 找不到对应prefab实例absent"));
        GNet.PrefabsInstance["panel"] = rect.gameObject;
        Assert.Same(rect.gameObject, LCC.FindPrefabInstance("panel"));
    }

    [Fact]
    public void TweensFromLuaAndButtonsAdvanceOnFrames()
    {
        LuaEnv lua = new LuaEnv();
        // The Lua setter receives each tweened value; the test expects the midpoint 5 after 15
        // frames and exactly 10 after 20 more.
        lua.DoString("CS.LCC.DoTweenTo(function(v) value = v end, 0, 10, 0.5)", "chunk", null);
        Engine.RunFrames(15);
        Assert.Equal(5, lua.Global.Get<double>("value"), 3);
        Engine.RunFrames(20);
        Assert.Equal(10, lua.Global.Get<double>("value"));

        ButtonScaleEff button = new GameObject("Button").AddComponent<ButtonScaleEff>();
        // Pressing shrinks the button to 0.82 and leaving restores 1; re-entering while still
        // pressed shrinks it again, and release restores it, with each change animated over
        // frames.
        button.OnPointerDown(null);
        Engine.RunFrames(20);
        Assert.Equal(0.82f, button.transform.localScale.x, 3);
        button.OnPointerExit(null);
        Engine.RunFrames(20);
        Assert.Equal(1f, button.transform.localScale.x, 3);
        button.OnPointerEnter(null);
        Engine.RunFrames(20);
        Assert.Equal(0.82f, button.transform.localScale.y, 3);
        button.OnPointerUp(null);
        Engine.RunFrames(20);
        Assert.Equal(1f, button.transform.localScale.y, 3);
        // Exit sets the scale straight to 1 without running frames, and entering after the release
        // leaves it at 1.
        button.transform.localScale = new Vector3(2, 2, 2);
        button.OnPointerExit(null);
        Assert.Equal(1f, button.transform.localScale.z);
        button.OnPointerEnter(null);
        Engine.RunFrames(20);
        Assert.Equal(1f, button.transform.localScale.z);
    }

    /// <summary>
    /// Finishes after two yielded frames, so a callback chained to it fires on the second frame.
    /// </summary>
    IEnumerator TwoFrames()
    {
        yield return null;
        yield return null;
    }

    [Fact]
    public void HelperComponentsCountWaitAndKeepOneInstance()
    {
        // Each frame now covers 0.25 s, so ShowFPS draws 4 after 12 frames, and WaitForSeconds(1)
        // completes on the fourth frame, not the third.
        Engine.FrameStep = 0.25f;
        new GameObject("FPS").AddComponent<ShowFPS>();
        Engine.RunFrames(12);
        Assert.Equal(new string[] { "平均帧率:4" }, GUI.Drawn);

        Coroutine_Runner runner = new GameObject("Runner").AddComponent<Coroutine_Runner>();
        int calls = 0;
        runner.YieldAndCallback(new WaitForSeconds(1), () => calls++);
        Engine.RunFrames(3);
        Assert.Equal(0, calls);
        Engine.RunFrames(1);
        Assert.Equal(1, calls);
        runner.YieldAndCallback(TwoFrames(), () => calls++);
        Engine.RunFrames(1);
        Assert.Equal(1, calls);
        Engine.RunFrames(1);
        Assert.Equal(2, calls);

        Director first = new GameObject("First").AddComponent<Director>();
        // The second Director removes its own object after a frame, leaving the first as Instance.
        new GameObject("Second").AddComponent<Director>();
        Engine.Frame();
        Assert.Same(first, Director.Instance);
        Assert.Null(GameObject.Find("Second"));

        // IsSameOrSubclassOf is true for the type itself and for a base type, but false when asked
        // from the base toward the derived type.
        Assert.True(typeof(Director).IsSameOrSubclassOf(typeof(MonoBehaviour)));
        Assert.True(typeof(Director).IsSameOrSubclassOf(typeof(Director)));
        Assert.False(typeof(MonoBehaviour).IsSameOrSubclassOf(typeof(Director)));
    }

    [Fact]
    public void AndroidAssetsReadTheApksFiles()
    {
        // AndroidAssets resolves names under streamingAssetsPath, and a missing file gives false,
        // size 0 and null bytes instead of throwing.
        Application.streamingAssetsPath = TempFolder();
        byte[] data = new byte[] { 1, 2, 3, 4, 5 };
        File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "config.bin"), data);
        Assert.True(AndroidAssets.FileExists("config.bin"));
        Assert.Equal(5, AndroidAssets.GetFileSize("config.bin"));
        Assert.Equal(data, AndroidAssets.ReadAllBytes("config.bin"));
        Assert.False(AndroidAssets.FileExists("missing.bin"));
        Assert.Equal(0, AndroidAssets.GetFileSize("missing.bin"));
        Assert.Null(AndroidAssets.ReadAllBytes("missing.bin"));
    }
}
