/*
 * Runs the player-facing parts of the client against the shared login scene. Every test first
 * calls Scene.start(), which keeps the scene, the game server process and the socket up. It then
 * drives static SDK calls, the YZUserInfo singleton or a fresh YZUserInfo, and the YZTools and
 * extension helpers. Requests that reach the server are checked by reading the server's logged
 * lines through got. Asynchronous effects are awaited by stepping frames with Scene.runUntil.
 * Tests that change the shared player (all-functions flag, icon, lottery index, base info) save
 * the old value and set it back, so later tests see the same singleton state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// These are re-read on each access from the scene's camera object, and player is the one
    /// YZUserInfo singleton that every test shares.
    /// </summary>
    static Camera camera => Scene.builder.goCamera.GetComponent<Camera>();
    static YZSdkScript sdk => Scene.builder.goCamera.GetComponent<YZSdkScript>();
    static YZUserInfo player => YZSingleton<YZUserInfo>.getInstance();

    /// <summary>
    /// Lets the tests write JSON with single quotes: every ' becomes " before LitJson parses it, so
    /// no value in these strings can hold an apostrophe.
    /// </summary>
    static JsonData json(string s) => JsonMapper.ToObject(s.Replace('\'', '"'));
    /// <summary>
    /// Gives a date relative to the day the tests run, e.g. day(-19) is nineteen days before today
    /// as "yyyy-MM-dd", so date rules are checked against the real clock.
    /// </summary>
    static string day(int nDays) => DateTime.Today.AddDays(nDays).ToString("yyyy-MM-dd");

    // The requests (the part before " -> ") the server stand-in logged for one command.
    static List<string> got(int nCmd)
    {
        // serverLog is private to Scene and is read by reflection. Scene's reader thread appends
        // to it, so the lock is taken on that same list.
        List<string> log = (List<string>)Scene.field(typeof(Scene), "serverLog");
        lock (log)
        {
            // The spaces around the number keep cmd 1003 from matching a longer id that starts
            // with it. ToList copies the matches so callers can enumerate them after the lock is
            // released.
            return log.Where(s => s.Contains(" cmd " + nCmd + " ")).Select(s => s.Substring(0, s.IndexOf(" -> "))).ToList();
        }
    }

    /// <summary>
    /// Builds a full user-info reply in which only uid, registration time and maxcards vary. Gold
    /// is always 12345, which the gold-update test relies on when it checks that an ignored update
    /// left it alone.
    /// </summary>
    static JsonData reply(int nUid, string strRegTime, string strMaxCards)
    {
        return json("{'days':3,'linetime':60,'user':{'uid':" + nUid + ",'sex':1,'img':'','nickname':'n','addtimeString':'" + strRegTime
            + "','addr':'','comment':'','contact':'','viplevel':0,'win':0,'lose':0,'crystal':0,'gold':12345,'bankgold':0,'safegold':0,'charm':0,"
            + "'score':0,'paymoney':0,'did':'','drivid':0,'fid':0,'family':0,'familyVO':null,'notices':'','ispwd':0,'highuser':0,'maxcards':'" + strMaxCards + "'}}");
    }

    /// <summary>
    /// Steps frames until YZEvent's private queue is empty, so events queued by earlier calls are
    /// delivered before a handler is registered or counted.
    /// </summary>
    static void drainEvents()
    {
        Scene.runUntil(() => ((IList)Scene.field(typeof(YZEvent), "eventList")).Count == 0);
    }

    [Fact]
    public void rechargeOrderSends1003WithTheOrderAndAndroidAsOs()
    {
        Scene.start();
        YZSdkScript.createRechargeOrder(2, 488, RechargeMode.kVip, 3);
        // The request is sent asynchronously. Earlier tests may also have sent 1003, so the wait
        // and the pick below both filter on this order's amount.
        Assert.True(Scene.runUntil(() => got(1003).Exists(s => s.Contains("\"amount\":\"488\""))));
        string strOrder = got(1003).Last(s => s.Contains("\"amount\":\"488\""));
        // os is expected as android in this run, and the other three fields must all appear in the
        // same request line.
        foreach (string strPart in new[] { "\"nature\":\"2\"", "\"golded\":\"1\"", "\"side\":\"3\"", "\"os\":\"android\"" })
        {
            Assert.Contains(strPart, strOrder);
        }
    }

    [Fact]
    public void payCodesFollowTheTiersAndUnknownAmountsGiveZero()
    {
        Scene.start();
        // The two arrays run in parallel. 1 and 7 are not tiers, so their base code is 0.
        int[] prices = { 6, 10, 30, 50, 98, 100, 198, 200, 488, 500, 998, 1000, 1998, 2000, 1, 7 };
        int[] codes = { 3, 3, 4, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 0, 0 };
        for (int i = 0; i < prices.Length; i++)
        {
            // Modes 1 and 4 add 8 to a known code, e.g. 488 gives 8 in mode 0 and 16 in modes 1
            // and 4. An unknown price stays 0 in every mode.
            int nOffset = codes[i] == 0 ? 0 : 8;
            Assert.Equal(codes[i], YZSdkScript.getDataEx(prices[i], 1, 0));
            Assert.Equal(codes[i] + nOffset, YZSdkScript.getDataEx(prices[i], 1, 1));
            Assert.Equal(codes[i] + nOffset, YZSdkScript.getDataEx(prices[i], 1, 4));
            // Mode 6 adds 19 instead, e.g. 6 gives 3 + 19 = 22. Price 1 is the exception: it gives
            // 21 even though its base code is 0.
            Assert.Equal(prices[i] == 1 ? 21 : codes[i] == 0 ? 0 : codes[i] + 19, YZSdkScript.getDataEx(prices[i], 1, 6));
            // Modes 2 and 3 ignore the price and give 2 and 0 for every amount.
            Assert.Equal(2, YZSdkScript.getDataEx(prices[i], 1, 2));
            Assert.Equal(0, YZSdkScript.getDataEx(prices[i], 1, 3));
        }
        // Mode 5 codes only some prices: 6 and 11 give 19, 30 and 35 give 20, and 5, 12 and 36
        // give 0.
        Assert.Equal(new[] { 0, 19, 19, 0, 20, 20, 0 }, new[] { 5, 6, 11, 12, 30, 35, 36 }.Select(n => YZSdkScript.getDataEx(n, 1, 5)));
    }

    [Fact]
    public void shareResultsSend10103WithTheTypeElse10102()
    {
        Scene.start();
        // The counts are taken first so that lines logged by earlier tests don't affect the checks
        // below.
        int nTyped = got(10103).Count, nPlain = got(10102).Count;
        // The SDK answers shareSucceed("wechat|1").
        YZSdkScript.shareContent("1", "image", "text");
        Assert.True(Scene.runUntil(() => got(10103).Count == nTyped + 1));
        Assert.Contains("\"wechat\":\"1\"", got(10103).Last());
        // The typed request also carries the current player's uid.
        Assert.Contains("\"uid\":\"" + player.getUID() + "\"", got(10103).Last());
        // These three go to 10102: a negative type, an empty result and a negative result.
        sdk.shareSucceed("-1|x");
        sdk.shareSucceed("qq|");
        sdk.shareSucceed("qq|-1");
        Assert.True(Scene.runUntil(() => got(10102).Count == nPlain + 3));
        // The plain request does not carry the share type's name as a key.
        Assert.DoesNotContain("qq", got(10102).Last());
        // None of the three failed results added a typed request.
        Assert.Equal(nTyped + 1, got(10103).Count);
    }

    [Fact]
    public void appstoreTypeOneClosesAllFunctionsOthersOpenThemAndEmptyLeavesThem()
    {
        Scene.start();
        // The singleton's flag is saved and put back at the end, because the switch-widget test
        // also reads it.
        bool bOpen = player.isAllFunctionOpen();
        sdk.appstoreType("1");
        Assert.False(player.isAllFunctionOpen());
        // An empty value leaves the flag as it was, which here is closed by the call above.
        sdk.appstoreType("");
        Assert.False(player.isAllFunctionOpen());
        sdk.appstoreType("0");
        Assert.True(player.isAllFunctionOpen());
        player.setAllFunctionOpen(bOpen);
    }

    [Fact]
    public void headUploadSetsTheIconToTheUrlBeforeTheBar()
    {
        Scene.start();
        string strIcon = player.getIcon();
        // The icon is cleared first so the wait below can't be satisfied by an icon left over from
        // an earlier upload.
        player.setIcon(string.Empty);
        YZSdkScript.uploadHeadIcon(camera);
        bool bUploaded = Scene.runUntil(() => player.getIcon().EndsWith("/zjh/res/head.png"));
        // Only the part before '|' becomes the icon.
        sdk.newHeadUpload("https://h.example/1.png|123");
        string strSplit = player.getIcon();
        // An empty upload result keeps the current icon.
        sdk.newHeadUpload(string.Empty);
        string strKept = player.getIcon();
        // The icon is restored before the asserts so that a failing assert can't leave the shared
        // player changed.
        player.setIcon(strIcon);
        Assert.True(bUploaded);
        Assert.Equal("https://h.example/1.png", strSplit);
        Assert.Equal(strSplit, strKept);
    }

    [Fact]
    public void accountManagerPayFinishAndLogReachTheSdk()
    {
        Scene.start();
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // Synchronized serializes writes to the capture from any thread. The finally block always
        // puts the real console back, even if a call throws.
        Console.SetOut(TextWriter.Synchronized(output));
        try
        {
            YZSdkScript.accountManager(camera);
            YZSdkScript.pay(camera, "42", "order-p", 998, 1, 1);
            YZSdkScript.onFinish();
            YZSdkScript.androidOrIosOutputLog("player-log-line");
        }
        finally
        {
            Console.SetOut(console);
        }
        // The SDK stand-in only prints these calls.
        string strOut = output.ToString();
        Assert.Contains("[sdk] account manager", strOut);
        // 17 is the same number the pay-code table gives 998 (code 9) with the offset of 8.
        Assert.Contains("order order-p of uid 42, amount 998, item 17", strOut);
        Assert.Contains("[sdk] onFinish", strOut);
        Assert.Contains("player-log-line", strOut);
    }

    [Fact]
    public void userInfoAndInitDataFillThePlayerFromTheServersReplies()
    {
        Scene.start();
        YZUserInfo user = new YZUserInfo();
        // The registration time keeps only its date. Registering 19 days ago gives 2 bankrupt
        // times, and 20 days ago gives 1.
        user.initByUserInfo(reply(900001, day(-19) + " 00:00:00", "12,25,38"));
        Assert.Equal(900001, user.getUID());
        Assert.Equal(12345, user.getGold());
        Assert.Equal(day(-19), user.getRegTime());
        Assert.Equal(2, user.getBankruptTotalTimes());
        Assert.Equal(new[] { 12, 25, 38 }, user.getMaxCard());
        // An empty maxcards leaves the cards from the previous reply in place.
        user.initByUserInfo(reply(900001, day(-20) + " 00:00:00", ""));
        Assert.Equal(1, user.getBankruptTotalTimes());
        Assert.Equal(new[] { 12, 25, 38 }, user.getMaxCard());
        // coupon, ticketcard and roomcard become prop counts. Each usermedal entry becomes the
        // prop MEDAL_BASE + medaltype, here 2 of medal 3.
        user.initUserData(json("{'coupon':4,'ticketcard':5,'honor':null,'applyfid':0,'flag':0,'days':2,'isflow':0,'vipflag':0,'sharecount':3,"
            + "'sharegold':0,'tdmycount':0,'roomcard':6,'usermedal':[{'medaltype':3,'num':2}],'switch':[1,0]}"));
        Assert.Equal(4, user.getPropsNum(YZUserInfo.FAMILY_CUNPON_ID));
        Assert.Equal(5, user.getPropsNum(YZUserInfo.LOTTERY_CUNPON_ID));
        Assert.Equal(6, user.getPropsNum(YZUserInfo.ROOM_CARD_ID));
        Assert.Equal(2, user.getPropsNum(YZUserInfo.MEDAL_BASE + 3));
        Assert.True(user.isUserLookCardOrGoldUp());
    }

    [Fact]
    public void dailyRulesCountOnlyTodayAndKeepTheGoldmineClaimPerPlayer()
    {
        Scene.start();
        YZUserInfo user = new YZUserInfo();
        user.initByUserInfo(reply(900002, day(0) + " 00:00:00", ""));
        Assert.False(user.hasGetSignInReward());
        user.setSignInRewardFlag(1);
        Assert.True(user.hasGetSignInReward());
        Assert.Equal(1, user.getSignInTime());
        // Moving the private sign-in date back to yesterday makes the flag read as not taken
        // today.
        typeof(YZUserInfo).GetField("strSignInTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(user, day(-1));
        Assert.False(user.hasGetSignInReward());

        Assert.True(user.canGetGoldmine());
        user.setGoldmineTime(YZTools.getToday());
        Assert.False(user.canGetGoldmine());
        // The goldmine claim outlives the object and is keyed by uid: a new player with uid 900002
        // still sees today's claim, while uid 900003 does not.
        YZUserInfo again = new YZUserInfo();
        again.initByUserInfo(reply(900002, day(0) + " 00:00:00", ""));
        Assert.False(again.canGetGoldmine());
        again.initByUserInfo(reply(900003, day(0) + " 00:00:00", ""));
        Assert.True(again.canGetGoldmine());

        user.setOnlineGetNum(4);
        Assert.Equal(4, user.getOnlineGetNum());
        // The count is stored as "date,count" under "<uid>onlineGetNum". A date other than today
        // reads as 0 and rewrites the entry as today with 0.
        PlayerPrefs.SetString("900002onlineGetNum", day(-1) + ",4");
        Assert.Equal(0, user.getOnlineGetNum());
        Assert.Equal(day(0) + ",0", PlayerPrefs.GetString("900002onlineGetNum"));
    }

    [Fact]
    public void goldUpdatesOnlyForThisPlayerAndTellTheViews()
    {
        Scene.start();
        YZUserInfo user = new YZUserInfo();
        user.initByUserInfo(reply(900004, day(0) + " 00:00:00", ""));
        // Events queued by initByUserInfo are delivered before the handler is registered, so they
        // aren't counted.
        drainEvents();
        int nGoldEvents = 0;
        Action onGold = () => nGoldEvents++;
        YZEvent.regEvent<Action>(YZEvent.EVENT_USER_BASE + 7, onGold);
        // An update for another uid is ignored, so gold stays at the reply's 12345.
        user.updateGoldInfo(json("{'uid':900005,'gold':1,'crystal':null,'score':null}"));
        long nOther = user.getGold();
        user.updateGoldInfo(json("{'uid':900004,'gold':7,'crystal':null,'score':null}"));
        // The queued event is delivered before the handler is removed. Exactly one event then
        // shows the ignored update raised none.
        drainEvents();
        YZEvent.unregEvent<Action>(YZEvent.EVENT_USER_BASE + 7, onGold);
        Assert.Equal(12345, nOther);
        Assert.Equal(7, user.getGold());
        Assert.Equal(1, nGoldEvents);
    }

    [Fact]
    public void giftsAreReplacedWhilePropsAreMerged()
    {
        Scene.start();
        YZUserInfo user = new YZUserInfo();
        user.updateGiftInfo(json("[{'id':1,'num':2},{'id':3,'num':4}]"));
        // The second gift list replaces the first, so gift 1 drops to 0.
        user.updateGiftInfo(json("[{'id':3,'num':5}]"));
        user.updatePropsInfo(json("[{'id':1,'num':2},{'id':3,'num':4}]"));
        // Props are merged by id: prop 1 keeps 2, and prop 3 is overwritten to 5, not added to 9.
        user.updatePropsInfo(json("[{'id':3,'num':5}]"));
        Assert.Equal(new long[] { 0, 5, 2, 5 }, new[] { user.getGiftNum(1), user.getGiftNum(3), user.getPropsNum(1), user.getPropsNum(3) });
    }

    [Fact]
    public void broadcastsKeepTheNewest15AndTypeOneAlsoGoesToTheUserList()
    {
        Scene.start();
        YZUserInfo user = new YZUserInfo();
        // This adds 17 messages, m0 to m16. All but the last are type 1.
        for (int i = 0; i < 17; i++)
        {
            user.addNewBroadcast("m" + i, i < 16 ? 1 : 0);
        }
        // History keeps the newest 15 of all 17, which is m2 to m16. The user list takes only type
        // 1 (m0 to m15) and also keeps its newest 15, which is m1 to m15.
        Assert.Equal(Enumerable.Range(2, 15).Select(i => "m" + i), user.getHistoryBroadcast());
        Assert.Equal(Enumerable.Range(1, 15).Select(i => "m" + i), user.getUserBroadcast());
    }

    [Fact]
    public void lotteryBetsFollowTheSavedIndex()
    {
        Scene.start();
        YZUserInfo user = new YZUserInfo();
        int nOld = user.getLotteryEachIdx();
        Assert.Equal(new[] { 1, 5, 10, 20, 50 }, Enumerable.Range(0, 5).Select(user.getLotteryEachBets));
        user.setLotteryEachIdx(3);
        // The index is saved, not held per object: a fresh YZUserInfo reads index 3 and gets 20.
        // The old index is put back afterwards.
        int nBets = new YZUserInfo().getCurrLotteryEachBets();
        user.setLotteryEachIdx(nOld);
        Assert.Equal(20, nBets);
    }

    [Fact]
    public void roomOnlineCountsSumTheListedRooms()
    {
        Scene.start();
        YZUserInfo user = new YZUserInfo();
        user.setRoomData(json("[{'id':1,'num':4},{'id':2,'num':5},{'id':3,'num':6}]"));
        // parserRoomInfo must run after setRoomData for the counts below to exist.
        user.parserRoomInfo();
        // Rooms 1 and 3 give 4 + 6 = 10. The empty entry adds nothing, and an unlisted id gives 0.
        Assert.Equal(10, user.getOnlineNum("1,,3"));
        Assert.Equal(0, user.getOnlineNum("9"));
    }

    [Fact]
    public void unitsSwitchToYiAndWanAtTheirThresholds()
    {
        Scene.start();
        // Int units truncate toward zero: 19999 gives 1万 and 250000000 gives 2亿. Magnitudes up to
        // 9999 stay as plain digits.
        Assert.Equal(new[] { "2亿", "-1亿", "9999万", "1万", "9999", "-9万", "-10万", "-10万" },
            new long[] { 250000000, -100000000, 99999999, 19999, 9999, -99999, -100000, -100001 }.Select(n => n.toIntUnit()));
        Assert.Equal("1万", "12345".toIntUnit());
        // Float units keep two decimals, with 万 starting at 100000 for positives. On the negative
        // side -100000 still prints in full and only -100001 switches.
        Assert.Equal(new[] { "2.50亿", "-1.00亿", "10.00万", "99999", "-100000", "-10.00万" },
            new long[] { 250000000, -100000000, 100000, 99999, -100000, -100001 }.Select(n => n.toFloatUnit()));
        // The string overload parses first. 12345678 / 10000 = 1234.5678, which rounds to
        // 1234.57万.
        Assert.Equal("1234.57万", "12345678".toFloatUnit());
    }

    [Fact]
    public void jsonReadsParseTheTypeOrGiveTheDefault()
    {
        Scene.start();
        JsonData data = json("{'gold':1500,'n':'5','l':12345678901,'f':'1.5','b':true,'s':7,'bad':'x','none':null,'list':[3,'4']}");
        // getData<T> converts across JSON types: the string "5" reads as int 5 and the number 7
        // reads as "7". A JsonData read returns the very same node.
        Assert.Equal(5, data.getData<int>("n"));
        Assert.Equal(12345678901L, data.getData<long>("l"));
        Assert.Equal(1.5f, data.getData<float>("f"));
        Assert.True(data.getData<bool>("b"));
        Assert.Equal("7", data.getData<string>("s"));
        Assert.Same(data["list"], data.getData<JsonData>("list"));
        // A value that can't be converted, or a null, gives the default passed in.
        Assert.Equal(9, data.getData("bad", 9));
        Assert.Equal(8, data.getData("none", 8));
        // getJsonData returns the node when the key holds a value, and otherwise the default.
        Assert.Equal(1500, (int)(JsonData)data.getJsonData("gold", 7));
        Assert.Equal(8, data.getJsonData("none", 8));
        // This is an extension method, so a null JsonData still answers, with the default.
        Assert.Equal("d", ((JsonData)null).getData("n", "d"));
        Assert.Equal(4, data["list"].getData<int>(1));
        // Array reads use the index: '4' at index 1 converts to 4, and index 2 is past the end, so
        // it gives 6.
        Assert.Equal(6, data["list"].getData(2, 6));
    }

    [Fact]
    public void sqliteReadsParseTheColumnOrGiveTheDefault()
    {
        Scene.start();
        object[] values = null;
        // The values are filled inside the callback and asserted right after it, so the query is
        // expected to have finished by then. Column 9 lies beyond the three selected columns, so
        // getData(9, 4) gives its default.
        YZDatabase.querySystemDB("select 5, 'x', 12345678901", sdr =>
        {
            sdr.Read();
            values = new object[] { sdr.getData<int>(0), sdr.getData<string>(1), sdr.getData<long>(2), sdr.getData(9, 4) };
        });
        Assert.Equal(new object[] { 5, "x", 12345678901L, 4 }, values);
    }

    [Fact]
    public void hexToColorReadsEightAndSixDigitsElseWhite()
    {
        Scene.start();
        // Eight digits read as RRGGBBAA, e.g. 80 → 128/255 blue and 33 → 51/255 alpha. Six digits
        // get alpha 1, and any other length gives white.
        Assert.Equal(new Color(1, 0, 128 / 255f, 51 / 255f), "FF008033".hexToColor());
        Assert.Equal(new Color(0, 1, 0, 1), "00ff00".hexToColor());
        Assert.Equal(Color.white, "0f0".hexToColor());
    }

    [Fact]
    public void datesParseAndPrintTheirFormats()
    {
        Scene.start();
        DateTime time = new DateTime(2020, 2, 3, 4, 5, 6);
        Assert.Equal(time, "2020-02-03 04:05:06".toDateTime());
        Assert.Equal(time.Date, "2020-02-03".toDate());
        // toDateTime needs the full date and time, so a date-only string gives default(DateTime).
        // toDate of an empty string gives default too.
        Assert.Equal(default(DateTime), "2020-02-03".toDateTime());
        Assert.Equal(default(DateTime), "".toDate());
        Assert.Equal("2020-02-03", YZTools.DateTimeToString(time, "yyyy-MM-dd"));
        Assert.Equal("04:05:06", YZTools.DateTimeToString(time, "HH:mm:ss"));
        // Any format other than the two above prints the full date and time.
        Assert.Equal("2020-02-03 04:05:06", YZTools.DateTimeToString(time, "other"));
    }

    [Fact]
    public void md5OfTextAndFilesAndTheFileListLines()
    {
        Scene.start();
        string strDir = Path.Combine(Scene.strRunPath, "player-md5");
        Directory.CreateDirectory(strDir);
        string strFile = Path.Combine(strDir, "a.txt"), strList = Path.Combine(strDir, "files.txt");
        File.WriteAllText(strFile, "abc");
        const string strMD5 = "900150983cd24fb0d6963f7d28e17f72";
        Assert.Equal(strMD5, YZTools.md5("abc"));
        Assert.Equal(strMD5, YZTools.md5file(strFile));
        // A missing file hashes to an empty string rather than throwing.
        Assert.Equal(string.Empty, YZTools.md5file(Path.Combine(strDir, "none")));
        Assert.True(YZTools.generateFilesMD5Info(new[] { strFile }, strList, false));
        // The last argument chooses append or overwrite. false then true leaves two "path|md5"
        // lines, and false again leaves one.
        Assert.True(YZTools.generateFilesMD5Info(new[] { strFile }, strList, true));
        Assert.Equal(new[] { strFile + "|" + strMD5, strFile + "|" + strMD5 }, File.ReadAllLines(strList));
        Assert.True(YZTools.generateFilesMD5Info(new[] { strFile }, strList, false));
        Assert.Single(File.ReadAllLines(strList));
        // An empty file list returns false.
        Assert.False(YZTools.generateFilesMD5Info(new string[0], strList, false));
        Directory.Delete(strDir, true);
    }

    [Fact]
    public void pokerNamesIconsAndColoursFollowTheCardId()
    {
        Scene.start();
        // 0 is "2", 8 is "10" and 12 is "A".
        Assert.Equal(new[] { "2", "10", "J", "Q", "K", "A" }, new[] { 0, 8, 9, 10, 11, 12 }.Select(YZTools.getpokerNum));
        // Icons number the ranks differently: 13 gives poker_2, 24 gives poker_13 and 25 (an ace,
        // like 12) gives poker_1.
        Assert.Equal(new[] { "poker_2", "poker_13", "poker_1" }, new[] { 13, 24, 25 }.Select(YZTools.getPokerNumIcon));
        // Flower icons step every 13 ids, e.g. 12 → flower_0, 13 → flower_1 and 51 → flower_3.
        // Colours alternate by that group: red, black, red, black.
        Assert.Equal(new[] { "flower_0", "flower_1", "flower_3" }, new[] { 12, 13, 51 }.Select(YZTools.getPokerFlowerIcon));
        Assert.Equal(new[] { Color.red, Color.black, Color.red, Color.black }, new[] { 12, 13, 26, 39 }.Select(YZTools.getPokerColor));
    }

    [Fact]
    public void sdkBaseInfoFillsThePlayerAndItsCidDrivesTheFilters()
    {
        Scene.start();
        string[] keys = { "platuid", "plat", "cid", "version", "imsi", "deviceuid", "model", "ssid" };
        // The model has no getter, so it is read through Scene.field.
        Func<string[]> read = () => new[] { player.getPlatUID(), player.getPlatID(), player.getCID(), player.getVersion(), player.getIMSI(),
            player.getDeviceUID(), (string)Scene.field(player, "strModel"), player.getSSID() };
        string[] old = read();
        // receiveSDKData takes the JSON as a string. Its cid of 7 then drives the filters below.
        sdk.receiveSDKData(json("{'platuid':'pu','plat':'pl','cid':'7','version':'ve','imsi':'im','deviceuid':'de','model':'mo','ssid':'ss'}").ToJson());
        string[] now = read();
        // isInCIDSet matches whole entries: "3,7" contains 7, "3,77" does not, and "" holds
        // nothing. With cid 7, isNeedShow is false when 7 is in the first list, or when the second
        // list is non-empty and lacks 7.
        bool[] filters = { YZTools.isInCIDSet("3,7"), YZTools.isInCIDSet("3,77"), YZTools.isInCIDSet(""),
            YZTools.isNeedShow("7", ""), YZTools.isNeedShow("", "3"), YZTools.isNeedShow("3", "8,7"), YZTools.isNeedShow("", "") };
        // The old values are written back with the same keys before any assert, so a failure can't
        // leave the shared player holding the SDK values.
        JsonData back = new JsonData();
        for (int i = 0; i < keys.Length; i++)
        {
            back[keys[i]] = old[i];
        }
        player.setBaseInfo(back);
        Assert.Equal(new[] { "pu", "pl", "7", "ve", "im", "de", "mo", "ss" }, now);
        Assert.Equal(new[] { true, false, false, false, false, true, true }, filters);
        Assert.Equal(old, read());
    }
}
