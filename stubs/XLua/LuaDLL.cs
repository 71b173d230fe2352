// Stand-in for xLua's LuaDLL, handing on to MoonSharp: built-in module initers, such as rapidjson on MoonSharp's JSON support.
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Serialization.Json;

namespace XLua.LuaDLL
{
    public delegate DynValue lua_CSFunction(Script script);

    public static class Lua
    {
        public static DynValue LoadRapidJson(Script script)
        {
            Table module = new Table(script);
            module.Set("encode", DynValue.NewCallback((context, args) => DynValue.NewString(JsonTableConverter.TableToJson(args[0].Table))));
            module.Set("decode", DynValue.NewCallback((context, args) => JsonTableConverter.ParseString(args[0].String, script)));
            return DynValue.NewTable(module);
        }
    }
}
