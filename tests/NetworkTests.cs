/*
 * Checks YZNetwork message handling, the YZEvent bus and the ChannelBuffer byte reader against the
 * harness's test server. That server answers each command under the id it was sent. Commands go
 * out over the socket, and replies come back on another thread and are queued. The frame loop then
 * hands them to the handlers registered for their id. Events are queued the same way and run from
 * the frame loop, one per frame. Tests step frames with Scene.run, runUntil or EngineLoop.step,
 * and read private queues through Scene.field. Handlers, the dispatch flag, popups and focus state
 * are restored in finally blocks, because the scene and its singletons carry over between tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    static GameObject global()
    {
        // The _Global object carries the YZNetwork component that the focus test drives.
        return GameObject.Find("_Global");
    }

    static void drainEvents()
    {
        // Steps frames until YZEvent's private queue is empty, so every event pushed so far has
        // run.
        Assert.True(Scene.runUntil(() => ((IList)Scene.field(typeof(YZEvent), "eventList")).Count == 0));
    }

    /// <summary>
    /// Reports whether the named private queue of the network component holds a message with this
    /// command id; null entries are skipped.
    /// </summary>
    static bool queued(YZNetwork net, string strList, int nCmd)
    {
        return ((List<Message>)Scene.field(net, strList)).Exists(m => m != null && m.nCmdId == nCmd);
    }

    [Fact]
    public void commandsReachTheServerAndRepliesGoToTheHandlerOfTheirId()
    {
        Scene.start();
        YZNetwork.startListener(true);
        List<JsonData> replies = new List<JsonData>();
        int nOther = 0;
        Action<JsonData> onReply = d => replies.Add(d);
        Action<JsonData> onOther = d => nOther++;
        // Two ids are registered so the test can show that a reply reaches only the handler for
        // its own id.
        YZNetwork.regNetworkCmd(4321, onReply);
        YZNetwork.regNetworkCmd(4322, onOther);
        try
        {
            Hashtable data = new Hashtable();
            data["probe"] = "one";
            // A positive return means the command was accepted for sending.
            Assert.True(YZNetwork.sendNetworkCmd(4321, data) > 0);
            Assert.True(Scene.runUntil(() => replies.Count == 1));
            Assert.True(Scene.serverGot("cmd 4321 {\"probe\":\"one\"}"));
            // The test server answers ids it does not know with a msg naming the command.
            Assert.Equal("unknown command 4321", (string)replies[0]["msg"]);
            Assert.Equal(0, nOther);
        }
        finally
        {
            YZNetwork.unregNetworkCmd(4321, onReply);
            YZNetwork.unregNetworkCmd(4322, onOther);
        }
    }

    [Fact]
    public void theClientSendsAHeartbeatEveryFewSeconds()
    {
        Scene.start();
        int nBeats = 0;
        Action<JsonData> onBeat = d => nBeats++;
        YZNetwork.regNetworkCmd(Constant.COMM_HEARTBEAN, onBeat);
        try
        {
            // Allows up to 20 for two heartbeats to come back, since they are sent on a timer
            // rather than on demand.
            Assert.True(Scene.runUntil(() => nBeats >= 2, 20));
            Assert.True(Scene.serverGot("cmd 20000"));
        }
        finally
        {
            YZNetwork.unregNetworkCmd(Constant.COMM_HEARTBEAN, onBeat);
        }
    }

    [Fact]
    public void aReconnectReplyRaisesEvent105()
    {
        Scene.start();
        YZNetwork.startListener(true);
        int nReconnected = 0;
        Action onReconnected = () => nReconnected++;
        YZEvent.regEvent(YZEvent.EVENT_RECONNECT_OK, onReconnected);
        try
        {
            Hashtable data = new Hashtable();
            data["uid"] = 0;
            // Sending reconnect data makes the reply raise EVENT_RECONNECT_OK on the event bus.
            YZNetwork.sendNetworkCmd(Constant.COMM_RECONNECT_DATA, data);
            Assert.True(Scene.runUntil(() => nReconnected > 0));
        }
        finally
        {
            YZEvent.unregEvent(YZEvent.EVENT_RECONNECT_OK, onReconnected);
        }
    }

    [Fact]
    public void event103ShowsTheNetworkErrorPopup104HidesItAndItsButtonReconnects()
    {
        Scene.start();
        int nReconnects = 0;
        Action onReconnect = () => nReconnects++;
        YZEvent.regEvent(YZEvent.EVENT_RECONNECT_NETWORK, onReconnect);
        try
        {
            YZEvent.pushEvent(YZEvent.EVENT_NETWORK_ERROR);
            Assert.True(Scene.runUntil(() => Scene.popup("NetworkErrorWidget") != null));
            YZEvent.pushEvent(YZEvent.EVENT_NETWORK_OK);
            Assert.True(Scene.runUntil(() => Scene.popup("NetworkErrorWidget") == null));

            // The socket is stopped before the second error, so the popup's button has to
            // reconnect it.
            SocketClient.GetInstance().stop();
            YZEvent.pushEvent(YZEvent.EVENT_NETWORK_ERROR);
            Assert.True(Scene.runUntil(() => Scene.popup("NetworkErrorWidget") != null));
            Scene.click("btnSure");
            // The button must raise EVENT_RECONNECT_NETWORK once, leave the socket connected and
            // close the popup.
            Assert.True(Scene.runUntil(() => nReconnects == 1 && SocketClient.GetInstance().isConnect() && Scene.popup("NetworkErrorWidget") == null));
        }
        finally
        {
            YZEvent.unregEvent(YZEvent.EVENT_RECONNECT_NETWORK, onReconnect);
            YZWidget.getInstance().hideNetworkErrorWidget();
        }
    }

    [Fact]
    public void aStoppedServerShowsTheNetworkErrorPopup()
    {
        Scene.start();
        try
        {
            // Once the server stops, the client must notice on its own, show the popup and report
            // no connection.
            Scene.stopServer();
            Assert.True(Scene.runUntil(() => Scene.popup("NetworkErrorWidget") != null));
            Assert.False(YZNetwork.isConnect());
        }
        finally
        {
            YZWidget.getInstance().hideNetworkErrorWidget();
            // Restarting brings the server back for later tests.
            Scene.start();
        }
    }

    [Fact]
    public void losingFocusPushes101AndRegainingItPushes102After5sOr112After180s()
    {
        Scene.start();
        YZNetwork net = global().GetComponent<YZNetwork>();
        // nStopTime records when focus was lost; backdating it stands in for time spent in the
        // background.
        FieldInfo stopTime = typeof(YZNetwork).GetField("nStopTime", BindingFlags.Instance | BindingFlags.NonPublic);
        List<int> events = new List<int>();
        Action on101 = () => events.Add(101), on102 = () => events.Add(102), on112 = () => events.Add(112);
        YZEvent.regEvent(101, on101);
        YZEvent.regEvent(102, on102);
        YZEvent.regEvent(112, on112);
        try
        {
            global().SendMessage("OnApplicationFocus", false);
            Assert.True(YZNetwork.isOnBackground());
            // Coming back right away pushes no event and only clears the background flag.
            global().SendMessage("OnApplicationFocus", true);
            Assert.False(YZNetwork.isOnBackground());
            global().SendMessage("OnApplicationFocus", false);
            // Six seconds away makes the return push 102; at 181 seconds it pushes 112 instead.
            // The expected list is therefore 101, 101, 102, 101, 112.
            stopTime.SetValue(net, YZTools.GetTimeStamp() - 6);
            global().SendMessage("OnApplicationFocus", true);
            global().SendMessage("OnApplicationFocus", false);
            stopTime.SetValue(net, YZTools.GetTimeStamp() - 181);
            global().SendMessage("OnApplicationFocus", true);
            drainEvents();
            Assert.Equal(new[] { 101, 101, 102, 101, 112 }, events);
        }
        finally
        {
            YZEvent.unregEvent(101, on101);
            YZEvent.unregEvent(102, on102);
            YZEvent.unregEvent(112, on112);
            // Back in the foreground: the 112 branch leaves it marked as in the background.
            stopTime.SetValue(net, YZTools.GetTimeStamp());
            global().SendMessage("OnApplicationFocus", true);
        }
    }

    [Fact]
    public void eventsReachCSharpAndLuaHandlersWithZeroToThreeValuesUntilUnregistered()
    {
        Scene.start();
        List<string> got = new List<string>();
        Action on0 = () => got.Add("0");
        Action<object> on1 = a => got.Add("1:" + a);
        Action<string, int> on2 = (a, b) => got.Add("2:" + a + b);
        Action<string, int, bool> on3 = (a, b, c) => got.Add("3:" + a + b + c);
        YZEvent.regEvent(901, on0);
        YZEvent.regEvent(902, on1);
        YZEvent.regEvent(903, on2);
        YZEvent.regEvent(904, on3);
        string strScript = Path.Combine(Scene.strRunPath, "assets/Lua/networkTestsEvent.lua");
        // The Lua script registers a handler for 905 that shows a toast, so a toast reading "lua
        // hi" proves the event reached Lua.
        File.WriteAllText(strScript, "YZEvent.regEvent(905, function(v) YZWidget.getInstance():showToast('lua ' .. v) end)");
        try
        {
            // The script is bound by its name without the .lua extension.
            YZLuaManager.getInstance().bindLuaScript("networkTestsEvent");
            YZEvent.pushEvent(901);
            YZEvent.pushEvent(902, (object)"a");
            YZEvent.pushEvent(903, "b", 2);
            YZEvent.pushEvent(904, "c", 3, true);
            YZEvent.pushEvent(905, "hi");
            Assert.True(Scene.runUntil(() => Scene.text("labToast") == "lua hi"));
            // C# handlers get zero to three values with their types kept, such as the int 2 and
            // the bool true.
            Assert.Equal(new[] { "0", "1:a", "2:b2", "3:c3True" }, got);

            YZEvent.unregEvent(901, on0);
            // After unregistering, pushing 901 again must not add a fifth entry.
            YZEvent.pushEvent(901);
            drainEvents();
            Assert.Equal(4, got.Count);
        }
        finally
        {
            YZEvent.unregEvent(901, on0);
            YZEvent.unregEvent(902, on1);
            YZEvent.unregEvent(903, on2);
            YZEvent.unregEvent(904, on3);
            // A null handler removes every handler on the id, which also clears the one the Lua
            // script added.
            YZEvent.unregEvent(905, null);
            File.Delete(strScript);
            YZWidget.getInstance().hideToast();
        }
    }

    [Fact]
    public void theEventBusRunsOneEventAFrameMatchesHandlerTypesAndKeepsEachHandlerOnce()
    {
        Scene.start();
        int nCount = 0, nTyped = 0;
        object objGot = null;
        Action count = () => nCount++;
        Action other = () => nCount += 100;
        Action<int> typed = n => nTyped = n;
        Action<object> untyped = o => objGot = o;
        YZEvent.regEvent(910, count);
        // The second registration of the same delegate is ignored; otherwise each push would add 2
        // instead of 1.
        YZEvent.regEvent(910, count);
        YZEvent.regEvent(911, typed);
        YZEvent.regEvent(912, untyped);
        try
        {
            drainEvents();
            // Ten events are queued at once, and each step runs exactly one of them, so the count
            // after step i is i.
            for (int i = 0; i < 10; i++)
            {
                YZEvent.pushEvent(910);
            }
            for (int i = 1; i <= 10; i++)
            {
                EngineLoop.step(1f / 30);
                Assert.Equal(i, nCount);
            }

            YZEvent.pushEvent(911, 7);
            YZEvent.pushEvent(912, (object)"x");
            drainEvents();
            Assert.Equal(7, nTyped);
            Assert.Equal("x", objGot);

            // A handler that throws, here on a value of another type, loses only its own event.
            YZEvent.pushEvent(911, "eight");
            YZEvent.pushEvent(912, (object)"y");
            drainEvents();
            Assert.Equal("y", objGot);

            YZEvent.regEvent(910, other);
            // The null unregister removes both count and other from 910, so the push below leaves
            // nCount at 10.
            YZEvent.unregEvent(910, null);
            YZEvent.pushEvent(910);
            drainEvents();
            Assert.Equal(10, nCount);
        }
        finally
        {
            YZEvent.unregEvent(910, null);
            YZEvent.unregEvent(911, typed);
            YZEvent.unregEvent(912, untyped);
        }
    }

    [Fact]
    public void repliesRunBeforeBroadcastsOneAFrameAndAThrowingHandlerSkipsTheRestOfItsMessage()
    {
        Scene.start();
        YZNetwork.startListener(true);
        YZNetwork net = global().GetComponent<YZNetwork>();
        List<string> order = new List<string>();
        Action<JsonData> onBroadcast = d => order.Add("101");
        Action<JsonData> onReply = d => order.Add("4321");
        // The thrower is registered ahead of afterThrower on 4323, to show that the exception
        // stops the rest of that message's handlers.
        Action<JsonData> thrower = d => { order.Add("throw"); throw new InvalidOperationException("test"); };
        Action<JsonData> afterThrower = d => order.Add("after");
        YZNetwork.regNetworkCmd(Constant.COMM_BROADCAST, onBroadcast);
        YZNetwork.regNetworkCmd(4321, onReply);
        YZNetwork.regNetworkCmd(4323, thrower);
        YZNetwork.regNetworkCmd(4323, afterThrower);
        try
        {
            // The server answers with the id it was sent, so 101 comes back as a broadcast, first.
            YZNetwork.sendNetworkCmd(Constant.COMM_BROADCAST, null);
            YZNetwork.sendNetworkCmd(4321, null);
            YZNetwork.sendNetworkCmd(4323, null);
            // Waits in real time, without stepping frames, until the socket thread has queued both
            // lists. Order is then decided by dispatch, not by arrival.
            Assert.True(SpinWait.SpinUntil(() => queued(net, "broadcastList", 101) && queued(net, "messageList", 4323), 5000));
            List<int> counts = new List<int>();
            // Steps until the broadcast is handled, recording the running count after each frame.
            while (!order.Contains("101") && counts.Count < 30)
            {
                EngineLoop.step(1f / 30);
                counts.Add(order.Count);
            }
            // Replies run first, 4321 then 4323's thrower, with afterThrower skipped; the
            // broadcast follows them.
            Assert.Equal(new[] { "4321", "throw", "101" }, order);
            for (int i = 0; i < counts.Count; i++)
            {
                // Between two frames the count grows by at most one, meaning one message per
                // frame.
                Assert.True(counts[i] - (i == 0 ? 0 : counts[i - 1]) <= 1, "one message a frame");
            }
            Scene.run(0.5f);
            Assert.Equal(3, order.Count);
            // The message whose handler threw is still removed from the queue and is not tried
            // again.
            Assert.False(queued(net, "messageList", 4323));
        }
        finally
        {
            YZNetwork.unregNetworkCmd(Constant.COMM_BROADCAST, onBroadcast);
            YZNetwork.unregNetworkCmd(4321, onReply);
            YZNetwork.unregNetworkCmd(4323, null);
        }
    }

    [Fact]
    public void beforeDispatchStartsEveryMessageButTheHeartbeatIsDropped()
    {
        Scene.start();
        int nReplies = 0, nBeats = 0;
        Action<JsonData> onReply = d => nReplies++;
        Action<JsonData> onBeat = d => nBeats++;
        YZNetwork.regNetworkCmd(4321, onReply);
        YZNetwork.regNetworkCmd(Constant.COMM_HEARTBEAN, onBeat);
        // With dispatch off, heartbeat replies still reach their handler while other replies are
        // dropped.
        YZNetwork.startListener(false);
        try
        {
            YZNetwork.sendNetworkCmd(4321, null);
            YZNetwork.sendNetworkCmd(Constant.COMM_HEARTBEAN, null);
            YZNetwork.sendNetworkCmd(Constant.COMM_HEARTBEAN, null);
            // At most one timed heartbeat can land before the 4321 reply, so the second beat came after it.
            Assert.True(Scene.runUntil(() => nBeats >= 2));
            // Turning dispatch back on must not deliver the dropped 4321 reply later.
            YZNetwork.startListener(true);
            Scene.run(0.5f);
            Assert.Equal(0, nReplies);
        }
        finally
        {
            YZNetwork.startListener(true);
            YZNetwork.unregNetworkCmd(4321, onReply);
            YZNetwork.unregNetworkCmd(Constant.COMM_HEARTBEAN, onBeat);
        }
    }

    [Fact]
    public void channelBufferReadsInOrderShortsInNetworkOrderIntsInMachineOrderAndThrowsPastTheEnd()
    {
        byte[] content = { 0x01, 0x02, 0x40, 0xE2, 0x01, 0x00, (byte)'Z', (byte)'a', (byte)'b', 0xFF, 0xFF, (byte)'c' };
        // The content is gzip-compressed because ChannelBuffer decompresses the payload it is
        // given before reading.
        MemoryStream zipped = new MemoryStream();
        using (GZipStream gzip = new GZipStream(zipped, CompressionMode.Compress))
        {
            gzip.Write(content, 0, content.Length);
        }
        byte[] payload = zipped.ToArray();
        ChannelBuffer buffer = new ChannelBuffer(payload, payload.Length);
        // A short is read big-endian, so bytes 01 02 give 0x0102, which is 258.
        Assert.Equal(258, buffer.readToShort());
        // An int is read in machine order; on a little-endian machine 40 E2 01 00 is 0x0001E240,
        // which is 123456.
        Assert.Equal(BitConverter.IsLittleEndian ? 123456 : 0x40E20100, buffer.readToInt());
        Assert.Equal('Z', buffer.readToChar());
        byte[] bytes = new byte[2];
        buffer.readBytes(ref bytes);
        Assert.Equal("ab", Encoding.ASCII.GetString(bytes));
        // Skips the two 0xFF bytes, leaving only 'c'.
        buffer.skipBytes(2);
        Assert.Equal('c', buffer.readToChar());
        // Only 0 bytes remain, so reading four of them throws.
        Assert.Throws<ArgumentException>(() => buffer.readToInt());

        // With true, covertShort reads big-endian, so FF FE gives -2. With false it uses machine
        // order, so 01 02 gives 513 on a little-endian machine.
        Assert.Equal(-2, ConvertUtil.covertShort(new byte[] { 0xFF, 0xFE }, true));
        Assert.Equal(BitConverter.IsLittleEndian ? 513 : 258, ConvertUtil.covertShort(new byte[] { 0x01, 0x02 }, false));
    }
}
