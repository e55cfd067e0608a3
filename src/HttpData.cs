/*
 * Holds the server's request and response shapes: login and player state, work, sign-in, task
 * progress, withdrawal records, invite notices, sync deltas and ad and crash logs. Member names
 * are the JSON keys, so renaming any member, including odd spellings, changes what the server
 * sees.
 */
using System.Collections.Generic;

// Request and response bodies of the game server's HTTP API (JSON through Newtonsoft; keys are the
// member names).
namespace ClientCore
{
    public class WXLogin
    {
        /// <summary>
        /// "avata" is the key as the server spells it.
        /// </summary>
        public string avata { get; set; }
        public string name { get; set; }
        public string wxId { get; set; }
    }

    public class PlayerWXInfo
    {
        /// <summary>
        /// The player id that later requests send back as playerId or id.
        /// </summary>
        public int id { get; set; }
        public string avata { get; set; }
        public int diamond { get; set; }
        /// <summary>
        /// Gold travels as a string here and in SynchronizeData, while diamond is an int, so
        /// callers parse it themselves.
        /// </summary>
        public string gold { get; set; }
        public string name { get; set; }
        public string wxId { get; set; }
        public int offLineSeconds { get; set; }
        /// <summary> One entry per slot: 0 empty, else the miner's level. </summary>
        public List<int> minerList { get; set; }
        /// <summary>
        /// One entry per miner: its id and how many times it was bought.
        /// </summary>
        public List<LevelCountListItem> levelCountList { get; set; }
        public string inviteCode { get; set; }
        public int maxMinerLevel { get; set; }
        public bool showInvite { get; set; }
        public RandomRewardCount randomRewardCount { get; set; }
        /// <summary> "COINS_n" or "DIAMOND_n" per chest. </summary>
        public List<string> randomRewardList { get; set; }
    }

    public class RandomRewardCount
    {
        /// <summary>
        /// Underscored names are the JSON keys as they stand.
        /// </summary>
        public int random_gold { get; set; }
        public int random_diamond { get; set; }
    }

    public class WorkInfoReceiveData
    {
        public int workId { get; set; }
        public bool isComplete { get; set; }
        public bool isGetReward { get; set; }
        public int lastSeconds { get; set; }
    }

    public class SignInfoReceiveData
    {
        public bool isTodaySigned { get; set; }
        public int signCount { get; set; }
    }

    public class RecordReceive
    {
        /// <summary>
        /// Starts as an empty list, so if the key is absent records is never null; the other lists
        /// here have no initializer and stay null when absent.
        /// </summary>
        public List<RecordReceiveData> records { get; set; } = new List<RecordReceiveData>();
    }

    public class ProgressReceive
    {
        public int quick_buy_fail { get; set; }
        public int lottery { get; set; }
        public int work { get; set; }
    }

    public class NotifyReceive
    {
        public int inviteNew { get; set; }
        public int inviteTotal { get; set; }
    }

    /// <summary>
    /// Changes since the last sync: gold, buy counts, merges and recycles are deltas.
    /// </summary>
    public class SynchronizeData
    {
        public string gold { get; set; }
        public List<int> minerList { get; set; }
        public List<LevelCountListItem> levelCountList { get; set; }
        public List<RandomRewardListItem> randomRewardList { get; set; }
        /// <summary>
        /// Identifies whose state the delta applies to.
        /// </summary>
        public int playerId { get; set; }
        public int randomDiamondCount { get; set; }
        public int randomGoldCount { get; set; }
        public int mergeCount { get; set; }
        public int recycleCount { get; set; }
    }

    /// <summary>
    /// Has the same shape as RewardWorkRequest but is a separate type per endpoint.
    /// </summary>
    public class StartWorkRequest
    {
        public int playerId { get; set; }
        public int workId { get; set; }
    }

    public class RewardWorkRequest
    {
        public int playerId { get; set; }
        public int workId { get; set; }
    }

    public class SignRequest
    {
        public int playerId { get; set; }
    }

    public class RewardTaskRequest
    {
        public int playerId { get; set; }
        public int taskId { get; set; }
    }

    public class IDRequest
    {
        public int id { get; set; }
    }

    public class UpdateTaskRequest
    {
        public int playerId { get; set; }
        public string taskLabel { get; set; }
    }

    public class DiamandReport
    {
        /// <summary>
        /// Carries the OptType member name as a string, such as "SIGN".
        /// </summary>
        public string optType { get; set; }
        public int playerId { get; set; }
        /// <summary>
        /// A string, like gold.
        /// </summary>
        public string rewardCount { get; set; }
    }

    public class RecordRequest
    {
        public int playerId { get; set; }
    }

    public class ExchangeRequest
    {
        public int diamond { get; set; }
        public int playerId { get; set; }
    }

    public class IniviteCodeRequest
    {
        public int id { get; set; }
        public string parentCode { get; set; }
    }

    public class NotifyRequest
    {
        public int id { get; set; }
    }

    public class WriteAdRequest
    {
        public string log { get; set; }
        public string aid { get; set; }
        public string area { get; set; }
        public string network { get; set; }
        /// <summary>
        /// Here playerId is a string, unlike the int playerId in the other requests.
        /// </summary>
        public string playerId { get; set; }
        public string version { get; set; }
    }

    public class LogRequest
    {
        public string aid { get; set; }
        public string crash { get; set; }
    }
}

// Named in files that do not import ClientCore.
public class TaskInfoReceiveData
{
    public int taskId { get; set; }
    public int progress { get; set; }
    public bool complete { get; set; }
    public bool gainReward { get; set; }
    public int playerId { get; set; }
}

public class LevelCountListItem
{
    public int minerId { get; set; }
    public int buyCount { get; set; }
}

public class RecordReceiveData
{
    /// <summary> 1 pending, 2 paid, 3 and 4 rejected. </summary>
    public int status { get; set; }
    /// <summary>
    /// Float, so amounts can carry fractions.
    /// </summary>
    public float money { get; set; }
    public string requestTime { get; set; }
    public string payTime { get; set; }
    public string rejectReason { get; set; }
}

public class RandomRewardListItem
{
    public string randomRewardCount { get; set; }
    public string randomRewardType { get; set; }
}
