/*
 * Binds a Lua script like YZLuaPrefab, forwarding the same Unity lifecycle callbacks with the
 * script's table as the first argument, and adds show for building a tabbed view. show calls the
 * script's OnShow with nParam, then passes three JsonData values built from the inspector fields
 * to OnCreateWidget. The first holds the item, left and right names under keys "1" to "3"; the
 * other two are the tab and prefab name arrays. Each map is turned into JSON text by
 * YZTools.mapToJson, and Lua receives the parsed result.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections;
using LuaInterface;

public class YZLuaSwitchPrefab : MonoBehaviour
{
    [SerializeField]
    private string strLuaFile = string.Empty;

    [SerializeField]
    private string[] strTabName = new string[0];

    [SerializeField]
    private string[] strPrefabName = new string[0];

    [SerializeField]
    private string strItemName;

    [SerializeField]
    private string strLeftName;

    [SerializeField]
    private string strRightName;

    private LuaTable luaObj = null;

    private LuaFunction awake = null;

    private LuaFunction start = null;

    private LuaFunction update = null;

    private LuaFunction onEnable = null;

    private LuaFunction onDisable = null;

    private LuaFunction onDestroy = null;

    private LuaFunction onCreateWidget = null;

    void Awake()
    {
        if (!string.IsNullOrEmpty(strLuaFile))
        {
            luaObj = YZLuaManager.getInstance().bindLuaScript(strLuaFile);

            if (luaObj != null)
            {
                awake = luaObj.GetLuaFunction("Awake");
                start = luaObj.GetLuaFunction("Start");
                update = luaObj.GetLuaFunction("Update");
                onEnable = luaObj.GetLuaFunction("OnEnable");
                onDisable = luaObj.GetLuaFunction("OnDisable");
                onDestroy = luaObj.GetLuaFunction("OnDestroy");
                onCreateWidget = luaObj.GetLuaFunction("OnCreateWidget");
            }
        }

        if (awake != null)
        {
            awake.Call<LuaTable, Transform>(luaObj, transform);
        }
    }

    /// <summary>
    /// Needs a bound table: with no Lua file set, luaObj is null and the first line throws
    /// NullReferenceException.
    /// </summary>
    public void show(int nParam)
    {
        // OnShow is looked up on each call and disposed right after, unlike the functions cached
        // in Awake.
        LuaFunction onShow = luaObj.GetLuaFunction("OnShow");
        if (onShow != null)
        {
            onShow.Call<LuaTable, int>(luaObj, nParam);
            onShow.Dispose();
            YZDebug.Log("nParam="+nParam.ToString());
        }

        if (onCreateWidget != null)
        {
            Hashtable obj = new Hashtable();
            // The string keys "1" to "3" match 1-based Lua indexing. Null names are still added as
            // values.
            obj.Add("1", strItemName);
            obj.Add("2", strLeftName);
            obj.Add("3", strRightName);
            onCreateWidget.Call<LuaTable, JsonData, JsonData, JsonData>(luaObj, mapToJsonData(obj), arrayToJson(strTabName), arrayToJson(strPrefabName));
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
    /// The script's OnDestroy runs first, while the table and functions are still valid; disposal
    /// follows.
    /// </summary>
    void OnDestroy()
    {
        if (onDestroy != null)
        {
            onDestroy.Call<LuaTable>(luaObj);
        }

        if (onCreateWidget != null)
        {
            onCreateWidget.Dispose();
            onCreateWidget = null;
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

    /// <summary>
    /// Builds a 1-based map plus a length entry: {"a", "b"} gives 1 to "a", 2 to "b" and length 2.
    /// An empty array still yields a one-entry map with length 0.
    /// </summary>
    private JsonData arrayToJson(string[] array)
    {
        Hashtable obj = new Hashtable();

        for (int i = 0; i < array.Length; ++i)
        {
            obj.Add(i + 1, array[i]);
        }

        obj.Add("length", array.Length);

        return mapToJsonData(obj);
    }

    private JsonData mapToJsonData(Hashtable data)
    {
        // A null or empty map becomes JsonData holding an empty string, through LitJson's implicit
        // string conversion, rather than an empty object.
        if (data == null || data.Count <= 0)
        {
            return string.Empty;
        }

        // The same JSON text as YZTools.mapToJson builds, read back as JsonData.
        return JsonMapper.ToObject(YZTools.mapToJson(data));
    }
}
