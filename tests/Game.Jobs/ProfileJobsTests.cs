/*
 * Drives the profile screen of the one shared game through Play's host commands, then checks
 * on-screen texts, player fields and what the test server did. Server answers are awaited through
 * Served, which polls Play.Until with a long game-time limit. The cash-out tests go through
 * Exchanged and NoPendingExchange: a pending request (status 1) blocks a new one, so the helpers
 * first move the test server's clock past the minute after which a request is paid, then fetch the
 * records again. Friends are made by posting straight to the server's HTTP routes with a fresh id
 * each time. Most tests close what they opened, because the next test plays on in the same game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The profile screen and what opens from it: invite codes, cash-out, records, settings; sound and how-to-play.</summary>
public class ProfileJobsTests
{
    /// <summary>
    /// Redeeming a fresh friend's code pays 1000 diamonds once: the popup shows it, the profile
    /// label follows, and closing the popup adds nothing.
    /// </summary>
    [Fact]
    public void ProfileShowsTheCodeAndRedeemsAFriendsCode()
    {
        Player p = Play.LoggedIn();
        // The friend is signed up on the server first, so the code exists before it is submitted.
        string friendCode = (string)SignFriend()["inviteCode"];
        // The baseline is read before any request, so the +1000 check holds whatever balance
        // earlier tests left.
        int diamonds = p.Diamond;

        OpenProfile();
        Assert.Equal(p.Name, Play.Text("UIPlayerView/txt_name"));
        Assert.Equal("邀请码:" + p.inviteCode, Play.Text("UIPlayerView/txt_code"));
        SubmitCode(friendCode);
        Assert.True(Served(() => Play.Shown(ViewDef.UICommonPromptView)));

        // The popup shows the 1000 diamonds in its short form, "+1.00K".
        Assert.Equal("+1.00K", Play.Text("UICommonPromptView/txt_diacount"));
        Assert.Equal(diamonds + 1000, p.Diamond);
        // A fifth of a second lets the profile's diamond label catch up with the new balance
        // before it is read.
        Play.Host.Run(0.2f);
        Assert.Equal((diamonds + 1000).ToString(), Play.Text("UIPlayerView/txt_myzuanshishuliang"));
        // The reward's close button adds nothing more.
        Assert.True(Play.Until(() => GameHost.Find("UICommonPromptView/btn_close") != null, 5));
        // The balance is taken once the close button shows. It must be the same after closing,
        // which would catch a second payment made by the close button.
        int shown = p.Diamond;
        Play.CloseReward();
        Assert.Equal(shown, p.Diamond);
        Play.Do("press UIPlayerView/btn_return");
    }

    /// <summary>
    /// An unknown code is answered by the server with the big prompt. The player's own code is
    /// refused on the client, so its prompt is checked without waiting on Served.
    /// </summary>
    [Fact]
    public void InviteCodeIsRefusedWhenUnknownOrOwn()
    {
        Player p = Play.LoggedIn();
        int diamonds = p.Diamond;
        OpenProfile();

        // The code is assumed unknown to the server, so the server's refusal is expected.
        SubmitCode("NOSUCHCODE");
        Assert.True(Served(() => Play.Shown(ViewDef.UIBigPromptView)));
        Assert.Equal("邀请码无效", Play.Text("UIBigPromptView/txt_words"));
        Play.Do("press UIBigPromptView/btn_confirm");

        // The own code as the copy button gives it, pasted into the field: refused before any request.
        Play.Do("press UIPlayerView/btn_copy");
        // The clipboard holds what the copy button wrote, so this submits the own code in the form
        // the screen copies it.
        SubmitCode(Engine.Clipboard);
        // There is no wait here: the refusal must already be on screen, since no server answer is
        // involved.
        Assert.True(Play.Shown(ViewDef.UIBigPromptView));
        Assert.Equal("不能填写自己的邀请码", Play.Text("UIBigPromptView/txt_words"));
        Play.Do("press UIBigPromptView/btn_confirm");

        // Half a second lets any late server answer land before the balance is checked as
        // unchanged.
        Play.Host.Run(0.5f);
        Assert.Equal(diamonds, p.Diamond);
        // The first press closes the code panel and the second leaves the profile for the main
        // screen.
        Play.Do("press UIPlayerView/btn_close");
        Play.Do("press UIPlayerView/btn_return");
    }

    /// <summary>
    /// Option 1 takes the cost from ExchangeConfig row 2 and leaves a pending record (status 1) of
    /// 0.5.
    /// </summary>
    [Fact]
    public void ExchangeRequestsTheChosenOptionAndTheRecordAppears()
    {
        Player p = Play.LoggedIn();
        // Exchanged clears any earlier pending request first, so exactly one pending request is
        // expected afterwards.
        int pending = Exchanged(p, 1);

        Assert.Equal(1, pending);
        RecordReceiveData record = p.recordInfos.records[0];
        Assert.Equal(1, record.status);
        // The money is compared to three decimal places.
        Assert.Equal(0.5, record.money, 3);
        // The screen shows the balance after the gems are taken.
        Assert.Equal(p.Diamond.ToString(), Play.Text("UIExchangeView/txt_zuanshicount"));
        Play.Do("press UIExchangeView/btn_close");
        Play.Do("press UIPlayerView/btn_return");
    }

    /// <summary>
    /// Option 0 is greyed while a request is pending. After the pending record is marked refused
    /// (status 3), reopening the screen must give its price the same colour as option 1's.
    /// </summary>
    [Fact]
    public void ANewPlayerOptionTurnedDownInReviewIsNoLongerGreyed()
    {
        Player p = Play.LoggedIn();
        Exchanged(p, 0);
        Play.Host.Run(0.5f);
        // The record is changed only on the client, which copies the status the server list
        // reports after a refusal.
        p.recordInfos.records.First(r => r.status == 1).status = 3; // as /exchange/list gives it after a refusal
        Play.Do("press UIExchangeView/btn_close");
        // The screen is reopened so its list is built again from the changed records.
        Play.Do("press btn_tixian");

        // The price labels come in the hierarchy's child order, so index 0 and index 1 are the
        // first two options.
        Text[] prices = GameHost.Find("UIExchangeView/trs_excountlist").GetComponentsInChildren<Text>()
            .Where(t => t.name == "txt_exrmb").ToArray();
        Assert.Equal(prices[1].color, prices[0].color);
        bool read = false;
        // Fetching the records again puts the server's data back in place of the local edit, for
        // the tests that follow.
        p.GetRecordInfo(() => read = true);
        Assert.True(Served(() => read));
        Play.Do("press UIExchangeView/btn_close");
        Play.Do("press UIPlayerView/btn_return");
    }

    /// <summary>
    /// Two refusals are checked: option 5 costs more than the player has, and a second request is
    /// refused while one is still pending.
    /// </summary>
    [Fact]
    public void ExchangeIsRefusedWhenShortOfDiamondsOrWhileOneIsPending()
    {
        Player p = Play.LoggedIn();
        // Any pending request is cleared first, so the first refusal can only come from the
        // diamond shortage.
        NoPendingExchange(p);
        int records = p.recordInfos.records.Count;
        OpenProfile();
        Play.Do("press btn_tixian");

        Pick(5); // 20元 for 200000 diamonds
        Play.Do("press btn_exchange");
        Assert.Equal("钻石不足", Play.Text("UIBigPromptView/txt_words"));
        Play.Do("press UIBigPromptView/btn_confirm");
        Play.Host.Run(0.5f);
        // The record count stays the same because the refusal sent no request.
        Assert.Equal(records, p.recordInfos.records.Count);
        Play.Do("press UIExchangeView/btn_close");
        Play.Do("press UIPlayerView/btn_return");

        // Exchanged leaves the cash-out screen open with option 1 still picked, so the next press
        // asks again while that request is pending.
        Exchanged(p, 1);
        Play.Do("press btn_exchange");
        Assert.Equal("已有一笔提现正在审核中，请耐心等待", Play.Text("UIBigPromptView/txt_words"));
        Play.Do("press UIBigPromptView/btn_confirm");
        Play.Do("press UIExchangeView/btn_close");
        Play.Do("press UIPlayerView/btn_return");
    }

    /// <summary>
    /// The second Exchanged call advances the server clock and fetches the records first, so the
    /// first request shows as paid and the second as pending. That puts one row on each tab.
    /// </summary>
    [Fact]
    public void RecordsShowThePendingAndThePaidRequestOnTheirTabs()
    {
        Player p = Play.LoggedIn();
        Exchanged(p, 1);
        Play.Do("press UIExchangeView/btn_close");
        Play.Do("press UIPlayerView/btn_return");
        Exchanged(p, 1); // the first one is paid by now

        Play.Do("press btn_exrecord");
        Assert.True(Play.Shown(ViewDef.UIRecordView));
        // The "(Clone)" path finds the first row built from the row template.
        Assert.Equal("0.5元", Play.Text("scr_recording/trs_recodingitem(Clone)/txt_rmb"));
        Assert.Equal("审核中", Play.Text("scr_recording/trs_recodingitem(Clone)/txt_faildres"));
        // While the pending tab is shown, the paid list is inactive, so Find does not return it.
        Assert.Null(GameHost.Find("scr_recorded"));

        Play.Do("press btn_recorded");
        Assert.Equal("已到账", Play.Text("scr_recorded/trs_recodeditem(Clone)/txt_faildres"));
        Assert.Contains("处理时间:", Play.Text("scr_recorded/trs_recodeditem(Clone)/txt_time"));
        Assert.Null(GameHost.Find("UIRecordView/txt_norecord"));
        Assert.Null(GameHost.Find("scr_recording"));

        Play.Do("press UIRecordView/btn_close");
        // Closing the records view returns to the cash-out view beneath it.
        Assert.True(Play.Shown(ViewDef.UIExchangeView));
        Play.Do("press UIExchangeView/btn_close");
        Play.Do("press UIPlayerView/btn_return");
    }

    [Fact]
    public void InviteShowsCodeAndCountAndSharesAndCopiesTheCode()
    {
        Player p = Play.LoggedIn();
        JObject friend = SignFriend();
        // The friend is tied to this player by posting the invite with the player's code as
        // parentCode, so the server counts one new invite.
        Post("player/invite", new JObject { ["id"] = friend["id"], ["parentCode"] = p.inviteCode });
        // The count comes with the player's notifications, read when the game starts: restart it.
        Play.Do("key Space");
        // The wait also covers the miners, so the restart has finished building the world.
        Assert.True(Served(() => p.notify.inviteNew > 0 && p.entitys.Count > 0));

        OpenProfile();
        // With inviteNew above zero, opening the profile brings up the invite popup on its own.
        Assert.True(Served(() => Play.Shown(ViewDef.UICommonPromptView)));
        Assert.Equal("你成功邀请了1位好友，获得钻石奖励", Play.Text("UICommonPromptView/txt_invite"));
        // The popup is closed through the view manager, because its close button only shows after
        // three seconds.
        ViewManager.Ins.close(ViewDef.UICommonPromptView);

        Play.Do("press btn_yaoqing");
        Assert.Equal(p.inviteCode, Play.Text("UIInviteView/txt_invitecode"));
        // The total also counts invites made by earlier runs and tests, so the labels are compared
        // to it. The reward is 100 per invite, so a total of 3 shows 300.
        Assert.True(p.notify.inviteTotal >= 1);
        Assert.Equal(p.notify.inviteTotal.ToString(), Play.Text("UIInviteView/txt_personcount"));
        Assert.Equal((p.notify.inviteTotal * 100).ToString(), Play.Text("UIInviteView/txt_rewardcount"));
        Play.Do("press btn_wxshare");
        // The share client records what it shared, and the latest entry must be the code.
        Assert.Equal(p.inviteCode, ShareSdk.ShareClient.Shared.Last());
        Play.Do("press UIInviteView/btn_copy");
        Assert.Equal(p.inviteCode, Engine.Clipboard);

        Play.Do("press UIInviteView/btn_close");
        Assert.True(Play.Shown(ViewDef.UIPlayerView));
        Play.Do("press UIPlayerView/btn_return");
    }

    [Fact]
    public void SettingsShowTheAccountAndLogOutReachesTheServer()
    {
        Player p = Play.LoggedIn();
        // The uid is kept before logging out, because the server's log-off check takes the id.
        int uid = p.Uid;
        OpenProfile();
        Play.Do("press btn_set");
        Assert.Equal(p.Name, Play.Text("UIPlayersetView/txt_name"));
        Assert.Equal("最高等级:LV" + p.MaxLevel, Play.Text("UIPlayersetView/txt_lv"));
        Assert.Equal("V 1.0", Play.Text("UIPlayersetView/txt_banbencode"));
        Assert.Equal("support@game.example", Play.Text("UIPlayersetView/txt_youxiangcode"));

        Play.Do("press btn_zhuxiao");
        // Waits until the server has recorded a log-off for this uid.
        Assert.True(Served(() => Play.Host.Server.LoggedOff(uid)));
        // The settings view is closed directly.
        ViewManager.Ins.close(ViewDef.UIPlayersetView);
    }

    /// <summary>
    /// Turns both switches off and back on, checking the stored values and the mute on audio source
    /// 0, which carries the background music.
    /// </summary>
    [Fact]
    public void MusicAndSoundSwitchesAreStoredAndMuteTheGame()
    {
        Play.LoggedIn();
        Play.Do("press btn_shezhi");
        Assert.NotNull(GameHost.Find("btn_music/img_musicon"));
        Assert.NotNull(GameHost.Find("btn_sound/img_soundon"));

        Play.Do("press btn_music");
        Play.Do("press btn_sound");
        // A tenth of a second lets the switch changes reach the images and the audio.
        Play.Host.Run(0.1f);
        Assert.Null(GameHost.Find("btn_music/img_musicon"));
        Assert.False(PlayerPrefsManager.MusicSwitch);
        Assert.False(PlayerPrefsManager.SoundSwitch);
        Assert.True(AudioController.Ins.GetComponents<AudioSource>()[0].mute);

        // Reopened (as after a restart) the switches show what PlayerPrefs keeps.
        Play.Do("press UISetView/btn_close");
        // Reopening the view makes it read the switches again from what PlayerPrefs keeps.
        Play.Do("press btn_shezhi");
        Assert.Null(GameHost.Find("btn_music/img_musicon"));
        Assert.Null(GameHost.Find("btn_sound/img_soundon"));

        Play.Do("press btn_music");
        Play.Do("press btn_sound");
        Play.Host.Run(0.1f);
        // Both switches end on again, as later tests expect to hear sound.
        Assert.True(PlayerPrefsManager.MusicSwitch && PlayerPrefsManager.SoundSwitch);
        Assert.False(AudioController.Ins.GetComponents<AudioSource>()[0].mute);
        Play.Do("press UISetView/btn_close");
    }

    [Fact]
    public void HowToPlayShowsTheRules()
    {
        Play.LoggedIn();
        Play.Do("press btn_wenhao");
        Assert.Equal("玩法说明", Play.Text("UIPlaywayView/txt_title"));
        // The rules texts come from StrConfig ids 4001 and 4008.
        Assert.Equal(StrUtils.GetStr(4001), Play.Text("UIPlaywayView/txt_hecheng"));
        Assert.Equal(StrUtils.GetStr(4008), Play.Text("UIPlaywayView/txt_invite2"));
        Play.Do("press UIPlaywayView/btn_close");
        Assert.False(Play.Shown(ViewDef.UIPlaywayView));
    }

    /// <summary>Waits for the server's answers; frames run fast here, so the game time allowed is long.</summary>
    private static bool Served(Func<bool> condition)
    {
        // Up to 300 seconds of game time are allowed.
        return Play.Until(condition, 300);
    }

    private static void OpenProfile()
    {
        // Presses the profile button and fails the test at once if the profile view did not open.
        Play.Do("press btn_player");
        Assert.True(Play.Shown(ViewDef.UIPlayerView));
    }

    private static void SubmitCode(string code)
    {
        // Opens the code panel, types the code into its field and submits it. It does not wait for
        // the answer.
        Play.Do("press btn_reczuanshi");
        Play.Do("type inp_yaoqingma " + code);
        Play.Do("press btn_sub");
    }

    /// <summary>
    /// Gets diamonds for the option, opens the cash-out screen, picks the option and requests it;
    /// returns how many requests are pending then. The screen stays open.
    /// </summary>
    private static int Exchanged(Player p, int option)
    {
        // Any pending request is cleared first, so this one is not refused as pending.
        NoPendingExchange(p);
        // Options count from 0 and config ids from 1, so option 1 reads row 2.
        int cost = ExchangeConfig.Get(option + 1).exchangeCount;
        bool paid = false;
        // Exactly the cost is credited on the server as a video-ad reward, so the option can be
        // afforded whatever the balance was.
        p.DiamandReport(OptType.VIDEO_AD, cost.ToString(), () => paid = true);
        Assert.True(Served(() => paid));
        // The balance is read after that credit, so the check below sees only the exchange's
        // deduction.
        int diamonds = p.Diamond;
        OpenProfile();
        Play.Do("press btn_tixian");
        Pick(option);
        Play.Do("press btn_exchange");
        // Waits for the server to accept the request and the prompt to show.
        Assert.True(Served(() => Play.Shown(ViewDef.UIBigPromptView)));
        Assert.Equal("提现申请已提交，请等待审核", Play.Text("UIBigPromptView/txt_words"));
        Assert.Equal(diamonds - cost, p.Diamond);
        Play.Do("press UIBigPromptView/btn_confirm");
        // Counts the records with status 1, the pending ones.
        return p.recordInfos.records.Count(r => r.status == 1);
    }

    /// <summary>A pending request is paid a minute later: move the server on and fetch the records again.</summary>
    private static void NoPendingExchange(Player p)
    {
        // The server clock is moved only when something is pending.
        if (p.recordInfos.records.Any(r => r.status == 1))
        {
            // The offset adds up across tests, because each call adds 61 seconds to the server's
            // clock.
            Play.Host.Server.ClockOffset += TimeSpan.FromSeconds(61);
            bool done = false;
            // Fetches the records again so the paid request no longer shows as pending on the
            // client.
            p.GetRecordInfo(() => done = true);
            Assert.True(Served(() => done));
        }
    }

    /// <summary>Taps the cash-out option at that place in the list.</summary>
    private static void Pick(int option)
    {
        Transform list = GameHost.Find("UIExchangeView/trs_excountlist").transform;
        // Only active children count, so the option is its place among the visible items.
        List<GameObject> items = Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).gameObject)
            .Where(go => go.activeSelf).ToList();
        // The button's onClick is invoked directly, because the list items share one name and have
        // no path of their own.
        items[option].GetComponent<Button>().onClick.Invoke();
        // A tenth of a second lets the selection show before the next press.
        Play.Host.Run(0.1f);
    }

    /// <summary>Another player signs in on the server (their own phone); returns their profile.</summary>
    private static JObject SignFriend()
    {
        // A fresh wxId each call makes the server create a new player.
        string wxId = "friend-" + Guid.NewGuid().ToString("N");
        return Post("player/sign", new JObject { ["wxId"] = wxId, ["name"] = "Friend", ["avata"] = "" });
    }

    private static JObject Post(string path, JObject body)
    {
        using (var http = new HttpClient())
        {
            // The call blocks on .Result until the server answers.
            HttpResponseMessage res = http.PostAsync(Play.Host.ServerUrl + path,
                new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
            string text = res.Content.ReadAsStringAsync().Result;
            // Returns null when the status is not a success or the body is not a JSON object.
            return res.IsSuccessStatusCode && text.StartsWith("{") ? JObject.Parse(text) : null;
        }
    }
}
