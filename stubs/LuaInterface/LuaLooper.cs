// Stand-in for ToLua: LuaLooper, LuaCoroutine, LuaResLoader and NoToLuaAttribute.
using System;
using UnityEngine;

namespace LuaInterface
{
    /// <summary>
    /// ToLua's per-frame driver of Lua update events; the game's scripts register none.
    /// </summary>
    public class LuaLooper : MonoBehaviour
    {
        public LuaState luaState = null;

        public void Destroy()
        {
            luaState = null;
        }
    }

    public static class LuaCoroutine
    {
        public static void Register(LuaState kState, MonoBehaviour kBehaviour)
        {
            // ToLua lets scripts start coroutines on the behaviour; the game's scripts start none.
        }
    }

    /// <summary>
    /// Where the scripts are found: the Lua folder that extraction fills under the run path.
    /// </summary>
    public class LuaResLoader : IDisposable
    {
        public static string getLuaDir()
        {
            return Application.persistentDataPath + "/assets/Lua/";
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Marks members ToLua's binder leaves out.
    /// </summary>
    public class NoToLuaAttribute : Attribute
    {
    }
}
