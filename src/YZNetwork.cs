/*
 * Delivers server messages to registered handlers from Unity's Update loop. The inherited socket
 * client raises onRecvData, which queues each message in messageList, or in broadcastList for
 * broadcasts. Update then handles one queued message per frame, command replies first, by calling
 * every Action stored for that command id in mapDelegate. The static helpers go through the
 * _instance set in Awake, so they do nothing or return defaults before Awake and after OnDestroy.
 * Focus changes are also timed to raise background, foreground and relogin events, and the network
 * error widget is shown or hidden on the matching events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using LuaInterface;

// 监听网络管理
public class YZNetwork : AbstractNetCallback {

    /// <summary>
    /// Holds the time focus was lost, in YZTools.GetTimeStamp units, compared against 180 and 5.
    /// Zero means focus has not yet been lost and disables both checks.
    /// </summary>
    private long nStopTime=0;
    private bool bStartDispatch=false;
    private bool bOnBackground=false;
    
    /// <summary>
    /// Maps each command id to a List&lt;Action&lt;JsonData&gt;&gt;; handlers for one id run in the
    /// order they were registered.
    /// </summary>
    private Hashtable mapDelegate = new Hashtable();
    // 消息列表
    private List<Message> messageList = new List<Message>();

    // 广播列表
    private List<Message> broadcastList = new List<Message>();

    private static YZNetwork _instance = null;
    public YZNetwork() {
     }

    // 用户脚本初始化，避免没有调用Awake函数的问题
    [NoToLuaAttribute]
    public void init() {

    }

    /// <summary>
    /// _instance is set here, and OnEnable runs after Awake, so the registrations in OnEnable find
    /// the instance.
    /// </summary>
    void Awake()
    {
        this.initNetWork();
        _instance=GetComponent<YZNetwork>();
        sclient.callback_onRecvData+=onRecvData;
    }

    void OnEnable(){
        // COMM_RECONNECT_DATA is routed to onReconnectCallback, which raises EVENT_RECONNECT_OK for
        // the rest of the game.
        regNetworkCmd(Constant.COMM_RECONNECT_DATA,onReconnectCallback);
        regNetworkCmd(Constant.COMM_HEARTBEAN,heartbeanCallback);
        YZEvent.regEvent<Action>(YZEvent.EVENT_NETWORK_ERROR,showNetworkErrorWidget);
        YZEvent.regEvent<Action>(YZEvent.EVENT_NETWORK_OK,hideNetworkErrorWidget);
        YZEvent.regEvent<Action>(YZEvent.EVENT_RECONNECT_NETWORK,reconnectNetwork);
    }

    void OnDestroy(){
        unregNetworkCmd(Constant.COMM_RECONNECT_DATA,onReconnectCallback);
        unregNetworkCmd(Constant.COMM_HEARTBEAN,heartbeanCallback);
        YZEvent.unregEvent<Action>(YZEvent.EVENT_NETWORK_ERROR,showNetworkErrorWidget);
        YZEvent.unregEvent<Action>(YZEvent.EVENT_NETWORK_OK,hideNetworkErrorWidget);
        YZEvent.unregEvent<Action>(YZEvent.EVENT_RECONNECT_NETWORK,reconnectNetwork);
        sclient.callback_onRecvData-=onRecvData;
        _instance=null;
    }

    // 添加命令响应
    public static void regNetworkCmd(int nCmdID, Action<JsonData> cmdDelegate)
    {
        if (_instance == null)
        {
            YZDebug.LogError("YZNetwork instance is null");
            return;
        }
        List<Action<JsonData>> delegateList = new List<Action<JsonData>>();
        if (_instance.mapDelegate.Contains(nCmdID))
        {       
            delegateList = (List<Action<JsonData>>)_instance.mapDelegate[nCmdID];
        }
        else
        {
            _instance.mapDelegate.Add(nCmdID, delegateList);
        }

        // List.Contains compares delegates by equality, so registering the same handler twice for
        // an id stores it only once.
        if (delegateList.Contains(cmdDelegate))
        {
            return;
        }

        delegateList.Add(cmdDelegate);

    }

    // 去除命令响应
    public static void unregNetworkCmd(int nCmdID, Action<JsonData> cmdDelegate)
    {
        if (_instance == null || !_instance.mapDelegate.Contains(nCmdID))
        {
            return;
        }

        // Passing null removes every handler for the id at once.
        if (cmdDelegate == null)
        {
            _instance.mapDelegate.Remove(nCmdID);
            return;
        }

        List<Action<JsonData>> delegateList = (List<Action<JsonData>>)_instance.mapDelegate[nCmdID];
        delegateList.Remove(cmdDelegate);
    }

    // 发送网络命令
    public static int sendNetworkCmd(int nCmdID, Hashtable data)
    {
        // Returns the socket client's own result for send, or 0 when no instance exists.
        if(_instance != null){
            return _instance.sclient.send(nCmdID,data);
        }
        return 0;
    }

    //监听服务器广播
    [NoToLuaAttribute]
    public static void startListener(bool bStartDispatch){
        if(_instance != null){
            _instance.bStartDispatch=bStartDispatch;
        }
    }


    // 接受网络消息
    [NoToLuaAttribute]
    public void onRecvData(Message msg)
    {
         // Until dispatch is started, every message except the heartbeat is dropped, not queued.
         if (!bStartDispatch)
         {
             if (Constant.COMM_HEARTBEAN != msg.nCmdId)
                 return;
         }
         lock (messageList)
         switch (msg.nCmdId)
         {
             //广播
             case Constant.COMM_BROADCAST:
                 // Broadcasts wait in their own queue so that they never run ahead of
                 // pending command replies.
                 broadcastList.Add(msg);
                 break;
             default:
                 messageList.Add(msg);
                 break;
         }
    }
    // 监听网络消息
    void Update()
    {
        // Both queues are guarded by the lock on messageList. Handlers run while the lock is held,
        // so a message arriving meanwhile waits, and the handled message is removed only after its
        // handlers return.
        lock (messageList)
        if (messageList.Count > 0 )
        {
            Message msg = messageList[0] ;
            handlerNetworkMessage(msg);
            messageList.RemoveAt(0) ;
        }
        else if (broadcastList.Count > 0)
        {
            Message msg = broadcastList[0];
            handlerNetworkMessage(msg);
            broadcastList.RemoveAt(0);
        }
    }


     /// <summary>
     /// getJData is called anew for each handler. An exception from one handler is logged and skips
     /// the remaining handlers for that message, which Update still removes.
     /// </summary>
     void handlerNetworkMessage(Message msg)
     {
         try
         {
             int nCmdID = msg.nCmdId;
             if (mapDelegate.ContainsKey(nCmdID))
             {
                 List<Action<JsonData>> delegateList = (List<Action<JsonData>>)mapDelegate[nCmdID];
                 for (int i = 0; i < delegateList.Count; i++)
                 {
                     Action<JsonData> d = delegateList[i];
                     if (d != null)
                     {
                         d(msg.getJData());
                     }
                 }
             }
         }
         catch (Exception e)
         {
             YZDebug.LogError("handle network message error!" + e.ToString());
         }
     }

     [NoToLuaAttribute]
     public override void netError(){
     }

     //检测离开游戏前的状态
     void OnApplicationFocus(bool bHasFocus)
     {
         if (bHasFocus)
         {
             // Example: stopped at 1000 and refocused at 1200, 200 > 180 pushes EVENT_NEED_RELOGIN
             // and returns with bOnBackground still true. Refocused at 1010, 10 > 5 raises
             // EVENT_ENTER_FOREGROUND.
             long nCurTime = YZTools.GetTimeStamp();
             //离开游戏时间超过3分钟，重启游戏
             if (nStopTime > 0 && nCurTime - nStopTime > 180)
             {
                 YZEvent.pushEvent(YZEvent.EVENT_NEED_RELOGIN); 
                 return;
             }
             bOnBackground = false;
             //离开游戏时间超过5秒，重连服务器
             if(nStopTime > 0 && nCurTime - nStopTime > 5)
             {
                 YZEvent.pushEvent(YZEvent.EVENT_ENTER_FOREGROUND);
             }
         }
         else
         {
             bOnBackground = true;
             nStopTime = YZTools.GetTimeStamp();
             // The time is stamped before EVENT_ENTER_BACKGROUND fires, so listeners already see the
             // new stop time.
             YZEvent.pushEvent(YZEvent.EVENT_ENTER_BACKGROUND);
         }
     }


     [NoToLuaAttribute]
     public static Boolean isOnBackground()
     {
         if (_instance != null)
         {
             return _instance.bOnBackground;
         }
         // With no instance this reports being in the background.
         return true;
     }

     void showNetworkErrorWidget()
     {
         YZDebug.Log("show network error widget!");
         YZWidget.getInstance().showNetworkErrorWidget();
     }

     void hideNetworkErrorWidget()
     {
         YZDebug.Log("hide network error widget!");
         YZWidget.getInstance().hideNetworkErrorWidget();
     }

     void reconnectNetwork()
     {
          // The restart goes through SocketClient.GetInstance() rather than the inherited sclient
          // field.
          SocketClient socketClient=SocketClient.GetInstance();
          socketClient.start();

     }

     void onReconnectCallback(JsonData data)
     {
         YZEvent.pushEvent(YZEvent.EVENT_RECONNECT_OK);
     }

     [NoToLuaAttribute]
     public static Boolean isConnect()
     {
         if (_instance != null)
         {
             return _instance.sclient.isConnect();
         }
         return false;
     }

     void heartbeanCallback(JsonData data)
     {
         if(data==null || data["code"]==null)
            return;
     }
     
}
