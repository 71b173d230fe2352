/*
 * Checks EditorDataInit and JsonManager on one copy of Assets made when the class is first used,
 * with dataPath pointed at it in each test's constructor. The props test loads the xml files and
 * icons through RefreshData and maps IDs, icon names and textures to one another. The level tests
 * start from an empty Test/<type> folder made by LevelFolder and write JSON files into it. The
 * undo test uses LevelEditorCommandManager on its own. Files a test writes stay in the shared copy
 * for later tests.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level editor's data library, on one copy of Assets/ for the whole run.</summary>
public class EditorTests : PlayerTest
{
    /// <summary>
    /// Copied once, so changes made to it carry over between tests; the props test calls CopyAssets
    /// again before it rewrites border.xml.
    /// </summary>
    static readonly string Assets = Program.CopyAssets();

    EditorDataInit editor = EditorDataInit.Instance;

    public EditorTests()
    {
        Application.dataPath = Assets;
    }

    /// <summary>
    /// Deletes and recreates LevelData/Test/&lt;type&gt;/, so the folder starts empty; the path
    /// ends with a slash so that file names can be appended.
    /// </summary>
    string LevelFolder(LevelType type)
    {
        string folder = Assets + "/LevelEditor/LevelData/Test/" + type + "/";
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void PropsTablesComeFromTheXmlFilesAndIcons()
    {
        editor.RefreshData();
        // The counts follow the xml entries for each type; PropsType.None gives null and logs the
        // level type message.
        Assert.Equal(3, editor.getPropsImageList(PropsType.BallType).Count);
        Assert.Equal(2, editor.getPropsImageList(PropsType.BgType).Count);
        Texture border = editor.getPropsImageList(PropsType.BorderType)[1];
        Assert.Equal(64, border.width);
        Assert.Null(editor.getPropsImageList(PropsType.None));
        Assert.True(Logged("请输入正确的关卡类型"));

        // ID and texture map both ways by reference: an unknown ID gives null, and a texture or
        // icon name not loaded gives 0.
        Assert.Same(border, editor.SetPropsImage(302));
        Assert.Null(editor.SetPropsImage(999));
        Assert.Equal(302, editor.GetPropsID(border));
        Assert.Equal(0, editor.GetPropsID(new Texture2D(1, 1)));
        Assert.Equal(102, editor.GetPropsID("ball_blue"));
        Assert.Equal(0, editor.GetPropsID("nothing"));
        Assert.Equal(PropsType.BallType, editor.GetPropsType(103));
        Assert.Equal(PropsType.BgType, editor.GetPropsType(201));
        Assert.Equal(PropsType.BorderType, editor.GetPropsType(301));
        Assert.Equal(PropsType.None, editor.GetPropsType(999));
        // LoadXmlFile(attribute, value, wanted) finds the Props whose attribute equals value and
        // returns its wanted attribute, or an empty string when none matches.
        Assert.Equal("bg_stone", editor.LoadXmlFile("ID", "202", "iconid"));
        Assert.Equal("302", editor.LoadXmlFile("iconid", "border_ice", "ID"));
        Assert.Equal(string.Empty, editor.LoadXmlFile("ID", "999", "iconid"));

        // RefreshData loads new textures, so the old border texture now maps to 0 while the
        // reloaded one maps to 302.
        editor.RefreshData();
        Assert.Equal(0, editor.GetPropsID(border));
        Assert.Equal(302, editor.GetPropsID(editor.getPropsImageList(PropsType.BorderType)[1]));
        Assert.Equal(64, editor.SetOtherImage("bg_grass").height);
        Assert.Null(editor.SetOtherImage("nothing"));
        Assert.Null(editor.GetImageLoadByIO("nothing"));

        // The assets are restored first, and then two IDs share one icon: both must give the same
        // texture, and 303, which exists only in the new file, must still count as a border.
        Program.CopyAssets();
        File.WriteAllText(Application.dataPath + "/LevelEditor/PropsData/border.xml", "<Root><Props ID=\"301\" iconid=\"border_wood\" /><Props ID=\"303\" iconid=\"border_wood\" /></Root>");
        editor.RefreshData();
        Assert.Same(editor.SetPropsImage(301), editor.SetPropsImage(303));
        Assert.Equal(PropsType.BorderType, editor.GetPropsType(303));
    }

    [Fact]
    public void LevelFilesAreListedSteppedThroughAndDeleted()
    {
        string main = LevelFolder(LevelType.Main);
        foreach (string name in new string[] { "10.json", "3.json", "5.json", "1.json", "5.json.meta" })
        {
            File.WriteAllText(main + name, "{}");
        }
        // Only .json files count, sorted by number (10 after 5); the .meta file is ignored, and
        // the false flag gives an empty list here.
        Assert.Equal(new List<string> { "1", "3", "5", "10" }, editor.GetLevelCount(LevelType.Main, true));
        Assert.Empty(editor.GetLevelCount(LevelType.Main, false));

        // Stepping with true goes to the next existing ID and with false to the previous, wrapping
        // at the ends: 5→10 and 10→1, 3→1 and 1→10. An ID that is not in the list lands on its
        // neighbour: forward 4→5 and 11→1, backward 4→3 and 0→10.
        Assert.Equal(10, editor.GetAllowLeveId(LevelType.Main, true, 5, true));
        Assert.Equal(1, editor.GetAllowLeveId(LevelType.Main, true, 10, true));
        Assert.Equal(1, editor.GetAllowLeveId(LevelType.Main, false, 3, true));
        Assert.Equal(10, editor.GetAllowLeveId(LevelType.Main, false, 1, true));
        Assert.Equal(5, editor.GetAllowLeveId(LevelType.Main, true, 4, true));
        Assert.Equal(1, editor.GetAllowLeveId(LevelType.Main, true, 11, true));
        Assert.Equal(3, editor.GetAllowLeveId(LevelType.Main, false, 4, true));
        Assert.Equal(10, editor.GetAllowLeveId(LevelType.Main, false, 0, true));

        string special = LevelFolder(LevelType.Special);
        File.WriteAllText(special + "1001.json", "{}");
        File.WriteAllText(special + "1005.json", "{}");
        Assert.Equal(1005, editor.GetAllowLeveId(LevelType.Special, true, 0, true));
        Assert.Equal(0, editor.GetAllowLeveId(LevelType.Activity, true, 2001, false));

        // Deleting 5 removes 5.json and returns the next level, 10; deleting it again returns 0.
        Assert.Equal(10, editor.DeleteLevelInfo(LevelType.Main, 5, true));
        Assert.False(File.Exists(main + "5.json"));
        Assert.Equal(0, editor.DeleteLevelInfo(LevelType.Main, 5, true));
    }

    [Fact]
    public void LevelsAreSavedAndReadBackWithTheLegacyFixes()
    {
        string folder = LevelFolder(LevelType.Special);
        LevelInfo level = new LevelInfo { levelID = 1002, levelType = LevelType.Special, levelName = "sea" };
        level.levelStar.starScore.AddRange(new int[] { 100, 200, 300 });
        level.levelBallExitSettingList.Add(new LevelBallExitSetting { propsID = 101, maxNumber = 4 });
        level.newlevelPortal.Add(new PortalInfo { goIn = new ArrayList { 1, 2 }, goOut = new ArrayList { 3, 4 } });
        level.levelAreaAnimal.Add(new IceInfo { finfo = "1", direction = 2 });
        // The first save ends the file with a newline; the second, written over the existing file,
        // ends it with a brace.
        JsonManager.Instance.SaveJasonWithPre(folder + "1002.json", level);
        Assert.EndsWith("\n", File.ReadAllText(folder + "1002.json"));
        level.levelName = "deep sea";
        JsonManager.Instance.SaveJasonWithPre(folder + "1002.json", level);
        Assert.EndsWith("}", File.ReadAllText(folder + "1002.json"));

        // The path is given without .json; reading back fills the victory target Both and an
        // IceInfo Id of 1100000 that was never set, keeps the lists and ArrayList ints, and gives
        // null for a missing file.
        LevelInfo read = JsonManager.Instance.ReadJsonWithPre<LevelInfo>(folder + "1002");
        Assert.Equal("deep sea", read.levelName);
        Assert.Equal(LevelType.Special, read.levelType);
        Assert.Equal(LevelTarget.Both, read.levelVictoryTarget.targetType);
        Assert.Equal(new List<int> { 100, 200, 300 }, read.levelStar.starScore);
        Assert.Equal(4, read.levelBallExitSettingList[0].maxNumber);
        Assert.Equal(3, (int)read.newlevelPortal[0].goOut[0]);
        Assert.Equal(1100000, read.levelAreaAnimal[0].Id);
        Assert.Null(JsonManager.Instance.ReadJsonWithPre<LevelInfo>(folder + "1003"));

        // portals is a list of 49 empty arrays. File 1 holds two [1,1] pairs on CRLF lines, file 2
        // holds [1100000,1,1] triples plus those portals, and file 3 mixes triples with an object.
        // Reading drops the array entries and keeps only the objects, and the empty portals become
        // an empty list.
        string portals = "[" + string.Join(",", new string[49].Select(x => "[]")) + "]";
        File.WriteAllText(folder + "1.json", "{\"levelID\":1,\"levelAreaAnimal\": [\r\n    [ 1, 1 ],\r\n    [ 1, 1 ],\r\n    {\"finfo\":\"2\"}\r\n  ]}");
        File.WriteAllText(folder + "2.json", "{\"levelID\":2,\"levelAreaAnimal\":[[1100000,1,1],[1100000,1,1]],\"levelPortal\":" + portals + "}");
        File.WriteAllText(folder + "3.json", "{\"levelID\":3,\"levelAreaAnimal\":[[1100000,1,1],[1100000,1,1],{\"finfo\":\"3\"}]}");
        Assert.Equal("2", JsonManager.Instance.ReadJsonWithPre<LevelInfo>(folder + "1").levelAreaAnimal.Single().finfo);
        LevelInfo legacy = JsonManager.Instance.ReadJsonWithPre<LevelInfo>(folder + "2");
        Assert.Empty(legacy.levelAreaAnimal);
        Assert.Empty(legacy.levelPortal);
        Assert.Equal("3", JsonManager.Instance.ReadJsonWithPre<LevelInfo>(folder + "3").levelAreaAnimal.Single().finfo);
    }

    [Fact]
    public void UndoGivesBackTheNewestSnapshotAndKeepsTheOldest()
    {
        LevelEditorCommandManager history = new LevelEditorCommandManager();
        foreach (string snapshot in new string[] { "a", "b", "c" })
        {
            // Each ExtueCommand pushes one snapshot.
            history.ExtueCommand(new LevelEditorLevelCommand(snapshot, "edit " + snapshot));
        }
        // Undo returns the newest snapshot first; once only "a" is left, it keeps returning it
        // instead of removing it.
        Assert.Equal("c", history.RevocationCommand());
        Assert.Equal("b", history.RevocationCommand());
        Assert.Equal("a", history.RevocationCommand());
        Assert.Equal("a", history.RevocationCommand());
    }
}
