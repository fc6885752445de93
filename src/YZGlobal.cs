/*
 * The static constructor builds one persistent "_Global" GameObject on first use of YZGlobal,
 * carrying YZGlobal and the event, network, audio, push and Lua managers. init clears the stored
 * user ID and initializes the event, network, audio and push managers, leaving the Lua manager to
 * YZLuaManager.startLuaManager.
 */
using UnityEngine;

public class YZGlobal : MonoBehaviour
{
    public static YZGlobal instance = null;

    static private YZNetwork networkMgr = null;

    static private YZEvent eventMgr = null;

    static private YZAudio audioMgr = null;

    static private YZPush pushMgr = null;

    static private YZLuaManager luaManager = null;

    /// <summary>
    /// AddComponent runs each component's Awake at once, so YZEvent and YZLuaManager have their
    /// static instances set before this constructor returns.
    /// </summary>
    static YZGlobal()
    {
        GameObject obj = new GameObject();

        obj.name = "_Global";

        instance = obj.AddComponent<YZGlobal>();

        eventMgr = obj.AddComponent<YZEvent>();

        networkMgr = obj.AddComponent<YZNetwork>();

        audioMgr = obj.AddComponent<YZAudio>();

        pushMgr = obj.AddComponent<YZPush>();

        luaManager = obj.AddComponent<YZLuaManager>();

        GameObject.DontDestroyOnLoad(obj);
    }

	public void init()
	{
        YZSingleton<YZUserInfo>.getInstance().clearUID();

        eventMgr.init();

        networkMgr.init();

        audioMgr.init();

        pushMgr.init();
	}

    void OnDestroy()
    {
        SocketClient.GetInstance().stop();
    }
}
