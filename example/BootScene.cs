// The engine's part for the game client: builds the boot scene as the engine would load it.
using UnityEngine;
using UnityEngine.UI;
using XLua;

public static class BootScene
{
    /// <summary>
    /// GNet with its Text and Image fields, a camera, SoundManager with a few named clips, and
    /// UnityBridge. abPath and gameServer point GNet at the servers.
    /// </summary>
    public static GNet Build(string abPath, string gameServer)
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        sound.AudioList.Add(new AudioClip("bgm_main"));
        sound.AudioList.Add(new AudioClip("bgm_level"));
        sound.AudioList.Add(new AudioClip("click"));
        new GameObject("UnityBridge").AddComponent<UnityBridge>();

        GNet gnet = new GameObject("GNet").AddComponent<GNet>();
        gnet.ABPath = abPath;
        gnet.GameServer = new string[] { gameServer };
        gnet.text_Console = new GameObject("Console").AddComponent<Text>();
        gnet.text_Debug = new GameObject("Debug").AddComponent<Text>();
        gnet.text_Version = new GameObject("Version").AddComponent<Text>();
        gnet.image_progress = new GameObject("Progress").AddComponent<Image>();
        gnet.Effect = new GameObject("Effect").AddComponent<Image>();
        return gnet;
    }
}
