/*
 * Drives a Lua script from a GameObject's lifecycle. Awake loads the inspector-set file through
 * YZLuaManager and looks up Awake, Start, Update, OnEnable, OnDisable and OnDestroy in the
 * returned table. Each Unity callback then calls its Lua counterpart with that table as the first
 * argument. YZLuaManager must already be started, since Awake uses its Lua state. When no file is
 * set or a function is not found, that callback does nothing.
 */
using UnityEngine;
using LitJson;
using LuaInterface;

public class YZLuaPrefab : MonoBehaviour
{
    [SerializeField]
    private string strLuaFile = string.Empty;

    private LuaTable luaObj = null;

    private LuaFunction awake = null;

    private LuaFunction start = null;

    private LuaFunction update = null;

    private LuaFunction onEnable = null;

    private LuaFunction onDisable = null;

    private LuaFunction onDestroy = null;

    void Awake()
    {
        if (!string.IsNullOrEmpty(strLuaFile))
        {
            // The path is passed on as set; bindLuaScript appends .lua when it is missing.
            luaObj = YZLuaManager.getInstance().bindLuaScript(strLuaFile);

            if (luaObj != null)
            {
                awake = luaObj.GetLuaFunction("Awake");
                start = luaObj.GetLuaFunction("Start");
                update = luaObj.GetLuaFunction("Update");
                onEnable = luaObj.GetLuaFunction("OnEnable");
                onDisable = luaObj.GetLuaFunction("OnDisable");
                onDestroy = luaObj.GetLuaFunction("OnDestroy");
            }
        }

        if (awake != null)
        {
            // Only Awake also receives the transform, so the script can reach its own object.
            awake.Call<LuaTable, Transform>(luaObj, transform);
        }
    }

    void Start()
    {
        if (start != null)
        {
            start.Call<LuaTable>(luaObj);
        }
    }

    void Update()
    {
        if (update != null)
        {
            update.Call<LuaTable>(luaObj);
        }
    }

    void OnEnable()
    {
        if (onEnable != null)
        {
            onEnable.Call<LuaTable>(luaObj);
        }
    }

    void OnDisable()
    {
        if (onDisable != null)
        {
            onDisable.Call<LuaTable>(luaObj);
        }
    }

    /// <summary>
    /// Returns the bound table, or null when no script was loaded or after OnDestroy.
    /// </summary>
    public LuaTable getObjTable()
    {
        return luaObj;
    }

    /// <summary>
    /// OnDestroy is called before its own reference is released, then the function references
    /// and the table are released.
    /// </summary>
    void OnDestroy()
    {
        if (onDestroy != null)
        {
            onDestroy.Call<LuaTable>(luaObj);
        }

        if (awake != null)
        {
            awake.Dispose();
            awake = null;
        }

        if (start != null)
        {
            start.Dispose();
            start = null;
        }

        if (update != null)
        {
            update.Dispose();
            update = null;
        }

        if (onEnable != null)
        {
            onEnable.Dispose();
            onEnable = null;
        }

        if (onDisable != null)
        {
            onDisable.Dispose();
            onDisable = null;
        }

        if (onDestroy != null)
        {
            onDestroy.Dispose();
            onDestroy = null;
        }

        if (luaObj != null)
        {
            luaObj.Dispose();
            luaObj = null;
        }
    }
}
