/*
 * Drives the login scene through the Scene harness and checks what each step leaves behind. Each
 * test calls Scene.start, then acts by pushing events, sending SDK messages, clicking buttons by
 * name and stepping frames with Scene.run or runUntil. It then checks server settings, popup text,
 * files on disk, run-time SQLite rows and the commands in the harness's server log. Private state
 * is read by reflection through Scene.field. Anything a test changes that outlives it, such as the
 * Constant server fields, the domain list, asset folders, database rows or the dispatch flag, is
 * put back in a finally block so later tests see the scene as Scene.start leaves it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void startCopiesTheDatabasesReadsTheDomainsPlaysHallMusicAndReadiesTheSdk()
    {
        Scene.start();
        Assert.True(File.Exists(Path.Combine(Scene.strRunPath, "assets/system.db")));
        Assert.True(File.Exists(Path.Combine(Scene.strRunPath, "assets/user.db")));
        LoginScene scene = Scene.builder.goLoginScene.GetComponent<LoginScene>();
        // domainList is private to LoginScene, so it is read by reflection; the test server's
        // domain has to be one of the candidates the domain check tries.
        Assert.Contains("game-server.example", (System.Collections.Generic.List<string>)Scene.field(scene, "domainList"));
        AudioSource audio = GameObject.Find("_Global").GetComponent<AudioSource>();
        Assert.True(audio.isPlaying);
        Assert.Equal("hall", audio.clip.name);
        // The SDK's answer to the ready message started the domain check, which found the server.
        Assert.Equal("127.0.0.1", Constant.SERVER_IP);
    }

    /// <summary>
    /// The domain the test server answers for; a successful check sets Constant.SERVER_DOMAIN to it
    /// and Constant.SERVER_IP to 127.0.0.1.
    /// </summary>
    const string strDomain = "game-server.example";

    /// <summary>
    /// Looks the component up on every call instead of caching it, so each test gets the one on the
    /// builder's current login scene object.
    /// </summary>
    static LoginScene scene()
    {
        return Scene.builder.goLoginScene.GetComponent<LoginScene>();
    }

    // The ready message the scene sends in OnEnable: the SDK answers with no forced update.
    static void sdkReady()
    {
        Hashtable table = new Hashtable();
        table["receiver"] = "Camera";
        YZSdkScript.callSDKFunction(SDKDataType.kReady, table);
    }

    /// <summary>
    /// Counts log lines that contain every fragment given, for example both " cmd 1000 " and the
    /// platuid pair. Callers pad ids with spaces so that cmd 1000 cannot match cmd 10000. Callers
    /// compare counts taken before and after an action, so lines left by earlier tests do not
    /// matter.
    /// </summary>
    static int serverLines(params string[] parts)
    {
        List<string> log = (List<string>)Scene.field(typeof(Scene), "serverLog");
        // The list is locked so that Count does not enumerate it while another holder of the same
        // lock is adding lines.
        lock (log)
        {
            return log.Count(strLine => parts.All(strLine.Contains));
        }
    }

    /// <summary>
    /// Opens a new connection on each call and returns the first column of the first row; callers
    /// ignore the result for inserts and updates. SQLite integers come back as long, which is why
    /// callers compare them with 1L and 2L.
    /// </summary>
    static object sql(string strPath, string strSql)
    {
        using (SqliteConnection con = new SqliteConnection("data source=" + strPath))
        {
            con.Open();
            using (SqliteCommand cmd = con.CreateCommand())
            {
                cmd.CommandText = strSql;
                return cmd.ExecuteScalar();
            }
        }
    }

    // Runs body, then hides its popup and puts back the server settings it changed.
    static void keepServerSettings(Action body)
    {
        // All three settings are captured before body runs, because the domain check inside body
        // rewrites them.
        string strIp = Constant.SERVER_IP, strAddress = Constant.SERVER_IPADDRESS, strOldDomain = Constant.SERVER_DOMAIN;
        try
        {
            body();
        }
        finally
        {
            // The popup is hidden and a tenth of a second is run before the settings are put back,
            // so the next test does not find a ConfirmWidget left open.
            YZWidget.getInstance().hideConfirmWidget();
            Scene.run(0.1f);
            Constant.SERVER_IP = strIp;
            Constant.SERVER_IPADDRESS = strAddress;
            Constant.SERVER_DOMAIN = strOldDomain;
        }
    }

    static void login()
    {
        // The empty load clears loadedLevelName, so the wait below can only pass once the guest
        // login has loaded a real level.
        Application.LoadLevelAsync(string.Empty);
        Scene.click("btnGuest");
        Assert.True(Scene.runUntil(() => Application.loadedLevelName != string.Empty), "a level loads");
    }

    [Fact]
    public void noForcedUpdateFindsTheServerAndOtherStatesShowTheMaintenancePopup()
    {
        Scene.start();
        keepServerSettings(() =>
        {
            // Clearing both fields means the assertions below can only pass if the check just made
            // sets them again.
            Constant.SERVER_IP = null;
            Constant.SERVER_DOMAIN = string.Empty;
            sdkReady();
            Assert.True(Scene.runUntil(() => Constant.SERVER_IP == "127.0.0.1", 15));
            Assert.Equal(strDomain, Constant.SERVER_DOMAIN);

            // A successful check with state 0 shows its own msg with a retry button. State 2 with
            // a null msg falls back to a fixed maintenance text.
            YZEvent.pushEvent(YZEvent.EVENT_CHECK_DOMAIN_SUCCESS, "{\"state\":0,\"msg\":\"closed for work\"}");
            Assert.True(Scene.runUntil(() => Scene.text("labContent") == "closed for work"));
            Assert.Equal("重試", Scene.text("labSure"));
            YZEvent.pushEvent(YZEvent.EVENT_CHECK_DOMAIN_SUCCESS, "{\"state\":2,\"msg\":null}");
            Assert.True(Scene.runUntil(() => Scene.text("labContent") == "服務器處於維護狀態中,請稍候重試!"));
        });
    }

    [Fact]
    public void checkDomainFallsBackToTheNextDomainAndItsFailurePopupRetries()
    {
        Scene.start();
        // The scene's list object is edited in place so the scene sees the change; saved keeps the
        // entries for the finally block.
        List<string> domains = (List<string>)Scene.field(scene(), "domainList");
        List<string> saved = new List<string>(domains);
        keepServerSettings(() =>
        {
            try
            {
                domains.Clear();
                // Names under .invalid never resolve, so the first candidate fails and the check
                // has to move on to the second.
                domains.AddRange(new[] { "gone.invalid", strDomain });
                Constant.SERVER_IP = null;
                sdkReady();
                Assert.True(Scene.runUntil(() => Constant.SERVER_IP == "127.0.0.1", 15));
                Assert.Equal(strDomain, Constant.SERVER_DOMAIN);

                // With only the failing domain left, the check runs out of candidates. It then
                // clears SERVER_DOMAIN, leaves SERVER_IP null and shows the bad-network popup.
                domains.RemoveAt(1);
                Constant.SERVER_IP = null;
                sdkReady();
                Assert.True(Scene.runUntil(() => Scene.text("labContent") == "當前網絡狀態較差，請檢查您的網絡設置後重試!", 15));
                Assert.Equal(string.Empty, Constant.SERVER_DOMAIN);
                Assert.Null(Constant.SERVER_IP);

                // Putting the working domain back lets the retry that follows succeed.
                domains.Add(strDomain);
                // The popup's buttons take clicks once its Start has run, a frame after it shows.
                Scene.run(0.1f);
                Scene.click("btnSure");
                // The retry has to find the server and also close the popup.
                Assert.True(Scene.runUntil(() => Constant.SERVER_IP == "127.0.0.1" && Scene.popup("ConfirmWidget") == null, 15));
            }
            finally
            {
                domains.Clear();
                domains.AddRange(saved);
            }
        });
    }

    [Fact]
    public void connectionExtractsThePackageFilesButUserDbWithProgressStartsLuaAndShowsTheButtons()
    {
        Scene.start();
        string strRun = Path.Combine(Scene.strRunPath, "assets");
        string strUserDB = Path.Combine(strRun, "user.db");
        GameObject buttons = (GameObject)Scene.field(scene(), "mobileButton");
        UIProgressBar progress = (UIProgressBar)Scene.field(scene(), "progress");
        UILabel status = (UILabel)Scene.field(scene(), "labStatus");
        string[] dirs = { "Bundle", "res", "Lua" };
        // A marker row with uid -2. If it survives extraction, user.db was not overwritten by the
        // packaged copy.
        sql(strUserDB, "insert into new_state values(-2,-2,-2)");
        // Without these folders the next connection extracts as on a first launch; other tests' files are kept aside.
        foreach (string strDir in dirs)
        {
            Directory.Move(Path.Combine(strRun, strDir), Path.Combine(strRun, strDir + ".keep"));
        }
        try
        {
            buttons.SetActive(false);
            progress.value = 0;
            // Restarting the socket runs the connection path again, and with the folders gone it
            // extracts everything.
            SocketClient.GetInstance().stop();
            SocketClient.GetInstance().start();
            List<string> texts = new List<string>();
            // Records the status text on every frame until the buttons show, so intermediate
            // progress texts can be checked afterwards.
            Assert.True(Scene.runUntil(() => { texts.Add(status.text); return buttons.activeSelf; }, 20));
            // Each files.txt line starts with a relative path before its first '|', and every
            // listed path must now exist under the run folder.
            foreach (string strLine in File.ReadAllLines(Path.Combine(Application.dataPath, "assets/files.txt")))
            {
                Assert.True(File.Exists(Path.Combine(strRun, strLine.Split('|')[0])), strLine);
            }
            // Progress stops at 5/6 and the status text reads 83% at that point, since 5/6 is
            // about 0.833.
            Assert.Equal(5f / 6, progress.value);
            Assert.Contains("正在解壓資源   83%", texts);
            Assert.Equal(1L, sql(strUserDB, "select count(*) from new_state where uid=-2"));
            Assert.True((bool)Scene.field(YZLuaManager.getInstance(), "bInit"));
        }
        finally
        {
            foreach (string strDir in dirs)
            {
                // The newly extracted folders are deleted first; otherwise the move of the kept
                // folders back would clash with them.
                Directory.Delete(Path.Combine(strRun, strDir), true);
                Directory.Move(Path.Combine(strRun, strDir + ".keep"), Path.Combine(strRun, strDir));
            }
            sql(strUserDB, "delete from new_state where uid=-2");
        }
    }

    [Fact]
    public void guestLoginFillsThePlayerAsksForMallDataAndLoadsGameOnFirstLaunchThenHall()
    {
        Scene.start();
        YZUserInfo user = YZSingleton<YZUserInfo>.getInstance();
        // strPlatUID is private, so it is cleared by reflection; the login then starts with no
        // stored platform uid.
        typeof(YZUserInfo).GetField("strPlatUID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(user, null);
        // An empty name makes the login fill in the default "Player" followed by the uid, as
        // asserted below.
        user.setName(string.Empty);
        // The current count of 5201 requests is taken as a baseline, so the wait below looks only
        // for a new one carrying this user's uid.
        int nMall = serverLines(" cmd 5201 ");
        login();
        Assert.Equal("1", user.getPlatID());
        Assert.True(serverLines(" cmd 1000 ", "\"platuid\":\"" + user.getPlatUID() + "\"") > 0);
        Assert.Equal("Player" + user.getUID(), user.getName());
        Assert.True(Scene.runUntil(() => serverLines(" cmd 5201 ", "\"uid\":" + user.getUID()) > nMall));

        // A player registered today, on a device that has not stored its regtime key yet.
        string strKey = "regtime_" + user.getUID();
        // An empty stored registration time counts as a first launch. The first login loads the
        // game level and stores today's date, and the second login finds it and loads the hall.
        PlayerPrefs.SetString(strKey, string.Empty);
        login();
        Assert.Equal("game", Application.loadedLevelName);
        Assert.Equal(YZTools.getToday(), PlayerPrefs.GetString(strKey));
        login();
        Assert.Equal("hall", Application.loadedLevelName);
    }

    [Fact]
    public void getUserInfoCallbackShowsEachErrorCodesMessageAndSureAsksAgain()
    {
        Scene.start();
        YZNetwork network = (YZNetwork)Scene.field(typeof(YZNetwork), "_instance");
        // The dispatch flag is saved so the finally block can restore it.
        bool bDispatch = (bool)Scene.field(network, "bStartDispatch");
        YZNetwork.startListener(true);
        try
        {
            // Each reply code is paired with the popup text it must produce. A code outside the
            // table, here -7, shows the reply's own msg.
            string[,] cases = {
                { "-3", "登陸時用戶校驗失敗,\n請稍後再試或聯系客服QQ：12345678" },
                { "-1600", "版本太老了,小主需要換新的了" },
                { "-1610", "手機異常\n請聯系客服QQ:12345678" },
                { "-1620", "賬號異常\n請聯系客服QQ:12345678" },
                { "-1630", "網絡沖突\n請切換網絡後重試" },
                { "-1640", "獲取用戶信息失敗,請稍後重試" },
                { "-7", "the reply's own text" } };
            for (int i = 0; i < cases.GetLength(0); i++)
            {
                // The reply goes straight into onRecvData, with no server involved, so each code
                // reaches the handler in turn.
                network.onRecvData(new Message(YZProtocol.SC_BASE_INFO, "{\"code\":" + cases[i, 0] + ",\"isPlaying\":false,\"msg\":\"the reply's own text\"}"));
                string strText = cases[i, 1];
                Assert.True(Scene.runUntil(() => Scene.text("labContent") == strText), cases[i, 0]);
            }
            int nAsked = serverLines(" cmd 1000 ");
            // The empty load lets the wait below tell when the resent login request has been
            // answered with a level load.
            Application.LoadLevelAsync(string.Empty);
            Scene.click("btnSure");
            Assert.True(Scene.runUntil(() => serverLines(" cmd 1000 ") > nAsked));
            // The answer (a login, or -3 if no test signed in yet) is handled before the scene is left as it was.
            Assert.True(Scene.runUntil(() => Application.loadedLevelName != string.Empty || Scene.popup("ConfirmWidget") != null));
        }
        finally
        {
            YZWidget.getInstance().hideConfirmWidget();
            Scene.run(0.1f);
            YZNetwork.startListener(bDispatch);
        }
    }

    [Fact]
    public void getUserInfoWithoutAReplyShowsTheRetryPopupAfterFiveSecondsAndAReplyCancelsIt()
    {
        Scene.start();
        YZWidget.getInstance().hideConfirmWidget();
        Scene.run(0.1f);
        // Pending events are drained first so that none of them lands inside the timed window
        // measured below.
        Scene.runUntil(() => ((IList)Scene.field(typeof(YZEvent), "eventList")).Count == 0);
        // With the socket stopped, the cmd 1000 sent on click gets no answer, so the timeout popup
        // has to appear.
        SocketClient.GetInstance().stop();
        float fClicked = Time.time;
        Scene.click("btnGuest");
        Assert.True(Scene.runUntil(() => Scene.popup("ConfirmWidget") != null));
        // The popup must appear between 5 and 5.5 seconds after the click.
        Assert.InRange(Time.time - fClicked, 5f, 5.5f);
        Assert.Equal("初始化玩家信息失敗!", Scene.text("labContent"));
        Assert.Equal("重試", Scene.text("labSure"));

        // Restarting the scene brings back a connection, so the retry's request can be answered.
        Scene.start();
        Scene.run(0.1f);
        int nAsked = serverLines(" cmd 1000 ");
        Application.LoadLevelAsync(string.Empty);
        Scene.click("btnSure");
        Assert.True(Scene.runUntil(() => serverLines(" cmd 1000 ") > nAsked && Application.loadedLevelName != string.Empty));
        // Runs past the 5-second limit to check that the answer cancelled the timeout and no popup
        // appeared.
        Scene.run(5.5f);
        Assert.Null(Scene.popup("ConfirmWidget"));
    }

    [Fact]
    public void initDatabasesOverwriteTheRunCopiesOnlyWhenThePackagedVersionIsNewer()
    {
        Scene.start();
        string strRunDB = Path.Combine(Scene.strRunPath, "assets/user.db");
        string strSystemDB = Path.Combine(Scene.strRunPath, "assets/system.db");
        string strPackagedDB = Path.Combine(Application.dataPath, "assets/user.db");
        // Both run copies are read into memory first and written back in the finally block.
        byte[] user = File.ReadAllBytes(strRunDB), system = File.ReadAllBytes(strSystemDB);
        YZDatabase database = YZDatabase.getInstance();
        try
        {
            // The marker row shows whether init replaced the run copy; dbver is set above the
            // packaged version.
            sql(strRunDB, "insert into new_state values(-1,-1,-1)");
            sql(strRunDB, "update dbver set ver=2");
            // compareDBVersion returns 1 when the first file's version is newer, -1 when it is
            // older and 0 when they match. The packaged copy is at version 1, as the equal result
            // below shows.
            Assert.Equal(1, database.compareDBVersion(strRunDB, strPackagedDB));
            Assert.Equal(-1, database.compareDBVersion(strPackagedDB, strRunDB));
            // A newer run copy is kept, so its version stays 2.
            YZDatabase.init(null);
            Assert.Equal(2L, sql(strRunDB, "select ver from dbver"));

            sql(strRunDB, "update dbver set ver=1");
            Assert.Equal(0, database.compareDBVersion(strRunDB, strPackagedDB));
            YZDatabase.init(null);
            Assert.Equal(1L, sql(strRunDB, "select count(*) from new_state where uid=-1"));

            sql(strRunDB, "update dbver set ver=0");
            // An older run copy is replaced by the packaged one. This removes the marker row and
            // brings dbver to the packaged version 1.
            YZDatabase.init(null);
            Assert.Equal(0L, sql(strRunDB, "select count(*) from new_state where uid=-1"));
            Assert.Equal(1L, sql(strRunDB, "select ver from dbver"));

            // So is the system database: a newer run copy, as the site's update leaves it, stays.
            sql(strSystemDB, "update dbver set ver=2");
            YZDatabase.init(null);
            Assert.Equal(2L, sql(strSystemDB, "select ver from dbver"));
        }
        finally
        {
            // Restores the exact bytes, including rows and versions changed above.
            File.WriteAllBytes(strRunDB, user);
            File.WriteAllBytes(strSystemDB, system);
        }
    }
}
