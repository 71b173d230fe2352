// Stand-in for xLua's LuaTable, handing on to a MoonSharp Table.
using System;
using MoonSharp.Interpreter;

namespace XLua
{
    public class LuaTable
    {
        internal readonly Table table;

        internal LuaTable(Table table)
        {
            this.table = table;
        }

        public T Get<T>(string key)
        {
            lock (table.OwnerScript)
            {
                DynValue value = table.Get(key);
                if (value.IsNil())
                {
                    return default(T);
                }
                if (typeof(Delegate).IsAssignableFrom(typeof(T)))
                {
                    LuaEnv.RegisterDelegate(typeof(T));
                }
                return (T)value.ToObject(typeof(T));
            }
        }
    }
}
