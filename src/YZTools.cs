using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;
using UnityEngine;
using LitJson;
using System.Security.Cryptography;
using LuaInterface;

public static class YZTools
{
    // 时间差
    public static long nTimeDetal = 0;
    public static Color[] btnOutline = new Color[]{
        new Color(0.6745098f, 0.654902f, 0.6156863f),
        new Color(0.5372549f, 0.3137255f, 0.07843138f),
        new Color(0.7176471f, 0.1176471f, 0.0f)
    };

    static object lockTimestamp = new object();

    static long nLastUniqueID = 0;

    public static string getBundlePath(string strBundle)
    {
        string strPath = string.Format("{0}/Bundle/{1}.assetbundle",getRunPath(), strBundle);


        if (!File.Exists(strPath))
        {
            YZDebug.Log("bundle error:--->" + strPath);
            return string.Empty;
        }

        return strPath;
    }

    public static void pcExecute(Action action)
    {
        #if UNITY_EDITOR || UNITY_STANDALONE
        if (action != null)
        {
            action();
        }
        #endif
    }

    public static void androidExecute(Action action)
    {
        #if UNITY_ANDROID
        if (action != null)
        {
            action();
        }
        #endif
    }

    public static void iosExecute(Action action)
    {
        #if UNITY_IOS
        if (action != null)
        {
            action();
        }
        #endif
    }

    public static void androidAndiosExecute(Action action)
    {
        #if UNITY_ANDROID || UNITY_IOS
        if (action != null)
        {
            action();
        }
        #endif

    }

    public static string toIntUnit(this string strValue)
    {
        Int64 nValue = Convert.ToInt64(strValue);
        return toIntUnit(nValue);
    }

    public static string toIntUnit(this long nValue)
    {
        if (nValue >= 100000000 || nValue <= -100000000)
        {
            float nTemp = nValue / 100000000;
            return string.Format("{0}{1}", nTemp, "亿");
        }
        else if (nValue >= 10000 || nValue <= -10000)
        {
            float nTemp = nValue / 10000;
            return string.Format("{0}{1}", nTemp, "万");
        }
        else
        {
            return nValue.ToString();
        }
    }

    public static string toFloatUnit(this string strValue)
    {
        Int64 nValue = Convert.ToInt64(strValue);
        return toFloatUnit(nValue);
    }

    public static string toFloatUnit(this long nValue)
    {
        if (nValue >= 100000000 || nValue <= -100000000)
        {
            float nTemp = nValue * 1.0f / 100000000.0f;
            return string.Format("{0:F2}{1}", nTemp, "亿");
        }
        else if (nValue >= 100000 || nValue < -100000)
        {
            float nTemp = nValue * 1.0f / 10000.0f;
            return string.Format("{0:F2}{1}", nTemp, "万");
        }
        else
        {
            return nValue.ToString();
        }
    }

    public static object getJsonData(this JsonData data, string key, object def)
    {
       return getData<object>(data, key, def);
       
    }

    [NoToLuaAttribute]
    public static T getData<T>(this JsonData data,string key,T defValue)
    {
        if (data == null || string.IsNullOrEmpty(key) || data[key] == null)
        {
            return defValue;
        }

        string temp = data[key].ToString();

        Type type = typeof(T);

        object objDest = null;
        try
        {
            if (type == typeof(int))
            {
                objDest = Int32.Parse(temp);
            }
            else if (type == typeof(long))
            {
                objDest = Int64.Parse(temp);
            }
            else if (type == typeof(float))
            {
                objDest = float.Parse(temp);
            }
            else if (type == typeof(string))
            {
                objDest = temp;
            }
            else if (type == typeof(JsonData) || type == typeof(object))
            {
                objDest = data[key];
            }
            else if (type == typeof(bool))
            {
                objDest = bool.Parse(temp);
            }
        }
        catch (Exception exc)
        {
            YZDebug.Log(exc.ToString());
            objDest = defValue;
        }

        return (T)objDest;
    }

    [NoToLuaAttribute]
    public static T getData<T>(this JsonData jsonData, string key)
    {
        return getData<T>(jsonData, key, default(T));
    }


    [NoToLuaAttribute]
    public static T getData<T>(this JsonData jsonData, int nIdx)
    {
        return getData<T>(jsonData, nIdx, default(T));
    }

    [NoToLuaAttribute]
   public static T getData<T>(this JsonData data, int nIdx, T defValue)
   {

       if (data == null || nIdx >= data.Count || data[nIdx] == null)
       {
           return defValue;
       }

       string temp = data[nIdx].ToString();

       Type type = typeof(T);

       object objDest = null;
       try
       {
           if (type == typeof(int))
           {
               objDest = Int32.Parse(temp);
           }
           else if (type == typeof(long))
           {
               objDest = Int64.Parse(temp);
           }
           else if (type == typeof(float))
           {
               objDest = float.Parse(temp);
           }
           else if (type == typeof(string))
           {
               objDest = temp;
           }
           else if (type == typeof(JsonData))
           {
               objDest = data[nIdx];
           }
           else if (type == typeof(bool))
           {
               objDest = bool.Parse(temp);
           }
       }
       catch (Exception exc)
       {
           YZDebug.Log(exc.ToString());
           objDest = defValue;
       }

       return (T)objDest;
   }

   public static Color hexToColor(this string strHexColor)
   {
       if (strHexColor.Length == 8)
       {
           int R = int.Parse(strHexColor.Substring(0, 2), NumberStyles.AllowHexSpecifier);
           int G = int.Parse(strHexColor.Substring(2, 2), NumberStyles.AllowHexSpecifier);
           int B = int.Parse(strHexColor.Substring(4, 2), NumberStyles.AllowHexSpecifier);
           int A = int.Parse(strHexColor.Substring(6, 2), NumberStyles.AllowHexSpecifier);
           float r = R / 255.0f;
           float g = G / 255.0f;
           float b = B / 255.0f;
           float a = A / 255.0f;
           return new Color(r, g, b, a);
       }
       else if (strHexColor.Length == 6)
       {
           int R = int.Parse(strHexColor.Substring(0, 2), NumberStyles.AllowHexSpecifier);
           int G = int.Parse(strHexColor.Substring(2, 2), NumberStyles.AllowHexSpecifier);
           int B = int.Parse(strHexColor.Substring(4, 2), NumberStyles.AllowHexSpecifier);
           float r = R / 255.0f;
           float g = G / 255.0f;
           float b = B / 255.0f;
           float a = 1.0f;
           return new Color(r, g, b, a);
       }
       else
       {         
           return Color.white;
       }
   }

   public static Component findComponent(this Transform tfCurrent, string strPath, string strType)
   {

       if (string.IsNullOrEmpty(strPath))
       {
           return tfCurrent.GetComponent(strType);
       }

       Transform child = tfCurrent.FindChild(strPath);
       if (child == null)
       {
           return null;
       }

       return child.GetComponent(strType);
   }

   [NoToLuaAttribute]
   public static T findComponent<T>(this Transform tfCurrent, string strPath) where T : Component
   {

       if (string.IsNullOrEmpty(strPath))
       {
           return tfCurrent.GetComponent<T>();
       }

       Transform child = tfCurrent.FindChild(strPath);
       if (child == null)
       {
           return null;
       }

       return child.GetComponent<T>();
   }

   public static MonoBehaviour findScript(this Transform tfCurrent, string strPath, string strType)
   {

       if (string.IsNullOrEmpty(strPath))
       {
           return tfCurrent.GetComponent(strType) as MonoBehaviour;
       }

       Transform child = tfCurrent.FindChild(strPath);
       if (child == null)
       {
           return null;
       }

       return child.GetComponent(strType) as MonoBehaviour;
   }

   [NoToLuaAttribute]
   public static T findScript<T>(this Transform tfCurrent, string strPath) where T:MonoBehaviour
   {

       if (string.IsNullOrEmpty(strPath))
       {
           return tfCurrent.GetComponent<T>();
       }

       Transform child = tfCurrent.FindChild(strPath);
       if (child == null)
       {
           return null;
       }

       return child.GetComponent<T>();
   }

   public static GameObject findGameObject(this Transform tfCurrent, string strPath)
   {

       if (string.IsNullOrEmpty(strPath))
       {
           return tfCurrent.gameObject;
       }

       Transform child = tfCurrent.FindChild(strPath);
       if (child == null)
       {
           return null;
       }

       return child.gameObject;
   }

    public static DateTime toDateTime(this string strDateTime)
    {
        if (string.IsNullOrEmpty(strDateTime))
        {
            return default(DateTime);
        }

        IFormatProvider fPro = new CultureInfo("en-us");
        string strFormat = "yyyy-MM-dd HH:mm:ss";
        DateTime dtTime = new DateTime();
        try
        {
            dtTime = DateTime.ParseExact(strDateTime, strFormat, fPro, DateTimeStyles.AllowWhiteSpaces);
        }
        catch (Exception ex)
        {
            YZDebug.Log(ex.ToString());
        }


        return dtTime;
    }

    public static DateTime toDate(this string strDate)
    {
        if (string.IsNullOrEmpty(strDate))
        {
            return default(DateTime);
        }

        IFormatProvider fPro = new CultureInfo("en-us");
        string strFormat = "yyyy-MM-dd";
        DateTime dtTime = new DateTime();
        try
        {
            dtTime = DateTime.ParseExact(strDate, strFormat, fPro, DateTimeStyles.AllowWhiteSpaces);
        }
        catch (Exception ex)
        {
            YZDebug.Log(ex.ToString());
        }


        return dtTime;
    }

    public static string DateTimeToString(DateTime dtTime, string strFormat) 
    {
        if (strFormat == "yyyy-MM-dd")
        {
            return string.Format("{0:D4}-{1:D2}-{2:D2}", dtTime.Year, dtTime.Month, dtTime.Day);
        }
        else if (strFormat == "HH:mm:ss")
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", dtTime.Hour, dtTime.Minute, dtTime.Second);
        }

        return string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", dtTime.Year, dtTime.Month, dtTime.Day, dtTime.Hour, dtTime.Minute, dtTime.Second);
    }

    public static long GetTimeStamp()
    {

        long nMS = getMillisecondsTimeStamp();

        return nMS / 1000;
    }

    public static long getMillisecondsTimeStamp()
    {
        return Convert.ToInt64((DateTime.Now - new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Local)).TotalMilliseconds);
    }

    public static string getCurrTime()
    {
        DateTime currentTime = DateTime.Now;

        return string.Format("{0:D2}:{1:D2}", currentTime.Hour, currentTime.Minute);
    }

    public static string getCurrTime(long nDetalTime)
    {
        long nTime = GetTimeStamp() + nDetalTime;

        long nDayRemain = nTime % 86400;

        //求小时
        long nHour = nDayRemain / 3600;

        //求分钟 
        long nMin = nDayRemain / 60 % 60;

        return string.Format("{0:D2}:{1:D2}", nHour, nMin);
    }

    public static string getToday()
    {
        DateTime currentTime = DateTime.Now;

        return string.Format("{0:D4}-{1:D2}-{2:D2}", currentTime.Year, currentTime.Month, currentTime.Day);
    }

    public static long getFileLength(string strFilePath)
    {
        long nLength = 0;
        try
        {

            FileInfo fileInfo = new FileInfo(strFilePath);

            nLength = fileInfo.Length;
        }
        catch (Exception exc)
        {
            YZDebug.Log(exc.ToString());
        }

        return nLength;
    }

    public static bool copyFile(string strSrc, string strTarget)
    {
        bool bReturn = true;

        try
        {
            if (File.Exists(strTarget))
            {
                File.Delete(strTarget);
            }

            WWW www = new WWW(strSrc);
            while (!www.isDone) { }

            File.WriteAllBytes(strTarget, www.bytes);
            www.Dispose();
        }
        catch (Exception exc)
        {
            YZDebug.Log(exc.ToString());
            bReturn = false;
        }



        return bReturn;
    }

    [NoToLuaAttribute]
    public static T getData<T>(this SqliteDataReader sdr, int nIdx, T defValue)
    {
        object objData = defValue;
        Type type = typeof(T);

        try
        {
            if (type == typeof(int))
            {
                objData = sdr.GetInt32(nIdx);
            }
            else if (type == typeof(long))
            {
                objData = sdr.GetInt64(nIdx);
            }
            else if (type == typeof(string))
            {
                objData = sdr.GetString(nIdx);
            }
            else if (type == typeof(DateTime))
            {
                objData = sdr.GetDateTime(nIdx);
            }
        }
        catch (Exception exc)
        {
            YZDebug.Log(exc.ToString());
        }

        return (T)objData;
    }

    [NoToLuaAttribute]
    public static T getData<T>(this SqliteDataReader sdr, int nIdx)
    {
        return getData<T>(sdr, nIdx, default(T));
    }

    public static string checkHttps(this string strHttps)
    {
        return strHttps;
    }

    public static GameObject addButtonDelegate(this GameObject btn, Action action)
    {
        if (btn == null)
        {
            return btn;
        }

        UIEventListener.Get(btn).onClick = delegate(GameObject go)
        {
            if (action != null)
            {
                action();
            }
        };

        return btn;
    }

    public static GameObject visibleGameObject(this GameObject go, bool bVisiable)
    {
        if (go != null)
        {
            go.SetActive(bVisiable);
        }

        return go;
    }

    public static string getDownloadDir()
    {
        string strDir = string.Empty;
        pcExecute(() =>
        {
            strDir = Application.dataPath + "/Resources/download/";
        });

        iosExecute(() =>
        {
            strDir = Application.persistentDataPath + "/Resources/download/";
        });

        androidExecute(() =>
        {
            strDir = Application.persistentDataPath + "/Resources/download/";
        });

        DirectoryInfo di = new DirectoryInfo(strDir);
        if (!di.Exists)
        {
            di.Create();
        }

        return strDir;
    }

    /// <summary>
    /// 获取url md5
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static string getUrlMD5(string input)
    {
        return md5(input);
    }

    public static void deleteDownloadDir()
    {
        try
        {
            string strDir = getDownloadDir();

            DirectoryInfo di = new DirectoryInfo(strDir);
            if (!di.Exists)
            {
                di.Create();
            }

            foreach (FileInfo fi in di.GetFiles())
            {
                fi.Delete();
            }
        }
        catch (Exception exc)
        {
            Debug.Log(exc.Message);
        }
    }

    public static long stringToLong(this string strValue)
    {

        if (string.IsNullOrEmpty(strValue))
        {
            return 0;
        }

        long nMoney = 0;

        strValue = strValue.Replace("万", "0000");

        try
        {
            nMoney = Convert.ToInt64(strValue);
        }
        catch (Exception exc)
        {
            YZDebug.Log(exc.ToString());
        }

        return nMoney;
    }

    public static UIToggle addToggleDelegate(this UIToggle tog, Action<bool> action)
    {
        if (tog == null)
        {
            return tog;
        }

        EventDelegate.Set(tog.onChange, () =>
        {
            if (action != null)
            {
                action(tog.value);
            }
        });

        return tog;

    }

    public static UIToggle setToggleValue(GameObject obj,bool bValue)
    {
        UIToggle tog = obj.GetComponent<UIToggle>();

        if (tog == null)
        {
            return tog;
        }

        tog.value = bValue;
        return tog;
    }

    public static UISlider addSliderDelegate(this UISlider slider, Action<float> action)
    {
        if (slider == null)
        {
            return slider;
        }

        EventDelegate.Set(slider.onChange, () =>
        {
            if (action != null)
            {
                action(slider.value);
            }
        });

        return slider;

    }

    public static UIGrid clearTargetChildren(this UIGrid grid)
    {
        if (grid != null && grid.gameObject.activeInHierarchy)
        {
            int nCount = grid.transform.childCount;
            for (int i = 0; i < nCount; i++)
            {
                Transform tf = grid.transform.GetChild(i);
                GameObject.Destroy(tf.gameObject);
            }
            grid.transform.DetachChildren();
        }

        return grid;
    }


    public static UITable clearTargetChildren(this UITable grid)
    {
        if (grid != null && grid.gameObject.activeInHierarchy)
        {
            int nCount = grid.transform.childCount;
            for (int i = 0; i < nCount; i++)
            {
                Transform tf = grid.transform.GetChild(i);
                GameObject.Destroy(tf.gameObject);
            }
            grid.transform.DetachChildren();
        }

        return grid;
    }

    public static GameObject clearTargetChildren(this GameObject go)
    {
        if (go != null && go.activeInHierarchy)
        {
            int nCount = go.transform.childCount;
            for (int i = 0; i < nCount; i++)
            {
                Transform tf = go.transform.GetChild(i);
                GameObject.Destroy(tf.gameObject);
            }
            go.transform.DetachChildren();
        }

        return go;
    }

    /// <summary>
    /// 添加new 提示
    /// </summary>
    /// <param name="go"></param>
    /// <param name="nEventID"></param>
    ///	<param name="checkFun"></param>
    /// <returns></returns>
    public static GameObject addNewTips(this GameObject go, int nEventID, CheckFun checkFun,NewTipsType kType)
    {

        if (go == null)
        {
            return go;
        }

        YZNewTips yzNewTips = go.GetComponent<YZNewTips>();

        if (yzNewTips == null)
        {
            yzNewTips = go.AddComponent<YZNewTips>();
        }

        yzNewTips.setDelegate(nEventID, checkFun, kType);

        return go;
    }


    /// <summary>
    /// 设置newTip状态
    /// </summary>
    /// <param name="nTipsID"></param>
    /// <param name="nTipsState"></param>
    public static void setNewTipsSate(int nTipsID, int nTipsState) {
        string strSql = string.Format("insert or replace into new_state(uid,event_id,state) values('{0}','{1}','{2}')", YZSingleton<YZUserInfo>.getInstance().getUID(), nTipsID, nTipsState);
        YZDatabase.queryUserDB(strSql, null);
        checkNewTips(nTipsID);
    }

    public static void checkNewTips(int nTipsID)
    {
        YZEvent.pushEvent(nTipsID);
    }


    /// <summary>
    /// 获取newTip状态
    /// </summary>
    /// <param name="nTipsID"></param>
    /// <returns></returns>
    public static long getNewTipsState(int nTipsID) {
        string strSql = string.Format("select state from new_state where uid='{0}' and event_id='{1}'", YZSingleton<YZUserInfo>.getInstance().getUID(), nTipsID);
        long nState = 0;

        YZDatabase.queryUserDB(strSql, (sdr) =>
        {
            if (sdr != null && sdr.Read())
            {
                nState = YZTools.getData<long>(sdr, 0);
            }
        });

        return nState;
    }

    public static void enableButton(this GameObject btn, bool bEnable)
    {
        if (btn != null)
        {
            UIButton _btn = btn.GetComponent<UIButton>();
            if (_btn != null)
            {
                _btn.isEnabled = bEnable;
            }

        }
    }

    public static void setButtonOutLine(this GameObject btn,OutlineColor kColor)
    {
        setButtonOutLine(btn, kColor, "labText");
    }

    public static void setButtonOutLine(this GameObject btn, OutlineColor kColor, string strLabelName)
    {
        if (btn != null)
        {
            UILabel labText = btn.transform.findComponent<UILabel>(strLabelName);
            if (labText != null)
            {
                labText.effectColor = btnOutline[(int)kColor];
            }
        }

    }

    public static void enableImageTextButton(this GameObject btn, bool bEnable)
    {
        if (btn != null)
        {
            UIButton _btn = btn.GetComponent<UIButton>();
            if (_btn != null)
            {
                _btn.isEnabled = bEnable;
            }

            UISprite imgText = btn.transform.findComponent<UISprite>("imgText");
            if (imgText != null)
            {
                string strSprite = imgText.spriteName;
                strSprite = strSprite.Substring(0,strSprite.Length - 1);
                imgText.spriteName = string.Format("{0}{1}", strSprite, bEnable ? "n": "d");
            }

        }
    }

    public static UISprite setSpriteName(this GameObject goSprite, string strSpriteName)
    {
        return setSpriteName(goSprite, strSpriteName, 1.0f);
    }

    public static UISprite setSpriteName(this GameObject goSprite, string strSpriteName,float fScale)
    {
        if (goSprite == null || string.IsNullOrEmpty(strSpriteName))
        {
            return null;
        }

        UISprite sprite = goSprite.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = strSpriteName;
            sprite.MakePixelPerfect();
            sprite.transform.localScale = Vector3.one * fScale;
        }
    

        return sprite;


    }

    public static UITexture setTextureName(this GameObject goTexture,string strTextureName)
    {
        if (goTexture == null || string.IsNullOrEmpty(strTextureName))
        {
            return null;
        }

        UITexture texture = goTexture.GetComponent<UITexture>();

        if (texture != null)
        {
            texture.mainTexture = Resources.Load<Texture>(strTextureName);
            texture.MakePixelPerfect();
        }

        return texture;
    }

    public static string getChipIcon(long nValue)
    {
        return string.Format("chip_{0}", nValue);
    }

    /// <summary>
    /// 获取花牌名字
    /// </summary>
    /// <param name="nPokerID"></param>
    /// <returns></returns>
    public static string getPokerFlowerIcon(int nPokerID)
    {
        int nFlower = nPokerID / 13;

        return string.Format("flower_{0}", nFlower);
    }


    public static string getPokerNumIcon(int nPokerID)
    {
        int nNum = nPokerID % 13;
        nNum += 2;
        if (nNum > 13)
        {
            nNum -= 13;
        }

        
        return string.Format("poker_{0}", nNum);
    }

    public static string getpokerNum(int nPokerID) 
    {
        int nNum = nPokerID % 13;
        nNum += 2;
        if (nNum > 13)
        {
            nNum -= 13;
        }

        if (nNum == 1)
        {
            return "A";
        }
        else if (nNum == 11)
        {
            return "J";
        }
        else if (nNum == 12)
        {
            return "Q";
        }
        else if (nNum == 13)
        {
            return "K";
        }
        
        return nNum.ToString();
    }

    public static Color getPokerColor(int nPokerID)
    {
        int nFlower = nPokerID /13;
        if (nFlower == 0 || nFlower == 2)
        {
            return Color.red;
        }

        return Color.black;
    }

    public static string getPokerBackground(int nPokerID) 
    {
        if (nPokerID == -1)
        {
            return "poker_back";
        }

        return "poker_white";
    }

    /// <summary>
    /// 获取当天时间 秒
    /// </summary>
    /// <returns></returns>
    public static long getTimeSecond()
    {
        DateTime dtTime = DateTime.Now;

        return dtTime.Hour * 60 * 60  + dtTime.Minute * 60 + dtTime.Second;
    }

    /// <summary>
    /// 获取玩家牌
    /// </summary>
    /// <param name="cards"></param>
    /// <returns></returns>
    public static int[] getUserPoker(JsonData cards)
    {
        List<int> cardsList = new List<int>();

        for (int i = 0; i < cards.Count; i++)
        {
            cardsList.Add(getData<int>(cards, i));
        }

        return cardsList.ToArray();
    }

    public static void showErrorTips(JsonData data)
    {
        string strMsg = getData<string>(data,"msg",string.Empty);

        if (!string.IsNullOrEmpty(strMsg))
        {
            YZWidget.getInstance().showToast(strMsg);
        }
    }

    public static UILabel setText(this UILabel label,string strTex)
    {
        if (label != null)
        {
            label.text = strTex;
        }

        return label;

    }

    public static UILabel setText(this GameObject label, string strTex)
    {
        UILabel Label = label.GetComponent<UILabel>();
        if (Label != null)
        {
            Label.text = strTex;
        }

        return Label;

    }

    public static string addTimeStamp(this string strUrl)
    {
        return string.Format("{0}?t={1}", strUrl, YZTools.GetTimeStamp());
    }

    /// <summary>
    /// 离开焦点
    /// </summary>
    /// <param name="ipt"></param>
    ///	<param name="callback"></param>
    /// <returns></returns>
    public static UIInput addInputDelegate(this UIInput ipt,Action<string> callback)
    {
        if (ipt == null)
        {
            return ipt;
        }

        EventDelegate.Add(ipt.onFinishedInput, () =>
        {
            if (callback != null)
            {
                callback(ipt.value);
            }
        });

        return ipt;

    }


    public static long getUniqueID()
    {
        lock (lockTimestamp)
        {
            DateTime centuryBegin = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long longResult = (long)(DateTime.Now - centuryBegin).TotalMilliseconds;
            if (longResult <= nLastUniqueID)
            {
                longResult = nLastUniqueID + 1;
            }
            nLastUniqueID = longResult;
            return longResult;
        }
    }

    public static string timestampToString(long timestamp)
    {
        return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddMilliseconds(timestamp).ToString("yyyy/MM/dd HH:mm:ss");
    }

    public static string mapToJson(this Hashtable data)
    {
        if (data == null || data.Count <= 0)
        {
            return string.Empty;
        }

        StringBuilder json = new StringBuilder();

        json.Append("{");
        foreach (DictionaryEntry entry in data)
        {
            string key = entry.Key.ToString();
            System.Object value = entry.Value;

            json.Append("\"" + filterChar(key) + "\":\"" + filterChar(value + string.Empty) + "\",");
        }

        json.Remove(json.Length - 1, 1);
        json.Append("}");

        return json.ToString();
    }

    static string filterChar(string value)
    {
        value = value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
        if (value.Contains("\""))
        {
            return value.Replace("\"", "\\\"");
        }
        else
        {
            return value;
        }
    }

    public static bool isInCIDSet(string strCIDS)
    {
        YZUserInfo userInfo = YZSingleton<YZUserInfo>.getInstance();

        string strCid = userInfo.getCID();

        if (string.IsNullOrEmpty(strCIDS))
        {
            return false;
        }

        bool bReturn = false;

        string[] sizeCids = strCIDS.Split(',');

        for (int i = 0; i < sizeCids.Length; i++)
        {
            if (sizeCids[i] == strCid)
            {
                bReturn = true;
                break;
            }
        }

        return bReturn;

    }

    public static string getDeleteDataSql(string strTableName, string strKeyName, string strOrderName, int nLimitNum)
    {
        return getDeleteDataSql(strTableName, strKeyName, strOrderName, nLimitNum, string.Empty);
    }

    public static string getDeleteDataSql(string strTableName, string strKeyName, string strOrderName, int nLimitNum, string strCondition)
    {
        string strSql = string.Format("delete from {0} where ( select count({1}) from {0} {4}) > {3} and {1} in (select {1} from {0} {4} order by {2} desc limit (select count({1}) from {0} {4}) offset {3})", strTableName, strKeyName, strOrderName, nLimitNum, strCondition);

        return strSql;

    }

    public static bool isNeedShow(string strIgnoeCIDs,string strOnlyCIDs)
    {
        bool bIgnoreCid = isInCIDSet(strIgnoeCIDs);
        if (bIgnoreCid)
        {
            return false;
        }
        bool bOnlyCid = isInCIDSet(strOnlyCIDs);
        //如果只限于当前cid
        if (!string.IsNullOrEmpty(strOnlyCIDs) && !bOnlyCid)
        {
            return false;
        }


        //过滤掉不适合该cid

        return true;
    }

    //清空头像 缓存
    public static void deleteDownloadImage()
    {
        try
        {
            string strDir = getDownloadDir();

            DirectoryInfo di = new DirectoryInfo(strDir);
            foreach (FileInfo fi in di.GetFiles())
            {
                //如果文件名称 大于14 则是头像
                if (fi.Name.Length > 14)
                {
                    fi.Delete();
                }
            }
        }

        catch (Exception exc)
        {
            YZDebug.Log(exc.Message);
        }
    }

    public static bool isCodeOne(this LitJson.JsonData data)
    {
        if(data == null)
        {
            return false;
        }

        int nCode = YZTools.getData<int>(data, "code");

        return nCode == 1;
    }

    public static bool isTargetSelf(this LitJson.JsonData data, string strKey)
    {
        if(data == null)
        {
            return false;
        }
        
        int nTargetUid =YZTools.getData<int>(data, strKey,0);

        return nTargetUid == YZSingleton<YZUserInfo>.getInstance().getUID();
    }

    /// <summary>
    /// UITweener 设置强制播放到最后
    /// </summary>
    /// <param name="tween"></param>
    /// <param name="callback"></param>
    public static void setTweenFinished(UITweener tween, System.Action callback)
    {
        tween.SetOnFinished(new EventDelegate.Callback(() =>
        {
            if (callback != null)
            {
                callback();
            }
        }));
    }


    /// <summary>
    /// 释放lua脚本对象
    /// </summary>
    /// <param name="obj"></param>
    public static void destoryLuaObject(object obj)
    {
        destoryLuaObject(obj, 0.0f);
    }

    public static void destoryLuaObject(object obj,float fTime)
    {

        YZEvent.pushEvent(YZEvent.EVENT_DESTORY_OBJECT, obj, fTime);
    }

    /// <summary>
    /// 设置lua传入的物体的父物体
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="tf"></param>
    public static void widgetSetAnchor(GameObject obj, Transform tf)
    {
        UIWidget kWidget = obj.GetComponent<UIWidget>();

        if (kWidget != null)
        {
            kWidget.SetAnchor(tf);
        }

    }

    /// <summary>
    /// 获取lua对象
    /// </summary>
    /// <param name="tf"></param>
    /// <returns></returns>
    public static LuaTable getLuaObj(Transform tf)
    {
        YZLuaPrefab prefab = tf.GetComponent<YZLuaPrefab>();

        return prefab.getObjTable();

    }
    //安装包路径
    public static string getDataPath()
    {
        string strPath = string.Empty;

        //android 已经三包分离了 所以可以直接赋值

        strPath = "jar:file://" + Application.dataPath +"!/assets";

        strPath = strPath.Replace("\\", "/");
        return strPath;
    }

    public static string getRunPath()
    {
        string strPath = string.Empty;

        strPath = Application.persistentDataPath + "/assets";

        DirectoryInfo di = new DirectoryInfo(strPath);
        if (!di.Exists)
        {
            di.Create();
        }
        strPath = strPath.Replace("\\", "/");
        return strPath;
    }


    public static string getDataPathFile(string strRelativePath)
    {
        string strPath = getDataPath();

        return string.Format("{0}/{1}", strPath, strRelativePath);
    }

    public static string getRunPathFile(string strRelativePath)
    {
        string strPath = getRunPath();

        return string.Format("{0}/{1}", strPath, strRelativePath);
    }

    public static string getRelativePath(string strFullPath)
    {
        strFullPath = strFullPath.Replace("\\", "/");
        return strFullPath;
    }

    public static string getUpdateFileUrl(string strDomain, string strRelative)
    {
        if (!strRelative.StartsWith("res/") && strRelative != YZGame.SYSTEM_DB)
        {
            strRelative = string.Format("{0}/{1}", getOSPath(), strRelative);
        }

        return string.Format(YZGame.RESOURCE_URL, strDomain, strRelative, GetTimeStamp());

    }

    public static string getOSPath()
    {
        return "Android";
    }


    public static string md5(string strSource)
    {
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        byte[] bytSource = Encoding.UTF8.GetBytes(strSource);

        byte[] bytHash = md5.ComputeHash(bytSource, 0, bytSource.Length);

        md5.Clear();

        string res = string.Empty;
        for (int i = 0; i < bytHash.Length; i++)
        {
            res += Convert.ToString(bytHash[i], 16).PadLeft(2, '0');
        }

        res = res.PadLeft(32, '0');

        return res;
    }

    public static string md5file(string strFilePath)
    {
        try
        {
            FileStream fs = new FileStream(strFilePath, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

            byte[] retVal = md5.ComputeHash(fs);

            fs.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }

            return sb.ToString();
        }
        catch (Exception exc)
        {
            YZDebug.Log(exc.Message);
        }

        return string.Empty;
    }

    /// <summary>
    /// 生成files的md5信息
    /// </summary>
    /// <param name="strFiles"></param>
    /// <param name="strSaveFile"></param>
    public static bool generateFilesMD5Info(string[] strFiles, string strSaveFile, bool bAppend)
    {

        if (string.IsNullOrEmpty(strSaveFile))
        {
            return false;
        }

        if (strFiles.Length == 0)
        {
            return false;
        }

        if (File.Exists(strSaveFile) && !bAppend)
        {
            File.Delete(strSaveFile);
        }

        bool bReturn = false;
        try
        {
            FileStream fs = new FileStream(strSaveFile, bAppend ? FileMode.Append : FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);

            for (int i = 0; i < strFiles.Length; i++)
            {
                string strName = YZTools.getRelativePath(strFiles[i]);
                string line = string.Format("{0}|{1}", strName, md5file(strFiles[i]));

                sw.WriteLine(line);
            }

            sw.Close();
            fs.Close();

            bReturn = true;
        }
        catch (Exception exc)
        {
            YZDebug.Log(exc.Message);

            bReturn = false;
        }


        return bReturn;

    }

    public static System.Collections.Generic.List<string> ReadFlie(string path)
    {
        System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();

        if (path == null)
        {
            YZDebug.Log("ReadFile path is null");
            return lines;
        }

        StreamReader sr = new StreamReader(path, Encoding.Default);
        String line;
        while ((line = sr.ReadLine()) != null)
        {
            lines.Add(line);
        }
        sr.Close();

        return lines;
    }
}
