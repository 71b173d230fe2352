/*
 * Base for undoable editor commands: a description string plus overridable execute and revoke
 * hooks that do nothing here.
 */
using UnityEngine;

public class BaseCommand 
{
    private string _commandDestribe;

    public string Destribe  //命令的描述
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

    public BaseCommand()
    {

    }

    public virtual void ExtueCommand()  //执行动作
    {

    }

    public virtual void RevocationCommand() //撤回动作
    {

    }
}
