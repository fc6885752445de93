// Stand-in for ToLua: LuaBinder and DelegateFactory, which make C# types and Lua functions meet.
using System;
using System.Reflection;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;

namespace LuaInterface
{
    public static class LuaBinder
    {
        /// <summary>
        /// The game's assembly comes last, so its names win over the engine's.
        /// </summary>
        static private string[] strAssemblies = new string[] { "UnityEngine", "NGUI", "Assembly-CSharp" };

        /// <summary>
        /// Sets a global per public type of the engine, NGUI and the game, e.g. GameObject or
        /// YZTools; namespaced types are also reachable by their full name, e.g.
        /// UnityEngine.GameObject.
        /// </summary>
        public static void Bind(LuaState kState)
        {
            // Any other C# object reaching Lua (e.g. a JsonData) goes as userdata of its type.
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;

            foreach (string strName in strAssemblies)
            {
                try
                {
                    Assembly.Load(strName);
                }
                catch (Exception)
                {
                }
            }

            foreach (string strName in strAssemblies)
            {
                foreach (Assembly kAssembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (kAssembly.GetName().Name == strName)
                    {
                        bindAssembly(kState.kScript, kAssembly);
                    }
                }
            }
        }

        static private void bindAssembly(Script kScript, Assembly kAssembly)
        {
            foreach (Type kType in kAssembly.GetExportedTypes())
            {
                if (kType.IsNested || kType.IsGenericTypeDefinition)
                {
                    continue;
                }

                UserData.RegisterType(kType);

                DynValue kStatic = UserData.CreateStatic(kType);

                kScript.Globals[kType.Name] = kStatic;

                if (!string.IsNullOrEmpty(kType.Namespace))
                {
                    Table kSpace = kScript.Globals;

                    foreach (string strPart in kType.Namespace.Split('.'))
                    {
                        if (kSpace.Get(strPart).Type != DataType.Table)
                        {
                            kSpace[strPart] = new Table(kScript);
                        }

                        kSpace = kSpace.Get(strPart).Table;
                    }

                    kSpace[kType.Name] = kStatic;
                }
            }
        }
    }

    public static class DelegateFactory
    {
        /// <summary>
        /// A Lua function given where C# takes a LuaFunction or an object arrives as a LuaFunction.
        /// </summary>
        public static void Init()
        {
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function, typeof(LuaFunction), toLuaFunction);
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function, typeof(object), toLuaFunction);
        }

        static private object toLuaFunction(DynValue kValue)
        {
            return new LuaFunction(kValue.Function);
        }
    }
}
