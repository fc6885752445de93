/*
 * Bridges the game and native platform code. SDKData wraps a message type and a Hashtable, turned
 * into a JSON string by YZTools.mapToJson, in one JSON envelope, and callSDKFunction hands that
 * envelope to a single Android static method. Most YZSdkScript statics open an AndroidJavaClass,
 * call a named static method on it and dispose it. They then pass the same request to an iOS
 * native function through YZTools.iosExecute. The public instance methods each take one string,
 * log it, and turn it into events, user-info updates or network commands. getDataEx derives the
 * extra integer that pay sends with an order.
 */
using System;
using System.Collections;
using System.Timers;
using System.Runtime.InteropServices;
using LitJson;
using LuaInterface;
using UnityEngine;

//与SDK交互的数据类
public class SDKData
{
    /// <summary>
    /// The enum is stored as its integer value and the data as an already-serialized string.
    /// msgContent therefore ends up as a quoted JSON string inside the outer JSON, not as a nested
    /// object.
    /// </summary>
    public SDKData(SDKDataType kType, Hashtable data)
    {
        msgType = (int)kType;
        msgContent = YZTools.mapToJson(data);
    }

    public int msgType { get; set; }
    public String msgContent { get; set; }

    /// <summary>
    /// JsonMapper serializes the two public properties, so the result has exactly the fields
    /// msgType and msgContent.
    /// </summary>
    public String getJsonData()
    {
        return JsonMapper.ToJson(this);
    }
}

 //此脚本放在SDK_GameObject
 public class YZSdkScript : MonoBehaviour
 {
     /// <summary>
     /// The "__Internal" imports bind to native functions linked into the app binary itself. Each
     /// one below is only reached from inside a YZTools.iosExecute action.
     /// </summary>
     [DllImport("__Internal")]
     private static extern void _unityLog(string logText);
     [DllImport("__Internal")]
     private static extern void _doLogin(bool bSWitchAccount,string strDomain);
     [DllImport("__Internal")]
     private static extern void _pay(string strUID, string strOrderID, string strAmount, string strGoodsID);
     [DllImport("__Internal")]
     private static extern void _accountManager();
     [DllImport("__Internal")]
     private static extern void _uploadHeadIcon();
     [DllImport("__Internal")]
     private static extern void _onFinish();
     [DllImport("__Internal")]
     private static extern void _closeLoginDialog();
     [DllImport("__Internal")]
     private static extern void _shareContent(string shareType, string shareImage, string shareText);
     [DllImport("__Internal")]
     private static extern void _shareContentWithExData(string shareType, string shareImage, string shareText, string strUID, string strKey, string strDataEx);
 
     //调用sdk
     //SDKDataType kType-类型值
     //Hashtable data-数据
     
     static String strAndroidClassName = "com.syvalio.game.unity.sdk.call.CallAndroidHelper";       //与安卓交互的主类
     /// <summary>
     /// This name and strAndroidClassName are read only by callSDKFunction. The other requests name
     /// their Android class and method inline.
     /// </summary>
     static String strFunctionName = "messageBridge";      //与安卓交互的方法名

     /// <summary>
     /// Unlike the other requests, this path has no iOS branch. The whole message goes as one JSON
     /// string to the Android bridge method.
     /// </summary>
     public static void callSDKFunction(SDKDataType kType, Hashtable data)
     {    
         SDKData sdkData = new SDKData(kType, data);
         String strJsonData = sdkData.getJsonData();
         YZDebug.Log("调用SDK-->" + strJsonData);
         // A fresh AndroidJavaClass is made for each call and disposed right after it, so no Java
         // reference outlives the call.
         AndroidJavaClass jc = new AndroidJavaClass(strAndroidClassName);
         jc.CallStatic(strFunctionName, strJsonData);    
         jc.Dispose();
     }     

     //接受sdk返回数据
     public void receiveSDKData(String strJsonData)
     {
         YZDebug.Log("接收到SDK数据-->" + strJsonData);
         // The reply is parsed into a JsonData tree and handed whole to the user-info singleton.
         // Its shape is not checked here, and LitJson throws on text that is not valid JSON.
         YZSingleton<YZUserInfo>.getInstance().setBaseInfo(JsonMapper.ToObject(strJsonData));
     }

     public void init()
     {

     }

     // Use this for initialization
     void Start()
     {
         // Selects quality level index 3 of the project's list. The true argument applies
         // expensive changes such as anti-aliasing at once instead of deferring them.
         QualitySettings.SetQualityLevel(3, true);	                  	
     }


     /// <summary>
     /// [NoToLuaAttribute] keeps a member out of the generated Lua bindings. The text goes to the
     /// Android log call directly and to the iOS log only through iosExecute.
     /// </summary>
     [NoToLuaAttribute]
     public static void androidOrIosOutputLog(string logText){
            AndroidJavaClass jc = new AndroidJavaClass("com.syvalio.game.unity.sdk.call.CallbackCenter");
            jc.CallStatic("unityLog", logText); 
            jc.Dispose();
            
            YZTools.iosExecute (delegate() {
             _unityLog(logText);
            });
     }

    [NoToLuaAttribute]
     public static void login(Camera camera)
     {
         YZDebug.Log("call login()");
         // login and relogin differ only in this flag. Android also receives the camera's name and
         // the server domain, while the iOS call gets the flag and domain but no camera name.
         bool bSwitchAccount = false;
         AndroidJavaClass jc = new AndroidJavaClass("com.syvalio.game.unity.sdk.call.CallbackCenter");
         jc.CallStatic("startLogin", camera.name, bSwitchAccount, Constant.SERVER_DOMAIN);
         jc.Dispose();
         YZTools.iosExecute (delegate() {
             _doLogin(bSwitchAccount,Constant.SERVER_DOMAIN);
         });
     }

    [NoToLuaAttribute]
     public static void relogin(Camera camera)
     {
         YZDebug.Log("call relogin()");
         bool bSwitchAccount = true;
         AndroidJavaClass jc = new AndroidJavaClass("com.syvalio.game.unity.sdk.call.CallbackCenter");
         jc.CallStatic("startLogin", camera.name, bSwitchAccount, Constant.SERVER_DOMAIN);
         jc.Dispose();
         YZTools.iosExecute (delegate() {             
             _doLogin(bSwitchAccount,Constant.SERVER_DOMAIN);
         });
     }


     //创建充值订单
     public static void createRechargeOrder(int nNature,int nAmount,RechargeMode kMode,int PayType){
         // Only the order record is built here. "side" is sent as a string, while amount, nature
         // and golded stay integers.
         Hashtable data = new Hashtable();
         
         data.Add("amount", nAmount); //订单金额
         data.Add("nature", nNature); //次数
         data.Add("golded", (int)kMode); //1:VIP会员0普通用户
     	 data.Add("side",""+PayType); //充值方式（0：支持宝 1:银联支付，2：微信支付 3：其他支付...）

         // Hashtable.Add throws on a duplicate key, so this relies on only one of the three
         // platform helpers running its action.
         YZTools.androidExecute(() => data.Add("os", "android")); // 订单给后台同步SDK
         YZTools.iosExecute(() => data.Add("os", "ios")); // 订单给后台同步SDK

         YZTools.pcExecute(() => data.Add("os", "pc")); // 订单给后台同步SDK

         // The order goes to the server as COMM_CREATE_RECHARGE_ORDER; payment itself starts later
         // through pay().
         YZNetwork.sendNetworkCmd (Constant.COMM_CREATE_RECHARGE_ORDER, data);
     }

    [NoToLuaAttribute]
     public static void pay(Camera camera, string strUID, string strOrderID, int nAmount, int nNature, int nGolded)
     {
         YZDebug.Log("call pay()");
         // The extra value is derived from amount and tier. For example, amount 30 with golded 0
         // gives 4, so "30" and "4" go to the native side as strings.
         int nDataEx = getDataEx(nAmount, nNature, nGolded);

         AndroidJavaClass jc = new AndroidJavaClass("com.syvalio.game.unity.sdk.call.CallbackCenter");
         // Android gets the camera name first, then uid, order id, amount and the derived value.
         // iOS gets the same four strings in the same order.
         jc.CallStatic("startPay", camera.name, strUID, strOrderID, nAmount.ToString(), nDataEx.ToString());
         jc.Dispose();
         YZTools.iosExecute (delegate() {
             _pay(strUID,strOrderID, nAmount.ToString(),nDataEx.ToString());
         });
     }

    [NoToLuaAttribute]
     public static void accountManager(Camera camera)
     {
         YZDebug.Log("call accountManager()");
         AndroidJavaClass jc = new AndroidJavaClass("com.syvalio.game.unity.sdk.call.CallbackCenter");
         jc.CallStatic("startShowInfo", camera.name);
         jc.Dispose();

         YZTools.iosExecute (delegate() {
             _accountManager();
         });
     }
    [NoToLuaAttribute]
     public static void uploadHeadIcon(Camera camera)
     {
         YZDebug.Log("call uploadHeadIcon()");
         AndroidJavaClass jc = new AndroidJavaClass("com.syvalio.game.unity.sdk.call.CallbackCenter");
         jc.CallStatic("startEditHead", "Camera");
         jc.Dispose();                
         
         YZTools.iosExecute (delegate() {
             _uploadHeadIcon();
         });
     }

     [NoToLuaAttribute]  
     public static void onFinish()
     {
         AndroidJavaClass jc = new AndroidJavaClass("com.syvalio.game.unity.sdk.call.CallbackCenter");
         jc.CallStatic("onFinish");
         jc.Dispose();         
         // The Android call is made directly, iOS is notified through iosExecute, and on PC the
         // application quits instead.
         YZTools.iosExecute( ()=>_onFinish() );

         YZTools.pcExecute(()=>Application.Quit());
     }
     
     [NoToLuaAttribute]
    public static void closeLoginDialog()
     {
         AndroidJavaClass jc = new AndroidJavaClass("com.syvalio.game.unity.sdk.call.CallbackCenter");
         jc.CallStatic("closeLoginDialog");
         jc.Dispose();         

         YZTools.iosExecute(() => _closeLoginDialog());
     }     

	/// <summary>
	/// The three share strings are forwarded unchanged and in the same order to both native sides.
	/// </summary>
	public static void shareContent(String shareType, String shareImage, String shareText)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.syvalio.game.unity.sdk.call.CallbackCenter");
		jc.CallStatic("shareContent", shareType, shareImage, shareText);
		jc.Dispose();  
        
        YZTools.iosExecute(()=>_shareContent(shareType, shareImage, shareText));

	}

     /// <summary>
     /// Same as shareContent, with uid, key and the extra data string appended in the same order on
     /// both sides.
     /// </summary>
     public static void shareContentWithExData(String shareType, String shareImage, String shareText, String strUID, String strKey, String strDataEx)
     {
         AndroidJavaClass jc = new AndroidJavaClass("com.syvalio.game.unity.sdk.call.CallbackCenter");
         jc.CallStatic("shareContentWithExData", shareType, shareImage, shareText, strUID, strKey, strDataEx);
         jc.Dispose();  

        YZTools.iosExecute(()=>_shareContentWithExData(shareType, shareImage, shareText, strUID, strKey, strDataEx));
     }
     
    [NoToLuaAttribute]
     public void loginSuccess(String param)
     {
         YZDebug.Log("login success -->" + param);
         // The raw parameter string is passed on with EVENT_LOGIN_SUCCESS for listeners to
         // interpret; it is not parsed here.
         YZEvent.pushEvent(YZEvent.EVENT_LOGIN_SUCCESS,param);
     }

     //检测到更新
    [NoToLuaAttribute]
     public void checkUpdateSuccess(String param)
     {
         YZDebug.Log("checkUpdateSuccess-->"+param);
         // The parameter is only logged. Every call raises EVENT_NO_NEED_FORCE_UPGRADE with no
         // argument.
         YZEvent.pushEvent(YZEvent.EVENT_NO_NEED_FORCE_UPGRADE);
     }
     
     //检测应用市场类型
    [NoToLuaAttribute]
     public void appstoreType(String strType)
     {
         YZDebug.Log("appstoretype-->" + strType);

         // A null or empty type returns before the user-info singleton is touched, so the previous
         // open or closed state stays.
         if(String.IsNullOrEmpty(strType))
             return;

         YZUserInfo userInfo = YZSingleton<YZUserInfo>.getInstance();
         //返回1为审核期间，都不开放
         if (strType == "1")
         {
             userInfo.setAllFunctionOpen(false);
         }
         else
         {
             //其他值为非审核期间，全部功能开放
             userInfo.setAllFunctionOpen(true);
         }

     }
     
    [NoToLuaAttribute]
     public void newHeadUpload(String strHeadIconURL)
     {
         YZDebug.Log("upload head success ->" + strHeadIconURL);

         if(strHeadIconURL==null || strHeadIconURL==string.Empty)
         return;
        
         // Only the text before the first '|' is kept. For example, "a.png|x" sets "a.png", and a
         // string with no '|' is used whole.
         string[] splitStr = strHeadIconURL.Split('|');
         string strNewIconURL = splitStr[0];

         YZSingleton<YZUserInfo>.getInstance().setIcon(strNewIconURL);
     }

     [NoToLuaAttribute]  
    public void shareSucceed(String param)
     {
         // Expects "sdkType|type". "2|1" sends COMM_SHARE_SUCCEED with the uid plus key "2" mapped
         // to "1". "2|" or "2|-1" sends COMM_SHARE_RESULT with the uid only.
         string[] strings = param.Split('|');
         string strSDKType = strings[0];//应用宝QQ应用宝微信等
         string strType = strings[1];

         YZDebug.Log("call shareSucceed()" + strType);

         Hashtable data = new Hashtable();
         data.Add("uid", YZSingleton<YZUserInfo>.getInstance().getUID());
         // With no usable share type, COMM_SHARE_RESULT reports only the uid; otherwise
         // COMM_SHARE_SUCCEED also carries the SDK type as key and the share type as value.
         if (String.IsNullOrEmpty(strType) || strSDKType == "-1" || strType == "-1")
         {
             YZNetwork.sendNetworkCmd(Constant.COMM_SHARE_RESULT, data);
         }
         else
         {
             data.Add(strSDKType, strType);
             YZNetwork.sendNetworkCmd(Constant.COMM_SHARE_SUCCEED, data);
         }
     }

    
    /// <summary>
    /// Maps a tier (nGolded) and an amount to a code, returning 0 for any pair not listed. Tier 2
    /// ignores the amount and always gives 2. Tiers 0, 1/4 and 6 share amount buckets in which
    /// pairs such as 6/10, 98/100 and 198/200 give the same code.
    /// </summary>
    [NoToLuaAttribute]
     public static int getDataEx(int nAmount, int nNature, int nGolded)
     {
         int nDataEx = 0;
         switch (nGolded)
         {
             case 0:
                  // Tier 0 codes run from 3 to 10 across the buckets. Tiers 1 and 4 use the same
                  // buckets for codes 11 to 18, and tier 6 adds a bucket for amount 1 and runs
                  // from 21 to 29.
                  switch (nAmount)
                  {
                    case 6:
                    case 10:
                        nDataEx = 3;            
                        break;
                    case 30:
                        nDataEx = 4;           
                        break;
                    case 50:
                        nDataEx = 5;        
                        break;
                    case 98:
                    case 100:
                        nDataEx = 6;           
                        break;
                    case 198:
                    case 200:
                        nDataEx = 7;                                 
                        break;
                    case 488:
                    case 500:
                        nDataEx = 8;                                        
                        break;
                    case 998:
                    case 1000:
                        nDataEx = 9;                                    
                        break;
                    case 1998:
                    case 2000:
                        nDataEx = 10;
                        break;
                    default:
                        break;
                  }
                  break;
             case 1:
             case 4:
                  switch (nAmount)
                  {
                    case 6:
                    case 10:
                        nDataEx = 11;
                        break;
                    case 30:
                        nDataEx = 12;
                        break;
                    case 50:
                        nDataEx = 13;
                        break;
                    case 98:
                    case 100:
                        nDataEx = 14;
                        break;
                    case 198:
                    case 200:
                        nDataEx = 15;
                        break;
                    case 488:
                    case 500:
                        nDataEx = 16;
                        break;
                    case 998:
                    case 1000:
                        nDataEx = 17;
                        break;
                    case 1998:
                    case 2000:
                        nDataEx = 18;
                        break;
                    default:
                        break;
                  }
                  break;
             case 2:
                  nDataEx = 2;                                                  
                  break;
            case 5:
                  // Integer division picks the bucket. Amounts 6 to 11 give 1 and code 19, amounts
                  // 30 to 35 give 5 and code 20, and amount 12 gives 2 and code 0.
                  int nMonth = nAmount / 6;
                  switch (nMonth)
                  {
                        case 1:
                            nDataEx = 19;                                                      
                            break;
                        case 5:
                            nDataEx = 20;                                               
                            break;
                     default:
                         break;
                  }
        
                 break;
             case 6:
                 switch (nAmount)
                 {
                     case 1:
                         nDataEx = 21;
                         break;
                     case 6:
                     case 10:
                         nDataEx = 22;
                         break;
                     case 30:
                         nDataEx = 23;
                         break;
                     case 50:
                         nDataEx = 24;
                         break;
                     case 98:
                     case 100:
                         nDataEx = 25;
                         break;
                     case 198:
                     case 200:
                         nDataEx = 26;
                         break;
                     case 488:
                     case 500:
                         nDataEx = 27;
                         break;
                     case 998:
                     case 1000:
                         nDataEx = 28;
                         break;
                     case 1998:
                     case 2000:
                         nDataEx = 29;
                         break;
                     default:
                         break;
                 }

                 break;
             default:
                 break;
         }
         return nDataEx;
     }
 }
