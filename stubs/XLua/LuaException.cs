// Stand-in for xLua's LuaException: a Lua error (syntax or runtime) raised to C#.
using System;

namespace XLua
{
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }
}
