/*
 * Drives the daily screens as a player would: Play.Do presses a button by host path, Play.Text and
 * GameHost.Find read the screen, and Play.Until lets the host run until a condition holds. Most
 * tests start with NextDay, which moves the game server's clock to noon of the next day and
 * re-reads the daily state, so the day's counters begin fresh. Side jobs are finished by pushing
 * the same ClockOffset ahead by the job's minutes instead of waiting. Config rows a test changes
 * are set back in finally blocks, because the configs and the player outlive each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The login, the legal texts and the daily screens (sign-in, side jobs, lucky wheel, tasks), played through the host.
/// </summary>
public class DailyJobsTests
{
    [Fact]
    public void LoginRefusesWithoutTheConsentTickThenSignsInWithTheSdkProfile()
    {
        Player player = Play.LoggedIn();

        Assert.True(Play.RefusedWithoutTick);
        Assert.Equal(ShareSdk.ShareClient.Profile.userName, player.Name);
        Assert.True(player.isStart);
    }

    [Fact]
    public void SettingsShowTheTermsThePrivacyPolicyAndTheQuestions()
    {
        Play.LoggedIn();
        Play.Do("press btn_player");
        Play.Do("press UIPlayerView/btn_set");

        // Each legal text must match its resource file in full, and the titles must be strings 134
        // and 135, so an edited file or string table shows up here.
        Play.Do("press UIPlayersetView/btn_xieyi");
        Assert.Equal(StrUtils.GetStr(134), Play.Text("UITextView/txt_title"));
        Assert.Equal(File.ReadAllText(Path.Combine(Engine.ResourcesPath, "TermsOfService.txt")), Play.Text("UITextView/txt_words"));
        Play.Do("press UITextView/btn_close");
        Play.Do("press UIPlayersetView/btn_yinsi");
        Assert.Equal(StrUtils.GetStr(135), Play.Text("UITextView/txt_title"));
        Assert.Equal(File.ReadAllText(Path.Combine(Engine.ResourcesPath, "PrivacyPolicy.txt")), Play.Text("UITextView/txt_words"));
        Play.Do("press UITextView/btn_close");
        Play.Do("press UIPlayersetView/btn_question");
        Assert.Equal(StrUtils.GetStr(66), Play.Text("UITextView/txt_title"));
        // The questions page shows a scroll list in place of the words background, so scr_question
        // must exist and scr_wordsbg must not.
        Assert.NotNull(GameHost.Find("UITextView/scr_question"));
        Assert.Null(GameHost.Find("UITextView/scr_wordsbg"));

        Play.Do("press UITextView/btn_close");
        Assert.False(Play.Shown(ViewDef.UITextView));
        Play.Do("press UIPlayersetView/btn_close");
        Play.Do("press UIPlayerView/btn_return");
    }

    [Fact]
    public void SignInTicksTheDayAndPaysOnceADay()
    {
        Player player = NextDay();
        // The day being signed is one past the days already signed: after three signed days, day
        // 4's reward is expected.
        int day = player.signInfos.signCount + 1;
        int reward = SignConfig.Get(day).rewardCount;
        int diamonds = player.Diamond;
        Assert.True(Play.Until(() => GameHost.Find("btn_qiandao/img_qiandaored") != null, 1));

        Play.Do("press btn_qiandao");
        Play.Do("press UISignView/btn_sign");

        Assert.True(Play.Until(() => player.Diamond == diamonds + reward, 10));
        Assert.True(Play.Until(() => Play.Text("UICommonPromptView/txt_diacount") == "+" + reward, 5));
        // Day rows are fetched with the day number as the child index, so day 1 is child 1 of
        // trs_sign.
        Transform item = GameHost.Find("UISignView/trs_sign").transform.GetChild(day);
        Assert.Equal(StrUtils.GetStr(36), Child<Text>(item, "txt_recstatus").text);
        Assert.True(Child<Image>(item, "img_duihao").gameObject.activeSelf);
        Assert.Equal(StrUtils.GetStr(36), Play.Text("UISignView/txt_sign"));
        Assert.True(Play.Until(() => GameHost.Find("btn_qiandao/img_qiandaored") == null, 1));

        Play.CloseReward();
        // A second press on the same day must change nothing: the diamonds, the signed count and
        // the absence of a prompt are all checked after one second of host time.
        Play.Do("press UISignView/btn_sign");
        Play.Host.Run(1);
        Assert.Equal(diamonds + reward, player.Diamond);
        Assert.Equal(day, player.signInfos.signCount);
        Assert.False(Play.Shown(ViewDef.UICommonPromptView));
        Play.Do("press UISignView/btn_close");
    }

    [Fact]
    public void SignInOnAGoldDayPaysGold()
    {
        Player player = NextDay();
        SignConfig config = SignConfig.Get(player.signInfos.signCount + 1);
        int type = config.rewardType;
        int diamonds = player.Diamond;
        BigInteger gold = player.Gold;
        // The row pays gold for this sign-in only; finally sets it back even when the wait fails,
        // since later tests read the same row.
        config.rewardType = 1;
        try
        {
            Play.Do("press btn_qiandao");
            Play.Do("press UISignView/btn_sign");
            Assert.True(Play.Until(() => Play.Shown(ViewDef.UICommonPromptView), 10));
        }
        finally
        {
            config.rewardType = type;
        }
        // Gold is compared with >= because idle income keeps adding to it while the host runs;
        // diamonds must stay as they were.
        Assert.True(player.Gold >= gold + config.rewardCount);
        Assert.Equal(diamonds, player.Diamond);
        Play.CloseReward();
        Play.Do("press UISignView/btn_close");
    }

    [Fact]
    public void SignInEndsAfterTheSeventhDayAndStartsOverTheDayAfter()
    {
        Player player = Play.LoggedIn();
        // The shared player may already have signed some days, so days are signed one by one until
        // seven are counted.
        do
        {
            NextDay();
            int day = player.signInfos.signCount + 1;
            Play.Do("press btn_qiandao");
            Play.Do("press UISignView/btn_sign");
            Assert.True(Play.Until(() => player.signInfos.signCount == day, 10));
        }
        while (player.signInfos.signCount < 7);
        // The prompt left open is the one from day 7, the last day of the cycle.
        Assert.True(Play.Until(() => Play.Text("UICommonPromptView/txt_diacount") == "+" + SignConfig.Get(7).rewardCount, 5));
        Assert.True(Child<Image>(GameHost.Find("UISignView/trs_sign").transform.GetChild(7), "img_baoxiang").gameObject.activeSelf);

        Play.Do("press UISignView/btn_sign");
        Assert.True(Play.Until(() => Play.Floated(155), 5));

        NextDay();
        // The day after the seventh starts the cycle again at 0, so the next press signs day 1.
        Assert.Equal(0, player.signInfos.signCount);
        Play.Do("press UISignView/btn_sign");
        Assert.True(Play.Until(() => player.signInfos.signCount == 1, 10));
        Play.CloseReward();
        Play.Do("press UISignView/btn_close");
    }

    [Fact]
    public void SideJobCountsDownThenPaysItsRewardAndRefusesASecondJobMeanwhile()
    {
        Player player = NextDay();
        Play.Do("press btn_dagong");
        // A finished job left by an earlier test is claimed first, so the job started next is the
        // only one.
        ClaimJob(player);

        GoWork(player);
        // Soon after the start, the countdown must show between 50 and 59 seconds left.
        Assert.True(Play.Until(() => Play.Text("UIWorkView/txt_restime").StartsWith("00:00:5"), 3));
        Play.Do("press UIWorkView/btn_gowork");
        Assert.True(Play.Until(() => Play.Floated(77), 5));

        // Moving the server clock ahead by the job's length finishes the job without waiting; the
        // remaining time must then read zero.
        Play.Host.Server.ClockOffset += TimeSpan.FromMinutes(WorkConfig.Get(1).workMinute);
        Assert.True(Play.Until(() => player.WorkInfos[0].isComplete && Play.Text("UIWorkView/txt_restime") == "00:00:00", 90));
        Play.Do("press UIWorkView/btn_gowork");
        Assert.True(Play.Until(() => Play.Floated(131), 5));

        // The pay is rewardCount minutes of the current income per second: rewardCount 5 with an
        // income of 20 gives 5 * 20 * 60 = 6000 gold.
        BigInteger reward = WorkConfig.Get(1).rewardCount * player.MinerCost.GetSecondIncome() * 60;
        BigInteger gold = player.Gold;
        Play.Do("press UIWorkView/btn_receive");
        Assert.True(Play.Until(() => player.WorkInfos.Count == 0 && player.Gold >= gold + reward, 10));
        Assert.True(Play.Shown(ViewDef.UICommonPromptView));
        Play.CloseReward();
        Play.Do("press UIWorkView/btn_close");
    }

    [Fact]
    public void SideJobsStopAtTheDailyLimit()
    {
        Player player = NextDay();
        Play.Do("press btn_dagong");
        ClaimJob(player);
        // The daily job limit is read as an integer from the rewardRate text of random config 11.
        int limit = int.Parse(RandomConfig.Get(11).rewardRate);
        // Each round starts a job, advances the server clock past its length, re-reads the jobs
        // from the server and claims the finished one.
        for (int i = 0; i < limit; i++)
        {
            GoWork(player);
            Play.Host.Server.ClockOffset += TimeSpan.FromMinutes(WorkConfig.Get(1).workMinute);
            player.GetWorkInfo();
            ClaimJob(player);
        }

        // With the limit used up, go adds no job, even after a second of host time.
        Play.Do("press UIWorkView/btn_gowork");
        Play.Host.Run(1);
        Assert.Empty(player.WorkInfos);
        bool read = false;
        player.GetProgress(() => read = true);
        Assert.True(Play.Until(() => read, 10));
        Play.Do("press UIWorkView/btn_gowork");
        Assert.True(Play.Until(() => Play.Floated(149), 5));
        Play.CloseReward();
        Play.Do("press UIWorkView/btn_close");
    }

    [Fact]
    public void WheelTurnsOverFramesAndPaysTheSliceUnderThePointer()
    {
        Player player = NextDay();
        // Twice, opening the wheel again for the second spin.
        for (int spin = 0; spin < 2; spin++)
        {
            Play.CloseReward();
            Play.Do("press btn_choujiang");
            Transform pointer = GameHost.Find("UITurntableView/img_pointer").transform;
            BigInteger gold = player.Gold;
            int diamonds = player.Diamond;
            Play.Do("press UITurntableView/btn_start");
            // The angle is sampled one second apart: a pointer that jumped straight to its result
            // would read the same both times.
            Play.Host.Run(1);
            float angle = pointer.localEulerAngles.z;
            Play.Host.Run(1);
            Assert.NotEqual(angle, pointer.localEulerAngles.z);

            Assert.True(Play.Until(() => Play.Shown(ViewDef.UICommonPromptView), 10));
            int slices = TurntableConfig.config.datas.Count;
            // The slice is found from the angle measured back from 360. With 8 slices of 45
            // degrees, 315 degrees gives 45 / 45 = 1, which is slice 2. An angle of 1 degree gives
            // 359 / 45, which rounds to 8, and the final % folds it to slice 1.
            int slice = (int)Math.Round((360 - pointer.localEulerAngles.z) % 360 / (360f / slices)) % slices + 1;
            TurntableConfig config = TurntableConfig.Get(slice);
            if (config.rewardType == 1)
            {
                BigInteger reward = config.rewardCount * player.MinerCost.GetSecondIncome() * 60;
                Assert.Equal(StrUtils.GetStr(2) + " +" + StrUtils.BigFormat(reward), Play.Text("UICommonPromptView/txt_goldmore"));
                Assert.True(player.Gold >= gold + reward);
            }
            else
            {
                Assert.Equal("+" + config.rewardCount, Play.Text("UICommonPromptView/txt_diacount"));
                Assert.Equal(diamonds + config.rewardCount, player.Diamond);
            }
            Play.CloseReward();
            Play.Do("press UITurntableView/btn_close");
            Assert.False(Play.Shown(ViewDef.UITurntableView));
        }
    }

    [Fact]
    public void WheelGivesFreeSpinsThenAdSpinsThenNone()
    {
        Player player = NextDay();
        // AdRule gives one entry per spin: 0 means a free spin with btn_start, and anything else
        // means an ad spin with btn_ad.
        int[] adRule = StrUtils.GetIntArr(PlayerPrefsManager.AdRule);
        Play.Do("press btn_choujiang");
        for (int spins = 0; spins < 10; spins++)
        {
            string button = adRule[spins] == 0 ? "btn_start" : "btn_ad";
            Assert.True(Play.Until(() => GameHost.Find("UITurntableView/" + button) != null, 5));
            Assert.Equal(StrUtils.GetStr(137) + ":" + (10 - spins), Play.Text("UITurntableView/txt_shengyu"));
            Play.Do("press UITurntableView/" + button);
            int done = spins + 1;
            Assert.True(Play.Until(() => player.gameProgress.lottery == done, 10));
            Play.Host.Run(5.5f);
        }

        Assert.True(Play.Until(() => GameHost.Find("UITurntableView/btn_nocount") != null, 5));
        Assert.Null(GameHost.Find("UITurntableView/btn_start"));
        Assert.Null(GameHost.Find("UITurntableView/btn_ad"));
        Assert.Equal(StrUtils.GetStr(137) + ":0", Play.Text("UITurntableView/txt_shengyu"));
        // The ad spins count as watched videos.
        int video = TaskConfig.config.datas.First(t => t.label == "video").id;
        Assert.Equal(adRule.Count(a => a == 1), player.TaskInfos.First(t => t.taskId == video).progress);
        Play.CloseReward();
        Play.Do("press UITurntableView/btn_close");
    }

    [Fact]
    public void TasksShowProgressFromPlayAndTheServerAndPayTheirReward()
    {
        Player player = NextDay();
        TaskConfig buy = TaskConfig.config.datas.First(t => t.label == "buy_miner");
        TaskConfig lottery = TaskConfig.config.datas.First(t => t.label == "lottery");
        // Quick buy needs a free slot, so the last miner is recycled when all slots are taken.
        if (player.GetRemainingIndex() < 0)
        {
            PlayerEntity3D last = player.entitys[player.entitys.Count - 1];
            player.Recycle(last.id, last.index);
        }
        player.AddGold(player.MinerCost.GetCost(player.MaxLevel).Spend);

        Play.Do("press btn_renwu");
        Play.Do("press UITaskView/btn_daytask");
        Assert.Equal("0/" + buy.aims, Child<Text>(TaskRow(buy), "txt_progress").text);
        Play.Host.Run(0.1f);
        Play.Do("press btn_kuaisubuy");
        Assert.True(Play.Until(() => Child<Text>(TaskRow(buy), "txt_progress").text == "1/" + buy.aims, 5));
        Play.Do("press UITaskView/btn_close");

        Play.Do("press btn_choujiang");
        // Spins exactly the lottery task's aim count, which makes its reward claimable.
        for (int spins = 0; spins < lottery.aims; spins++)
        {
            Play.Do("press UITurntableView/btn_start");
            int done = spins + 1;
            Assert.True(Play.Until(() => player.gameProgress.lottery == done, 10));
            Play.Host.Run(5.5f);
        }
        Play.CloseReward();
        Play.Do("press UITurntableView/btn_close");

        Play.Do("press btn_renwu");
        Assert.True(Play.Until(() => Child<Button>(TaskRow(lottery), "btn_receive").gameObject.activeSelf, 5));
        int diamonds = player.Diamond;
        // The row's receive button is invoked directly, because its name alone does not single out
        // this row for a host path.
        Child<Button>(TaskRow(lottery), "btn_receive").onClick.Invoke();
        Assert.True(Play.Until(() => player.Diamond == diamonds + lottery.rewardCount, 10));
        Assert.True(Play.Until(() => Play.Text("UICommonPromptView/txt_diacount") == "+" + lottery.rewardCount, 5));
        Assert.True(Play.Until(() => Child<Button>(TaskRow(lottery), "btn_alreceive").gameObject.activeSelf, 1));
        Play.CloseReward();

        Play.Do("press UITaskView/btn_gametask");
        Assert.Null(GameHost.Find("UITaskView/scr_daytasklist"));
        Assert.Contains(StrUtils.GetStr(TaskConfig.config.datas.First(t => t.taskType == 2).name), GameHost.Show("scr_gametasklist"));
        Play.Do("press UITaskView/btn_close");
    }

    [Fact]
    public void AGameTaskReachedIsRecordedOnceWhenReportedAgain()
    {
        Player player = Play.LoggedIn();
        TaskConfig task = TaskConfig.config.datas.Last(t => t.taskType == 2);
        int aims = task.aims;
        // The aims are set to the player's current max level, so the level already reached meets
        // the task.
        task.aims = player.MaxLevel;
        try
        {
            // The same report is pushed twice, one frame each, and must leave a single record of
            // the task.
            for (int reports = 0; reports < 2; reports++)
            {
                EventMgrHelper.Ins.PushEvent(EventDef.UpdateTask, -1, -1, "gametask");
                Play.Host.Frame();
            }
        }
        finally
        {
            task.aims = aims;
        }
        Assert.Single(player.TaskInfos, t => t.taskId == task.id);
        bool read = false;
        player.GeTaskInfo(() => read = true);
        Assert.True(Play.Until(() => read, 10));
    }

    /// <summary>
    /// The game server moves to noon of its next day, and the game reads its daily state (sign-in,
    /// tasks, side jobs, progress) as it does at start.
    /// </summary>
    private static Player NextDay()
    {
        Player player = Play.LoggedIn();
        GameServer.GameServerApp server = Play.Host.Server;
        // The target is computed from the server's own date (now plus offset), so each call moves
        // one more day: a server at 23:30 on the 5th gets an offset to noon of the 6th. Noon keeps
        // a test's long runs far from midnight.
        server.ClockOffset = (DateTime.Now + server.ClockOffset).Date.AddDays(1).AddHours(12) - DateTime.Now;
        bool read = false;
        // The four reads are chained through callbacks, each one starting after the previous one
        // answers; read turns true only when the last is done.
        player.GetSignInfo(() => player.GeTaskInfo(() => player.GetWorkInfo(() => player.GetProgress(() => read = true))));
        Assert.True(Play.Until(() => read, 10));
        return player;
    }

    /// <summary>Starts the first side job of the open side-job view.</summary>
    private static void GoWork(Player player)
    {
        Button go = Child<Button>(GameHost.Find("UIWorkView/trs_worklist").transform.GetChild(1), "btn_gowork");
        Assert.True(Play.Until(() => go.gameObject.activeSelf, 5));
        go.onClick.Invoke();
        Assert.True(Play.Until(() => player.WorkInfos.Count == 1, 10));
    }

    /// <summary>Claims a finished side job from the open side-job view, if there is one.</summary>
    private static void ClaimJob(Player player)
    {
        // Does nothing when no job is held; otherwise it waits for the job to finish and for its
        // receive button to appear.
        if (player.WorkInfos.Count > 0)
        {
            Assert.True(Play.Until(() => player.WorkInfos[0].isComplete && GameHost.Find("UIWorkView/btn_receive") != null, 10));
            Play.Do("press UIWorkView/btn_receive");
            Assert.True(Play.Until(() => player.WorkInfos.Count == 0, 10));
        }
    }

    private static Transform TaskRow(TaskConfig task)
    {
        // A row is the parent of the name text that shows the task's localized name; First throws
        // if the task has no row on screen.
        return GameHost.Find("UITaskView/trs_daytaskcontent").GetComponentsInChildren<Text>()
            .First(t => t.name == "txt_taskname" && t.text == StrUtils.GetStr(task.name)).transform.parent;
    }

    private static T Child<T>(Transform parent, string name) where T : Component
    {
        // Inactive children are searched too, so hidden buttons such as btn_alreceive are found;
        // the first match by name wins.
        return parent.gameObject.GetComponentsInChildren<T>(true).First(c => c.name == name);
    }
}
