// Frame layout on the game server's socket. Every frame starts with a 4-byte big-endian length n
// of the bytes that follow it:
//   client -> server: [n][2-byte big-endian command id][UTF-8 JSON body from YZTools.mapToJson,
//                     empty when there is no data]
//   server -> client: [n][n bytes of gzip] whose content is: [2-byte big-endian command id]
//                     [4-byte machine-order body length m][m bytes of UTF-8 JSON]
// The server's content is read through ChannelBuffer: readToShort, readToInt, readBytes.
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// The one connection to the game server: connects off the main thread, sends commands, sends a
/// heartbeat while connected, and hands every received message to handleCallback on its receive
/// thread. Connection results reach the game as events (EVENT_CONNECT_CLIENT_SOCKET_SUCCESS,
/// EVENT_NETWORK_ERROR).
/// </summary>
public class SocketClient : Constant
{
    const int HEARTBEAT_MS = 5000;

    static SocketClient instance = null;
    static object instanceLock = new object();

    object socketLock = new object();
    Socket socket = null;
    bool bConnecting = false;
    // Set once a connection has existed: every later connection is a reconnect.
    bool bHadConnection = false;
    Timer heartbeatTimer = null;

    public static SocketClient GetInstance()
    {
        lock (instanceLock)
        {
            if (instance == null)
            {
                instance = new SocketClient();
            }
            return instance;
        }
    }

    /// <summary>
    /// Connects to SERVER_IP on SERVER_PORT on a new thread; does nothing while connected or
    /// connecting. After an earlier connection, the new one sends COMM_RECONNECT_DATA.
    /// </summary>
    public void start()
    {
        lock (socketLock)
        {
            if (socket != null || bConnecting)
            {
                return;
            }
            bConnecting = true;
        }
        Thread thread = new Thread(connect);
        thread.IsBackground = true;
        thread.Start();
    }

    void connect()
    {
        Socket newSocket = null;
        try
        {
            string strIp;
            AddressFamily kFamily;
            if (!CompatibilityIP.GetIpType(SERVER_IP, SERVER_PORT.ToString(), out strIp, out kFamily))
            {
                throw new SocketException((int)SocketError.HostNotFound);
            }
            SERVER_IPADDRESS = strIp;
            newSocket = new Socket(kFamily, SocketType.Stream, ProtocolType.Tcp);
            newSocket.NoDelay = true;
            newSocket.Connect(IPAddress.Parse(strIp), SERVER_PORT);
        }
        catch (Exception e)
        {
            if (newSocket != null)
            {
                newSocket.Close();
            }
            bool bReport;
            lock (socketLock)
            {
                bReport = bConnecting;
                bConnecting = false;
            }
            if (bReport)
            {
                YZDebug.LogError("game server connect failed: " + e.Message);
                YZEvent.pushEvent(YZEvent.EVENT_NETWORK_ERROR);
            }
            return;
        }

        bool bReconnect;
        lock (socketLock)
        {
            // stop() during the connect cancels it.
            if (!bConnecting)
            {
                newSocket.Close();
                return;
            }
            bConnecting = false;
            socket = newSocket;
            bReconnect = bHadConnection;
            bHadConnection = true;
            heartbeatTimer = new Timer(sendHeartbeat, null, HEARTBEAT_MS, HEARTBEAT_MS);
        }
        Thread thread = new Thread(receive);
        thread.IsBackground = true;
        thread.Start(newSocket);
        YZEvent.pushEvent(YZEvent.EVENT_CONNECT_CLIENT_SOCKET_SUCCESS);
        if (bReconnect)
        {
            Hashtable data = new Hashtable();
            data["uid"] = YZSingleton<YZUserInfo>.getInstance().getUID();
            send(COMM_RECONNECT_DATA, data);
        }
    }

    void receive(object state)
    {
        Socket s = (Socket)state;
        try
        {
            byte[] head = new byte[4];
            while (true)
            {
                readFully(s, head);
                int nLength = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
                byte[] payload = new byte[nLength];
                readFully(s, payload);
                ChannelBuffer buffer = new ChannelBuffer(payload, nLength);
                int nCmdId = buffer.readToShort();
                byte[] body = new byte[buffer.readToInt()];
                buffer.readBytes(ref body);
                try
                {
                    handleCallback(new Message(nCmdId, Encoding.UTF8.GetString(body)));
                }
                catch (Exception e)
                {
                    YZDebug.LogError("handle message " + nCmdId + " failed: " + e);
                }
            }
        }
        catch (Exception e)
        {
            lost(s, e.Message);
        }
    }

    static void readFully(Socket s, byte[] data)
    {
        int nRead = 0;
        while (nRead < data.Length)
        {
            int n = s.Receive(data, nRead, data.Length - nRead, SocketFlags.None);
            if (n <= 0)
            {
                throw new SocketException((int)SocketError.ConnectionReset);
            }
            nRead += n;
        }
    }

    /// <summary>
    /// A connection that ends while still current was lost (not stopped): close it and report.
    /// </summary>
    void lost(Socket s, string strReason)
    {
        lock (socketLock)
        {
            if (socket != s)
            {
                return;
            }
            close();
        }
        YZDebug.LogError("game server connection lost: " + strReason);
        YZEvent.pushEvent(YZEvent.EVENT_NETWORK_ERROR);
    }

    // Called under socketLock.
    void close()
    {
        if (heartbeatTimer != null)
        {
            heartbeatTimer.Dispose();
            heartbeatTimer = null;
        }
        if (socket != null)
        {
            socket.Close();
            socket = null;
        }
    }

    public void stop()
    {
        lock (socketLock)
        {
            bConnecting = false;
            close();
        }
    }

    public bool isConnect()
    {
        lock (socketLock)
        {
            return socket != null;
        }
    }

    /// <summary>
    /// Sends the map as JSON under the command id; returns the frame's size, or 0 when not
    /// connected or the send failed (which reports the connection lost).
    /// </summary>
    public int send(int nCmdId, Hashtable data)
    {
        byte[] body = Encoding.UTF8.GetBytes(YZTools.mapToJson(data));
        int nLength = body.Length + 2;
        byte[] frame = new byte[4 + nLength];
        frame[0] = (byte)(nLength >> 24);
        frame[1] = (byte)(nLength >> 16);
        frame[2] = (byte)(nLength >> 8);
        frame[3] = (byte)nLength;
        frame[4] = (byte)(nCmdId >> 8);
        frame[5] = (byte)nCmdId;
        Array.Copy(body, 0, frame, 6, body.Length);
        Socket s;
        string strError;
        lock (socketLock)
        {
            s = socket;
            if (s == null)
            {
                return 0;
            }
            try
            {
                s.Send(frame);
                return frame.Length;
            }
            catch (Exception e)
            {
                strError = e.Message;
            }
        }
        lost(s, strError);
        return 0;
    }

    void sendHeartbeat(object state)
    {
        send(COMM_HEARTBEAN, null);
    }
}
