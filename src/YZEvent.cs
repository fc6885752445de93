/*
 * Delivers integer-keyed events to registered handlers, one queued event per frame, from inside
 * this component's Update. regEvent and unregEvent edit a per-instance table that maps each event
 * ID to a list of handlers. Each handler is either a LuaFunction or a C# delegate. Every pushEvent
 * overload wraps its ID and arguments in a closure and appends it, under a lock, to a static
 * queue. The closure looks up the handler list only when Update runs it, so a handler registered
 * after the push but before delivery still receives the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

public class YZEvent : MonoBehaviour
{
    /// <summary>
    /// IDs are a range base plus an offset: system events are 101 to 118, user events 201 to 207,
    /// and the Lua event is 2000. System offsets must stay below 100 so they do not collide with
    /// user IDs.
    /// </summary>
    public const int EVENT_SYSTEM_BASE              = 100;

    public const int EVENT_USER_BASE                = 200;

    public const int TIPS_STATE_BASE                = 1000;

    public const int EVENT_LUA_BASE                 = 2000;

    public const int EVENT_ENTER_BACKGROUND         = EVENT_SYSTEM_BASE + 1;

    public const int EVENT_ENTER_FOREGROUND         = EVENT_SYSTEM_BASE + 2;

    public const int EVENT_NETWORK_ERROR            = EVENT_SYSTEM_BASE + 3;

    public const int EVENT_NETWORK_OK               = EVENT_SYSTEM_BASE + 4;

    public const int EVENT_RECONNECT_OK             = EVENT_SYSTEM_BASE + 5;

    public const int EVENT_CHECK_DOMAIN_SUCCESS     = EVENT_SYSTEM_BASE + 6;

    public const int EVENT_CHECK_DOMAIN_FAILED      = EVENT_SYSTEM_BASE + 7;

    public const int EVENT_SERVER_BEEN_CLOSED       = EVENT_SYSTEM_BASE + 8;

    public const int EVENT_CONNECT_CLIENT_SOCKET_SUCCESS= EVENT_SYSTEM_BASE + 9;

    public const int EVENT_CONNECT_CLIENT_SOCKET_FAILED = EVENT_SYSTEM_BASE + 10;

    public const int EVENT_RECONNECT_NETWORK        = EVENT_SYSTEM_BASE + 11;

    public const int EVENT_NEED_RELOGIN             = EVENT_SYSTEM_BASE + 12;

    /// <summary>
    /// 解压游戏文件进度更新
    /// </summary>
    public const int EVENT_UPDATE_EXTRACT_PROGRESS  = EVENT_SYSTEM_BASE + 13;
    
    /// <summary>
    /// 游戏升级更新进度
    /// </summary>
    public const int EVENT_UPDATE_UPGRADE_PROGRESS  = EVENT_SYSTEM_BASE + 14;

    /// <summary>
    /// 窗口提示超时
    /// </summary>
    public const int EVENT_UPGRADE_TIMEOUT          = EVENT_SYSTEM_BASE + 15;
    
    /// <summary>
    /// 应用主动触发取消强制升级
    /// </summary>
    public const int EVENT_NO_NEED_FORCE_UPGRADE    = EVENT_SYSTEM_BASE + 16;

    /// <summary>
    /// 通知登陆窗口显示
    /// </summary>
    public const int EVENT_SHOW_LOGIN_UI            = EVENT_SYSTEM_BASE + 17;

    /// <summary>
    /// 提示登陆成功
    /// </summary>
    public const int EVENT_LOGIN_SUCCESS            = EVENT_SYSTEM_BASE + 18;

    public const int EVENT_NAME_CHANGE              = EVENT_USER_BASE + 1;

    public const int EVENT_SEX_CHANGE               = EVENT_USER_BASE + 2;

    public const int EVENT_ICON_CHANGE              = EVENT_USER_BASE + 3;

    public const int EVENT_VIP_CHANGE               = EVENT_USER_BASE + 4;

    public const int EVENT_CRYSTAL_CHANGE           = EVENT_USER_BASE + 5;

    public const int EVENT_SCORE_CHANGE             = EVENT_USER_BASE + 6;

    public const int EVENT_GOLD_CHANGE              = EVENT_USER_BASE + 7;

    public const int EVENT_DESTORY_OBJECT           = EVENT_LUA_BASE  + 0;
    
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Every static method reaches the handler table through
    /// it and does nothing while it is null.
    /// </summary>
    static private YZEvent _instance = null;

    /// <summary>
    /// Static, so pending closures outlive any single instance. The lock on it orders pushes
    /// against the drain in Update.
    /// </summary>
    static private List<Action> eventList = new List<Action>();

    /// <summary>
    /// Maps an event ID to a List&lt;object&gt; of handlers. An entry stays, possibly empty, until
    /// unregEvent is called with a null handler.
    /// </summary>
    private Hashtable mapDelegate = new Hashtable();

	public void init()
	{
	}

    static private YZEvent getInstance()
    {
        return _instance;
    }

	void Awake() 
	{
        _instance = this.transform.GetComponent<YZEvent>();
        // Clearing the queue here also drops anything pushed before this component woke.
        mapDelegate.Clear();
        lock (eventList)
        eventList.Clear();
	}

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Adds a handler for an ID and creates the list on first use. A handler already in the list is
    /// not added twice; equality is by Equals, so a delegate to the same method and target counts
    /// as a duplicate. A null handler or a missing instance is ignored.
    /// </summary>
    static public void regEvent( int nEventID,  object eventDelegate)
    {
        YZEvent event1 = getInstance();

        if (event1 == null || eventDelegate == null)
        {
            return;
        }

        // This fresh list is kept only when the ID is new. Otherwise it is replaced by the stored
        // one, so the Add below edits the list held in the table.
        List<object> list = new List<object>();

        if (event1.mapDelegate.Contains(nEventID))
        {
            list = (List<object>)event1.mapDelegate[nEventID];
        }
        else
        {
            event1.mapDelegate.Add(nEventID, list);
        }

        if (list.Contains(eventDelegate))
        {
            return;
        }

        list.Add(eventDelegate);
    }

    /// <summary>
    /// The generic form lets C# pass a typed delegate without casting. NoToLuaAttribute keeps it
    /// out of the Lua bindings, so Lua uses the object overload.
    /// </summary>
    [NoToLuaAttribute]
    static public void regEvent<T>(int nEventID, T eventDelegate)
    {
        regEvent(nEventID, (object)eventDelegate);
    }

    static public void unregEvent(int nEventID, object eventDelegate)
    {
        YZEvent event1 = getInstance();

        if (event1 == null || !event1.mapDelegate.Contains(nEventID)) 
        {
            return;
        }

        // A null handler removes the whole entry for the ID, dropping every handler at once. A
        // non-null handler that was never added leaves the list unchanged.
        if (eventDelegate == null) 
        {
            event1.mapDelegate.Remove(nEventID);
            return;
        }

        List<object> list = (List<object>)event1.mapDelegate[nEventID];

        list.Remove(eventDelegate);
    }

    [NoToLuaAttribute]
    static public void unregEvent<T>(int nEventID, T eventDelegate)
    {
        unregEvent(nEventID, (object)eventDelegate);
    }

    /// <summary>
    /// Queues a no-argument event. At delivery each non-Lua handler is cast to Action, so a handler
    /// registered with another delegate type throws InvalidCastException there.
    /// </summary>
    static public void pushEvent(int nEventID)
    {
        lock (eventList)
        eventList.Add(()=>
        {
            YZEvent event1 = YZEvent.getInstance();

            if (event1 == null || !event1.mapDelegate.Contains(nEventID))
            {
                return;
            }

            List<object> list = (List<object>)event1.mapDelegate[nEventID];
            
            // Iterates the live list. A handler that registers or unregisters for this same ID
            // during delivery changes the list mid-enumeration, and the loop throws.
            foreach (object delegateObj in list)
            {
                if (delegateObj != null) 
                {
                    if (delegateObj is LuaFunction)
                    {
                        LuaFunction func = (LuaFunction)delegateObj;
                        func.Call();
                    }
                    else
                    {
                        Action action = (Action)delegateObj;
                        action();
                    }
                }
            }
        });
    }

    /// <summary>
    /// Object-typed overload for Lua that forwards with T as object. A C# handler for an event
    /// pushed this way must be an Action&lt;object&gt;; an Action&lt;string&gt;, for example, fails
    /// the cast.
    /// </summary>
    static public void pushEvent(int nEventID, object obj)
    {
        pushEvent<object>(nEventID, obj);
    }

    [NoToLuaAttribute]
    static public void pushEvent<T>(int nEventID, T obj)
    {
        lock (eventList)
        eventList.Add(()=>
        {
            YZEvent event1 = YZEvent.getInstance();

            if (event1 == null || !event1.mapDelegate.Contains(nEventID))
            {
                return;
            }

            List<object> list = (List<object>)event1.mapDelegate[nEventID];

            foreach (object delegateObj in list)
            {
                if (delegateObj != null)
                {
                    if (delegateObj is LuaFunction)
                    {
                        LuaFunction func = (LuaFunction)delegateObj;
                        func.Call<T>(obj);
                    }
                    else
                    {
                        // The type arguments come from the push site, not from the handler.
                        // pushEvent<int>(id, 5) needs an Action<int>, while the same value pushed
                        // through the object overload needs an Action<object>.
                        Action<T> action = (Action<T>)delegateObj;
                        action(obj);
                    }
                }
            }
        });
    }

    static public void pushEvent(int nEventID, object obj1, object obj2)
    {
        pushEvent<object,object>(nEventID, obj1, obj2);
    }

    [NoToLuaAttribute]
    static public void pushEvent<T1,T2>(int nEventID, T1 obj1, T2 obj2)
    {
        lock (eventList)
        eventList.Add(()=>
        {
            YZEvent event1 = YZEvent.getInstance();

            if (event1 == null || !event1.mapDelegate.Contains(nEventID))
            {
                return;
            }

            List<object> list = (List<object>)event1.mapDelegate[nEventID];

            foreach (object delegateObj in list)
            {
                if (delegateObj != null)
                {
                    if (delegateObj is LuaFunction)
                    {
                        LuaFunction func = (LuaFunction)delegateObj;
                        func.Call<T1, T2>(obj1, obj2);
                    }
                    else
                    {
                        Action<T1, T2> action = (Action<T1, T2>)delegateObj;
                        action(obj1, obj2);
                    }
                }
            }
        });
    }
    
    static public void pushEvent(int nEventID, object obj1, object obj2, object obj3)
    {
        pushEvent<object,object,object>(nEventID, obj1, obj2, obj3);
    }

    [NoToLuaAttribute]
    static public void pushEvent<T1,T2,T3>(int nEventID, T1 obj1, T2 obj2, T3 obj3)
    {
        lock (eventList)
        eventList.Add(()=>
        {
            YZEvent event1 = YZEvent.getInstance();

            if (event1 == null || !event1.mapDelegate.Contains(nEventID))
            {
                return;
            }

            List<object> list = (List<object>)event1.mapDelegate[nEventID];

            foreach (object delegateObj in list)
            {
                if (delegateObj != null)
                {
                    if (delegateObj is LuaFunction)
                    {
                        LuaFunction func = (LuaFunction)delegateObj;
                        func.Call<T1, T2, T3>(obj1, obj2, obj3);
                    }
                    else
                    {
                        Action<T1, T2, T3> action = (Action<T1, T2, T3>)delegateObj;
                        action(obj1, obj2, obj3);
                    }
                }
            }
        });
    }

	/// <summary>
	/// Runs at most one queued event per frame, oldest first, so three pushes in one frame are
	/// delivered over the next three frames. The lock stays held while the handler runs: a push
	/// from the same thread re-enters the lock and succeeds, but a push from another thread waits
	/// until the handler returns.
	/// </summary>
	void Update()
    {
        lock (eventList)
        if (eventList.Count > 0)
        {
            Action action = eventList[0];

            // The entry is removed before running, so a handler that throws loses only its own
            // event.
            eventList.RemoveAt(0);

            if (action != null)
            {
                action();
            }
        }
	}
}
