// Stand-in for the game's HTTP server: what the server keeps for one player while the process runs.
using System;
using System.Collections.Generic;
using System.Numerics;

namespace GameServer
{
    public class PlayerState
    {
        public int id;
        public string wxId;
        public string name;
        public string avata;
        public int diamond;
        public BigInteger gold;
        /// <summary> One entry per slot: 0 empty, else the miner's level. </summary>
        public List<int> minerList = new List<int>();
        /// <summary> Miner level -> times bought (prices grow with it). </summary>
        public Dictionary<int, int> buyCounts = new Dictionary<int, int>();
        public int maxMinerLevel;
        public bool loggedOff;
        public string inviteCode;
        /// <summary> The player whose code this player redeemed; 0 while none. </summary>
        public int parentId;
        public int inviteNew;
        public int inviteTotal;
        public int randomGold;
        public int randomDiamond;
        /// <summary> Chests on the map, "COINS_n" / "DIAMOND_n". </summary>
        public List<string> randomRewardList = new List<string>();
        public DateTime lastSeen;
        public int offLineSeconds;

        public int signCount;
        public DateTime lastSignDay = DateTime.MinValue;

        /// <summary> The day the daily counters below belong to. </summary>
        public DateTime day = DateTime.MinValue;
        /// <summary> Task label -> today's count (speed_up, video, lottery, quick_buy_fail, buy_miner, ...). </summary>
        public Dictionary<string, int> counters = new Dictionary<string, int>();
        public HashSet<int> claimedDaily = new HashSet<int>();
        public HashSet<int> claimedGame = new HashSet<int>();
        public int workCount;

        /// <summary> The side job taken and not yet claimed; 0 while none. </summary>
        public int workId;
        public DateTime workStart;
        public int workSeconds;

        public List<ExchangeRecord> records = new List<ExchangeRecord>();

        public int Count(string label)
        {
            int n;
            return counters.TryGetValue(label, out n) ? n : 0;
        }

        public void Add(string label, int n)
        {
            counters[label] = Count(label) + n;
        }

        /// <summary>
        /// On the first request of a new day the daily counters start again, and a finished
        /// seven-day sign-in round starts over.
        /// </summary>
        public void NewDay(DateTime now, int signDays)
        {
            if (day != now.Date)
            {
                day = now.Date;
                counters.Clear();
                claimedDaily.Clear();
                workCount = 0;
                randomGold = 0;
                randomDiamond = 0;
            }
            if (signCount >= signDays && lastSignDay < now.Date)
                signCount = 0;
        }
    }

    public class ExchangeRecord
    {
        /// <summary> 1 pending, 2 paid, 3 rejected. </summary>
        public int status;
        public double money;
        public int diamond;
        public DateTime requested;
        public string requestTime;
        public string payTime = "";
        public string rejectReason = "";
    }
}
