// Stand-in for ToLua: LuaState, the Lua state, run here by MoonSharp.
using System;
using System.Reflection;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;
using UnityEngine;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        internal Script kScript = null;

        private string strLuaDir = string.Empty;

        static LuaState()
        {
            // MoonSharp takes any UnityEngine.* type for the real engine and then looks for the
            // engine's script assets; the scripts here are plain files, so it is told otherwise.
            Type kType = typeof(PlatformAutoDetector);
            kType.GetMethod("AutoDetectPlatformFlags", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            kType.GetProperty("IsRunningOnUnity").SetValue(null, false, null);
        }

        public LuaState()
        {
            // Values going to Lua: a LuaTable as its table, a LuaFunction as its function.
            Script.GlobalOptions.CustomConverters.SetClrToScriptCustomConversion<LuaTable>(t => DynValue.NewTable(t.kTable));
            Script.GlobalOptions.CustomConverters.SetClrToScriptCustomConversion<LuaFunction>(f => DynValue.NewClosure(f.kClosure));

            kScript = new Script();
            kScript.Options.DebugPrint = s => Debug.Log(s);
        }

        /// <summary>
        /// Scripts, and Lua's own require, are looked up in the Lua folder that extraction fills.
        /// </summary>
        public void Start()
        {
            strLuaDir = LuaResLoader.getLuaDir();

            FileSystemScriptLoader kLoader = new FileSystemScriptLoader();
            kLoader.ModulePaths = new string[] { strLuaDir + "?.lua" };
            kLoader.IgnoreLuaPathGlobal = true;
            kScript.Options.ScriptLoader = kLoader;
        }

        /// <summary>
        /// Runs NAME.lua once, as Lua's require does: e.g. "function" runs function.lua.
        /// </summary>
        public void Require(string strName)
        {
            call(kScript.Globals.Get("require"), DynValue.NewString(strName));
        }

        /// <summary>
        /// Runs a file of the Lua folder and gives its first result, or default(T).
        /// </summary>
        public T DoFile<T>(string strFile)
        {
            DynValue kValue;

            try
            {
                kValue = kScript.DoFile(strLuaDir + strFile);
            }
            catch (InterpreterException e)
            {
                throw new Exception(e.DecoratedMessage ?? e.Message, e);
            }

            if (kValue.Type == DataType.Tuple)
            {
                kValue = kValue.Tuple.Length > 0 ? kValue.Tuple[0] : DynValue.Nil;
            }

            object obj = toObject(kValue);

            return obj is T ? (T)obj : default(T);
        }

        public void CheckTop()
        {
            // ToLua checks its stack is balanced here; MoonSharp keeps no stack between calls.
        }

        public void Dispose()
        {
            kScript = null;
        }

        static internal object toObject(DynValue kValue)
        {
            if (kValue.Type == DataType.Table)
            {
                return new LuaTable(kValue.Table);
            }

            if (kValue.Type == DataType.Function)
            {
                return new LuaFunction(kValue.Function);
            }

            return kValue.ToObject();
        }

        /// <summary>
        /// Calls a Lua function, turning a script error into an exception that tells where it was.
        /// </summary>
        static internal DynValue call(DynValue kFunc, params DynValue[] args)
        {
            try
            {
                return kFunc.Function.Call(args);
            }
            catch (InterpreterException e)
            {
                throw new Exception(e.DecoratedMessage ?? e.Message, e);
            }
        }
    }
}
