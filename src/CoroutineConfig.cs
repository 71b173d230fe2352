/*
 * Lists WaitForSeconds and WWW for XLua so that Lua code can create and use these Unity yield
 * types.
 */
using System.Collections.Generic;

using System;

public static class CoroutineConfig
{

    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public static List<Type> LuaCallCSharp
    {
        get
        {
            return new List<Type>()
            {
                typeof(UnityEngine.WaitForSeconds),
                typeof(UnityEngine.WWW),
            };
        }
    }
}
