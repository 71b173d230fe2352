/*
 * Drives the sound manager, the activity bridge, sharing and the web view through LCC static
 * calls. Results are checked in AudioSource state, PlayerPrefs, the log and the activity calls
 * recorded in AndroidDevice.Calls. Helpers build a SoundManager with three named clips and a
 * UnityBridge on fresh objects, and the tests create these before calling LCC. Several checks run
 * Engine.Frame between a call and its assertion, because captures, destruction and singleton
 * cleanup finish only on the next frame.
 */
using System.IO;
using Servers;
using UnityEngine;
using XLua;
using Xunit;

/// <summary>Sound, the activity's platform calls, sharing and the web view.</summary>
public class PlatformTests : PlayerTest
{
    /// <summary>
    /// Builds a SoundManager whose AudioList holds clips named bgm, click and pop; the tests refer
    /// to clips by these names, so a name outside the list, such as "unknown", matches none.
    /// </summary>
    static SoundManager Sound()
    {
        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        foreach (string name in new string[] { "bgm", "click", "pop" })
        {
            sound.AudioList.Add(new AudioClip(name));
        }
        return sound;
    }

    static UnityBridge Bridge()
    {
        return new GameObject("UnityBridge").AddComponent<UnityBridge>();
    }

    /// <summary>
    /// LoadImage replaces the 1x1 placeholder size with the file's real size, and the assert fails
    /// the test if the bytes cannot be loaded as an image.
    /// </summary>
    static int[] ImageSize(string path)
    {
        Texture2D image = new Texture2D(1, 1);
        Assert.True(image.LoadImage(File.ReadAllBytes(path)));
        return new int[] { image.width, image.height };
    }

    /// <summary>
    /// Share calls are pipe-separated, and field 6 of the newest one holds the written image path
    /// when an image was saved.
    /// </summary>
    string LastShare()
    {
        return AndroidDevice.Calls[AndroidDevice.Calls.Count - 1];
    }

    [Fact]
    public void BackgroundMusicLoopsOnceAndMutesAcrossRestarts()
    {
        AudioSource music = Sound().GetComponent<AudioSource>();
        // Asking twice for the playing track logs a single play, and an unknown name leaves bgm as
        // the clip, so the count below is 1.
        LCC.PlayBGM("bgm");
        LCC.PlayBGM("bgm");
        LCC.PlayBGM("unknown");
        Assert.Equal("bgm", music.clip.name);
        Assert.True(music.loop && music.isPlaying);
        Assert.Equal(1, LoggedCount(line => line.StartsWith("AudioSource plays bgm")));

        // Muting persists, so a fresh manager after Restart starts at volume 0; reopening brings
        // the volume back to 1, while the stored BgMusic value read afterwards is 0.
        LCC.PlayBGM("CloseBgMusic");
        Assert.Equal(0, music.volume);
        Restart();
        music = Sound().GetComponent<AudioSource>();
        Assert.Equal(0, music.volume);
        LCC.PlayBGM("OpenBgMusic");
        Assert.Equal(1, music.volume);
        Assert.Equal(0, PlayerPrefs.GetInt("BgMusic"));
    }

    [Fact]
    public void EffectsNeedACameraAndGetTheirOwnSources()
    {
        SoundManager sound = Sound();
        // With no camera named Main Camera, no one-shot object is created.
        LCC.PlaySound("click");
        Assert.Null(GameObject.Find("One shot audio"));
        new GameObject("Main Camera").AddComponent<Camera>();
        LCC.PlaySound("click");
        Assert.NotNull(GameObject.Find("One shot audio"));

        // The expected 4 log lines are the one PlaySound made after the camera appears plus these
        // three PlaySoundEff calls.
        LCC.PlaySoundEff("click");
        LCC.PlaySoundEff("pop");
        LCC.PlaySoundEff("click");
        Assert.Equal(3, sound.gameObject.GetComponents<AudioSource>().Length);
        Assert.Equal(4, LoggedCount(line => line.StartsWith("AudioSource plays once")));

        // With effectMusic set to 1, neither call adds any log line, so the total count stays
        // unchanged.
        PlayerPrefs.SetInt("effectMusic", 1);
        int lines = LoggedCount(line => true);
        LCC.PlaySound("click");
        LCC.PlaySoundEff("pop");
        Assert.Equal(lines, LoggedCount(line => true));
    }

    [Fact]
    public void SignInPaymentAndNotchReachTheActivity()
    {
        UnityBridge bridge = Bridge();
        // The test expects an input of "120" to give a notch size of 80.
        bridge.ScreenAdaptation("120");
        Assert.Equal(80, LCC.NotchSize);
        // Lowercase "wx" and the APPLE payment add no call, so the list holds exactly five entries
        // in call order, with each payment's JSON after a pipe.
        LCC.ThirdLogin("WX");
        LCC.ThirdLogin("QQ");
        LCC.ThirdLogin("wx");
        LCC.ThirdPay("WX", "{\"id\":1}");
        LCC.ThirdPay("ALIPAY", "{\"id\":2}");
        LCC.ThirdPay("APPLE", "{\"id\":3}");
        Assert.Equal(new string[] { "ScreenAdaptation", "weiLogin", "QQLogin", "weChatPay|{\"id\":1}", "AliPay|{\"id\":2}" }, AndroidDevice.Calls);
        // A second bridge does not take over; after a frame, Instance is still the first bridge.
        Bridge();
        Engine.Frame();
        Assert.Same(bridge, UnityBridge.Instance);
    }

    [Fact]
    public void SharingWritesImagesAndCallsTheActivity()
    {
        IdleGNet();
        Bridge();
        Texture2D texture = new Texture2D(4, 4);
        // With a texture, the image file exists when the call is made, so its path can be read at
        // once.
        LCC.Share(1, "t", "d", "x", 0, texture);
        Assert.StartsWith("WXShare|1|t|d|x|0|" + Persistent, LastShare());
        Assert.Equal(0xD8, File.ReadAllBytes(LastShare().Split('|')[6])[1]);

        // With a null texture the call already names the path, but the screen capture is written
        // only after Engine.Frame.
        LCC.Share(1, "t", "d", "x", 0, null);
        Assert.StartsWith("WXShare|1|t|d|x|0|" + Persistent, LastShare());
        Engine.Frame();
        Assert.Equal(new int[] { Screen.width, Screen.height }, ImageSize(LastShare().Split('|')[6]));
        // Share type 0 with no texture sends an empty path field.
        LCC.Share(0, "t", "d", "x", 0, null);
        Assert.Equal("WXShare|0|t|d|x|0|", LastShare());
        LCC.ShareWebUrl("t", "d", "x", 1, "http://page", texture);
        Assert.StartsWith("WXShareWebUrl|t|d|x|1|http://page|" + Persistent, LastShare());
        // Without a texture, the web URL share becomes a WXShare of type 2 that carries the URL
        // instead of a path.
        LCC.ShareWebUrl("t", "d", "x", 1, "http://page", null);
        Assert.Equal("WXShare|2|t|d|x|1|http://page", LastShare());

        RectTransform rect = new GameObject("Panel").AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(200, 100);
        rect.position = new Vector3(300, 400, 0);
        // Both captures match the rect's 200x100 size, before and after the pivot moves to the
        // corner; Calls is cleared so that LastShare reads only the new call.
        LCC.ShareTexture("x", 0, rect);
        Engine.Frame();
        Assert.Equal(new int[] { 200, 100 }, ImageSize(LastShare().Split('|')[6]));
        rect.pivot = Vector2.zero;
        AndroidDevice.Calls.Clear();
        LCC.ShareTexture("x", 0, rect);
        Engine.Frame();
        Assert.Equal(new int[] { 200, 100 }, ImageSize(LastShare().Split('|')[6]));
        // An inactive panel is switched on for the capture and off again after the frame, and the
        // resulting image is screen-sized.
        rect.gameObject.SetActive(false);
        LCC.ShareTexture("x", 0, rect);
        Assert.True(rect.gameObject.activeInHierarchy);
        Engine.Frame();
        Assert.False(rect.gameObject.activeInHierarchy);
        Assert.Equal(new int[] { Screen.width, Screen.height }, ImageSize(LastShare().Split('|')[6]));
    }

    [Fact]
    public void OneWebViewAtATimeUntilThePageClosesIt()
    {
        string content = TempFolder();
        File.WriteAllText(Path.Combine(content, "page.html"), "<html></html>");
        // Serves the temp folder over HTTP, so the view loads real pages and gets a 404 for
        // missing.html.
        using (VersionServer pages = new VersionServer(content, "1"))
        {
            IdleGNet();
            Bridge();
            LCC.OpenWebView(pages.Url + "/page.html", new Rect(0, 80, 0, 0));
            // A second open while a view exists adds no second UniWebView, and the wait expects
            // the first page's show line to be logged twice.
            LCC.OpenWebView(pages.Url + "/other.html", new Rect(0, 80, 0, 0));
            UniWebView view = GameObject.Find("WebView").GetComponent<UniWebView>();
            Assert.Single(view.gameObject.GetComponents<UniWebView>());
            Assert.True(view.shown);
            WaitFor(() => LoggedCount(line => line == "UniWebView shows " + pages.Url + "/page.html") == 2);

            // A close URL sent by the page destroys the view on the next frame; Unity's overloaded
            // == then reports the destroyed object as null.
            view.ReceiveMessage("uniwebview://close?from=page");
            Engine.Frame();
            Assert.True(view == null);
            LCC.OpenWebView(pages.Url + "/missing.html", new Rect(0, 0, 0, 0));
            view = GameObject.Find("WebView").GetComponent<UniWebView>();
            WaitFor(() => LoggedCount(line => line.StartsWith("Something wrong in webview loading: HTTP/1.1 404")) == 1);
            // CloseWebView hides the view at once, and the view is destroyed on the following
            // frame.
            LCC.CloseWebView();
            Assert.False(view.shown);
            Engine.Frame();
            Assert.True(view == null);
        }
    }
}
