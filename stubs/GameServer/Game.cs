// Stand-in for the game server: its players (kept in memory) and its answers to the client's commands.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    class Player
    {
        public int nUid;
        public string strPlatUid;
        public string strPlat;
        public string strNickname;
        public int nSex;
        public string strAddTime;
        public long nGold = 20000;
        public long nCrystal;
        public long nScore;
        public long nRoomCard = 1;
        public int nLoginDays;
        public string strLastDay = string.Empty;
        public double fOnlineToday;
        public DateTime kLoginTime;
        public int nOrders;
    }

    /// <summary>
    /// The players by platuid, the sessions online, and one answer per command.
    /// </summary>
    class Game
    {
        const int COMM_HEARTBEAN = 20000;
        const int COMM_RECONNECT_DATA = 999;
        const int COMM_GET_USER_DATA = 1000;
        const int COMM_CREATE_RECHARGE_ORDER = 1003;
        const int COMM_INIT_USER_DATA = 5201;

        object gameLock = new object();
        Dictionary<string, Player> players = new Dictionary<string, Player>();
        List<Session> sessions = new List<Session>();
        int nNextUid = 10001;

        public JsonData answer(Session session, int nCmd, string strRequest)
        {
            JsonData request = string.IsNullOrEmpty(strRequest) ? new JsonData() : JsonMapper.ToObject(strRequest);
            lock (gameLock)
            {
                switch (nCmd)
                {
                    case COMM_HEARTBEAN:
                        JsonData beat = reply(1);
                        beat["time"] = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                        return beat;
                    case COMM_RECONNECT_DATA:
                        return reconnect(session, request);
                    case COMM_GET_USER_DATA:
                        return userInfo(session, request);
                    case COMM_INIT_USER_DATA:
                        return initData(request);
                    case COMM_CREATE_RECHARGE_ORDER:
                        return order(session, request);
                }
                return error(-1, "unknown command " + nCmd);
            }
        }

        public void leave(Session session)
        {
            lock (gameLock)
            {
                sessions.Remove(session);
                logout(session);
            }
        }

        static JsonData reply(int nCode)
        {
            JsonData data = new JsonData();
            data["code"] = nCode;
            return data;
        }

        static JsonData error(int nCode, string strMsg)
        {
            JsonData data = reply(nCode);
            data["msg"] = strMsg;
            return data;
        }

        static string text(JsonData request, string strKey)
        {
            return request.IsObject && request.ContainsKey(strKey) && request[strKey] != null ? request[strKey].ToString() : string.Empty;
        }

        static int number(JsonData request, string strKey)
        {
            int n;
            return int.TryParse(text(request, strKey), out n) ? n : 0;
        }

        Player findByUid(int nUid)
        {
            foreach (Player player in players.Values)
            {
                if (player.nUid == nUid)
                {
                    return player;
                }
            }
            return null;
        }

        void login(Session session, Player player)
        {
            logout(session);
            string strToday = DateTime.Today.ToString("yyyy-MM-dd");
            if (player.strLastDay != strToday)
            {
                // Consecutive days count up; a missed day starts the count again.
                bool bYesterday = player.strLastDay == DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
                player.nLoginDays = bYesterday ? player.nLoginDays + 1 : 1;
                player.strLastDay = strToday;
                player.fOnlineToday = 0;
            }
            player.kLoginTime = DateTime.Now;
            session.player = player;
            if (!sessions.Contains(session))
            {
                sessions.Add(session);
            }
        }

        static void logout(Session session)
        {
            if (session.player != null)
            {
                session.player.fOnlineToday += (DateTime.Now - session.player.kLoginTime).TotalSeconds;
                session.player = null;
            }
        }

        JsonData reconnect(Session session, JsonData request)
        {
            Player player = findByUid(number(request, "uid"));
            if (player == null)
            {
                return error(-1, "unknown uid");
            }
            login(session, player);
            JsonData data = reply(1);
            data["uid"] = player.nUid;
            data["gold"] = player.nGold;
            return data;
        }

        JsonData userInfo(Session session, JsonData request)
        {
            string strPlatUid = text(request, "platuid");
            if (strPlatUid == string.Empty)
            {
                JsonData failed = error(-3, "user check failed");
                failed["isPlaying"] = false;
                return failed;
            }
            Player player;
            if (!players.TryGetValue(strPlatUid, out player))
            {
                player = new Player();
                player.nUid = nNextUid++;
                player.strPlatUid = strPlatUid;
                player.strPlat = text(request, "plat");
                player.strNickname = "Player" + player.nUid;
                player.nSex = player.nUid % 2;
                player.strAddTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                players[strPlatUid] = player;
            }
            login(session, player);

            JsonData user = new JsonData();
            user["uid"] = player.nUid;
            user["sex"] = player.nSex;
            user["img"] = string.Empty;
            user["nickname"] = player.strNickname;
            user["addtimeString"] = player.strAddTime;
            user["addr"] = string.Empty;
            user["comment"] = string.Empty;
            user["contact"] = string.Empty;
            user["viplevel"] = 0;
            user["win"] = 0;
            user["lose"] = 0;
            user["crystal"] = player.nCrystal;
            user["gold"] = player.nGold;
            user["bankgold"] = 0;
            user["safegold"] = 0;
            user["charm"] = 0;
            user["score"] = player.nScore;
            user["paymoney"] = 0;
            user["did"] = player.strPlatUid;
            user["drivid"] = 0;
            user["fid"] = 0;
            user["family"] = 0;
            user["familyVO"] = null;
            user["notices"] = string.Empty;
            user["ispwd"] = 0;
            user["highuser"] = 0;
            user["maxcards"] = string.Empty;

            JsonData notice = new JsonData();
            notice["id"] = 1;
            notice["title"] = "Welcome";
            notice["content"] = "Welcome, " + player.strNickname + "!";
            notice["starttime"] = DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss");
            notice["endtime"] = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss");
            notice["comment"] = 0;
            JsonData notices = new JsonData();
            notices.Add(notice);

            JsonData data = reply(1);
            data["isPlaying"] = false;
            data["user"] = user;
            data["notice"] = notices;
            data["rooms"] = rooms();
            data["days"] = (DateTime.Today - DateTime.Parse(player.strAddTime).Date).Days + 1;
            data["linetime"] = (int)player.fOnlineToday;
            return data;
        }

        /// <summary>
        /// Rooms 1 to 3 by gold (under 50000, under 500000, more); num counts the players online
        /// whose gold fits the room.
        /// </summary>
        JsonData rooms()
        {
            int[] counts = new int[3];
            foreach (Session session in sessions)
            {
                if (session.player != null)
                {
                    long nGold = session.player.nGold;
                    counts[nGold < 50000 ? 0 : nGold < 500000 ? 1 : 2]++;
                }
            }
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            for (int i = 0; i < counts.Length; i++)
            {
                JsonData room = new JsonData();
                room["id"] = i + 1;
                room["num"] = counts[i];
                list.Add(room);
            }
            return list;
        }

        JsonData initData(JsonData request)
        {
            Player player = findByUid(number(request, "uid"));
            if (player == null)
            {
                return error(-1, "unknown uid");
            }
            JsonData honor = new JsonData();
            honor["dhonor"] = 0;
            honor["phonor"] = 0;
            honor["hisor"] = 0;
            JsonData medals = new JsonData();
            medals.SetJsonType(JsonType.Array);
            JsonData switches = new JsonData();
            switches.SetJsonType(JsonType.Array);

            JsonData data = reply(1);
            data["uid"] = player.nUid;
            data["coupon"] = 0;
            data["ticketcard"] = 0;
            data["honor"] = honor;
            data["applyfid"] = 0;
            data["flag"] = 0;
            data["days"] = player.nLoginDays;
            data["isflow"] = 0;
            data["vipflag"] = 0;
            data["sharecount"] = 3;
            data["sharegold"] = 1000;
            data["tdmycount"] = 0;
            data["roomcard"] = player.nRoomCard;
            data["usermedal"] = medals;
            data["switch"] = switches;
            return data;
        }

        JsonData order(Session session, JsonData request)
        {
            Player player = session.player;
            if (player == null)
            {
                return error(-1, "not logged in");
            }
            int nAmount = number(request, "amount");
            if (nAmount <= 0)
            {
                return error(-2, "bad amount");
            }
            player.nOrders++;
            JsonData data = reply(1);
            data["orderid"] = string.Format("{0:yyyyMMddHHmmss}{1}{2:D3}", DateTime.Now, player.nUid, player.nOrders);
            data["uid"] = player.nUid;
            data["amount"] = nAmount;
            data["nature"] = number(request, "nature");
            data["golded"] = number(request, "golded");
            data["side"] = text(request, "side");
            data["os"] = text(request, "os");
            return data;
        }
    }
}
