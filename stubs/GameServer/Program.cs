// Stand-in for the game server: a console program on 127.0.0.1 speaking the client's frame layout (see src/SocketClient.cs).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.GZip;

namespace GameServer
{
    class Program
    {
        /// <summary>
        /// Listens on 127.0.0.1:20177 (or `--port N`) until killed; one thread per client.
        /// </summary>
        static void Main(string[] args)
        {
            int nPort = 20177;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    nPort = int.Parse(args[i + 1]);
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, nPort);
            listener.Start();
            Console.WriteLine("game server listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            Game game = new Game();
            int nConnections = 0;
            while (true)
            {
                Session session = new Session(game, listener.AcceptTcpClient(), ++nConnections);
                Thread thread = new Thread(session.run);
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }

    /// <summary>
    /// One client connection. Reads [4-byte big-endian n][2-byte big-endian command][JSON] and
    /// answers [4-byte big-endian n][gzip of: 2-byte big-endian command, 4-byte machine-order
    /// length m, m bytes of JSON].
    /// </summary>
    class Session
    {
        Game game;
        TcpClient client;
        public int nId;
        public Player player;

        public Session(Game game, TcpClient client, int nId)
        {
            this.game = game;
            this.client = client;
            this.nId = nId;
        }

        public void run()
        {
            Console.WriteLine(string.Format("{0:HH:mm:ss} #{1} connected", DateTime.Now, nId));
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] head = new byte[4];
                while (readFully(stream, head))
                {
                    byte[] payload = new byte[(head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]];
                    if (payload.Length < 2 || !readFully(stream, payload))
                    {
                        break;
                    }
                    int nCmd = (payload[0] << 8) | payload[1];
                    string strRequest = Encoding.UTF8.GetString(payload, 2, payload.Length - 2);
                    string strReply = game.answer(this, nCmd, strRequest).ToJson();
                    Console.WriteLine(string.Format("{0:HH:mm:ss} #{1} cmd {2} {3} -> {4}", DateTime.Now, nId, nCmd, strRequest, strReply));
                    write(stream, nCmd, strReply);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("{0:HH:mm:ss} #{1} error: {2}", DateTime.Now, nId, e.Message));
            }
            game.leave(this);
            client.Close();
            Console.WriteLine(string.Format("{0:HH:mm:ss} #{1} closed", DateTime.Now, nId));
        }

        static bool readFully(Stream stream, byte[] data)
        {
            int nRead = 0;
            while (nRead < data.Length)
            {
                int n = stream.Read(data, nRead, data.Length - nRead);
                if (n <= 0)
                {
                    return false;
                }
                nRead += n;
            }
            return true;
        }

        static void write(Stream stream, int nCmd, string strJson)
        {
            byte[] body = Encoding.UTF8.GetBytes(strJson);
            MemoryStream zipped = new MemoryStream();
            using (GZipOutputStream gzip = new GZipOutputStream(zipped))
            {
                gzip.Write(new byte[] { (byte)(nCmd >> 8), (byte)nCmd }, 0, 2);
                gzip.Write(BitConverter.GetBytes(body.Length), 0, 4);
                gzip.Write(body, 0, body.Length);
            }
            byte[] payload = zipped.ToArray();
            int n = payload.Length;
            byte[] frame = new byte[4 + n];
            frame[0] = (byte)(n >> 24);
            frame[1] = (byte)(n >> 16);
            frame[2] = (byte)(n >> 8);
            frame[3] = (byte)n;
            Array.Copy(payload, 0, frame, 4, n);
            stream.Write(frame, 0, frame.Length);
        }
    }
}
