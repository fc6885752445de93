// Stand-in for the native Android SDK's callback centre: sign-in as this machine's player, pay (unpaid), head, share.
using System;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

namespace Sdk
{
    public static class CallbackCenter
    {
        const string strPlatID = "1";
        const string strVersion = "1.0.0";
        static string strDomain = "game-server.example";

        // The player of this machine: a stable id from the machine and user names.
        static string getPlatUID()
        {
            MD5 md5 = MD5.Create();
            byte[] bytHash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
            return BitConverter.ToString(bytHash).Replace("-", string.Empty).ToLower().Substring(0, 16);
        }

        public static void signIn()
        {
            string strPlatUID = getPlatUID();
            JsonData info = new JsonData();
            info["platuid"] = strPlatUID;
            info["plat"] = strPlatID;
            info["cid"] = "0";
            info["version"] = strVersion;
            info["imsi"] = string.Empty;
            info["deviceuid"] = strPlatUID;
            info["model"] = Environment.OSVersion.Platform.ToString();
            info["ssid"] = string.Empty;
            CallAndroidHelper.send("receiveSDKData", info.ToJson());
            // open id | session key | way | gender | version | nickname | platform id
            CallAndroidHelper.send("loginSuccess", string.Join("|", new string[] {
                strPlatUID, Guid.NewGuid().ToString("N"), "0", "0", strVersion, Environment.UserName, strPlatID }));
        }

        public static void startLogin(string strReceiver, bool bSwitchAccount, string strLoginDomain)
        {
            CallAndroidHelper.strReceiver = strReceiver;
            if (!string.IsNullOrEmpty(strLoginDomain))
            {
                strDomain = strLoginDomain;
            }
            Debug.Log("[sdk] startLogin switchAccount=" + bSwitchAccount);
            signIn();
        }

        public static void startPay(string strReceiver, string strUID, string strOrderID, string strAmount, string strDataEx)
        {
            Debug.Log(string.Format("[sdk] pay not available: order {0} of uid {1}, amount {2}, item {3} stays unpaid", strOrderID, strUID, strAmount, strDataEx));
        }

        public static void startShowInfo(string strReceiver)
        {
            Debug.Log("[sdk] account manager: nothing to show");
        }

        public static void startEditHead(string strReceiver)
        {
            CallAndroidHelper.strReceiver = strReceiver;
            UnityPlayer.UnitySendMessage(strReceiver, "newHeadUpload", string.Format("https://gamedown.{0}/zjh/res/head.png", strDomain));
        }

        public static void shareContent(string strType, string strImage, string strText)
        {
            CallAndroidHelper.send("shareSucceed", "wechat|" + strType);
        }

        public static void shareContentWithExData(string strType, string strImage, string strText, string strUID, string strKey, string strDataEx)
        {
            CallAndroidHelper.send("shareSucceed", "wechat|" + strType);
        }

        public static void closeLoginDialog()
        {
            Debug.Log("[sdk] closeLoginDialog");
        }

        public static void onFinish()
        {
            Debug.Log("[sdk] onFinish");
        }

        public static void unityLog(string strText)
        {
            Console.WriteLine(strText);
        }
    }
}
