/*
 * Runs the widget components of the login scene, both those the scene already holds and ones the
 * tests build by hand. Each test calls Scene.start() and then builds the GameObjects it needs. It
 * fills private serialized fields through set while the object is still inactive, so Awake and
 * OnEnable see them. Time advances either in fixed game-time frames with Scene.run or until a
 * condition holds with Scene.runUntil. Objects a test makes are destroyed and a frame is stepped
 * afterwards, so the next test starts without leftovers. Row and Page are small subclasses that
 * let the grid and switch tests set item heights and record which show overload ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

public class WidgetTests
{
    /// <summary>
    /// setItemInfo treats the info object as an int height. In the grid test, updateItemInfo(40)
    /// yields a 40-high row, as the positions there show.
    /// </summary>
    class Row : UIGridExItem
    {
        public override void setItemInfo(object info)
        {
            nHeight = (int)info;
        }
    }

    class Page : YZSwitchChildWidget
    {
        /// <summary>
        /// This records the parameter of the last show. -1024 marks the overload without a
        /// parameter.
        /// </summary>
        public int nShown;

        public override void showWidget()
        {
            base.showWidget();
            nShown = -1024;
        }

        /// <summary>
        /// The switch test's paramList also holds -1024 for tab B, so either overload leaves the
        /// same value for that tab.
        /// </summary>
        public override void showWidget(int nParam)
        {
            base.showWidget(nParam);
            nShown = nParam;
        }
    }

    static GameObject child(GameObject goParent, string strName)
    {
        GameObject go = new GameObject(strName);
        go.transform.parent = goParent.transform;
        return go;
    }

    /// <summary>
    /// Only instance fields declared non-public on the target's own runtime type are found.
    /// </summary>
    static void set(object target, string strField, object value)
    {
        target.GetType().GetField(strField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static int depth(string strPrefab)
    {
        // This throws if the popup is not open, because popup then returns null.
        return Scene.popup(strPrefab).GetComponent<UIPanel>().depth;
    }

    /// <summary>
    /// Closes everything the popup test can open and steps 0.1 s so the hides take effect before
    /// depths are read.
    /// </summary>
    static void hidePopups()
    {
        YZWidget w = YZWidget.getInstance();
        w.hideToast();
        w.hideLoadingWidget();
        w.hideNetworkErrorWidget();
        w.hideConfirmWidget();
        Scene.run(0.1f);
    }

    [Fact]
    public void popupsConfirmQueryToastAndLoadingHideAsTheyShouldAndStackFromDepth200()
    {
        Scene.start();
        YZWidget w = YZWidget.getInstance();
        // The YZWidget instance is the YZLoginWidget on the UI root.
        Assert.Same(Scene.builder.goUIRoot.GetComponent<YZLoginWidget>(), w);
        // Starting from no open popups makes the stack begin at 200.
        hidePopups();
        try
        {
            w.showToast("one");
            w.showLoadingWidget();
            w.showNetworkErrorWidget();
            // Depths follow show order, starting from 200.
            Assert.Equal(new[] { 200, 201, 202 }, new[] { depth("ToastWidget"), depth("LoadingWidget"), depth("NetworkErrorWidget") });
            Scene.run(1f);
            // Showing again raises the toast and restarts its 2 s.
            w.showToast("two");
            // The re-shown toast moves to the top and the others are renumbered down, so the stack
            // stays 200, 201, 202.
            Assert.Equal(new[] { 200, 201, 202 }, new[] { depth("LoadingWidget"), depth("NetworkErrorWidget"), depth("ToastWidget") });
            Assert.Equal("two", Scene.text("labToast"));
            // 1.85 s after "two" the toast is still open, and at 2.15 s it is gone.
            Scene.run(1.85f);
            Assert.NotNull(Scene.popup("ToastWidget"));
            Scene.run(0.3f);
            Assert.Null(Scene.popup("ToastWidget"));
            // Closing the network popup renumbers loading down to 200.
            w.hideNetworkErrorWidget();
            Scene.run(0.1f);
            Assert.Equal(200, depth("LoadingWidget"));
            // 5.75 s of steps after it was shown the loading popup is still open, and at 6.15 s it
            // has closed by itself.
            Scene.run(2.5f);
            Assert.NotNull(Scene.popup("LoadingWidget"));
            Scene.run(0.4f);
            Assert.Null(Scene.popup("LoadingWidget"));

            bool bSure = false;
            w.showConfirmWidget("sure?", () => bSure = true);
            Scene.run(0.1f);
            Assert.Equal("sure?", Scene.text("labContent"));
            // The confirm popup shows only the Sure button. Clicking it runs the callback and
            // closes the ConfirmWidget.
            Assert.Null(Scene.find("btnOk"));
            Scene.click("btnSure");
            Scene.run(0.1f);
            Assert.True(bSure);
            Assert.Null(Scene.popup("ConfirmWidget"));

            List<bool> answers = new List<bool>();
            foreach (string strButton in new[] { "btnOk", "btnCancel" })
            {
                // The query reuses the ConfirmWidget popup, but with Ok and Cancel instead of
                // Sure. Ok answers true and Cancel false.
                w.showQueryWidget("which?", answers.Add);
                Scene.run(0.1f);
                Assert.Null(Scene.find("btnSure"));
                Scene.click(strButton);
                Scene.run(0.1f);
                Assert.Null(Scene.popup("ConfirmWidget"));
            }
            Assert.Equal(new[] { true, false }, answers);
        }
        finally
        {
            // Any popups still open are closed even after a failed assert.
            hidePopups();
        }
    }

    [Fact]
    public void luaPrefabsForwardTheirLifeCycleAndBundleWidgetsShowAndHideByName()
    {
        Scene.start();
        // Bundles and Lua files are read under the run path's assets folder. Each bundle file here
        // is a text line with the prefab's name and components, and settings after the script that
        // takes them.
        string strAssets = Scene.strRunPath + "/assets/";
        Directory.CreateDirectory(strAssets + "Bundle");
        Directory.CreateDirectory(strAssets + "Lua/wt");
        File.WriteAllText(strAssets + "Bundle/wtShop.assetbundle", "wtShop YZLuaPrefab strLuaFile=wt/shop UILabel\n");
        File.WriteAllText(strAssets + "Bundle/wtTabs.assetbundle",
            "wtTabs YZLuaSwitchPrefab strLuaFile=wt/shop strItemName=item strLeftName=left strRightName=right UILabel\n");
        File.WriteAllText(strAssets + "Bundle/wtPlain.assetbundle", "wtPlain UILabel\n");
        // The Lua module appends each call it gets to the prefab's UILabel, so the label text
        // records the order. Update logs only once because of bUpdated.
        File.WriteAllText(strAssets + "Lua/wt/shop.lua", @"local t = {}
local function log(self, s) self.lab.text = self.lab.text .. s .. ';' end
function t.Awake(self, tf) self.lab = tf:GetComponent('UILabel'); log(self, 'Awake') end
function t.OnEnable(self) log(self, 'OnEnable') end
function t.Start(self) log(self, 'Start') end
function t.Update(self) if not self.bUpdated then self.bUpdated = true; log(self, 'Update') end end
function t.OnDisable(self) log(self, 'OnDisable') end
function t.OnDestroy(self) log(self, 'OnDestroy') end
function t.OnShow(self, n) log(self, 'OnShow ' .. n) end
function t.OnCreateWidget(self, names, tabs, prefabs) log(self, names:ToJson() .. tabs:ToJson() .. prefabs:ToJson()) end
return t
");
        YZWidget w = YZWidget.getInstance();
        w.showBundleWidget("wtShop");
        // The first show loads the bundle asynchronously, so the test waits for the clone.
        Assert.True(Scene.runUntil(() => Scene.popup("wtShop") != null));
        UILabel log = Scene.popup("wtShop").GetComponent<UILabel>();
        Scene.run(0.1f);
        w.hideBundleWidget("wtShop");
        Scene.run(0.1f);
        Assert.Null(Scene.popup("wtShop"));
        // A plain Lua prefab forwards the full life cycle, from Awake to OnDestroy after the hide.
        Assert.Equal("Awake;OnEnable;Start;Update;OnDisable;OnDestroy;", log.text);

        w.showBundleSwitchWidget("wtTabs", 3);
        Assert.True(Scene.runUntil(() => Scene.popup("wtTabs") != null));
        log = Scene.popup("wtTabs").GetComponent<UILabel>();
        // The switch prefab gets OnShow with the requested 3 right after OnEnable, then
        // OnCreateWidget with item, left and right keyed 1 to 3, and empty tab and prefab arrays.
        Assert.StartsWith("Awake;OnEnable;OnShow 3;{", log.text);
        foreach (string strPair in new[] { "\"1\":\"item\"", "\"2\":\"left\"", "\"3\":\"right\"", "{\"length\":\"0\"}{\"length\":\"0\"};" })
        {
            Assert.Contains(strPair, log.text);
        }
        w.hideBundleWidget("wtTabs");
        Scene.run(0.1f);
        Assert.EndsWith("OnDisable;OnDestroy;", log.text);

        // The text bundle can't hold arrays, so the loaded prefab gets its tab names here; the next show copies it.
        GameObject prefab = ((Dictionary<string, GameObject>)Scene.field(w, "bundlePrefab"))["wtTabs"];
        set(prefab.GetComponent<YZLuaSwitchPrefab>(), "strTabName", new[] { "gold", "gift" });
        // The prefab is cached now, so this show is read at once without waiting.
        w.showBundleSwitchWidget("wtTabs", 1);
        log = Scene.popup("wtTabs").GetComponent<UILabel>();
        foreach (string strPair in new[] { "OnShow 1;", "\"1\":\"gold\"", "\"2\":\"gift\"", "\"length\":\"2\"" })
        {
            Assert.Contains(strPair, log.text);
        }
        w.hideBundleWidget("wtTabs");

        // A prefab without the script is shown, loaded and then cached, with nothing to call.
        w.showBundleSwitchWidget("wtPlain", 1);
        Assert.True(Scene.runUntil(() => Scene.popup("wtPlain") != null));
        // A second show of the cached prefab without the script is also accepted.
        w.showBundleSwitchWidget("wtPlain", 1);
        w.hideBundleWidget("wtPlain");
        Scene.run(0.1f);
        // The bundle and Lua files are removed so they don't stay in the shared run folder.
        File.Delete(strAssets + "Bundle/wtShop.assetbundle");
        File.Delete(strAssets + "Bundle/wtTabs.assetbundle");
        File.Delete(strAssets + "Bundle/wtPlain.assetbundle");
        Directory.Delete(strAssets + "Lua/wt", true);
    }

    [Fact]
    public void delayedDestroyEventDestroysTheObjectAfterItsSeconds()
    {
        Scene.start();
        GameObject go = new GameObject("wtDoomed");
        float fStart = Time.time;
        // destoryLuaObject delays the destroy. The check below holds on game time: at least one
        // second must pass before the object is gone.
        YZTools.destoryLuaObject(go, 1f);
        Assert.True(Scene.runUntil(() => go == null));
        Assert.True(Time.time - fStart >= 1f);

        // A manager whose object is destroyed releases its Lua state.
        YZLuaManager main = YZLuaManager.getInstance();
        GameObject goManager = new GameObject("wtLuaManager");
        YZLuaManager manager = goManager.AddComponent<YZLuaManager>();
        YZLuaManager.startLuaManager();
        // _instance is set back to the scene's manager so later code keeps using it rather than
        // the one made here.
        typeof(YZLuaManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, main);
        Assert.NotNull(Scene.field(manager, "lua"));
        UnityEngine.Object.Destroy(goManager);
        Scene.run(0.05f);
        // Destroy takes effect on the next frame, and the destroyed manager has dropped its Lua
        // state.
        Assert.Null(Scene.field(manager, "lua"));
    }

    [Fact]
    public void gridExKeepsKeysUniqueStacksItemsDownwardAndNeverShrinksBelowItsFirstHeight()
    {
        Scene.start();
        GameObject goGrid = new GameObject("wtGrid");
        UIWidget widget = goGrid.AddComponent<UIWidget>();
        // The starting height of 50 is the grid's floor.
        widget.height = 50;
        UIGridEx grid = goGrid.AddComponent<UIGridEx>();
        GameObject prefab = new GameObject("wtRow");
        // The prefab stays inactive, but the items made from it come out active.
        prefab.SetActive(false);
        try
        {
            Row a = grid.addItem<Row>(prefab, "a");
            // A duplicate key and an empty key both return null instead of adding an item.
            Assert.Null(grid.addItem<Row>(prefab, "a"));
            Assert.Null(grid.addItem<Row>(prefab, ""));
            Row b = grid.addItem<Row>(prefab, "b");
            Row c = grid.addItem<Row>(prefab, "c");
            Assert.True(a.gameObject.activeSelf);
            Assert.Equal("b", b.name);
            grid.reposition();
            // Before any heights are set, repositioning keeps the height at 50.
            Assert.Equal(50, widget.height);

            a.updateItemInfo(40);
            b.updateItemInfo(60);
            c.updateItemInfo(20);
            grid.reposition();
            // Items stack downward by height: a at 0, b at -40 and c at -(40+60) = -100. The total
            // is 40+60+20 = 120.
            Assert.Equal(new[] { 0f, -40f, -100f }, new[] { a.transform.localPosition.y, b.transform.localPosition.y, c.transform.localPosition.y });
            Assert.Equal(120, widget.height);
            // This value, and the 1 for c further down, equal the item's offset divided by the
            // height left after it: 40/(120−60) and 60/(80−20). An unknown key gives -1.
            Assert.Equal(2f / 3, grid.getItemPercent("b"), 4);
            Assert.Equal(-1f, grid.getItemPercent("x"));

            grid.deleteItem("a");
            // Deleting an unknown key is ignored. The deleted object is gone after a frame.
            grid.deleteItem("x");
            Scene.run(0.05f);
            Assert.True(a == null);
            Assert.Same(c, grid.getItem<Row>("c"));
            Assert.Equal(1f, grid.getItemPercent("c"));
            grid.reposition();
            // With a gone, c moves up to -60 and the total falls to 60+20 = 80.
            Assert.Equal(-60f, c.transform.localPosition.y);
            Assert.Equal(80, widget.height);
            grid.deleteItem("b");
            grid.reposition();
            // Only c's 20 is left, but the height goes back to the 50 floor, not lower.
            Assert.Equal(50, widget.height);
        }
        finally
        {
            UnityEngine.Object.Destroy(goGrid);
            UnityEngine.Object.Destroy(prefab);
            Scene.run(0.1f);
        }
    }

    [Fact]
    public void switchWidgetShowsTabsWithTheirParamsAndSendsFilteredTabsToTheFirstOpenOne()
    {
        Scene.start();
        GameObject root = new GameObject("wtSwitch");
        // The root is kept inactive so the fields are all set before the switch widget first
        // enables.
        root.SetActive(false);
        GameObject tab = child(root, "tab");
        tab.AddComponent<UIToggle>();
        child(child(tab, "select"), "labSelect").AddComponent<UILabel>();
        child(child(tab, "unselect"), "labUnselect").AddComponent<UILabel>();
        GameObject left = child(root, "left");
        GameObject right = child(root, "right");
        // The third tab has no child widget.
        GameObject[] pages = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            if (i == 2)
            {
                continue;
            }
            pages[i] = child(root, "page" + i);
            pages[i].AddComponent<Page>();
        }
        YZSwitchWidget sw = root.AddComponent<YZSwitchWidget>();
        set(sw, "tabItem", tab);
        set(sw, "left", left.AddComponent<UIGrid>());
        set(sw, "right", right);
        set(sw, "childWidgetPrefab", pages);
        set(sw, "strTabName", new[] { "A", "B", "C", "D" });
        set(sw, "filterTab", new[] { 0 });
        set(sw, "paramList", new[] { 7, -1024, 9, 11 });
        YZUserInfo info = YZSingleton<YZUserInfo>.getInstance();
        // With all functions closed, filterTab {0} hides tab A.
        info.setAllFunctionOpen(false);
        try
        {
            root.SetActive(true);
            // The tab template stays hidden. Its clones live under left and the child widgets
            // under right, where shown[2] is page3 because page2 is null.
            Assert.False(tab.activeSelf);
            Transform[] tabs = { left.transform.GetChild(0), left.transform.GetChild(1), left.transform.GetChild(2) };
            Page[] shown = { right.transform.GetChild(0).GetComponent<Page>(), right.transform.GetChild(1).GetComponent<Page>(), right.transform.GetChild(2).GetComponent<Page>() };
            Assert.Equal(new[] { false, true, true }, Array.ConvertAll(tabs, t => t.gameObject.activeSelf));
            Assert.Equal("B", tabs[1].FindChild("select/labSelect").GetComponent<UILabel>().text);
            Assert.Equal("C", tabs[2].FindChild("unselect/labUnselect").GetComponent<UILabel>().text);
            Assert.DoesNotContain(shown, p => p.gameObject.activeSelf);

            // Index 0 is filtered, so the request moves to the first open tab: B is selected and
            // page1 is shown with its -1024.
            sw.showWidget(0);
            Assert.True(tabs[1].GetComponent<UIToggle>().value);
            Assert.Equal(new[] { false, true, false }, Array.ConvertAll(shown, p => p.gameObject.activeSelf));
            Assert.Equal(-1024, shown[1].nShown);

            // Tab D is selected, B's toggle turns off, and page3 gets paramList[3], which is 11.
            sw.showWidget(3);
            Assert.False(tabs[1].GetComponent<UIToggle>().value);
            Assert.Equal(new[] { false, false, true }, Array.ConvertAll(shown, p => p.gameObject.activeSelf));
            Assert.Equal(11, shown[2].nShown);
        }
        finally
        {
            info.setAllFunctionOpen(true);
            UnityEngine.Object.Destroy(root);
            Scene.run(0.1f);
        }
    }

    [Fact]
    public void gridAidDisablesItsWidgetOnTheFirstUpdateAgainAfterReset()
    {
        Scene.start();
        GameObject go = new GameObject("wtGridAid");
        UISprite sprite = go.AddComponent<UISprite>();
        GridAid aid = go.AddComponent<GridAid>();
        Assert.True(sprite.enabled);
        // The first update disables the sprite. reset re-enables it, and the next update disables
        // it again.
        Scene.run(0.05f);
        Assert.False(sprite.enabled);
        aid.reset();
        Assert.True(sprite.enabled);
        Scene.run(0.05f);
        Assert.False(sprite.enabled);
        UnityEngine.Object.Destroy(go);
        Scene.run(0.05f);
    }

    [Fact]
    public void longPressButtonCallsLongWhileHeldOverPointFourSecondsAndShortOnQuickRelease()
    {
        Scene.start();
        GameObject go = new GameObject("wtLongPress");
        int nLong = 0, nShort = 0;
        go.AddComponent<LongPressButton>().setClickDelegate(() => nLong++, () => nShort++);
        // One frame runs before pressing so that the component has started.
        Scene.run(0.05f);
        go.SendMessage("OnPress", true);
        // A 0.3 s hold followed by release counts as a short press.
        Scene.run(0.3f);
        go.SendMessage("OnPress", false);
        Assert.Equal(new[] { 0, 1 }, new[] { nLong, nShort });
        go.SendMessage("OnPress", true);
        Scene.run(0.5f);
        // A 0.5 s hold fires the long callback while still held. The release afterwards does not
        // also call the short one.
        Assert.Equal(1, nLong);
        go.SendMessage("OnPress", false);
        Assert.Equal(new[] { 1, 1 }, new[] { nLong, nShort });
        UnityEngine.Object.Destroy(go);
        Scene.run(0.05f);
    }

    [Fact]
    public void pokerShowsSuitAndRankOrItsBackAndResetsToItsRestState()
    {
        Scene.start();
        GameObject card = new GameObject("wtCard");
        // The card stays inactive until its three sprites are wired in.
        card.SetActive(false);
        YZPoker poker = card.AddComponent<YZPoker>();
        UISprite bg = child(card, "bg").AddComponent<UISprite>();
        UISprite flower = child(card, "flower").AddComponent<UISprite>();
        UISprite num = child(card, "num").AddComponent<UISprite>();
        set(poker, "pokerBg", bg);
        set(poker, "pokerFlower", flower);
        set(poker, "pokerNum", num);
        card.SetActive(true);

        // Card 13 shows a white face, flower_1 and poker_2 in black.
        poker.setPokerData(13);
        Assert.Equal(new[] { "poker_white", "flower_1", "poker_2" }, new[] { bg.spriteName, flower.spriteName, num.spriteName });
        Assert.Equal(Color.black, num.color);
        // true greys the face, and the next setPokerData turns it white again.
        poker.setPokerColor(true);
        Assert.Equal(Color.gray, bg.color);
        poker.setPokerData(12);
        Assert.Equal(new[] { "flower_0", "poker_1" }, new[] { flower.spriteName, num.spriteName });
        Assert.Equal(Color.red, num.color);
        Assert.Equal(Color.white, bg.color);

        // This saves the rest position, rotation and depth. -1 shows the back with both marks
        // hidden, at depth 10 for the face and 11 for the marks.
        poker.setOriData(new Vector3(5, 6, 0), Quaternion.identity, 10, -1);
        Assert.Equal("poker_back", bg.spriteName);
        Assert.False(flower.gameObject.activeSelf);
        Assert.False(num.gameObject.activeSelf);
        Assert.Equal(new[] { 10, 11, 11 }, new[] { bg.depth, flower.depth, num.depth });
        card.transform.localPosition = Vector3.zero;
        card.transform.localScale = Vector3.one * 2;
        poker.setPokerData(30);
        // The reset restores the saved position and unit scale, and shows the back again even
        // after card 30 was set.
        poker.resetOriData();
        Assert.Equal(new Vector3(5, 6, 0), card.transform.localPosition);
        Assert.Equal(Vector3.one, card.transform.localScale);
        Assert.Equal("poker_back", bg.spriteName);
        Assert.False(num.gameObject.activeSelf);
        UnityEngine.Object.Destroy(card);
        Scene.run(0.05f);
    }

    [Fact]
    public void framesAnimationNamesTheFramesOverTimeAndCallsBackWhenNotRepeating()
    {
        Scene.start();
        GameObject go = new GameObject("wtFrames");
        UISprite sprite = go.AddComponent<UISprite>();
        YZFramesAnimation anim = go.AddComponent<YZFramesAnimation>();
        int nDone = 0;
        anim.setFinishedCallback(() => nDone++);
        // Three frames of 0.1 s each, not repeating, with names formed from the pattern.
        anim.setAnimation("frame_{0}", 3, 0.1f, false, 0f);
        float fStart = Time.time;
        anim.playAnimation();
        List<string> names = new List<string> { sprite.spriteName };
        // Each change of sprite name is recorded, so the list holds the starting name followed by
        // each frame in order.
        Assert.True(Scene.runUntil(() =>
        {
            if (names[names.Count - 1] != sprite.spriteName)
            {
                names.Add(sprite.spriteName);
            }
            return nDone > 0;
        }, 5));
        Assert.Equal(new[] { "", "frame_1", "frame_2", "frame_3" }, names);
        Assert.True(Time.time - fStart >= 0.3f);
        // After a one-shot ends the sprite is disabled. Half a second more adds no second
        // callback.
        Assert.False(sprite.enabled);
        Scene.run(0.5f);
        Assert.Equal(1, nDone);

        // A loop after the one-shot plays; stopped by deactivation, then asked to play while
        // inactive, it plays when asked again.
        anim.setAnimation("loop_{0}", 2, 0.1f, true, 0f);
        anim.playAnimation();
        Assert.True(Scene.runUntil(() => sprite.spriteName == "loop_2", 1), "the loop plays");
        go.SetActive(false);
        anim.playAnimation();
        go.SetActive(true);
        // The name is blanked so the wait needs a freshly played frame.
        sprite.spriteName = "";
        anim.playAnimation();
        Assert.True(Scene.runUntil(() => sprite.spriteName == "loop_2", 1), "the loop plays again");
        UnityEngine.Object.Destroy(go);
        Scene.run(0.05f);
    }

    [Fact]
    public void headAndNetworkResourceLoadTheirImagesFromTheRunPath()
    {
        Scene.start();
        GameObject goHead = new GameObject("wtHead");
        UITexture texHead = goHead.AddComponent<UITexture>();
        YZHead head = goHead.AddComponent<YZHead>();
        // An empty URL loads the built-in avatar for index 1, named user_1.
        head.load("", 1);
        Assert.True(Scene.runUntil(() => texHead.mainTexture != null));
        Assert.Equal("user_1", texHead.mainTexture.name);

        // A PNG header is enough for the image's size: 200x50.
        byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 200, 0, 0, 0, 50 };

        // A second load stops the first: the first's late answer doesn't replace the newer, cached avatar.
        TcpListener slow = new TcpListener(IPAddress.Loopback, 0);
        slow.Start();
        // Cached images are stored in the download folder under the URL's MD5 with .png, and the
        // texture takes that name.
        string strCached = YZTools.getUrlMD5("http://wt/cached.png");
        File.WriteAllBytes(YZTools.getDownloadDir() + strCached + ".png", png);
        head.load("http://127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port + "/old.png", 1);
        head.load("http://wt/cached.png", 1);
        Assert.True(Scene.runUntil(() => texHead.mainTexture.name == strCached));
        using (TcpClient client = slow.AcceptTcpClient())
        {
            // Only now is the first request answered in full, after the newer avatar is already
            // shown.
            byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + png.Length + "\r\nConnection: close\r\n\r\n");
            client.GetStream().Write(reply, 0, reply.Length);
            client.GetStream().Write(png, 0, png.Length);
        }
        // Half a second of real time gives the late answer a chance to land before the check.
        Scene.runUntil(() => false, 0.5);
        Assert.Equal(strCached, texHead.mainTexture.name);
        slow.Stop();
        Directory.CreateDirectory(Scene.strRunPath + "/assets/res/wt");
        File.WriteAllBytes(Scene.strRunPath + "/assets/res/wt/wide.png", png);
        GameObject goPic = new GameObject("wtPicture");
        UITexture texPic = goPic.AddComponent<UITexture>();
        texPic.width = 100;
        // The texture's width becomes the image's 200, and the scale becomes 0.5, which is the old
        // 100 divided by 200.
        goPic.AddComponent<YZNetworkResource>().load("res/wt/wide.png");
        Assert.True(Scene.runUntil(() => texPic.mainTexture != null));
        Assert.Equal(200, texPic.width);
        Assert.Equal(Vector3.one * 0.5f, goPic.transform.localScale);
        Directory.Delete(Scene.strRunPath + "/assets/res/wt", true);
        UnityEngine.Object.Destroy(goHead);
        UnityEngine.Object.Destroy(goPic);
        Scene.run(0.05f);
    }

    [Fact]
    public void anchorsAndCameraAdjustorFitScreensOtherThanSixteenByNine()
    {
        Scene.start();
        GameObject go = new GameObject("wtScreen");
        try
        {
            // 960×720 is 4:3. (16/9) / (4/3) = 4/3 sets both the orthographic size and the y
            // scale.
            Screen.width = 960;
            Screen.height = 720;
            go.AddComponent<Camera>();
            go.AddComponent<UICameraAdjustor>();
            Assert.Equal(4f / 3, go.GetComponent<Camera>().orthographicSize, 4);
            YZAnchors anchors = go.AddComponent<YZAnchors>();
            Assert.Equal(new Vector3(1, 4f / 3, 1), go.transform.localScale);
            // 2560×720 is 32:9. (32/9) / (16/9) = 2 is the x scale once the anchors are adjusted
            // again.
            Screen.width = 2560;
            anchors.adjustWidgetSize();
            Assert.Equal(new Vector3(2, 1, 1), go.transform.localScale);
        }
        finally
        {
            // The 1280×720 screen is restored even if an assert fails, so later tests see 16:9.
            Screen.width = 1280;
            Screen.height = 720;
            UnityEngine.Object.Destroy(go);
            Scene.run(0.05f);
        }
    }
}
