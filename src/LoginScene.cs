/*
 * Runs the startup sequence of the login scene: database init, server domain probing, socket
 * connection, resource extraction or update, SDK login and then the first scene load. Awake hands
 * onFinishInitDB to YZDatabase.init; that callback reads the server domains, checkDomain probes
 * them in order, and the first that answers supplies the server IP for the socket. Most steps run
 * as reactions to YZEvent ids wired in OnEnable, some pushed by this class itself. After SDK
 * login, getUserInfo requests base info under a 5-second timeout, and getUserInfoCallback either
 * offers a retry or loads the game or hall scene.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using UnityEngine;

public class LoginScene : MonoBehaviour
{

    [SerializeField]
    UILabel labStatus;
    [SerializeField]
    UILabel labVersion;
    [SerializeField]
    GameObject btnLogin;
    [SerializeField]
    UIInput iptAccount;
    [SerializeField]
    TweenPosition tpWinButton;
    [SerializeField]
    GameObject winButton;
    [SerializeField]
    GameObject btnFacebook;
    [SerializeField]
    GameObject btnGuest;
    [SerializeField]
    GameObject mobileButton;
    [SerializeField]
    TweenPosition tpMobileButton;
    [SerializeField]
    UIProgressBar progress;

    /// <summary>
    /// Chooses what connectClientSocketSuccss does after a socket connects: kExtracting runs
    /// startInit, kUpdateFileEnd pushes DialogLoginClosed, and any other value only shows a toast.
    /// startInit assigns kExtracting or kUpdateFileStart.
    /// </summary>
    InitFileState kFileState;
    bool isShow = true;
    /// <summary>
    /// Holds the base text of the animated status line; getStatusTips appends zero to three dots to
    /// it.
    /// </summary>
    string strCurrStatus = string.Empty;
    /// <summary>
    /// Filled by onFinishInitDB in order_id order. checkDomain probes the domains in this order and
    /// keeps the first that answers; an empty list makes every check fail at once.
    /// </summary>
    List<string> domainList = new List<string>();
    /// <summary>
    /// Dot counter for updateStatusTips, cycling 0, 1, 2, 3 and back to 0; startStatusTips resets
    /// it.
    /// </summary>
    int nStatusID;

    void OnEnable()
    {
        // Each registration here has a matching unregEvent in OnDestroy with the same id and
        // delegate type. A handler added or changed here must be changed there too so the pairs
        // keep matching.
        YZEvent.regEvent<Action>((int)EventType.DialogLoginClosed, showLoginUI);
        YZEvent.regEvent<Action>((int)EventType.HIDE_LOGIN, hideLoginWidget);
        YZEvent.regEvent<Action<string>>((int)EventType.LOGIN_SUCCESS, loginSuccess);
        YZEvent.regEvent<Action<string>>((int)EventType.CHECK_DOMAIN_SUCCESS, checkDomainSuccess);
        YZEvent.regEvent<Action>((int)EventType.CHECK_DOMAIN_FAILED, checkDomainFailed);
        YZEvent.regEvent<Action>((int)EventType.NoNeedForceUpgrade, noNeedForceUpgrade);
        YZEvent.regEvent<Action>((int)EventType.NET_CLIENT__SUCCESS, connectClientSocketSuccss);
        YZEvent.regEvent<Action<string>>((int)EventType.SERVER_CLOSE, serverBeenClosed);
        YZEvent.regEvent<Action<string, int, int>>((int)EventType.FILE_LOADED_PROGRESS, updataLoadProgress);
        YZEvent.regEvent<Action<int, int>>((int)EventType.APP_UPDATE_PROGRESS, updataAppProgress);
        YZEvent.regEvent<Action>((int)EventType.DOWNLOAD_FAIL, downLoadFail);
        // SC_BASE_INFO replies arrive in getUserInfoCallback, which also cancels the pending
        // getUserInfoTimeout.
        YZNetwork.regNetworkCmd(YZProtocol.SC_BASE_INFO, getUserInfoCallback);
        YZTools.addButtonDelegate(btnFacebook, onFacebookClicked);
        YZTools.addButtonDelegate(btnGuest, onGuestClicked);
        YZTools.addButtonDelegate(btnLogin, onLoginClicked);

        //传递场景打开成功表示，原生初始化完成
        Hashtable tableInfo = new Hashtable();
        // Camera.allCameras[0] throws IndexOutOfRangeException when no camera is enabled. The
        // first camera's name goes to the SDK as the receiver with kReady.
        tableInfo["receiver"] = Camera.allCameras[0].name;
        YZSdkScript.callSDKFunction(SDKDataType.kReady, tableInfo);
        initUI();
    }

    void Start()
    {
        // Caps the frame rate at 60. The hall music starts after a 0.3-second delay inside a
        // coroutine, so StopAllCoroutines in OnDestroy cancels it if it has not fired yet.
        Application.targetFrameRate = 60;
        StartCoroutine(YZDelay.run(() =>
       {
           YZAudio.playMusic(MusicType.kHall);
       }, 0.3f));
    }

    void OnDestroy()
    {
        // Stops every coroutine this behaviour started, including checkDomain, executeExtract,
        // executeUpdate and the status animation, before the handlers are removed.
        StopAllCoroutines();
        YZEvent.unregEvent<Action>((int)EventType.DialogLoginClosed, showLoginUI);
        YZEvent.unregEvent<Action>((int)EventType.HIDE_LOGIN, hideLoginWidget);
        YZEvent.unregEvent<Action<string>>((int)EventType.LOGIN_SUCCESS, loginSuccess);
        YZEvent.unregEvent<Action<string>>((int)EventType.CHECK_DOMAIN_SUCCESS, checkDomainSuccess);
        YZEvent.unregEvent<Action>((int)EventType.CHECK_DOMAIN_FAILED, checkDomainFailed);
        YZEvent.unregEvent<Action>((int)EventType.NoNeedForceUpgrade, noNeedForceUpgrade);
        YZEvent.unregEvent<Action>((int)EventType.NET_CLIENT__SUCCESS, connectClientSocketSuccss);
        YZEvent.unregEvent<Action<string>>((int)EventType.SERVER_CLOSE, serverBeenClosed);
        YZEvent.unregEvent<Action<string, int, int>>((int)EventType.FILE_LOADED_PROGRESS, updataLoadProgress);
        YZEvent.unregEvent<Action<int, int>>((int)EventType.APP_UPDATE_PROGRESS, updataAppProgress);
        YZEvent.unregEvent<Action>((int)EventType.DOWNLOAD_FAIL, downLoadFail);
        YZNetwork.unregNetworkCmd(YZProtocol.SC_BASE_INFO, getUserInfoCallback);
    }

    /// <summary>
    /// Blanks the version and status labels, hides both button groups, then immediately shows the
    /// group for the current platform.
    /// </summary>
    void initUI()
    {
        setVersion(string.Empty);
        setState(string.Empty);
        initLoginUI();
        showLoginUI();
    }

    void setVersion(string strVersion)
    {
        YZTools.setText(labVersion, strVersion);
    }

    void setState(string strState)
    {
        YZTools.setText(labStatus, strState);
    }

    //----------------- event callback-------------------------
    void onFacebookClicked()
    {
        // The three button handlers each build a table with a host and a loginType and pass it to
        // the SDK with kLogin.
        Hashtable tableInfo = new Hashtable();
        tableInfo["host"] = "login.example";
        tableInfo["loginType"] = (int)LoginType.kLoginTypeFacebook;
        YZSdkScript.callSDKFunction(SDKDataType.kLogin, tableInfo);
    }

    void onGuestClicked()
    {
        Hashtable tableInfo = new Hashtable();
        tableInfo["host"] = "login.example";
        tableInfo["loginType"] = (int)LoginType.kLoginTypeFacebook;
        YZSdkScript.callSDKFunction(SDKDataType.kLogin, tableInfo);
    }

    void onLoginClicked()
    {
        Hashtable tableInfo = new Hashtable();
        tableInfo["host"] = "login.example";
        tableInfo["loginType"] = (int)LoginType.kLoginTypeFacebook;
        YZSdkScript.callSDKFunction(SDKDataType.kLogin, tableInfo);
    }

    void initLoginUI()
    {
        // Disables and rewinds both tweens and hides both button groups, so nothing shows until
        // hideLoginUI(false) replays them.
        tpWinButton.enabled = false;
        tpWinButton.ResetToBeginning();
        YZTools.visibleGameObject(winButton, false);
        tpMobileButton.enabled = false;
        tpMobileButton.ResetToBeginning();
        YZTools.visibleGameObject(mobileButton, false);
    }

    void showLoginUI()
    {
        hideLoginUI(false);
    }

    void hideLoginUI(bool bHide)
    {
        // The winButton and mobileButton groups are handled by separate YZTools platform wrappers.
        // Each tween is rewound and replayed even when bHide is true, so hiding also plays the
        // animation.
        YZTools.pcExecute(() =>
        {
            YZTools.visibleGameObject(winButton, !bHide);
            tpWinButton.ResetToBeginning();
            tpWinButton.Play();
        });

        YZTools.androidAndiosExecute(() =>
        {
            YZTools.visibleGameObject(mobileButton, !bHide);
            tpMobileButton.ResetToBeginning();
            tpMobileButton.Play();
        });
    }

    void loginSuccess(string strParam)
    {
        // A null or empty payload is ignored. Any other payload needs at least seven '|'-separated
        // fields, or the array indexing below throws IndexOutOfRangeException.
        if (strParam == null || strParam == string.Empty)
        {
            return;
        }
        // Starts the network listener before getUserInfo sends SC_BASE_INFO.
        YZNetwork.startListener(true);
        string[] arrayParam = strParam.Split('|');
        string strOpenID = arrayParam[0];
        string strSessionKey = arrayParam[1];
        string strObtainedWay = arrayParam[2];
        string strGender = arrayParam[3];
        string strVersion = arrayParam[4];
        string strNickName = arrayParam[5];
        string strPlatformID = arrayParam[6];

        YZUserInfo userInfo = YZSingleton<YZUserInfo>.getInstance();

        if (null != labVersion)
        {
            // Field 4 is shown as the version; for example, a payload "a|b|c|d|1.2.3|e|f" shows
            // "V1.2.3".
            labVersion.text = string.Format("V{0}", strVersion);
        }
        if (null != labStatus)
        {
            YZTools.visibleGameObject(labStatus.gameObject, true);
        }
        getUserInfo();
    }

    void getUserInfo()
    {
        bool bOK = checkPhysicalMac();
        if (bOK)
        {
            labStatus.text = "正在初始化玩家信息...";
            // CancelInvoke before Invoke leaves only one pending timeout even when a retry calls
            // this again; without it, two timers could open two retry dialogs.
            CancelInvoke("getUserInfoTimeout");
            Invoke("getUserInfoTimeout", 5f);
            YZUserInfo userInfo = YZSingleton<YZUserInfo>.getInstance();
            Hashtable parm = new Hashtable();
            // The request carries the platform uid and platform id from YZUserInfo, with an empty
            // model.
            parm.Add("platuid", userInfo.getPlatUID());
            parm.Add("plat", userInfo.getPlatID());
            parm.Add("model", string.Empty);
            YZNetwork.sendNetworkCmd(YZProtocol.SC_BASE_INFO, parm);
        }
        else
        {
            YZWidget.getInstance().showToast("您的版本被禁止登錄!");
        }
    }

    bool checkPhysicalMac()
    {
        bool bOK = true;
        return bOK;
    }

    /// <summary>
    /// Fires 5 seconds after getUserInfo unless getUserInfoCallback cancelled it. The confirm
    /// button re-sends the request, which arms a new timeout.
    /// </summary>
    void getUserInfoTimeout()
    {
        string strTips = "初始化玩家信息失敗!";
        YZWidget.getInstance().showConfirmWidget(strTips, () =>
        {
            getUserInfo();
        }, "重試");
    }

    void getUserInfoCallback(LitJson.JsonData data)
    {
        labStatus.text = "正在進入中...";
        YZDebug.Log("get user info callback");
        base.CancelInvoke("getUserInfoTimeout");
        // Missing keys fall back to defaults: isPlaying becomes false and code becomes 0, and code
        // 0 reaches the branch that uses the reply's msg field.
        bool bInGame = YZTools.getData<bool>(data, "isPlaying", false);
        int nCode = YZTools.getData<int>(data, "code", 0);
        string strMsg = string.Empty;
        // Code 1 fills YZUserInfo from the reply, including its notice and rooms nodes, requests
        // mall data if needed and loads the next scene without any dialog.
        if (nCode == 1)
        {
            YZUserInfo userInfo = YZSingleton<YZUserInfo>.getInstance();
            userInfo.initByUserInfo(data);
            userInfo.setNoticeData(data["notice"]);
            userInfo.setRoomData(data["rooms"]);
            initUserData();
            enterNextScene(bInGame);
            return;
        }
        else if (nCode == -3)
        {
            strMsg = "登陸時用戶校驗失敗,\n請稍後再試或聯系客服QQ：12345678";
        }
        else if (nCode == -1600)
        {
            strMsg = "版本太老了,小主需要換新的了";
        }
        else if (nCode == -1610)
        {
            strMsg = "手機異常\n請聯系客服QQ:12345678";
        }
        else if (nCode == -1620)
        {
            strMsg = "賬號異常\n請聯系客服QQ:12345678";
        }
        else if (nCode == -1630)
        {
            strMsg = "網絡沖突\n請切換網絡後重試";
        }
        else if (nCode == -1640)
        {
            strMsg = "獲取用戶信息失敗,請稍後重試";
        }
        else
        {
            // Codes without a fixed text show the reply's own msg field.
            strMsg = YZTools.getData<string>(data, "msg");
        }
        // Every code other than 1 ends in a confirm dialog whose button calls getUserInfo again,
        // which restarts the 5-second timeout.
        YZWidget.getInstance().showConfirmWidget(strMsg, () =>
       {
           getUserInfo();
       });
    }

    void initUserData()
    {
        // Skips the request once YZUserInfo reports its user data as initialised, so CS_Mall_Data
        // is sent only while that flag is unset.
        if (YZSingleton<YZUserInfo>.getInstance().hasInitUserData())
        {
            return;
        }
        Hashtable parm = new Hashtable();
        parm.Add("uid", YZSingleton<YZUserInfo>.getInstance().getUID());
        YZNetwork.sendNetworkCmd(YZProtocol.CS_Mall_Data, parm);
    }

    static string escapeSql(string value)
    {
        // Doubles every single quote so that a value such as it's becomes it''s inside the quoted
        // SQL literal. A null is returned as is, and string.Format then inserts it as an empty
        // string.
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Rebuilds the local notice table from the notices array as a single SQL batch. A null data or
    /// a missing notices key leaves the table untouched.
    /// </summary>
    public void getNoticeDataCallback(LitJson.JsonData data)
    {
        if (null == data) return;
        if (null != data["notices"])
        {
            // The batch starts with a delete, so it replaces all earlier rows; an empty array
            // yields a batch that only deletes.
            string strNoticeData = string.Format("delete from notice;\r\n");
            LitJson.JsonData arrayData = data["notices"];
            int nCnt = arrayData.Count;
            int notice_num = nCnt;
            for (int i = 0; i < nCnt; ++i)
            {
                LitJson.JsonData itemData = arrayData[i];
                string title = string.Empty;
                string content = string.Empty;
                // A missing time keeps the text null, which is inserted quoted, as a string rather
                // than as SQL NULL.
                string start_time = "null";
                string end_time = "null";
                int id = 0;
                int comment = 0;
                if (null != itemData["title"])
                {
                    title = YZTools.getData<string>(itemData, "title");
                }
                if (null != itemData["content"])
                {
                    content = YZTools.getData<string>(itemData, "content");
                }
                if (null != itemData["starttime"])
                {
                    start_time = YZTools.getData<string>(itemData, "starttime");
                    // Times longer than 19 characters are cut to their first 19; the first 10 of
                    // those are also appended to the content.
                    if (start_time.Length > 19)
                    {
                        start_time = start_time.Remove(19);
                    }
                }
                if (null != itemData["endtime"])
                {
                    end_time = YZTools.getData<string>(itemData, "endtime");
                    if (end_time.Length > 19)
                    {
                        end_time = end_time.Remove(19);
                    }
                }
                if (null != itemData["id"])
                {
                    // id and comment default to 0 when absent.
                    id = YZTools.getData<int>(itemData, "id");
                }
                if (null != itemData["comment"])
                {
                    comment = YZTools.getData<int>(itemData, "comment");
                }
                // Notices are inserted in server order with a descending last column, so the first
                // notice gets the highest number: with 3 notices the values are 3, 2, 1.
                // The content gets the first 10 characters of start_time, the date, or all of a
                // shorter value such as the default "null".
                string sqliteData = string.Format("insert into notice values('{0}','{1}','{2}','{3}','{4}','{5}','{6}');\r\n",
                    id, escapeSql(title), escapeSql(content + "  (" + start_time.Substring(0, Math.Min(10, start_time.Length)) + ")"), escapeSql(start_time), escapeSql(end_time), comment, notice_num);
                strNoticeData += sqliteData;
                notice_num--;
            }
            // The whole batch goes to the user database in one call, with no result callback.
            YZDatabase.queryUserDB(strNoticeData, null);
        }
    }

    void enterNextScene(bool bInGame)
    {
        YZUserInfo userInfo = YZSingleton<YZUserInfo>.getInstance();
        // A user counts as new when the registration date matches today's year, month and day. The
        // user counts as truly new when PlayerPrefs has no regtime_<uid> entry yet.
        DateTime regTime = YZTools.toDate(YZSingleton<YZUserInfo>.getInstance().getRegTime());
        DateTime today = System.DateTime.Today;
        bool bNewUser = regTime.Year == today.Year && regTime.Month == today.Month && regTime.Day == today.Day;//是否是新用户
        string strFactKey = string.Format("regtime_{0}", userInfo.getUID());
        string regedUser = PlayerPrefs.GetString(strFactKey, string.Empty);
        bool bNoStorageUser = string.IsNullOrEmpty(regedUser);//是否真正新用户
        if (bNoStorageUser)
        {
            // Stores today's date under regtime_<uid> on the first pass, so a second login on the
            // registration day no longer counts as new.
            PlayerPrefs.SetString(strFactKey, YZTools.getToday());
        }
        // The game scene loads when the server reports an ongoing game, or on a brand-new user's
        // first login. For example, bInGame false, registered today and no stored key gives game,
        // while the same user's next login that day gives hall.
        if (bInGame || (bNewUser && bNoStorageUser))
        {
            Application.LoadLevelAsync("game");
        }
        else
        {
            Application.LoadLevelAsync("hall");
        }
    }

    void hideLoginWidget()
    {
        YZTools.androidAndiosExecute(() =>
        {
            YZSdkScript.closeLoginDialog();
        });
    }

    void Awake()
    {
        // Runs before OnEnable. The database init receives onFinishInitDB, which loads the domain
        // list and starts the domain check for a switched account.
        YZDebug.Enable = YZGame.bOutputLog;
        YZDatabase.init(onFinishInitDB);
        YZGlobal.instance.init();
    }

    void noNeedForceUpgrade()
    {
        startCheckDomain();
    }

    void startInit()
    {
        // A switched account skips all file work and just shows the login buttons through
        // DialogLoginClosed. Otherwise extraction takes precedence over update, and with neither
        // flag set the bundles load directly.
        if (YZSingleton<YZUserInfo>.getInstance().isSwitchAccount())
        {
            YZEvent.pushEvent((int)EventType.DialogLoginClosed);
        }
        else
        {
            if (YZGame.bExtraceResource)
            {
                kFileState = InitFileState.kExtracting;
                extractLocalFile();
            }
            else if (YZGame.bUpdateResource)
            {
                kFileState = InitFileState.kUpdateFileStart;
                updateLocalFile();
            }
            else
            {
                initYZBundle();
            }
        }
    }

    void extractLocalFile()
    {
        string path = YZTools.getRunPathFile(YZGame.MD5_FILE);
        string bundlePath = YZTools.getRunPathFile(string.Format("{0}/", "Bundle"));
        string resPath = YZTools.getRunPathFile(string.Format("{0}/", "res"));
        string luaPath = YZTools.getRunPathFile(string.Format("{0}/", "Lua"));

        // Extraction is skipped when the MD5 list file and the Bundle, res and Lua directories all
        // exist at the run path. If any is missing, all four are removed and the directories
        // recreated empty before copying.
        if (File.Exists(path) && Directory.Exists(bundlePath) && Directory.Exists(resPath) && Directory.Exists(luaPath))
        {
            updateLocalFile();
        }
        else
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            if (Directory.Exists(bundlePath))
            {
                Directory.Delete(bundlePath, true);
            }
            Directory.CreateDirectory(bundlePath);

            if (Directory.Exists(resPath))
            {
                Directory.Delete(resPath, true);
            }
            Directory.CreateDirectory(resPath);

            if (Directory.Exists(luaPath))
            {
                Directory.Delete(luaPath, true);
            }
            Directory.CreateDirectory(luaPath);
            StartCoroutine("executeExtract");
        }
    }

    IEnumerator executeExtract()
    {
        // Copies the MD5 list from the data path first; that list then drives which files are
        // copied.
        string strRelative = YZGame.MD5_FILE;
        string strSrc = YZTools.getDataPathFile(strRelative);
        string strDest = YZTools.getRunPathFile(strRelative);

        yield return new WaitForEndOfFrame();
        YZDebug.Log("extract file:--->" + strDest);
        bool bOK = YZTools.copyFile(strSrc, strDest);
        setState("正在提取文件");
        // If the list cannot be copied, extraction is abandoned and control goes straight to
        // updateLocalFile.
        if (!bOK)
        {
            updateLocalFile();
        }
        else
        {
            setState("正在解壓文件");
            string[] files = File.ReadAllLines(strDest);
            for (int i = 0, max = files.Length; i < max; ++i)
            {
                // Only the first '|' field, the relative path, is used here; the same path is
                // resolved under both the data path and the run path.
                string[] line = files[i].Split('|');
                strSrc = YZTools.getDataPathFile(line[0]);
                strDest = YZTools.getRunPathFile(line[0]);
                string strDir = Path.GetDirectoryName(strDest);

                if (!Directory.Exists(strDir))
                {
                    Directory.CreateDirectory(strDir);
                    YZDebug.Log("create directory:--->" + strDir);
                }

                // Progress is pushed with the zero-based index before each copy. With 4 files the
                // handler sees 0 (ignored), 1, 2 and 3, so it shows at most 75%.
                YZEvent.pushEvent((int)EventType.FILE_LOADED_PROGRESS, strDest, i, files.Length);

                // Each file costs at least 0.1 seconds, so 200 files take 20 seconds or more.
                yield return new WaitForSeconds(0.1f);

                // The user database entry is never overwritten, which keeps local user data across
                // extractions.
                if (line[0] != YZGame.USER_DB)
                {
                    YZDebug.Log("extract file:--->" + strDest);
                    if (File.Exists(strDest))
                    {
                        File.Delete(strDest);
                    }
                    WWW www = new WWW(strSrc);
                    while (!www.isDone)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    File.WriteAllBytes(strDest, www.bytes);
                    www.Dispose();
                }
            }
            // A completed extraction also ends in updateLocalFile, which may still run
            // executeUpdate.
            updateLocalFile();
        }
        yield return 1;
    }

    string getIgnoreExt()
    {
        string strExt = string.Empty;
        return strExt;
    }

    void updateLocalFile()
    {
        // The pcExecute and androidExecute branches update when bUpdateResource is set, and the
        // iosExecute branch also requires isAllFunctionOpen. Each branch ends in initYZBundle,
        // either directly or after executeUpdate.
        YZTools.pcExecute(() =>
        {
            if (YZGame.bUpdateResource)
            {
                StartCoroutine("executeUpdate");
            }
            else
            {
                initYZBundle();
            }
        });
        YZTools.androidExecute(() =>
        {
            if (YZGame.bUpdateResource)
            {
                StartCoroutine("executeUpdate");
            }
            else
            {
                initYZBundle();
            }
        });
        YZTools.iosExecute(() =>
        {
            if (YZSingleton<YZUserInfo>.getInstance().isAllFunctionOpen() && YZGame.bUpdateResource)
            {
                StartCoroutine("executeUpdate");
            }
            else
            {
                initYZBundle();
            }
        });
    }

    IEnumerator executeUpdate()
    {
        setState("正在校對文件");
        // Downloads the MD5 list over the local copy, then queues each listed file whose local
        // copy is missing or has a different hash, and waits until the pool reports enough
        // finished.
        string strRelative = YZGame.MD5_FILE;
        string strDest = YZTools.getRunPathFile(strRelative);
        string strUrl = YZTools.getUpdateFileUrl(Constant.SERVER_DOMAIN, strRelative);
        // The key passed with the list download and polled by isDownloadFinished comes from
        // YZTools.md5(strDest), unlike md5file, which is used per file below.
        string strMD5String = YZTools.md5(strDest);
        DownloadPools dp = DownloadPools.getInstance();
        dp.clearPoolData();
        dp.startPool();
        yield return new WaitForSeconds(0.2f);
        dp.addTask(new DownloadTask(strUrl, strDest, strMD5String, null));
        while (!dp.isDownloadFinished(strMD5String))
        {
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.5f);
        dp.clearPoolData();
        string strFileMD5 = string.Empty;
        string[] files = File.ReadAllLines(strDest);
        for (int i = 0, max = files.Length; i < max; ++i)
        {
            // Each line is relativePath|md5; a line without a '|' throws IndexOutOfRangeException
            // at line[1].
            string[] line = files[i].Split('|');
            strRelative = line[0];
            strDest = YZTools.getRunPathFile(strRelative);
            strUrl = YZTools.getUpdateFileUrl(Constant.SERVER_DOMAIN, strRelative);
            strMD5String = line[1];

            if (!File.Exists(strDest))
            {
                dp.addTask(new DownloadTask(strUrl, strDest, strMD5String, null));
            }
            else
            {
                strFileMD5 = YZTools.md5file(strDest);
                bool bNeedDown = true;
                // In the editor with bUpdateResource off, an existing file is counted as finished
                // without a download.
                if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    //不更新资源启动，不下载更新文件
                    if (!YZGame.bUpdateResource)
                    {
                        dp.addToFinished(strFileMD5);
                        bNeedDown = false;
                    }
                }

                // A matching hash marks the file finished. The user database is never downloaded,
                // whatever its hash.
                if (strFileMD5 == strMD5String)
                {
                    dp.addToFinished(strFileMD5);
                    bNeedDown = false;
                }
                if (strRelative == YZGame.USER_DB)
                {
                    dp.addToFinished(strFileMD5);
                    bNeedDown = false;
                }
                if (bNeedDown)
                {
                    dp.addTask(new DownloadTask(strUrl, strDest, strMD5String, null));
                }
            }
        }
        // Polls every 0.1 seconds, pushes finished/total to updataAppProgress, and stops the pool
        // once the count reaches the number of list lines. An empty list skips the wait entirely.
        while (files.Length > 0)
        {
            int nFinished = dp.getFinishedCount();
            YZEvent.pushEvent((int)EventType.APP_UPDATE_PROGRESS, nFinished, files.Length);
            yield return new WaitForSeconds(0.1f);
            if (nFinished >= files.Length)
            {
                dp.exitPool();
                break;
            }
        }
        initYZBundle();
        yield return 1;
    }

    void downLoadFail()
    {
        string strTips = "更新文件失敗";
        // Retry resumes the download pool, while executeUpdate keeps polling in the meantime.
        YZWidget.getInstance().showConfirmWidget(strTips, () =>
        {
            DownloadPools.getInstance().resumePool();
        }, "重試");
    }

    void updataLoadProgress(string strDest, int num, int fileLenth)
    {
        // A zero index or zero total is ignored, which also avoids division by zero.
        if (num == 0 || fileLenth == 0)
        {
            return;
        }
        // For example, num 1 of 4 sets the bar to 0.25 and shows 25%.
        progress.value = (float)num / fileLenth;
        setState(string.Format("正在解壓資源   {0}%", Math.Round(progress.value, 2) * 100));
    }

    void updataAppProgress(int num, int fileLenth)
    {
        if (num == 0 || fileLenth == 0)
        {
            return;
        }
        // Uses the same arithmetic as updataLoadProgress, with the update text.
        progress.value = (float)num / fileLenth;
        setState(string.Format("正在更新資源   {0}%", Math.Round(progress.value, 2) * 100));
    }

    void updataProgressClient(int curr, int total)
    {
        progress.value = (float)curr / total;
    }

    void initYZBundle()
    {
        // Starts the Lua manager before loading the common bundle; the login buttons appear only
        // after the bundle coroutine finishes.
        YZLuaManager.startLuaManager();
        StartCoroutine("initCommonBundle");
    }

    IEnumerator initCommonBundle()
    {
        // With bundles off or no common bundle path, the coroutine goes straight to showLoginUI.
        if (YZGame.bUseBundle)
        {
            string strCommonBundle = YZTools.getBundlePath("common");
            if (!string.IsNullOrEmpty(strCommonBundle))
            {
                string strPath = string.Format("file:///" + strCommonBundle);
                WWW www = new WWW(strPath);
                while (!www.isDone)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                if (null != www.assetBundle)
                {
                    www.assetBundle.LoadAll();
                }
                www.Dispose();
            }
        }
        showLoginUI();
    }

    void checkDomainSuccess(string strJson)
    {
        // The probe's JSON needs state 1 to proceed. Then ipaddress becomes SERVER_IP, and
        // SERVER_IPADDRESS is cleared before the socket starts.
        LitJson.JsonData json = LitJson.JsonMapper.ToObject(strJson);
        int nState = YZTools.getData<int>(json, "state");
        if (nState == 1)
        {
            Constant.SERVER_IPADDRESS = null;
            Constant.SERVER_IP = YZTools.getData<string>(json, "ipaddress");
            startClientSocket();
        }
        else
        {
            // Any other state raises SERVER_CLOSE with the reply's msg, or a default maintenance
            // text, and serverBeenClosed then offers a retry.
            string strMessage = YZTools.getData<string>(json, "msg", "服務器處於維護狀態中,請稍候重試!");
            YZEvent.pushEvent((int)EventType.SERVER_CLOSE, strMessage);
        }
    }

    void checkDomainFailed()
    {
        string strTips = "當前網絡狀態較差，請檢查您的網絡設置後重試!";

        // The retry dialog reruns the full domain probe from the first domain.
        YZConfirmWidget confirmWidget = YZWidget.getInstance().showConfirmWidget(strTips, () =>
        {
            startCheckDomain();
        }, "重試", false);
        confirmWidget.setTextAlignment(true);
    }

    void startClientSocket()
    {
        YZDebug.Log("server state is OK ");
        startStatusTips("正在檢測服務器");
        initClientSocket();
    }

    void initClientSocket()
    {
        // Starts the shared SocketClient; success is handled through the NET_CLIENT__SUCCESS event
        // registered in OnEnable.
        SocketClient sclient = SocketClient.GetInstance();
        sclient.start();
    }

    void onFinishInitDB()
    {
        // Reads the domains ordered by order_id and skips reading when the reader is null. Entries
        // are appended, so a second call would add duplicates.
        string sql = "select domain from server_domain order by order_id ";
        YZDatabase.querySystemDB(sql, (SqliteDataReader sdr) =>
        {
            while (null != sdr && sdr.Read())
            {
                domainList.Add(YZTools.getData<string>(sdr, 0));
            }
        });
        startStatusTips("正在检测更新");
        // Only a switched account starts the domain check here; otherwise it waits for
        // NoNeedForceUpgrade.
        if (YZSingleton<YZUserInfo>.getInstance().isSwitchAccount())
        {
            startCheckDomain();
        }
    }

    void serverBeenClosed(string strMsg)
    {
        YZDebug.Log("server state is closed");
        // Stops the status animation and clears the label before the server message appears.
        startStatusTips(string.Empty);
        YZWidget.getInstance().showConfirmWidget(strMsg, () =>
        {
            startCheckDomain();
        }, "重試", false);
    }

    void startCheckDomain()
    {
        StartCoroutine("checkDomain");
    }

    IEnumerator checkDomain()
    {
        // Cleared first, so SERVER_DOMAIN stays empty if no domain answers.
        Constant.SERVER_DOMAIN = string.Empty;
        bool bOK = false;
        for (int i = 0, imax = domainList.Count; i < imax; ++i)
        {
            string strDomain = domainList[i];
            // The URL is filled from strJsonFormat with the domain, the JSON file name and a
            // current timestamp, so each probe requests a different URL.
            string strURL = string.Format(YZGame.strJsonFormat, strDomain, YZGame.strJsonFile, YZTools.GetTimeStamp());

            // Each domain gets 3.5 seconds, checked every 0.25 seconds. For example, three
            // unreachable domains take about 10.5 seconds before CHECK_DOMAIN_FAILED.
            long nEndTime = YZTools.getMillisecondsTimeStamp() + 3500;
            WWW www = new WWW(strURL);
            bool bTimeOut = false;
            while (!www.isDone && !bTimeOut)
            {
                bTimeOut = YZTools.getMillisecondsTimeStamp() > nEndTime;
                if (!bTimeOut)
                {
                    yield return new WaitForSeconds(0.25f);
                }
            }
            // A timeout or a WWW error marks this domain unusable, and the loop moves on to the
            // next.
            if (bTimeOut || !string.IsNullOrEmpty(www.error))
            {
                YZDebug.Log(strDomain + "-->域名不可用");
                if (!bTimeOut)
                {
                    YZDebug.Log(www.error);
                    www.Dispose();
                }
                else
                {
                    YZDebug.Log("超时...");
                    www.Dispose();
                }
            }
            else
            {
                bOK = true;
                YZDebug.Log(strDomain + "-->域名可用");
                YZDebug.Log(www.text);
                // The first answering domain wins: its response text goes to checkDomainSuccess
                // through the event, and the loop stops.
                Constant.SERVER_DOMAIN = strDomain;
                YZEvent.pushEvent((int)EventType.CHECK_DOMAIN_SUCCESS, www.text);
                www.Dispose();
                break;
            }
        }
        if (!bOK)
        {
            YZEvent.pushEvent((int)EventType.CHECK_DOMAIN_FAILED);
        }
    }

    void connectClientSocketSuccss()
    {
        if (kFileState == InitFileState.kExtracting)
        {
            startStatusTips("正在解壓文件");
            startInit();
        }
        else
        {
            if (kFileState == InitFileState.kUpdateFileEnd)
            {
                YZEvent.pushEvent((int)EventType.DialogLoginClosed);
            }
            else
            {
                string strTips = "連接成功！";
                YZWidget.getInstance().showToast(strTips);
            }
        }
    }

    void startStatusTips(string strStatusTips)
    {
        // The animation is started by name, so StopCoroutine with the same name ends the previous
        // run before a new text begins. An empty text just clears the label.
        StopCoroutine("updateStatusTips");
        nStatusID = 0;
        strCurrStatus = strStatusTips;
        if (!string.IsNullOrEmpty(strStatusTips))
        {
            StartCoroutine("updateStatusTips");
        }
        else
        {
            setState(string.Empty);
        }
    }

    IEnumerator updateStatusTips()
    {
        // Cycles every 0.5 seconds. With base text "Loading" it shows Loading, Loading.,
        // Loading.., Loading... and repeats, one full cycle every 2 seconds.
        while (true)
        {
            setState(getStatusTips(nStatusID));
            nStatusID++;
            if (nStatusID == 4)
            {
                nStatusID = 0;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    string getStatusTips(int nIdx)
    {
        string strTips = strCurrStatus;
        // Indexes outside 1–3, including 0, leave the text without dots.
        switch (nIdx)
        {
            case 1:
                strTips += ".";
                break;
            case 2:
                strTips += "..";
                break;
            case 3:
                strTips += "...";
                break;
        }
        return strTips;
    }

    IEnumerator downloadDatabase()
    {
        string strUrl = YZDatabase.getSystemDBURL(Constant.SERVER_DOMAIN);

        string strSystemDB = YZDatabase.getDataPathSystemDB();
        string strTargetDB = YZDatabase.getRunPathSystemDB();
        File.Delete(strTargetDB);
        WWW www = new WWW(YZTools.checkHttps(strUrl));
        long nEndTime = YZTools.getMillisecondsTimeStamp() + 5000;
        bool bTimeOut = false;
        while (!www.isDone && !bTimeOut)
        {
            bTimeOut = YZTools.getMillisecondsTimeStamp() > nEndTime;
            yield return new WaitForSeconds(0.25f);
        }
        if (bTimeOut || !string.IsNullOrEmpty(www.error))
        {
            YZTools.copyFile(strSystemDB, strTargetDB);
            www.Dispose();
            YZDebug.Log("database update failed!");
        }
        else
        {
            File.WriteAllBytes(strTargetDB, www.bytes);
            www.Dispose();
            YZDebug.Log("database update finished!");
        }
        yield return 1;
    }
}
