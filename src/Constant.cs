/*
 * Holds numeric message codes and server connection settings, and lets subclasses hand each
 * received Message to whatever handlers are subscribed to callback_onRecvData.
 */
using UnityEngine;

public class Constant
{
	public const int COMM_HEARTBEAN			    = 20000;
	public const int COMM_SHARE_RESULT 			= 10102;
	public const int COMM_SHARE_SUCCEED			= 10103;
	public const int COMM_RECONNECT_DATA        = 999;
	public const int COMM_GET_USER_DATA         = 1000;       // 远程请求执行用户数据
	public const int COMM_BROADCAST    			= 101;      // 广播
	public const int COMM_CREATE_RECHARGE_ORDER	= 1003;
	public const int COMM_INIT_USER_DATA 		= 5201;
	
	public static string SERVER_IP;
	public static string SERVER_IPADDRESS;
 
	public static string SERVER_DOMAIN = "game-server.example";
	protected static int SERVER_PORT = 20177;

    public event NETWORK_DATA_DELEGATE callback_onRecvData;
    //---------------------------------------------------------------------------------------------------
    protected void handleCallback(Message msg)
    {
        // An event with no subscribers is null, so this check keeps a message arriving before any
        // subscription from throwing.
        if (callback_onRecvData != null)
            callback_onRecvData(msg);
    }
}
