// Stand-in for xLua's LuaFunction, handing on to a MoonSharp function; also builds C# delegates that call Lua.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MoonSharp.Interpreter;

namespace XLua
{
    public class LuaFunction
    {
        readonly DynValue function;
        readonly Script script;

        internal LuaFunction(DynValue function)
        {
            this.function = function;
            script = function.Function.OwnerScript;
        }

        public object[] Call(params object[] args)
        {
            return LuaEnv.ToClr(Run(args));
        }

        DynValue Run(object[] args)
        {
            lock (script)
            {
                try
                {
                    return script.Call(function, args);
                }
                catch (InterpreterException e)
                {
                    throw new LuaException(e.DecoratedMessage ?? e.Message);
                }
            }
        }

        // Called by the delegates MakeDelegate builds: first result converted to the delegate's return type.
        internal object Invoke(Type returnType, object[] args)
        {
            DynValue result = Run(args).ToScalar();
            return returnType == typeof(void) ? null : result.ToObject(returnType);
        }

        internal Delegate MakeDelegate(Type type)
        {
            MethodInfo invoke = type.GetMethod("Invoke");
            ParameterExpression[] parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression args = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            Expression call = Expression.Call(Expression.Constant(this), typeof(LuaFunction).GetMethod("Invoke", BindingFlags.NonPublic | BindingFlags.Instance), Expression.Constant(invoke.ReturnType, typeof(Type)), args);
            Expression body = invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType);
            return Expression.Lambda(type, body, parameters).Compile();
        }
    }
}
