/*
 * Wraps a level snapshot string and a description; executing does nothing, and undoing just
 * returns the snapshot captured at construction.
 */
using UnityEngine;
using System;
/// <summary>
/// 关卡编辑器的命令类
/// </summary>
public class LevelEditorLevelCommand
{
    private Action<LevelInfo> action;

    private string levelValue;

    public LevelEditorLevelCommand(string levelInfo, string destribe)
    {
        levelValue = levelInfo;
        Destribe = destribe;
    }

    private string _commandDestribe;

    public string Destribe
    {
        get
        {
            return _commandDestribe;
        }

        set
        {
            _commandDestribe = value;
        }
    }

    public void ExtueCommand()
    {

    }

    /// <summary>
    /// Returns the same string on every call, so repeated undos of one command give identical text.
    /// </summary>
    public string RevocationCommand()
    {
        return levelValue;
    }
}
