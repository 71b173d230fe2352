// Stand-in for xLua's code-generation marker attributes; here they only mark code and do nothing.
using System;

namespace XLua
{
    public enum GenFlag
    {
        No
    }

    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
        }
    }

    public class CSharpCallLuaAttribute : Attribute
    {
    }
}
