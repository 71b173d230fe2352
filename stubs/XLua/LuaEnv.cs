// Stand-in for xLua's LuaEnv, handing on to MoonSharp: one Script per env, require via loaders and buildins, and the CS global.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;

namespace XLua
{
    public class LuaEnv
    {
        public delegate byte[] CustomLoader(ref string filepath);

        static readonly HashSet<Type> delegateTypes = new HashSet<Type>();

        readonly Script script;
        readonly List<CustomLoader> loaders = new List<CustomLoader>();
        readonly Dictionary<string, LuaDLL.lua_CSFunction> buildins = new Dictionary<string, LuaDLL.lua_CSFunction>();

        static LuaEnv()
        {
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Table, typeof(LuaTable), v => new LuaTable(v.Table));
            RegisterDelegate(typeof(LuaFunction));
            RegisterDelegate(typeof(Action));
        }

        public LuaEnv()
        {
            // This stub opens only MoonSharp's soft sandbox plus the load functions, so io and
            // os.execute are missing, unlike xLua, which opens Lua's full standard libraries.
            script = new Script(CoreModules.Preset_SoftSandbox | CoreModules.LoadMethods);
            script.Options.DebugPrint = s => UnityEngine.Debug.Log(s);
            // MoonSharp's require keeps package.loaded and asks this global for the module's loader function.
            script.Globals["__require_clr_impl"] = (Func<string, DynValue>)FindModule;
            script.Globals["CS"] = Namespace(null);
            Global = new LuaTable(script.Globals);
        }

        public LuaTable Global { get; private set; }

        public void AddLoader(CustomLoader loader)
        {
            loaders.Add(loader);
        }

        public void AddBuildin(string name, LuaDLL.lua_CSFunction initer)
        {
            buildins[name] = initer;
        }

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            lock (script)
            {
                try
                {
                    return ToClr(script.DoString(chunk, env == null ? null : env.table, chunkName));
                }
                catch (InterpreterException e)
                {
                    throw new LuaException(e.DecoratedMessage ?? e.Message);
                }
            }
        }

        /// <summary>
        /// Empty in this stub, whereas xLua's Tick releases the Lua references that C# has let go.
        /// </summary>
        public void Tick()
        {
        }

        DynValue FindModule(string name)
        {
            LuaDLL.lua_CSFunction initer;
            if (buildins.TryGetValue(name, out initer))
            {
                return DynValue.NewCallback((context, args) => initer(script));
            }
            foreach (CustomLoader loader in loaders)
            {
                string path = name;
                byte[] code = loader(ref path);
                if (code != null)
                {
                    return script.LoadString(Encoding.UTF8.GetString(code), null, path);
                }
            }
            throw new ScriptRuntimeException("module '" + name + "' not found");
        }

        // A table for a namespace of CS; indexing it finds the type of that full name, else a deeper namespace.
        Table Namespace(string prefix)
        {
            Table space = new Table(script);
            space.MetaTable = new Table(script);
            space.MetaTable["__index"] = (Func<Table, string, DynValue>)((self, key) =>
            {
                string name = prefix == null ? key : prefix + "." + key;
                Type type = FindType(name);
                DynValue value = DynValue.NewTable(type == null ? Namespace(name) : TypeTable(type));
                space.Set(key, value);
                return value;
            });
            return space;
        }

        static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        // A table standing for a type's statics; calling it constructs an instance.
        Table TypeTable(Type type)
        {
            foreach (MethodBase method in type.GetMethods().Concat<MethodBase>(type.GetConstructors()))
            {
                foreach (ParameterInfo parameter in method.GetParameters())
                {
                    if (typeof(Delegate).IsAssignableFrom(parameter.ParameterType))
                    {
                        RegisterDelegate(parameter.ParameterType);
                    }
                }
            }
            DynValue statics = UserData.CreateStatic(type);
            Table table = new Table(script);
            table.MetaTable = new Table(script);
            table.MetaTable["__index"] = statics;
            table.MetaTable["__newindex"] = statics;
            table.MetaTable["__call"] = DynValue.NewCallback((context, args) => DynValue.NewTailCallReq(statics.UserData.Descriptor.Index(script, null, DynValue.NewString("__new"), true), args.GetArray(1)));
            return table;
        }

        // Lets a Lua function be passed where C# takes a LuaFunction or a delegate of this type.
        internal static void RegisterDelegate(Type type)
        {
            lock (delegateTypes)
            {
                if (delegateTypes.Add(type))
                {
                    Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function, type, v => type == typeof(LuaFunction) ? new LuaFunction(v) : (object)new LuaFunction(v).MakeDelegate(type));
                }
            }
        }

        internal static object[] ToClr(DynValue result)
        {
            DynValue[] values = result.Type == DataType.Tuple ? result.Tuple : result.IsVoid() ? new DynValue[0] : new DynValue[] { result };
            object[] objects = new object[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                Type type = values[i].Type == DataType.Function ? typeof(LuaFunction) : values[i].Type == DataType.Table ? typeof(LuaTable) : typeof(object);
                objects[i] = values[i].ToObject(type);
            }
            return objects;
        }
    }
}
