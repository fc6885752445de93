using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class DataTests
{
    const string SITE = "https://gamedown.game-server.example/zjh/";

    static List<string> userRows(string strSql)
    {
        List<string> rows = new List<string>();
        YZDatabase.queryUserDB(strSql, sdr =>
        {
            while (sdr.Read())
            {
                rows.Add(string.Join("|", Enumerable.Range(0, sdr.FieldCount).Select(i => sdr.GetValue(i).ToString())));
            }
        });
        return rows;
    }

    static string systemDomain()
    {
        string strDomain = null;
        YZDatabase.querySystemDB("select domain from server_domain", sdr =>
        {
            if (sdr.Read()) strDomain = sdr.GetString(0);
        });
        return strDomain;
    }

    static void notices(string strJson)
    {
        Scene.builder.goLoginScene.GetComponent<LoginScene>().getNoticeDataCallback(LitJson.JsonMapper.ToObject(strJson));
    }

    [Fact]
    public void databasesAnswerQueriesStoreNoticesAndKeepTheNewTipsStateTheBadgeShows()
    {
        Scene.start();
        Assert.Equal("game-server.example", systemDomain());
        Assert.Equal(new[] { "1" }, userRows("select ver from dbver"));

        notices("{\"notices\":[{\"id\":7,\"title\":\"A\",\"content\":\"first\",\"starttime\":\"2024-05-01 10:00:00\",\"endtime\":\"2024-06-01 10:00:00\",\"comment\":1},"
            + "{\"id\":8,\"title\":\"B\",\"content\":\"second\",\"starttime\":\"2024-05-02 10:00:00\",\"endtime\":\"2024-06-02 10:00:00\",\"comment\":0}]}");
        Assert.Equal(new[]
        {
            "7|A|first  (2024-05-01)|2024-05-01 10:00:00|2024-06-01 10:00:00|1|2",
            "8|B|second  (2024-05-02)|2024-05-02 10:00:00|2024-06-02 10:00:00|0|1",
        }, userRows("select * from notice order by id"));

        const int nTips = YZEvent.TIPS_STATE_BASE + 77;
        GameObject go = new GameObject("dataTipsHost");
        GameObject imgNew = new GameObject("imgNew");
        imgNew.transform.parent = go.transform;
        GameObject labNum = new GameObject("labNum");
        labNum.transform.parent = imgNew.transform;
        UILabel label = labNum.AddComponent<UILabel>();
        go.addNewTips(nTips, () => YZTools.getNewTipsState(nTips), NewTipsType.kTag);
        Assert.False(imgNew.activeSelf);

        YZTools.setNewTipsSate(nTips, 5);
        Assert.Equal(5, YZTools.getNewTipsState(nTips));
        Assert.True(Scene.runUntil(() => imgNew.activeSelf && label.text == "5"), "the badge shows the count");
        YZTools.setNewTipsSate(nTips, 150);
        Assert.True(Scene.runUntil(() => label.text == "99+"));
        // Replaced, not added: one row per uid and event.
        Assert.Single(userRows("select state from new_state where event_id=" + nTips));
        YZTools.setNewTipsSate(nTips, 0);
        Assert.True(Scene.runUntil(() => !imgNew.activeSelf), "the badge hides at 0");

        Object.Destroy(go);
        Scene.run(0.1f);
    }

    [Fact]
    public void noticesKeepSingleQuotesCutLongTimesAndReplaceTheWholeList()
    {
        Scene.start();
        notices("{\"notices\":[{\"id\":1,\"title\":\"x\",\"content\":\"y\",\"starttime\":\"2024-01-01 00:00:00\",\"endtime\":\"2024-01-02 00:00:00\",\"comment\":0}]}");
        notices("{\"notices\":[{\"id\":9,\"title\":\"It's new\",\"content\":\"don't miss\",\"starttime\":\"2024-05-01 10:00:00.000+08\",\"endtime\":\"2024-06-01 10:00:00.5\",\"comment\":2}]}");
        Assert.Equal(new[] { "9|It's new|don't miss  (2024-05-01)|2024-05-01 10:00:00|2024-06-01 10:00:00|2|1" },
            userRows("select * from notice"));
        // A notice without times keeps the "null" default.
        notices("{\"notices\":[{\"id\":3,\"title\":\"t\",\"content\":\"c\",\"starttime\":null,\"endtime\":null,\"comment\":0}]}");
        Assert.Equal(new[] { "3|t|c  (null)|null|null|0|1" }, userRows("select * from notice"));
    }

    static int systemVersion()
    {
        int nVer = 0;
        YZDatabase.querySystemDB("select ver from dbver", sdr =>
        {
            if (sdr.Read()) nVer = sdr.GetInt32(0);
        });
        return nVer;
    }

    [Fact]
    public void systemDatabaseUpdateDownloadsFromTheSiteAndFallsBackToThePackagedCopy()
    {
        Scene.start();
        string strRunDB = YZDatabase.getRunPathSystemDB();
        int nCalls = 0;
        // The site's system.db is version 2, the packaged one version 1.
        File.WriteAllText(strRunDB, "junk");
        Assert.Equal(1, YZDatabase.updateSystemDB("game-server.example", () => nCalls++));
        Assert.Equal(1, nCalls);
        Assert.Equal(2, systemVersion());
        Assert.Equal("game-server.example", systemDomain());

        File.WriteAllText(strRunDB, "junk");
        YZDatabase.updateSystemDB("unreachable.invalid", () => nCalls++);
        Assert.Equal(2, nCalls);
        Assert.Equal(1, systemVersion());

        LoginScene scene = Scene.builder.goLoginScene.GetComponent<LoginScene>();
        File.WriteAllText(strRunDB, "junk");
        scene.StartCoroutine((System.Collections.IEnumerator)Scene.call(scene, "downloadDatabase"));
        Assert.True(Scene.runUntil(() => systemVersion() == 2), "the scene downloads the database");
        Assert.Equal("game-server.example", systemDomain());
    }

    [Fact]
    public void downloadPoolFetchesFilesSkipsFinishedOnesAndOnFailureWaitsForTheRetryPrompt()
    {
        Scene.start();
        DownloadPools dp = DownloadPools.getInstance();
        dp.clearPoolData();
        dp.startPool();
        int nCalls = 0, nFails = 0, nMissing = 0;
        string strDir = Path.Combine(Scene.strRunPath, "pool");
        string strWritten = null;
        // The task is finished, and its callback runs, once the whole file is written.
        dp.addTask(new DownloadTask(SITE + "server.json", strDir + "/server.json", "md5-server", () =>
        {
            try { strWritten = File.ReadAllText(strDir + "/server.json"); } catch (IOException) { }
            Interlocked.Increment(ref nCalls);
        }));
        string strSite = File.ReadAllText(Path.Combine(Application.dataPath, "stubs/download/site/zjh/server.json"));
        Assert.True(Scene.runUntil(() => dp.isDownloadFinished("md5-server") && nCalls == 1), "the file downloads");
        Assert.Equal(strSite, strWritten);

        dp.addTask(new DownloadTask(SITE + "server.json", strDir + "/again.json", "md5-server", () => Interlocked.Increment(ref nCalls)));
        Assert.Equal(2, nCalls);
        Assert.False(File.Exists(strDir + "/again.json"));

        // A host name that can't be parsed fails in the request itself.
        DownloadTask bad = new DownloadTask("https://bad host/zjh/server.json", strDir + "/bad.json", "md5-bad", () => Interlocked.Increment(ref nFails));
        dp.addTask(bad);
        GameObject popup = null;
        Assert.True(Scene.runUntil(() => (popup = Scene.popup("ConfirmWidget")) != null && popup.activeSelf
            && popup.transform.FindChild("labContent").GetComponent<UILabel>().text == "更新文件失敗" && nFails == 1), "the retry prompt shows");
        Assert.Equal("重試", popup.transform.FindChild("btnSure/labSure").GetComponent<UILabel>().text);
        Assert.False(dp.isDownloadFinished("md5-bad"));
        dp.deleteTask(bad);

        dp.addTask(new DownloadTask(SITE + "server.json", strDir + "/later.json", "md5-later", null));
        Thread.Sleep(500);
        Assert.False(dp.isDownloadFinished("md5-later"), "the pool stopped");
        Scene.run(0.1f);
        popup.transform.FindChild("btnSure").gameObject.SendMessage("OnClick");
        Assert.True(Scene.runUntil(() => dp.isDownloadFinished("md5-later") && popup == null), "the retry closes the prompt and resumes the pool");

        // The exit ends the worker; the pool starts again, and a start while it runs restarts it.
        dp.exitPool();
        Assert.True(Scene.runUntil(() => (int)Scene.field(dp, "nMaxThread") == 0), "the worker ends");
        dp.startPool();
        dp.startPool();
        // A missing file fails and is retried, never finished.
        dp.addTask(new DownloadTask(SITE + "missing.json", strDir + "/missing.json", "md5-missing", () => Interlocked.Increment(ref nMissing)));
        dp.addTask(new DownloadTask(SITE + "server.json", strDir + "/restart.json", "md5-restart", null));
        Assert.True(Scene.runUntil(() => dp.isDownloadFinished("md5-restart") && nMissing > 1), "the pool runs again");
        Assert.False(dp.isDownloadFinished("md5-missing"));
        Assert.False(File.Exists(strDir + "/missing.json"));

        dp.exitPool();
        Assert.True(Scene.runUntil(() => (int)Scene.field(dp, "nMaxThread") == 0), "the worker ends");
        dp.clearPoolData();
    }

    [Fact]
    public void musicAndEffectSwitchesAreStoredAndMusicStartsHallOrGame()
    {
        Scene.start();
        AudioSource audio = GameObject.Find("_Global").GetComponent<AudioSource>();
        YZAudio.enableMusic(false, 0);
        Assert.False(audio.isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt("bgSound"));
        Assert.False(YZAudio.isMusicEnable());

        YZAudio.enableMusic(true, 0);
        Assert.True(audio.isPlaying);
        Assert.Equal("hall", audio.clip.name);
        Assert.Equal(0, PlayerPrefs.GetInt("bgSound"));
        // Already playing: the switch changes nothing.
        YZAudio.enableMusic(true, 1);
        Assert.Equal("hall", audio.clip.name);

        YZAudio.enableMusic(false, 0);
        YZAudio.enableMusic(true, 1);
        Assert.True(audio.isPlaying);
        Assert.Equal("gameNormal", audio.clip.name);

        YZAudio.enableEffect(false);
        Assert.Equal(1, PlayerPrefs.GetInt("effSound"));
        Assert.False(YZAudio.isEffectEnable());
        YZAudio.enableEffect(true);
        Assert.Equal(0, PlayerPrefs.GetInt("effSound"));

        YZAudio.enableMusic(false, 0);
        YZAudio.enableMusic(true, 0);
        Assert.Equal("hall", audio.clip.name);
    }
}
