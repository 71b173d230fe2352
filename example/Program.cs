// The example: plays the engine's part (the host) for the game client on the servers'
// stand-ins, or, with "editor", drives the level editor's data library on a copy of Assets/.
using System;
using System.Collections.Generic;
using System.IO;
using Servers;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // Only an exact first argument "editor" picks the level-editor path; no arguments, or any
        // other first word, run the client.
        if (args.Length > 0 && args[0] == "editor")
        {
            Editor();
        }
        else
        {
            Client();
        }
    }

    static void Client()
    {
        // Each run gets a new folder under the temp directory, named with a hyphen-free Guid, so
        // nothing persisted by an earlier run is found there.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-example-" + Guid.NewGuid().ToString("N"));
        // Both servers are disposed when the block ends, after Engine.Quit; the version server
        // zips each subfolder of bundles into its own bundle, and "1" is the code it writes into
        // version.json.
        using (VersionServer versions = new VersionServer(Path.Combine(AppContext.BaseDirectory, "bundles"), "1"))
        using (GameServer game = new GameServer("{\"cmd\":\"welcome\",\"text\":\"hello from the game server\"}"))
        {
            Engine.FrameSleep = 16;
            GNet gnet = BootScene.Build(versions.Url, game.Address);
            Engine.RunFrames(360);
            // A pause, a resume and a focus event are sent in that order before a text is handed
            // to UnityBridge.Instance.BridgeTOLua.
            Engine.SendPause(true);
            Engine.SendPause(false);
            Engine.SendFocus(true);
            UnityBridge.Instance.BridgeTOLua("hello from the activity");
            Engine.RunFrames(30);
            Console.WriteLine("== console text ==");
            Console.Write(gnet.text_Console.text);
            // game.Received holds each message the game server decrypted, in arrival order.
            Console.WriteLine("== progress " + gnet.image_progress.fillAmount + "; the game server got: " + string.Join(" ", game.Received));
            Engine.Quit();
        }
    }

    /// <summary>Copies Assets/ outside the checkout and points Application.dataPath at the copy.</summary>
    public static string CopyAssets()
    {
        string source = Path.Combine(AppContext.BaseDirectory, "Assets");
        string assets = Path.Combine(Path.GetTempPath(), "level-editor-" + Guid.NewGuid().ToString("N"), "Assets");
        // Every file under the build output's Assets folder is copied and keeps its relative path.
        // The target folder is new on each call, so File.Copy, which throws on an existing target,
        // finds none.
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(assets, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        // From here on, reads of Application.dataPath see the copy rather than the Assets folder
        // next to the program.
        Application.dataPath = assets;
        return assets;
    }

    static void Editor()
    {
        string assets = CopyAssets();
        Console.WriteLine("Assets copied to " + assets);

        EditorDataInit editor = EditorDataInit.Instance;
        editor.InitAllPropsInfo();
        foreach (PropsType type in new PropsType[] { PropsType.BallType, PropsType.BgType, PropsType.BorderType })
        {
            Console.WriteLine(type + ": " + editor.getPropsImageList(type).Count + " icons");
        }
        Texture icon = editor.getPropsImageList(PropsType.BgType)[1];
        int iconId = editor.GetPropsID(icon);
        Console.WriteLine("the second background icon (" + icon.width + "x" + icon.height + ") is props " + iconId + " of type " + editor.GetPropsType(iconId));
        Console.WriteLine("icon ball_blue is props " + editor.GetPropsID("ball_blue") + "; props 301 has icon " + editor.LoadXmlFile("ID", "301", "iconid"));

        // The level files go under LevelEditor/LevelData/Test/Main/ in the copy; Main is the name
        // of LevelType.Main.
        string folder = assets + "/LevelEditor/LevelData/Test/Main/";
        Directory.CreateDirectory(folder);
        LevelEditorCommandManager history = new LevelEditorCommandManager();
        // Levels 1, 3 and 5 are saved, which leaves gaps at 2 and 4, so the next and previous
        // queries below meet both present and missing ids.
        foreach (int id in new int[] { 1, 3, 5 })
        {
            LevelInfo level = new LevelInfo { levelID = id, levelType = LevelType.Main, levelName = "level " + id };
            level.levelBaseBallList.Add(101);
            JsonManager.Instance.SaveJasonWithPre(folder + id + ".json", level);
            // Each level's JSON is also pushed onto the command history under a "save id" label.
            history.ExtueCommand(new LevelEditorLevelCommand(LitJson.JsonMapper.ToJson(level), "save " + id));
        }
        Console.WriteLine("levels: " + string.Join(", ", editor.GetLevelCount(LevelType.Main, true)));
        Console.WriteLine("next of 3: " + editor.GetAllowLeveId(LevelType.Main, true, 3, true) + "; next of 5: " + editor.GetAllowLeveId(LevelType.Main, true, 5, true) + "; next of 4: " + editor.GetAllowLeveId(LevelType.Main, true, 4, true) + "; previous of 1: " + editor.GetAllowLeveId(LevelType.Main, false, 1, true));
        LevelInfo read = JsonManager.Instance.ReadJsonWithPre<LevelInfo>(folder + "3");
        Console.WriteLine("level 3 reads back: " + read.levelName + ", " + read.rows + "x" + read.cols + ", balls " + string.Join(",", read.levelBaseBallList));
        // The text given back must be at least 60 characters long, since Substring(0, 60) throws
        // on a shorter string.
        Console.WriteLine("undo gives back: " + history.RevocationCommand().Substring(0, 60) + "...");
        Console.WriteLine("deleting level 3 gives the next: " + editor.DeleteLevelInfo(LevelType.Main, 3, true));
        Console.WriteLine("levels: " + string.Join(", ", editor.GetLevelCount(LevelType.Main, true)));
    }
}
