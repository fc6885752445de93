// Stand-in for the native Android SDK's message bridge (CallAndroidHelper.messageBridge): ready and login.
using System;
using LitJson;
using UnityEngine;

namespace Sdk
{
    public static class CallAndroidHelper
    {
        // msgType values of the game's SDKDataType.
        const int kReady = 0;
        const int kLogin = 1;

        // The object that receives the answers, named by the game in the ready message.
        public static string strReceiver = "Camera";

        public static void messageBridge(string strJson)
        {
            JsonData data = JsonMapper.ToObject(strJson);
            int nType = (int)data["msgType"];
            string strContent = (string)data["msgContent"];
            JsonData content = string.IsNullOrEmpty(strContent) ? new JsonData() : JsonMapper.ToObject(strContent);
            if (nType == kReady)
            {
                strReceiver = (string)content["receiver"];
                // No forced update, and not in app-store review.
                send("checkUpdateSuccess", "0");
                send("appstoreType", "0");
            }
            else if (nType == kLogin)
            {
                CallbackCenter.signIn();
            }
            else
            {
                Debug.Log("[sdk] message ignored: " + strJson);
            }
        }

        public static void send(string strMethod, string strArg)
        {
            UnityPlayer.UnitySendMessage(strReceiver, strMethod, strArg);
        }
    }
}
