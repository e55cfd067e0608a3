/*
 * Plays the main screen and the game world of the shared game, mixing UI presses with direct
 * changes to player fields, PlayerPrefs and the test server's clock. Restart waits until a new
 * scene object with loaded map points has replaced the old one, and most restarts here go through
 * it. World objects are touched by putting Engine.MousePosition on their screen point and sending
 * them mouse messages, and they are found by walking every root's transform tree. Because the game
 * is shared, tests end boosts and auto play, destroy miners they made and put the account back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using ClientCore;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using YouYou;

/// <summary>
/// Jobs of the main screen and the game world: speed boost, chests, ad gold, maps, offline income, the guide,
/// floating words, the reward popup, sounds and the Space-key restart, played in the shared game.
/// </summary>
public class WorldJobsTests
{
    /// <summary>
    /// A boost sets every miner's speed to 20 for 200 s, so the timer starts at "03:20". When the
    /// game is restarted 150 s later, 200 − 150 = 50 s come back.
    /// </summary>
    [Fact]
    public void SpeedBoostRuns200SecondsAndARestartResumesWhatIsLeft()
    {
        Player player = Play.LoggedIn();
        // Any running boost is ended first, so StartBoost begins a new one.
        EndBoost(player);

        StartBoost(player);
        // The start is stored as Unix seconds and must be within 2 s of now.
        Assert.InRange(Now() - PlayerPrefsManager.DepartureTime, 0, 2);
        Assert.StartsWith("03:", Play.Text("btn_jiasu/txt_jiasudaojijshi"));
        Assert.All(player.entitys, e => Assert.Equal(20, e.speed));

        // The boost began 150 s ago: the restart gives back the 50 s left.
        PlayerPrefsManager.DepartureTime = Now() - 150;
        Restart(() => Play.Do("key Space"));
        // Waits until the restored timer shows less than a minute.
        Assert.True(Play.Until(() => Play.Text("btn_jiasu/txt_jiasudaojijshi").StartsWith("00:"), 2));
        // 49 is also accepted in case a second passes before the label is read.
        Assert.Matches("^00:(50|49)$", Play.Text("btn_jiasu/txt_jiasudaojijshi"));
        Assert.True(player.isAddSpeed);
        Assert.All(player.entitys, e => Assert.Equal(20, e.speed));
        EndBoost(player);
    }

    /// <summary>
    /// A boost started 200 s ago has used its whole length, so the restart restores nothing and the
    /// timer label stays hidden.
    /// </summary>
    [Fact]
    public void BoostWhoseTimeIsUpIsNotRestored()
    {
        Player player = Play.LoggedIn();
        EndBoost(player);
        PlayerPrefsManager.DepartureTime = Now() - 200;
        Restart(() => Play.Do("key Space"));
        Play.Host.Run(0.2f);
        Assert.False(player.isAddSpeed);
        Assert.Null(GameHost.Find("btn_jiasu/txt_jiasudaojijshi"));
    }

    [Fact]
    public void ChestSpawnsOnMergeIsKeptAcrossARestartAndPaysWhenTapped()
    {
        Player player = Play.LoggedIn();
        // A new day's chest counts, as the login brings them; at most five chests wait on the map.
        player.randomRewardCount = new RandomRewardCount();
        // Taps away up to five chests while five or more wait, to make room for a new one.
        for (int i = 0; i < 5 && player.randomRewardList.Count >= 5; i++)
        {
            Tap(Chests().First().gameObject);
        }
        int before = player.randomRewardList.Count;
        // Up to 30 merges are tried until one of them drops a chest.
        for (int i = 0; i < 30 && player.randomRewardList.Count == before; i++)
        {
            MergeNewPair(player);
        }
        Assert.Equal(before + 1, player.randomRewardList.Count);
        // A chest is stored as "type_count", the same key built from the Baoxiang at 566.
        string chest = player.randomRewardList[before];

        Play.Host.Run(5.5f); // the 5 s sync takes it to the server
        Restart(() => APP.Ins.Restart());
        if (Play.Shown(ViewDef.UIBigPromptView))
        {
            Play.Do("press UIBigPromptView/btn_confirm"); // offline income of the new login, if any
        }
        Assert.Contains(chest, player.randomRewardList);
        int waiting = player.randomRewardList.Count;
        // Each waiting reward must have exactly one chest on the map.
        Assert.Equal(waiting, Chests().Count());
        Assert.Equal(waiting, player.bxList.Count); // what the sync sends: each chest once

        Baoxiang box = Chests().First(b => b.type + "_" + b.count == chest);
        // The amount is parsed from the chest, to be compared with what is paid.
        int count = int.Parse(box.count);
        BigInteger gold = player.Gold;
        int diamonds = player.Diamond;
        Tap(box.gameObject);
        Play.Host.Frame();
        // Unity's == reports true for a destroyed object, so this proves the tap removed the
        // chest.
        Assert.True(box == null);
        Assert.Equal(waiting - 1, player.randomRewardList.Count);
        Assert.True(Play.Shown(ViewDef.UICommonPromptView));
        if (chest.StartsWith("COINS"))
        {
            // Coins may come in up to 1% short: a count of 500 must add at least 500*99/100 = 495.
            Assert.True(player.Gold - gold >= count * 99 / 100);
        }
        else
        {
            // Diamonds arrive through the server, so the test waits for them.
            Assert.True(Play.Until(() => player.Diamond == diamonds + count, 30));
        }
        ViewManager.Ins.close(ViewDef.UICommonPromptView);
    }

    [Fact]
    public void OpeningAChestLeavesAnotherOfTheSameKindAndAmount()
    {
        Player player = Play.LoggedIn();
        // Opens up to five chests until at least three chest points are free, room for the three
        // added below.
        for (int i = 0; i < 5 && player.bxList.Count > Scene.bxPoints.Count - 3; i++)
        {
            OpenChest(Chests().First());
        }
        foreach (string count in new[] { "77", "78", "77" })
        {
            // Each chest is placed on the map and also listed as a reward under the same key.
            Scene.CreateBx("COINS", count);
            player.randomRewardList.Add("COINS_" + count);
        }
        int waiting = player.bxList.Count;

        OpenChest(Chests().First(b => b.count == "77"));
        Assert.Equal(waiting - 1, player.bxList.Count);
        // Two chests of 77 were added, so opening one must leave exactly one, and the 78 one must
        // not be counted with them.
        Assert.Single(player.bxList, b => b.randomRewardCount == "77");
        Assert.Single(player.randomRewardList, c => c == "COINS_77");
        // The chests added here are opened again, so later tests' counts are not changed.
        foreach (Baoxiang box in Chests().Where(b => b.count == "77" || b.count == "78").ToList())
        {
            OpenChest(box);
        }
    }

    [Fact]
    public void AdGoldPaysWhenTooPoorToQuickBuy()
    {
        Player player = Play.LoggedIn();
        // Passing true starts a new server day first if today's ad-gold limit is already used.
        OfferAdGold(player, true);
        Assert.True(Play.Shown(ViewDef.UICommonPromptView));
        // The popup shows StrConfig text 28.
        Assert.Equal(StrUtils.GetStr(28), Play.Text("UICommonPromptView/txt_goldmore"));

        // The price is that of a miner four levels below the top, and at least level 1. MaxLevel
        // 10 prices level 6, and MaxLevel 3 prices level 1.
        BigInteger price = player.MinerCost.GetCost(Math.Max(player.MaxLevel - 4, 1)).Spend;
        int fails = player.gameProgress.quick_buy_fail;
        BigInteger gold = player.Gold;
        Play.Do("press UICommonPromptView/btn_goldad");
        Play.Host.Run(0.1f); // the ad plays to its end
        // The ad pays between 1.5 and 3 times that price, plus one second of income as slack. The
        // −2 allows for rounding in the halving.
        Assert.InRange(player.Gold - gold, price * 3 / 2 - 2, price * 3 + player.MinerCost.GetSecondIncome());
        Assert.False(Play.Shown(ViewDef.UICommonPromptView));
        // The counter rises through the server's answer, so the test waits for it.
        Assert.True(Play.Until(() => player.gameProgress.quick_buy_fail == fails + 1, 30));
    }

    [Fact]
    public void AdGoldStopsAtTheDailyLimit()
    {
        Player player = Play.LoggedIn();
        // Uses up what is left of today's ads. When the popup no longer offers one, the limit was
        // already reached.
        for (int i = 0; i < AdGoldLimit(); i++)
        {
            // Passing false starts no new day, so uses carried over from earlier tests count.
            OfferAdGold(player, false);
            if (!Play.Shown(ViewDef.UICommonPromptView))
            {
                break;
            }
            int fails = player.gameProgress.quick_buy_fail;
            Play.Do("press UICommonPromptView/btn_goldad");
            Assert.True(Play.Until(() => player.gameProgress.quick_buy_fail == fails + 1, 30));
        }
        OfferAdGold(player, false);
        // Past the limit, the press floats StrConfig words 150 and opens no popup.
        Assert.True(Play.Until(() => Play.Floated(150), 1));
        Assert.False(Play.Shown(ViewDef.UICommonPromptView));
    }

    [Fact]
    public void MapTwoOpensFromLevel20WithTheSameMiners()
    {
        Player player = Play.LoggedIn();
        GameScene scene = Scene;
        int top = -1;
        // Below level 20 the second map is refused with floating words 153 and the scene stays on
        // map 1. A level-20 miner is then made to unlock it.
        if (player.MaxLevel < 20)
        {
            GoMap("trs_mapitem2");
            Assert.True(Play.Until(() => Play.Floated(153), 1));
            Assert.Equal("scene1(Clone)", scene.home.parent.name);
            Play.Do("press UIMapView/btn_close");
            top = FreeSlot(player);
            player.CreateMiner(20, top); // the miner two of level 19 merge into
        }
        int miners = player.entitys.Count;
        // As if this map had two chest points more than the next one.
        int chestPoints = scene.bxPoints.Count;
        scene.bxPoints.Add(new BxPoint(scene.bxPoints[0].point, chestPoints));
        scene.bxPoints.Add(new BxPoint(scene.bxPoints[1].point, chestPoints + 1));

        GoMap("trs_mapitem2");
        Assert.Equal(2, PlayerPrefsManager.Mapid);
        Assert.Equal("scene2(Clone)", scene.home.parent.name);
        Assert.Equal(scene.home.parent.Find("baoxiangPoints").childCount, scene.bxPoints.Count);
        Assert.All(scene.bxPoints, p => Assert.True(p.point != null));
        // Switching maps keeps the same number of miners.
        Assert.Equal(miners, player.entitys.Count);
        Assert.True(Play.Shown(ViewDef.UIMainView) && Play.Shown(ViewDef.UITopInfoView));
        Assert.False(Play.Shown(ViewDef.UIMapView));

        GoMap("trs_mapitem1");
        Assert.Equal(1, PlayerPrefsManager.Mapid);
        Assert.Equal("scene1(Clone)", scene.home.parent.name);
        // The miner made above is removed only if this test made one.
        if (top >= 0)
        {
            player.DestoryMiner(top); // the other tests' miners and income stay as they were
        }
    }

    [Fact]
    public void OfflineIncomeIsOfferedOnTheMainScreenAndPaidOnConfirm()
    {
        Player player = Play.LoggedIn();
        EndAuto(player); // the miners, and so the income, stay as they are
        // As when the app starts again: no offline time known before the sign-in, and a main view that has
        // not offered it yet (it offers once per view; earlier restarts in this shared game took that turn).
        player.OffLineSeconds = 0;
        MainView().isRecOffline = false;
        Play.Host.Server.ClockOffset += TimeSpan.FromMinutes(10); // away ten minutes
        Restart(() => APP.Ins.Restart());
        // Ten minutes give 600 s, and the upper bound allows for time the test itself takes.
        Assert.InRange(player.OffLineSeconds, 600, 700);
        Assert.True(Play.Until(() => Play.Shown(ViewDef.UIBigPromptView), 2));
        // The offer is income per second times seconds away, so 50 per second over 610 s gives
        // 30500.
        BigInteger offer = player.MinerCost.GetSecondIncome() * player.OffLineSeconds;
        Assert.EndsWith("+" + StrUtils.BigFormat(offer), Play.Text("UIBigPromptView/txt_words"));
        // The offline offer has no cancel button.
        Assert.Null(GameHost.Find("UIBigPromptView/btn_cancel"));

        BigInteger gold = player.Gold;
        Play.Do("press UIBigPromptView/btn_confirm");
        // Up to 1% less than the offer may be paid.
        Assert.True(player.Gold - gold >= offer * 99 / 100);
        Assert.False(Play.Shown(ViewDef.UIBigPromptView));
    }

    [Fact]
    public void NewPlayerGuideStartsOnTheMainScreenAndRunsToItsEnd()
    {
        Player player = Play.LoggedIn();
        // A new player on a new install: no sign-in stored, the guide not begun, a new account.
        ShareSdk.UserProfile profile = ShareSdk.ShareClient.Profile;
        // The stored sign-in is kept, to put back at the end.
        string authorized = PlayerPrefs.GetString(APP.AppName + "AuthorizeInfo");
        // An empty JSON object leaves the restart with no stored sign-in, so the login view shows.
        PlayerPrefs.SetString(APP.AppName + "AuthorizeInfo", "{}");
        APP.Ins.Restart();
        // The guide flags are cleared before the new login, so the new account starts the guide
        // from its first step.
        PlayerPrefsManager.IsGuide = false;
        PlayerPrefsManager.GuideStep = 0;
        Assert.True(Play.Shown(ViewDef.UILoginView));
        // A fresh user id makes the server create a new account, which starts at level 1.
        ShareSdk.ShareClient.Profile = new ShareSdk.UserProfile { userIcon = "", userName = "Newcomer", userID = "newcomer-" + Guid.NewGuid().ToString("N") };
        if (GameHost.Find("btn_accept/img_duihao") == null)
        {
            Play.Do("press btn_accept");
        }
        Restart(() => Play.Do("press btn_log"));
        Assert.Equal(1, player.MaxLevel);
        Assert.Equal(PlayerState.Guide, player.CurrentState);
        Assert.True(Play.Shown(ViewDef.UIGuideView));
        // Maps each guide step to the action it asks for. A step missing from the dictionary makes
        // its indexer throw.
        var steps = new Dictionary<int, Action>
        {
            [1] = () =>
            {
                // Adds exactly the price of a miner at the top level, so the quick buy succeeds.
                player.AddGold(player.MinerCost.GetCost(player.MaxLevel).Spend);
                Play.Host.Run(0.1f);
                Play.Do("press btn_kuaisubuy");
            },
            [2] = () => Play.Do("press btn_hechengtiyan"),
            [3] = () => Play.Do("press btn_huishoutiyan"),
            [4] = () => Play.Do("press btn_qiandao"),
            [5] = () => { Open(ViewDef.UISignView, "btn_qiandao"); Play.Do("press UISignView/btn_sign"); ClosePrompt(); },
            [6] = () => Play.Do("press btn_dagong"),
            [7] = () => { Open(ViewDef.UIWorkView, "btn_dagong"); Play.Do("press btn_gowork"); },
            [8] = () => Play.Do("press btn_choujiang"),
            [9] = () =>
            {
                // Open presses the button only when the view is not already shown.
                Open(ViewDef.UITurntableView, "btn_choujiang");
                Play.Do("press UITurntableView/btn_start");
                ClosePrompt();
            },
            [10] = () => { EndBoost(player); Play.Do("press btn_jiasu"); },
            [11] = () => { EndAuto(player); Play.Do("press btn_auto"); },
            [12] = () => Play.Do("press btn_player"),
            [13] = () => { Open(ViewDef.UIPlayerView, "btn_player"); Play.Do("press btn_tixian"); },
        };
        // The steps seen must be 1 to 13 in order, so none is skipped or repeated.
        var seen = new List<int>();
        while (!PlayerPrefsManager.IsGuide)
        {
            int step = PlayerPrefsManager.GuideStep;
            seen.Add(step);
            steps[step]();
            // Fails with the step number if the guide does not move on within 30 s.
            Assert.True(Play.Until(() => PlayerPrefsManager.GuideStep != step || PlayerPrefsManager.IsGuide, 30), "guide stuck at step " + step);
        }
        Assert.Equal(Enumerable.Range(1, 13), seen);
        // After step 13 the guide rests at step 14 and shows that step's words from GuideConfig.
        Assert.Equal(14, PlayerPrefsManager.GuideStep);
        Assert.Equal(PlayerState.idle, player.CurrentState);
        Assert.Equal(StrUtils.GetStr(GuideConfig.Get(14).strId), Play.Text("UIGuideView/txt_words"));

        // Closes what step 13 opened and brings back the main screen views.
        Play.Do("press UIGuideView/btn_close");
        ViewManager.Ins.close(ViewDef.UIExchangeView);
        ViewManager.Ins.close(ViewDef.UIPlayerView);
        ViewManager.Ins.open(ViewDef.UIMainView);
        ViewManager.Ins.open(ViewDef.UITopInfoView);
        EndBoost(player);
        EndAuto(player);
        // Back to the shared game's account.
        ShareSdk.ShareClient.Profile = profile;
        PlayerPrefs.SetString(APP.AppName + "AuthorizeInfo", authorized);
        Restart(() => APP.Ins.Restart());
    }

    [Fact]
    public void FloatingWordRisesAndGoes()
    {
        Player player = Play.LoggedIn();
        if (!player.isAddSpeed)
        {
            StartBoost(player);
        }
        // Pressing boost while already boosted floats StrConfig words 132.
        Play.Do("press btn_jiasu"); // already boosted
        Assert.True(Play.Until(() => Play.Floated(132), 1));
        GameObject word = GameHost.Find("txt_fly(Clone)");
        float y = word.transform.localPosition.y;
        Play.Host.Run(0.5f);
        // After half a second the word must have risen, and within a further second it must be
        // destroyed.
        Assert.True(word.transform.localPosition.y > y);
        Assert.True(Play.Until(() => word == null, 1));
        EndBoost(player);
    }

    [Fact]
    public void RewardPopupCloseButtonComesAfterThreeSeconds()
    {
        Player player = Play.LoggedIn();
        OfferAdGold(player, true);
        Assert.True(Play.Shown(ViewDef.UICommonPromptView));
        // The countdown starts at 3 with no close button. At 2.5 s there is still none, and it
        // must appear within the next second.
        Assert.Equal("3", Play.Text("UICommonPromptView/txt_timedown"));
        Assert.Null(GameHost.Find("UICommonPromptView/btn_close"));
        Play.Host.Run(2.5f);
        Assert.Null(GameHost.Find("UICommonPromptView/btn_close"));
        Assert.True(Play.Until(() => GameHost.Find("UICommonPromptView/btn_close") != null, 1));
        Play.Do("press UICommonPromptView/btn_close");
        Assert.False(Play.Shown(ViewDef.UICommonPromptView));
    }

    [Fact]
    public void MainMusicPlaysAndButtonsClick()
    {
        Play.LoggedIn();
        bool sound = PlayerPrefsManager.SoundSwitch;
        // Sound is forced on for the click check, and the earlier value is put back at the end.
        PlayerPrefsManager.SoundSwitch = true;
        AudioSource[] sources = SingletonObject<AudioController>.Ins.GetComponents<AudioSource>();
        // Source 0 plays the main background music in a loop, and source 1 plays the click sounds.
        Assert.Equal(BGMType.main.ToString(), sources[0].clip.name);
        Assert.True(sources[0].isPlaying && sources[0].loop);

        // The source is stopped first, so isPlaying proves the press started the click.
        sources[1].Stop();
        Play.Do("press btn_wenhao");
        Assert.Equal("click", sources[1].clip.name);
        Assert.True(sources[1].isPlaying);
        Play.Do("press UIPlaywayView/btn_close");
        PlayerPrefsManager.SoundSwitch = sound;
    }

    [Fact]
    public void SpaceRestartsTheGameWithEachMinerAndChestOnce()
    {
        Player player = Play.LoggedIn();
        GameScene scene = Restart(() => Play.Do("key Space"));
        Assert.True(Play.Shown(ViewDef.UIMainView));
        // The restart must build one miner per filled slot in roleList, and no extra miner
        // objects.
        Assert.Equal(player.roleList.Count(id => id > 0), player.entitys.Count);
        Assert.Equal(player.entitys.Count, Alive<PlayerEntity3D>().Count());
        // Each chest is on the map once and once in what the sync sends.
        Assert.Equal(Math.Min(player.randomRewardList.Count, scene.bxPoints.Count), player.bxList.Count);
        Assert.Equal(player.bxList.Count, Chests().Count());
    }

    private static UIMainView MainView()
    {
        // Reads ViewManager's private views dictionary by reflection to reach the main view
        // instance, and throws if that field is not there.
        var views = (Dictionary<ViewDef, BaseEuiView>)typeof(ViewManager)
            .GetField("views", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(ViewManager.Ins);
        return (UIMainView)views[ViewDef.UIMainView];
    }

    private static GameScene Scene
    {
        get { return (GameScene)ScenesManager.Ins.scene; }
    }

    private static long Now()
    {
        // 621355968000000000 is the tick count of 1970-01-01 UTC, and ten million ticks make a
        // second, so this gives Unix seconds.
        return (DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L;
    }

    /// <summary>Runs a restart and waits until the new game scene has loaded its map.</summary>
    private static GameScene Restart(Action restart)
    {
        // The old scene is kept, so the wait can see it replaced.
        Scenebase old = ScenesManager.Ins.scene;
        restart();
        // Waits until a new scene is current and its map points are loaded, for up to 60 s.
        Assert.True(Play.Until(() => ScenesManager.Ins.scene != old && Scene.points.Count > 0, 60));
        // A tenth of a second more lets the new scene finish its first frames.
        Play.Host.Run(0.1f);
        return Scene;
    }

    /// <summary>The next day on the server, fetched by a restart; yesterday's finished side job is claimed.</summary>
    private static void NewDay(Player player)
    {
        // Moves the server a day on, and the restart fetches that new day.
        Play.Host.Server.ClockOffset += TimeSpan.FromDays(1);
        Restart(() => Play.Do("key Space"));
        if (player.WorkInfos.Count > 0)
        {
            // Claims the finished side job. The callback fetches the work list again, which must
            // then be empty.
            player.Rewardwork(player.WorkInfos[0].workId, () => player.GetWorkInfo());
            Assert.True(Play.Until(() => player.WorkInfos.Count == 0, 30));
        }
    }

    private static void Open(ViewDef view, string button)
    {
        if (!Play.Shown(view))
        {
            Play.Do("press " + button);
        }
    }

    private static void ClosePrompt()
    {
        // Waits up to 30 s for the close button to appear, then presses it.
        Assert.True(Play.Until(() => GameHost.Find("UICommonPromptView/btn_close") != null, 30));
        Play.Do("press UICommonPromptView/btn_close");
    }

    private static void StartBoost(Player player)
    {
        Play.Do("press btn_jiasu");
        // A confirmation prompt is accepted when one shows.
        if (Play.Shown(ViewDef.UIBigPromptView))
        {
            Play.Do("press UIBigPromptView/btn_confirm");
        }
        Assert.True(Play.Until(() => player.isAddSpeed, 30));
    }

    /// <summary>Lets a running boost end at once, as a restore with one second left does.</summary>
    private static void EndBoost(Player player)
    {
        // Clearing the stored start means a restart restores no boost. The event with 1 then lets
        // a running boost end within a few seconds.
        PlayerPrefsManager.DepartureTime = 0;
        if (player.isAddSpeed)
        {
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.ScaleTime, 1);
            Assert.True(Play.Until(() => !player.isAddSpeed, 3));
        }
    }

    private static void EndAuto(Player player)
    {
        // Does the same for auto play: its stored start is cleared, and a running auto is ended
        // with the event.
        PlayerPrefsManager.DepartureAuto = 0;
        if (player.IsAuto)
        {
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.Auto, 1);
            Assert.True(Play.Until(() => !player.IsAuto, 3));
        }
    }

    private static int AdGoldLimit()
    {
        // The daily ad-gold limit is RandomConfig row 10's rewardRate parsed as an integer.
        return int.Parse(RandomConfig.Get(10).rewardRate);
    }

    /// <summary>Spends all gold, presses quick-buy (too poor: the slot turns to ad gold), then ad gold.</summary>
    private static void OfferAdGold(Player player, bool newDayAtLimit)
    {
        // A new day is started only when asked for and when today's limit is used up.
        if (newDayAtLimit && player.gameProgress.quick_buy_fail >= AdGoldLimit())
        {
            NewDay(player);
        }
        // Adds minus the current gold, so the balance drops to about zero and no quick buy can be
        // afforded.
        player.AddGold(-(float)player.Gold);
        // Quick-buy is pressed only while it is on screen.
        if (GameHost.Find("btn_kuaisubuy") != null)
        {
            Play.Do("press btn_kuaisubuy");
        }
        Play.Do("press btn_adgold");
    }

    private static void GoMap(string item)
    {
        Play.Do("press btn_ditu");
        Play.Do("press " + item + "/btn_select");
        // A frame after the selection and after the move lets each take effect.
        Play.Host.Frame();
        Play.Do("press btn_gomap");
        Play.Host.Frame();
    }

    private static int FreeSlot(Player player)
    {
        // A negative index means no free slot, so the miner in slot 0 is sold to make one.
        if (player.GetRemainingIndex() < 0)
        {
            player.Recycle(player.roleList[0], 0);
        }
        return player.GetRemainingIndex();
    }

    /// <summary>Two new level-1 miners, one dragged onto the other (a skin offer is declined: plain merge), then removed.</summary>
    private static void MergeNewPair(Player player)
    {
        // Sells the first miners found until two slots are empty.
        while (player.roleList.Count(id => id == 0) < 2)
        {
            int sold = player.roleList.FindIndex(id => id > 0);
            player.Recycle(player.roleList[sold], sold);
        }
        PlayerEntity3D a = player.CreateMiner(1, player.GetRemainingIndex());
        PlayerEntity3D b = player.CreateMiner(1, player.GetRemainingIndex());
        int from = a.index, to = b.index;
        // The pointer is put on a's screen point before the press, as the drag starts from there.
        Engine.MousePosition = Camera.main.WorldToScreenPoint(a.transform.position);
        a.gameObject.SendMessage("OnMouseDown");
        Play.Host.Frame();
        // Entering b's collider stands for dragging a onto b.
        a.gameObject.SendMessage("OnTriggerEnter", b.GetComponent<Collider>());
        Play.Host.Frame();
        a.gameObject.SendMessage("OnMouseUp");
        Play.Host.Frame();
        if (Play.Shown(ViewDef.UISkinLevel))
        {
            Play.Do("press UISkinLevel/btn_close");
        }
        // Any reward popup from the merge is closed.
        ViewManager.Ins.close(ViewDef.UICommonPromptView);
        // The merged miner goes again, so the map keeps the miners it had.
        player.DestoryMiner(from);
        player.DestoryMiner(to);
    }

    /// <summary>A finger on a world object: the pointer is where the object is on screen, not on the UI.</summary>
    private static void Tap(GameObject go)
    {
        Engine.MousePosition = Camera.main.WorldToScreenPoint(go.transform.position);
        go.SendMessage("OnMouseDown");
        go.SendMessage("OnMouseUp");
    }

    /// <summary>Taps the chest and closes its reward.</summary>
    private static void OpenChest(Baoxiang box)
    {
        Tap(box.gameObject);
        Play.Host.Frame();
        ViewManager.Ins.close(ViewDef.UICommonPromptView);
    }

    private static IEnumerable<Baoxiang> Chests()
    {
        return Alive<Baoxiang>();
    }

    private static IEnumerable<T> Alive<T>()
    {
        // Walks every root's whole tree, inactive children included, and returns a list taken at
        // that moment.
        return Engine.Roots.SelectMany(r => Below(r.transform)).SelectMany(t => t.gameObject.GetComponents<Component>().OfType<T>()).ToList();
    }

    private static IEnumerable<Transform> Below(Transform t)
    {
        // Yields a node before its children, depth first.
        yield return t;
        for (int i = 0; i < t.childCount; i++)
        {
            foreach (Transform c in Below(t.GetChild(i)))
            {
                yield return c;
            }
        }
    }
}
