// Stand-in for the game's HTTP server: on a loopback port it answers every request the game makes
// (version data, config tables, legal texts, player data, sign-in, tasks, side jobs, exchange,
// invites, logs), keeping each player's state in memory while the process runs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class GameServerApp
    {
        /// <summary> Miner slots of a new player: GameScene.MaxPeople, the "n/9" of the main screen. </summary>
        const int Slots = 9;
        const int NewPlayerGold = 1000;
        /// <summary> Diamonds for redeeming a friend's code, as the game shows them. </summary>
        const int RedeemDiamonds = 1000;
        /// <summary> Diamonds the inviter gets per friend (verData.inviteReward). </summary>
        const int InviteReward = 100;
        const string ClientVersion = "100000";
        /// <summary> A pending exchange is paid this long after the request. </summary>
        const int PaySeconds = 60;

        private readonly string resourcesDir;
        private readonly Dictionary<int, PlayerState> players = new Dictionary<int, PlayerState>();

        /// <summary> Whether the player logged off since the last sign-in. </summary>
        public bool LoggedOff(int playerId)
        {
            return players.TryGetValue(playerId, out PlayerState p) && p.loggedOff;
        }
        private int nextId = 10001;
        private HttpListener listener;
        private Thread thread;
        private string baseUrl;

        /// <summary> The PK server, "host:port", handed out in the version data. </summary>
        public string RpcEndpoint { get; set; } = "127.0.0.1:0";

        /// <summary> Added to the clock, so a run can move the server into the next day or past a side job. </summary>
        public TimeSpan ClockOffset { get; set; }

        public GameServerApp(string resourcesDir)
        {
            this.resourcesDir = resourcesDir;
        }

        /// <summary> Binds 127.0.0.1 (port 0: a free one) and returns "http://127.0.0.1:PORT/". </summary>
        public string Start(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            baseUrl = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            HttpListener l = listener;
            thread = new Thread(() => Serve(l)) { IsBackground = true, Name = "GameServer" };
            thread.Start();
            Log("listening on " + baseUrl + ", resources " + resourcesDir);
            return baseUrl;
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            thread.Join(2000);
            listener = null;
        }

        private DateTime Now
        {
            get { return DateTime.Now + ClockOffset; }
        }

        private void Serve(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(ctx);
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string body;
            using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            string path = req.Url.AbsolutePath;
            if (path.Length > 1) path = path.TrimEnd('/');
            Reply reply;
            try
            {
                reply = Route(path, req.QueryString, body);
            }
            catch (Exception e)
            {
                Log(path + " bad request: " + e.Message);
                reply = new Reply(400, new byte[0], "text/plain");
            }
            if (path != "/player/sync") Log(req.HttpMethod + " " + req.Url.PathAndQuery + " -> " + reply.status);
            try
            {
                ctx.Response.StatusCode = reply.status;
                ctx.Response.ContentType = reply.type;
                ctx.Response.ContentLength64 = reply.data.Length;
                ctx.Response.OutputStream.Write(reply.data, 0, reply.data.Length);
                ctx.Response.Close();
            }
            catch (Exception e)
            {
                Log(path + " reply lost: " + e.Message);
            }
        }

        private Reply Route(string path, NameValueCollection query, string body)
        {
            DateTime now = Now;
            if (path.StartsWith("/res/get/"))
                return FileReply(Path.Combine("Config", path.Substring("/res/get/".Length) + ".json"), "application/json; charset=utf-8");
            switch (path)
            {
                case "/version":
                    return Json(Version());
                case "/TermsOfService.txt":
                case "/PrivacyPolicy.txt":
                    return FileReply(path.Substring(1), "text/plain; charset=utf-8");
                case "/miner.apk":
                    return Apk();
                case "/leap/public/api/crontab/rank":
                    return Json(players.Values.OrderByDescending(x => x.maxMinerLevel)
                        .Select(x => new { playerId = x.id, x.name, x.maxMinerLevel }));
                case "/info":
                case "/error":
                case "/track/ad":
                case "/track/crash":
                    Log(path + ": " + body);
                    return Json(true);
                case "/player/sign":
                    return Json(Info(SignIn(JObject.Parse(body), now)));
            }

            // Every other request names its player: playerId (or id) in the JSON body or the query.
            JObject json = body.Length > 0 ? JObject.Parse(body) : null;
            string idText = json != null ? (string)(json["playerId"] ?? json["id"]) : query["playerId"];
            int id;
            PlayerState p;
            if (!int.TryParse(idText, out id) || !players.TryGetValue(id, out p)) return NotFound();
            p.lastSeen = now;
            p.NewDay(now, Rows("sign").Count);
            switch (path)
            {
                case "/player/detail":
                    return Json(Info(p));
                case "/player/sync":
                    Sync(p, json);
                    return Json(true);
                case "/player/logoff":
                    // The player is logged off until the next sign-in; the account stays.
                    p.loggedOff = true;
                    return Json(true);
                case "/player/invite":
                    return Json(Invite(p, (string)json["parentCode"]));
                case "/player/notify/list":
                    var notify = new { p.inviteNew, p.inviteTotal };
                    // Each new invite is reported once.
                    p.inviteNew = 0;
                    return Json(notify);
                case "/player/reward/gain":
                    p.diamond += int.Parse((string)json["rewardCount"]);
                    return Json(true);
                case "/sign/detail":
                    return Json(new { isTodaySigned = p.lastSignDay == now.Date, p.signCount });
                case "/sign/today":
                    return Json(Sign(p, now));
                case "/task/get":
                    return Json(Tasks(p));
                case "/task/gain":
                    return Json(GainTask(p, (int)json["taskId"]));
                case "/task/update":
                    p.Add((string)json["taskLabel"], 1);
                    return Json(true);
                case "/task/progress":
                    return Json(new { quick_buy_fail = p.Count("quick_buy_fail"), lottery = Math.Min(p.Count("lottery"), 10), work = p.workCount });
                case "/work/list":
                    return Json(Works(p, now));
                case "/work/start":
                    return StartWork(p, (int)json["workId"], now) ? Json(true) : Refuse();
                case "/work/reward":
                    return RewardWork(p, (int)json["workId"], now) ? Json(true) : Refuse();
                case "/exchange/list":
                    return Json(new { records = Records(p, now) });
                case "/exchange/request":
                    return Json(Exchange(p, (int)json["diamond"], now));
            }
            return NotFound();
        }

        private object Version()
        {
            return new
            {
                constStr = TableVersion("const"),
                sign = TableVersion("sign"),
                task = TableVersion("task"),
                turntable = TableVersion("turntable"),
                work = TableVersion("work"),
                miner = TableVersion("miner"),
                randomconfig = TableVersion("randomconfig"),
                exchange = TableVersion("exchange"),
                guideConfig = TableVersion("guideconfig"),
                isLog = "true",
                inviteReward = InviteReward.ToString(),
                supportMail = "support@game.example",
                clientversion = ClientVersion,
                rpcEndpoint = RpcEndpoint,
                apkUrl = baseUrl + "miner.apk"
            };
        }

        /// <summary> A hash of the table file: a changed table gets a new version and is downloaded again. </summary>
        private string TableVersion(string name)
        {
            string file = Path.Combine(resourcesDir, "Config", name + ".json");
            if (!File.Exists(file)) return "0";
            uint h = 2166136261;
            foreach (byte b in File.ReadAllBytes(file)) h = (h ^ b) * 16777619;
            return (h & 0x7fffffff).ToString();
        }

        private PlayerState SignIn(JObject login, DateTime now)
        {
            string wxId = (string)login["wxId"];
            if (string.IsNullOrEmpty(wxId)) throw new ArgumentException("no wxId");
            PlayerState p = players.Values.FirstOrDefault(x => x.wxId == wxId);
            if (p == null)
            {
                p = new PlayerState { id = nextId++, wxId = wxId, gold = NewPlayerGold, maxMinerLevel = 1, lastSeen = now };
                p.inviteCode = "M" + p.id;
                p.minerList.Add(1);
                while (p.minerList.Count < Slots) p.minerList.Add(0);
                players.Add(p.id, p);
            }
            p.name = (string)login["name"];
            p.avata = (string)login["avata"];
            p.offLineSeconds = (int)(now - p.lastSeen).TotalSeconds;
            p.lastSeen = now;
            p.loggedOff = false;
            p.NewDay(now, Rows("sign").Count);
            return p;
        }

        private object Info(PlayerState p)
        {
            return new
            {
                p.id,
                p.avata,
                p.diamond,
                gold = p.gold.ToString(),
                p.name,
                p.wxId,
                p.offLineSeconds,
                p.minerList,
                levelCountList = p.buyCounts.Select(kv => new { minerId = kv.Key, buyCount = kv.Value }),
                p.inviteCode,
                p.maxMinerLevel,
                showInvite = p.parentId == 0,
                randomRewardCount = new { random_gold = p.randomGold, random_diamond = p.randomDiamond },
                p.randomRewardList
            };
        }

        /// <summary> Gold, buy counts, merges and recycles arrive as changes; slots and chests as they are. </summary>
        private void Sync(PlayerState p, JObject data)
        {
            p.gold += BigInteger.Parse((string)data["gold"] ?? "0");
            if (p.gold < 0) p.gold = 0;
            JArray miners = data["minerList"] as JArray;
            if (miners != null) p.minerList = miners.Select(m => (int)m).ToList();
            int top = p.minerList.Count > 0 ? p.minerList.Max() : 0;
            if (top > p.maxMinerLevel)
            {
                p.Add("upgrade_miner", top - p.maxMinerLevel);
                p.maxMinerLevel = top;
            }
            JArray bought = data["levelCountList"] as JArray;
            if (bought != null)
                foreach (JToken item in bought)
                {
                    int level = (int)item["minerId"], n = (int)item["buyCount"], old;
                    p.buyCounts.TryGetValue(level, out old);
                    p.buyCounts[level] = old + n;
                    p.Add("buy_miner", n);
                }
            JArray chests = data["randomRewardList"] as JArray;
            if (chests != null)
                p.randomRewardList = chests.Select(c => (string)c["randomRewardType"] + "_" + (string)c["randomRewardCount"]).ToList();
            p.randomGold = (int?)data["randomGoldCount"] ?? p.randomGold;
            p.randomDiamond = (int?)data["randomDiamondCount"] ?? p.randomDiamond;
            p.Add("merge_miner", (int?)data["mergeCount"] ?? 0);
            p.Add("recycle_miner", (int?)data["recycleCount"] ?? 0);
        }

        /// <summary> Once a day, up to the number of sign-in days; pays a diamond day's reward (a gold day's gold comes with the sync). </summary>
        private bool Sign(PlayerState p, DateTime now)
        {
            JArray days = Rows("sign");
            if (p.lastSignDay == now.Date || p.signCount >= days.Count) return false;
            p.signCount++;
            p.lastSignDay = now.Date;
            JToken day = Row(days, p.signCount);
            if (day != null && (int)day["rewardType"] == 2) p.diamond += (int)day["rewardCount"];
            return true;
        }

        /// <summary> Every daily task with today's count for its label; a level task once the level is reached. </summary>
        private List<object> Tasks(PlayerState p)
        {
            List<object> list = new List<object>();
            foreach (JToken t in Rows("task"))
            {
                int id = (int)t["id"], aims = (int)t["aims"];
                if ((int)t["taskType"] == 1)
                {
                    int progress = p.Count((string)t["label"]);
                    list.Add(new { taskId = id, progress, complete = progress >= aims, gainReward = p.claimedDaily.Contains(id), playerId = p.id });
                }
                else if (p.maxMinerLevel >= aims || p.claimedGame.Contains(id))
                {
                    list.Add(new { taskId = id, progress = aims, complete = true, gainReward = p.claimedGame.Contains(id), playerId = p.id });
                }
            }
            return list;
        }

        /// <summary>
        /// The game claims only what it shows as done, and its own counts run up to 5 s ahead of the
        /// sync, so a claim is taken once per task (per day for daily tasks) and counts as done.
        /// </summary>
        private bool GainTask(PlayerState p, int taskId)
        {
            JToken t = Row(Rows("task"), taskId);
            if (t == null) return false;
            bool daily = (int)t["taskType"] == 1;
            HashSet<int> claimed = daily ? p.claimedDaily : p.claimedGame;
            if (!claimed.Add(taskId)) return false;
            string label = (string)t["label"];
            if (daily && p.Count(label) < (int)t["aims"]) p.counters[label] = (int)t["aims"];
            // Gold rewards come back as gold in /player/sync; diamonds are not synced.
            if ((int)t["rewardType"] == 2) p.diamond += (int)t["rewardCount"];
            return true;
        }

        private List<object> Works(PlayerState p, DateTime now)
        {
            List<object> list = new List<object>();
            if (p.workId != 0)
            {
                int left = Math.Max(0, p.workSeconds - (int)(now - p.workStart).TotalSeconds);
                list.Add(new { workId = p.workId, isComplete = left == 0, isGetReward = false, lastSeconds = left });
            }
            return list;
        }

        /// <summary> One job at a time, at most RandomConfig 11 a day. </summary>
        private bool StartWork(PlayerState p, int workId, DateTime now)
        {
            JToken w = Row(Rows("work"), workId);
            int limit = int.Parse((string)Row(Rows("randomconfig"), 11)["rewardRate"]);
            if (w == null || p.workId != 0 || p.workCount >= limit) return false;
            p.workId = workId;
            p.workStart = now;
            p.workSeconds = (int)w["workMinute"] * 60;
            p.workCount++;
            return true;
        }

        /// <summary> A finished job is claimed once and then cleared, so the next one can start. </summary>
        private bool RewardWork(PlayerState p, int workId, DateTime now)
        {
            if (p.workId == 0 || p.workId != workId || (now - p.workStart).TotalSeconds < p.workSeconds) return false;
            JToken w = Row(Rows("work"), workId);
            if ((int)w["rewardType"] == 2) p.diamond += (int)w["rewardCount"];
            p.workId = 0;
            return true;
        }

        private List<object> Records(PlayerState p, DateTime now)
        {
            foreach (ExchangeRecord r in p.records)
            {
                if (r.status == 1 && (now - r.requested).TotalSeconds >= PaySeconds)
                {
                    r.status = 2;
                    r.payTime = Stamp(r.requested.AddSeconds(PaySeconds));
                }
            }
            return p.records.Select(r => (object)new { r.status, r.money, r.requestTime, r.payTime, r.rejectReason }).ToList();
        }

        /// <summary>
        /// One pending request at a time and only the table's amounts; a request the balance or the
        /// once-only rule of a new-player option does not cover is recorded as rejected.
        /// </summary>
        private bool Exchange(PlayerState p, int diamond, DateTime now)
        {
            Records(p, now);
            if (p.records.Any(r => r.status == 1)) return false;
            JToken option = Rows("exchange").FirstOrDefault(e => (int)e["exchangeCount"] == diamond);
            if (option == null) return false;
            ExchangeRecord record = new ExchangeRecord { money = (double)option["money"], diamond = diamond, requested = now, requestTime = Stamp(now) };
            if ((bool)option["isNew"] && p.records.Any(r => r.money == record.money && r.status != 3))
                record.rejectReason = "新人专享仅限一次";
            else if (p.diamond < diamond)
                record.rejectReason = "钻石不足";
            if (record.rejectReason.Length > 0)
            {
                record.status = 3;
                record.payTime = record.requestTime;
            }
            else
            {
                record.status = 1;
                p.diamond -= diamond;
            }
            p.records.Insert(0, record);
            return record.status == 1;
        }

        /// <summary> A friend's code, once per player; the own code or an unknown one answers false. </summary>
        private bool Invite(PlayerState p, string code)
        {
            code = (code ?? "").Trim();
            PlayerState parent = players.Values.FirstOrDefault(x => string.Equals(x.inviteCode, code, StringComparison.OrdinalIgnoreCase));
            if (parent == null || parent == p || p.parentId != 0) return false;
            p.parentId = parent.id;
            p.diamond += RedeemDiamonds;
            parent.inviteNew++;
            parent.inviteTotal++;
            parent.diamond += InviteReward;
            return true;
        }

        /// <summary> The update package that verData.apkUrl names: an archive holding the version. </summary>
        private Reply Apk()
        {
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            using (StreamWriter w = new StreamWriter(zip.CreateEntry("version.txt").Open()))
                w.Write(ClientVersion);
            return new Reply(200, ms.ToArray(), "application/vnd.android.package-archive");
        }

        private JArray Rows(string table)
        {
            return JArray.Parse(File.ReadAllText(Path.Combine(resourcesDir, "Config", table + ".json")));
        }

        private static JToken Row(JArray rows, int id)
        {
            return rows.FirstOrDefault(r => (int)r["id"] == id);
        }

        private static string Stamp(DateTime t)
        {
            return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private Reply FileReply(string relative, string type)
        {
            string file = Path.Combine(resourcesDir, relative);
            if (relative.Contains("..") || !File.Exists(file)) return NotFound();
            return new Reply(200, File.ReadAllBytes(file), type);
        }

        private static Reply Json(object o)
        {
            return new Reply(200, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o)), "application/json; charset=utf-8");
        }

        /// <summary> Refused: an error status with an empty body, which the game takes as "nothing happened". </summary>
        private static Reply Refuse()
        {
            return new Reply(409, new byte[0], "text/plain");
        }

        private static Reply NotFound()
        {
            return new Reply(404, new byte[0], "text/plain");
        }

        private static void Log(string msg)
        {
            Console.WriteLine("[GameServer] " + msg);
        }

        private class Reply
        {
            public int status;
            public byte[] data;
            public string type;

            public Reply(int status, byte[] data, string type)
            {
                this.status = status;
                this.data = data;
                this.type = type;
            }
        }
    }
}
