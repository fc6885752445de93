/*
 * Owns the program's Lua state. startLuaManager initializes it once on the single instance, and
 * bindLuaScript runs a Lua file and returns the table it yields. OnDestroy unregisters the event
 * handler and disposes the loader, looper and state. Scripts can be loaded only after init has
 * run, since lua is null until then.
 */
using UnityEngine;
using System;
using LuaInterface;

public class YZLuaManager : MonoBehaviour
{
    private LuaState lua = null;

    private LuaResLoader resLoad = null;

    private LuaLooper looper = null;

    private bool bInit = false;

    static private YZLuaManager _instance = null;

    static public YZLuaManager getInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this.transform.GetComponent<YZLuaManager>();
    }

    static public void startLuaManager()
    {
        if (_instance != null)
        {
            _instance.init();
        }
    }

    void init()
    {
        if (bInit)
        {
            return;
        }

        resLoad = new LuaResLoader();

        lua = new LuaState();

        lua.Start();

        // Bindings and delegate setup come before the two Require calls, so those scripts load
        // into a state that already exposes the C# types.
        LuaBinder.Bind(lua);

        DelegateFactory.Init();

        looper = this.gameObject.AddComponent<LuaLooper>();

        looper.luaState = lua;

        LuaCoroutine.Register(lua, this);

        lua.Require("function");

        lua.Require("NetData");

        // Registered as Action<object, float>, so only a push typed as pushEvent<object, float>
        // reaches it; the object-typed overloads would fail the cast.
        YZEvent.regEvent<Action<object, float>>(YZEvent.EVENT_DESTORY_OBJECT, destroyLuaObject);

        bInit = true;
    }

    public LuaTable bindLuaScript(string strLuaFile)
    {
        if (string.IsNullOrEmpty(strLuaFile))
        {
            return null;
        }

        // Adds the extension when it is missing, so "ui/login" becomes "ui/login.lua".
        if (!strLuaFile.EndsWith(".lua"))
        {
            strLuaFile = strLuaFile + ".lua";
        }

        LuaTable luaObj = lua.DoFile<LuaTable>(strLuaFile);
		
        return luaObj;
    }

    void OnDestroy()
    {
        YZEvent.unregEvent<Action<object, float>>(YZEvent.EVENT_DESTORY_OBJECT, destroyLuaObject);

        if (resLoad != null)
        {
            resLoad.Dispose();

            resLoad = null;
        }

        if (looper != null)
        {
            looper.Destroy();
        }

        if (lua != null)
        {
            lua.CheckTop();

            lua.Dispose();

            lua = null;
        }
    }

    void destroyLuaObject(object obj, float fTime)
    {
        GameObject.Destroy((UnityEngine.Object)obj, fTime);
    }
}
