/*
 * Keeps executed level-editor commands in order, so undo can hand back each command's saved level
 * text, newest first, while the oldest command stays as the floor.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 保存关卡编辑器操作的栈(用于撤销操作)
/// </summary>
public class LevelEditorCommandManager
{
    private List<LevelEditorLevelCommand> CommPool;

    public LevelEditorCommandManager()
    {
        CommPool = new List<LevelEditorLevelCommand>();
    }

    public void ExtueCommand(LevelEditorLevelCommand command)
    {
        CommPool.Add(command);
        command.ExtueCommand();
    }

    public string RevocationCommand()
    {
        // With one command left, it is returned but kept; an empty list throws on index 0.
        if (CommPool.Count > 1)
        {
            var temp = CommPool[CommPool.Count - 1];
            CommPool.RemoveAt(CommPool.Count - 1);

            return temp.RevocationCommand();
        }
        else
        {
            var temp = CommPool[0];
            return temp.RevocationCommand();
        }
    }
}
