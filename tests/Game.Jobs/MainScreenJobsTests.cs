/*
 * Drives the main screen on the shared logged-in game: miners are made with Player.CreateMiner and
 * moved with the host's drag command, and each test checks the player's slot list (roleList,
 * entitys) against what the screen and the server show. Ready first waits out any auto-merge left
 * by an earlier test, since one can run three minutes. Miner frees a slot when none is left and
 * names each miner uniquely, so a drag path reaches that one. SkinOffer and the auto-merge offer
 * test force random config 7, the merge offer's rate, and put the old text back in finally. Gold
 * is mostly checked as a lower bound because idle income keeps adding to it.
 */
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Numerics;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// The main screen's jobs J2, J3, J5-J11, played through the host on the shared game.
/// </summary>
public class MainScreenJobsTests
{
    [Fact]
    public void IdleIncomeRaisesTheGoldOnScreenAndTheSyncCarriesItToTheServer()
    {
        Player player = Ready();
        if (player.entitys.Count == 0)
        {
            Miner(player, 1);
        }
        BigInteger gold = player.Gold;
        BigInteger income = player.MinerCost.GetSecondIncome();

        // Three seconds are run but only two seconds of income are required, which leaves room for
        // a partial first second.
        Play.Host.Run(3);

        Assert.True(player.Gold >= gold + 2 * income);
        // The income text shows the player's whole gold, formatted.
        Assert.True(Play.Until(() => Play.Text("UIMainView/txt_shouru") == StrUtils.BigFormat(player.Gold), 2));

        // A billion and seven adds to the last coin.
        BigInteger had = player.Gold;
        player.AddGold(new BigInteger(1000000007));
        Assert.Equal(had + 1000000007, player.Gold);
        player.AddGold(new BigInteger(-1000000007));

        // A sync the server does not take keeps its gold for the next one.
        BigInteger added = 5000 + 100 * income;
        player.AddGold(added);
        HttpServerAddress live = APP.Ins.httpAddress;
        // Only this one Sync goes to the offline path; the live address is restored right after,
        // so later syncs reach the server.
        APP.Ins.httpAddress = new HttpServerAddress(Play.Host.ServerUrl + "offline/");
        player.Sync();
        APP.Ins.httpAddress = live;
        // The server's gold must come within three seconds of income of the player's: with an
        // income of 100, a gap of 300 passes.
        Assert.True(Play.Until(() => BigInteger.Abs(ServerGold(player) - player.Gold) <= 3 * income, 11));
    }

    [Fact]
    public void MinersWalkToTheirDigPointMineAndCarryGoldHome()
    {
        Player player = Ready();
        PlayerEntity3D miner = Miner(player, 1);
        GameScene scene = (GameScene)ScenesManager.Ins.scene;

        Assert.True(Play.Until(() => miner.currentState == State3D.attack, 30));
        // attack is the state at the dig point, and the miner must be within 7 units of that
        // point.
        Assert.True(Vector3.Distance(miner.transform.position, scene.points[miner.index].position) <= 7);
        // The spark shows on each swing, not only the first.
        int sparks = 0;
        bool shown = false;
        Play.Until(() =>
        {
            // Counts the spark turning on, not being on, so one long swing counts only once.
            sparks += miner.huoxing.gameObject.activeSelf && !shown ? 1 : 0;
            shown = miner.huoxing.gameObject.activeSelf;
            // Ends at two sparks or when mining stops; stopping early then fails the count.
            return sparks == 2 || miner.currentState != State3D.attack;
        }, 5);
        Assert.Equal(2, sparks);
        Assert.True(Play.Until(() => miner.currentState == State3D.back, 25));
        Assert.True(miner.beilouG.gameObject.activeSelf);
        // The host's physics raises the home trigger when the miner gets there.
        Assert.True(Play.Until(() => miner.currentState == State3D.run, 20));

        // At home, a gold piece shows at the miner's x, and the miner heads back to its own dig
        // point.
        Assert.Contains(scene.goldList, g => g.gameObject.activeSelf && g.transform.position.x == miner.transform.position.x);
        Assert.Equal(scene.points[miner.index].position, miner.targetPos);
    }

    [Fact]
    public void QuickBuyBuysTheShownMinerIntoAFreeSlot()
    {
        Player player = Ready();
        FreeSlot(player);
        Affordable(player);
        // The first free slot before the press is the one the buy must fill.
        int index = player.GetRemainingIndex();
        string level = Play.Text("btn_kuaisubuy/txt_lv");
        BigInteger gold = player.Gold;

        Play.Do("press btn_kuaisubuy");

        // The level shown on the button before the press must be the level now in that slot.
        Assert.Equal(level, "LV:" + player.roleList[index]);
        Assert.Contains(player.entitys, e => e.index == index);
        Assert.True(player.Gold < gold);
        Assert.True(Play.Until(() => Play.Text("txt_minercount") == player.entitys.Count + "/9", 2));
    }

    [Fact]
    public void QuickBuyRefusesWithoutAFreeSlotAndSwitchesToAdGoldWhenTooPoor()
    {
        Player player = Ready();
        while (player.GetRemainingIndex() >= 0)
        {
            Miner(player, 1);
        }
        Affordable(player);
        int miners = player.entitys.Count;

        Play.Do("press btn_kuaisubuy");

        // With every slot taken, the press is refused and no miner is added.
        Assert.True(Play.Until(() => Play.Floated(129), 1));
        Assert.Equal(miners, player.entitys.Count);

        // Adding the negated total leaves zero gold.
        player.AddGold(-player.Gold);
        Play.Host.Frame();
        Play.Do("press btn_kuaisubuy");

        Assert.True(Play.Until(() => Play.Floated(24), 1));
        // Without gold, the ad-gold button replaces quick buy.
        Assert.NotNull(GameHost.Find("UIMainView/btn_adgold"));
        Assert.Null(GameHost.Find("UIMainView/btn_kuaisubuy"));
    }

    [Fact]
    public void ShopListsEveryLevelLocksTheHighOnesAndBuysALevelOneMiner()
    {
        Player player = Ready();
        FreeSlot(player);
        player.AddGold(player.MinerCost.GetCost(1).Spend);
        int index = player.GetRemainingIndex();

        Play.Do("press btn_shangdian");

        Transform[] rows = GameHost.Find("UIShopView/trs_shopcontent").transform.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf).ToArray();
        // There is one active row per character config, checked level by level.
        Assert.Equal(CharacterConfig.config.datas.Count, rows.Length);
        for (int id = 1; id <= rows.Length; id++)
        {
            Assert.Equal(StrUtils.GetStr(111) + id, rows[id - 1].Find("img_lvbg/txt_lv").GetComponent<Text>().text);
            Assert.Equal(StrUtils.BigFormat(player.MinerCost.GetCost(id).Spend), rows[id - 1].Find("btn_buy/txt_spend").GetComponent<Text>().text);
            // A row is locked when id > 1 and id > MaxLevel - 1 (MaxLevel up to 4) or id >
            // MaxLevel - 2 (above 4). MaxLevel 6 opens levels 1 to 4, MaxLevel 3 opens 1 and 2,
            // and level 1 is never locked.
            bool locked = id > 1 && id > player.MaxLevel - (player.MaxLevel <= 4 ? 1 : 2);
            Assert.Equal(locked, rows[id - 1].Find("img_lockbg").gameObject.activeSelf);
        }
        BigInteger price = player.MinerCost.GetCost(1).Spend;

        // The first cloned shop row on the path is taken as level one; the slot check below
        // confirms it.
        Play.Do("press trs_shopitem(Clone)/btn_buy");

        Assert.Equal(1, player.roleList[index]);
        // Each buy raises the next price of that level, and the row's text must follow.
        Assert.True(player.MinerCost.GetCost(1).Spend > price);
        Assert.True(Play.Until(() => rows[0].Find("btn_buy/txt_spend").GetComponent<Text>().text == StrUtils.BigFormat(player.MinerCost.GetCost(1).Spend), 2));
        Play.Do("press UIShopView/btn_close");
        Assert.False(Play.Shown(ViewDef.UIShopView));
    }

    [Fact]
    public void DraggingAMinerOntoOneOfItsLevelMergesThemOneLevelUp()
    {
        Player player = Ready();
        PlayerEntity3D from = Miner(player, 1);
        PlayerEntity3D to = Miner(player, 1);
        int fromIndex = from.index, toIndex = to.index;

        // On a comma locale the offer keeps the table's rate: read in German, "0.000001" would be 1, an offer every time.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // The rate is set inside the play, over the 0 that SkinOffer set; SkinOffer restores
            // the saved text afterwards and checks that no offer shows.
            SkinOffer(false, () => { RandomConfig.Get(7).rewardRate = "0.000001"; Drag(from, to.gameObject); });
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        Assert.Equal(0, player.roleList[fromIndex]);
        Assert.Equal(2, player.roleList[toIndex]);
        Assert.Contains(player.entitys, e => e.index == toIndex && e.id == 2);
        Play.Host.Frame();
        // Both source miners compare equal to null after the next frame; the level-2 miner in the
        // target slot is a new object.
        Assert.True(from == null && to == null);
        Play.CloseReward();
    }

    [Fact]
    public void DraggingAMinerOntoAnotherLevelSwapsTheirSlots()
    {
        Player player = Ready();
        PlayerEntity3D one = Miner(player, 1);
        PlayerEntity3D two = Miner(player, 2);
        int oneIndex = one.index, twoIndex = two.index;

        // Different levels trade places: both the slot list and the miners' index fields swap.
        Drag(one, two.gameObject);

        Assert.Equal(2, player.roleList[oneIndex]);
        Assert.Equal(1, player.roleList[twoIndex]);
        Assert.Equal(twoIndex, one.index);
        Assert.Equal(oneIndex, two.index);
    }

    [Fact]
    public void TheSkinOfferShowsBothLevelsAndItsAdMergesTwoLevelsUp()
    {
        Player player = Ready();
        PlayerEntity3D from = Miner(player, 1);
        PlayerEntity3D to = Miner(player, 1);
        int toIndex = to.index;

        SkinOffer(true, () => Drag(from, to.gameObject));

        // The offer shows the plain merge result, level 2, and the ad result, level 3.
        Assert.Equal("LV 2", Play.Text("UISkinLevel/txt_fromlevel"));
        Assert.Equal("LV 3", Play.Text("UISkinLevel/txt_tolevel"));
        Play.Do("press UISkinLevel/btn_skin");
        Assert.False(Play.Shown(ViewDef.UISkinLevel));
        // Watching the offer's ad merges two levels up.
        Assert.True(Play.Until(() => player.roleList[toIndex] == 3, 2));
        Play.CloseReward();
    }

    [Fact]
    public void ClosingTheSkinOfferStillMergesOneLevelUp()
    {
        Player player = Ready();
        PlayerEntity3D from = Miner(player, 1);
        PlayerEntity3D to = Miner(player, 1);
        int toIndex = to.index;

        SkinOffer(true, () => Drag(from, to.gameObject));
        Play.Do("press UISkinLevel/btn_close");

        Assert.False(Play.Shown(ViewDef.UISkinLevel));
        // Closing the offer gives the plain merge at once.
        Assert.Equal(2, player.roleList[toIndex]);
        Play.CloseReward();
    }

    [Fact]
    public void MergingANewMaxLevelPaysItsDiamonds()
    {
        Player player = Ready();
        int level = player.MaxLevel;
        PlayerEntity3D from = Miner(player, level);
        PlayerEntity3D to = Miner(player, level);
        int reward = CharacterConfig.Get(level + 1).rewardCount;
        int diamonds = player.Diamond;

        Drag(from, to.gameObject);
        // The offer's rate is not forced here, so it may show; closing it keeps the plain merge.
        if (Play.Shown(ViewDef.UISkinLevel))
        {
            Play.Do("press UISkinLevel/btn_close");
        }

        Assert.Equal(level + 1, player.MaxLevel);
        Assert.True(Play.Shown(ViewDef.UICommonPromptView));
        Assert.Equal("+" + reward, Play.Text("UICommonPromptView/txt_diacount"));
        // Only the prompt is immediate; the diamond payment and the level text may take longer.
        Assert.True(Play.Until(() => player.Diamond == diamonds + reward, 30));
        Assert.True(Play.Until(() => Play.Text("txt_curlevel").EndsWith(StrUtils.GetStr(111) + (level + 1)), 2));
        Play.CloseReward();
    }

    [Fact]
    public void DraggingAMinerHomeSellsItAfterTheConfirm()
    {
        Player player = Ready();
        PlayerEntity3D miner = Miner(player, 1);
        int index = miner.index;
        CostItem cost = player.MinerCost.GetCost(1);
        GameScene scene = (GameScene)ScenesManager.Ins.scene;

        Drag(miner, scene.home.gameObject);

        Assert.True(Play.Shown(ViewDef.UIBigPromptView));
        Assert.Equal(StrUtils.GetStr(144), Play.Text("UIBigPromptView/txt_words"));
        // The sale price is half the level-one price, truncated, so a price of 1001 shows +500.
        Assert.Equal("+" + StrUtils.BigFormat(cost.Spend / 2), Play.Text("UIBigPromptView/txt_price"));
        // Nothing is sold before the confirm.
        Assert.Equal(1, player.roleList[index]);
        BigInteger gold = player.Gold;

        Play.Do("press UIBigPromptView/btn_confirm");

        Assert.Equal(0, player.roleList[index]);
        Assert.True(player.Gold > gold);
        Assert.False(Play.Shown(ViewDef.UIBigPromptView));
    }

    [Fact]
    public void AutoMergeAfterTheAdPairsMinersForThreeMinutes()
    {
        Player player = Ready();
        // Guide step 11 starts the free one-minute run that the next test checks; the idle state
        // keeps this test on the three-minute path.
        if (PlayerPrefsManager.GuideStep == 11)
        {
            player.CurrentState = PlayerState.idle;
        }
        Miner(player, 1);
        Miner(player, 1);
        // Clock.Ins.Now counts milliseconds, as the 179000 to 182000 range for three minutes
        // shows.
        double start = Clock.Ins.Now;

        Play.Do("press btn_auto");

        Assert.True(Play.Until(() => player.IsAuto, 2));
        Assert.Equal("03:00", Play.Text("btn_auto/txt_auto"));
        // A skin offer that shows waits for the player's answer.
        Assert.True(Play.Until(() =>
        {
            if (Play.Shown(ViewDef.UISkinLevel))
            {
                Play.Do("press UISkinLevel/btn_close");
            }
            // The miners are paired out when no two of them share a level id.
            return player.entitys.GroupBy(e => e.id).All(g => g.Count() == 1);
        }, 60));
        Assert.True(Play.Until(() => !player.IsAuto, 180));
        // Auto ends about three minutes after the press, and then the countdown text is gone.
        Assert.InRange(Clock.Ins.Now - start, 179000, 182000);
        Assert.Null(GameHost.Find("btn_auto/txt_auto"));
        if (Play.Shown(ViewDef.UISkinLevel))
        {
            Play.Do("press UISkinLevel/btn_close");
        }
        Play.CloseReward();
    }

    [Fact]
    public void AutoMergeAtGuideStepElevenRunsOneMinuteWithoutAnAdAndOnlyOnceAtATime()
    {
        Player player = Ready();
        player.CurrentState = PlayerState.Guide;
        PlayerPrefsManager.GuideStep = 11;
        double start = Clock.Ins.Now;

        Play.Do("press btn_auto");

        Assert.True(player.IsAuto);
        Assert.Equal("01:00", Play.Text("btn_auto/txt_auto"));
        // A second press while auto runs is refused.
        Play.Do("press btn_auto");
        Assert.True(Play.Until(() => Play.Floated(158), 1));
        // The guide moves on to step 12 and its view shows.
        Assert.True(Play.Until(() => Play.Shown(ViewDef.UIGuideView) && PlayerPrefsManager.GuideStep == 12, 2));
        Assert.True(Play.Until(() => !player.IsAuto, 60));
        Assert.InRange(Clock.Ins.Now - start, 59000, 62000);
        if (GameHost.Find("UIGuideView/btn_close") != null)
        {
            Play.Do("press UIGuideView/btn_close");
        }
        if (Play.Shown(ViewDef.UISkinLevel))
        {
            Play.Do("press UISkinLevel/btn_close");
        }
        Play.CloseReward();
    }

    [Fact]
    public void AutoMergeWaitsForTheSkinOfferItOpens()
    {
        Player player = Ready();
        Miner(player, 1);
        Miner(player, 1);
        int count = player.entitys.Count;
        RandomConfig config = RandomConfig.Get(7);
        string rate = config.rewardRate;
        // A rate of 1 makes the offer certain on the first roll.
        config.rewardRate = "1";
        player.SetAuto(true);
        try
        {
            Assert.True(Play.Until(() => Play.Shown(ViewDef.UISkinLevel), 10));
            // While the offer waits, later rolls neither merge the pair nor open it again.
            config.rewardRate = "0";
            // At rate 0, further rolls could merge freely, so an unchanged count shows that they
            // wait.
            Play.Host.Run(2);
            Assert.Equal(count, player.entitys.Count);
        }
        finally
        {
            // Auto stops before the offer closes, so the close merges only the waiting pair and
            // leaves one miner fewer.
            player.SetAuto(false);
            config.rewardRate = rate;
        }
        Play.Do("press UISkinLevel/btn_close");
        Assert.Equal(count - 1, player.entitys.Count);
        Play.CloseReward();
    }

    /// <summary>Logged in, with no auto-merge running from an earlier play.</summary>
    private static Player Ready()
    {
        Player player = Play.LoggedIn();
        // A bound of 185 covers a three-minute run with room to spare.
        Assert.True(Play.Until(() => !player.IsAuto, 185));
        return player;
    }

    /// <summary>
    /// Numbers the miners' names across this class's tests and is never reset.
    /// </summary>
    private static int miners;

    /// <summary>
    /// A miner of the level in a free slot, made as the scene makes them, with a name of its own so that a
    /// host path finds this one.
    /// </summary>
    private static PlayerEntity3D Miner(Player player, int level)
    {
        FreeSlot(player);
        PlayerEntity3D miner = player.CreateMiner(level, player.GetRemainingIndex());
        miner.transform.localPosition = Vector3.zero;
        miner.Run();
        miner.name = "jobsMiner" + ++miners;
        return miner;
    }

    private static void FreeSlot(Player player)
    {
        // With every slot taken, the miner listed first in entitys is destroyed.
        if (player.GetRemainingIndex() < 0)
        {
            player.DestoryMiner(player.entitys[0].index);
        }
    }

    /// <summary>Enough gold for any quick-buy price; the button shows buy again.</summary>
    private static void Affordable(Player player)
    {
        player.AddGold(player.MinerCost.GetCost(player.MaxLevel).Spend * 2);
        // Waits for quick buy to show instead of ad gold.
        Assert.True(Play.Until(() => GameHost.Find("UIMainView/btn_kuaisubuy") != null, 2));
    }

    /// <summary>The host's drag, with the pointer on the miner as the player's finger would be.</summary>
    private static void Drag(PlayerEntity3D miner, GameObject target)
    {
        Engine.MousePosition = Camera.main.WorldToScreenPoint(miner.transform.position);
        Play.Do("drag " + GameHost.PathOf(miner.gameObject) + " " + GameHost.PathOf(target));
    }

    /// <summary>Makes the merge offer certain, or never, for one play (config 7 is its probability).</summary>
    private static void SkinOffer(bool offered, System.Action play)
    {
        RandomConfig config = RandomConfig.Get(7);
        string rate = config.rewardRate;
        config.rewardRate = offered ? "1" : "0";
        try
        {
            play();
        }
        finally
        {
            config.rewardRate = rate;
        }
        // Checked after the rate is restored, so a failed check still leaves the config as it was.
        Assert.Equal(offered, Play.Shown(ViewDef.UISkinLevel));
    }

    private static BigInteger ServerGold(Player player)
    {
        using (var http = new HttpClient())
        {
            string json = http.GetStringAsync(Play.Host.ServerUrl + "player/detail/?playerId=" + player.Uid).Result;
            // Gold arrives as a JSON string and is parsed to BigInteger, which keeps large totals
            // exact.
            return BigInteger.Parse((string)JObject.Parse(json)["gold"]);
        }
    }
}
