/*
 * One row in the work list, built from a cloned object parented under the list, whose buttons let
 * the player start a work or claim its reward. UpdateUI shows a WorkConfig's name, duration, icon
 * and reward, and chooses one of three buttons based on the player's current work, WorkInfos[0].
 * Gowork and Recwork call server methods on the player and then fetch work info again; the claim
 * path also grants the reward locally and opens the common prompt.
 */
using Torbedex.Net;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class WorkItem
{
    public GameObject entity;
    public Transform parent;

    private Image img_workitembg;
    private Image img_workicon;
    private Text txt_workname;
    private Text txt_workreceive;
    private Text txt_worktime;

    private Transform trs_btnstatus;

    private Button btn_gowork;
    private Text txt_gowork;

    private Button btn_recwork;
    private Text txt_recwork;

    private Button btn_working;
    private Text txt_working;

    public WorkConfig config;

    public BigInteger realReceive;
    public WorkItem(GameObject obj, Transform parent)
    {
        this.entity = obj;
        this.parent = parent;
        entity.transform.SetParent(this.parent);
        // SetParent keeps the world transform by default, so the local scale is reset to one under
        // the list.
        entity.transform.localScale = UnityEngine.Vector3.one;

        img_workitembg = entity.transform.FindChild<Image>("img_workitembg");
        img_workicon = img_workitembg.transform.FindChild<Image>("img_workicon");
        txt_workname = img_workitembg.transform.FindChild<Text>("txt_workname");
        txt_workreceive = img_workitembg.transform.FindChild<Text>("txt_workreceive");
        txt_worktime = img_workitembg.transform.FindChild<Text>("txt_worktime");

        trs_btnstatus = img_workitembg.transform.FindChild<Transform>("trs_btnstatus");
        btn_gowork = trs_btnstatus.transform.FindChild<Button>("btn_gowork");
        txt_gowork = btn_gowork.transform.FindChild<Text>("txt_gowork");
        btn_recwork = trs_btnstatus.transform.FindChild<Button>("btn_recwork");
        txt_recwork = btn_recwork.transform.FindChild<Text>("txt_recwork");
        btn_working = trs_btnstatus.transform.FindChild<Button>("btn_working");
        txt_working = btn_working.transform.FindChild<Text>("txt_working");

        // Button labels are set once here and do not change when UpdateUI reuses the row.
        txt_gowork.text = StrUtils.GetStr(75);
        txt_recwork.text = StrUtils.GetStr(35);
        txt_working.text = StrUtils.GetStr(76);

        btn_gowork.onClick.AddListener(() =>
        {
            AudioController.Ins.PlayEffect("click");
            Gowork();
        });
        btn_recwork.onClick.AddListener(() =>
        {
            AudioController.Ins.PlayEffect("click");
            Recwork();
        });
    }
    public void SetActive(bool act)
    {
        entity.SetActive(act);
    }

    public void UpdateUI(WorkConfig config)
    {
        this.config = config;
        entity.gameObject.SetActive(true);
        // workDesc serves both as the string id for the name and as the icon file name under
        // Texture/WorkIcon/.
        txt_workname.text = StrUtils.GetStr(this.config.workDesc);
        txt_worktime.text = this.config.workMinute + StrUtils.GetStr(99);
        LoadUtils.SetImage(this.config.workDesc.ToString(), img_workicon, "Texture/WorkIcon/");
        // Type 1 gold is rewardCount × income per second × 60, e.g. 2 × 50 × 60 = 6000,
        // big-formatted and followed by string 2; type 2 shows rewardCount followed by string 1.
        // Other types leave the text and realReceive as the previous config set them.
        if (this.config.rewardType == 1)
        {
            realReceive = this.config.rewardCount * PlayerManager.Ins.Player.MinerCost.GetSecondIncome() * 60;
            txt_workreceive.text = StrUtils.GetStr(98) + StrUtils.BigFormat(realReceive) + StrUtils.GetStr(2);
        }
        if (this.config.rewardType == 2)
        {
            realReceive = this.config.rewardCount;
            txt_workreceive.text = StrUtils.GetStr(98) + this.config.rewardCount + StrUtils.GetStr(1);
        }

        // With no current work, or a different current work, the start button shows; when this
        // row's work is current, a complete work shows claim and an unfinished one shows in
        // progress.
        if (PlayerManager.Ins.Player.WorkInfos.Count != 0)
        {
            if (PlayerManager.Ins.Player.WorkInfos[0].workId == this.config.id)
            {
                if (PlayerManager.Ins.Player.WorkInfos[0].isComplete)
                {
                    btn_gowork.gameObject.SetActive(false);
                    btn_recwork.gameObject.SetActive(true);
                    btn_working.gameObject.SetActive(false);
                }
                else
                {
                    btn_gowork.gameObject.SetActive(false);
                    btn_recwork.gameObject.SetActive(false);
                    btn_working.gameObject.SetActive(true);
                }
            }
            else
            {
                btn_gowork.gameObject.SetActive(true);
                btn_recwork.gameObject.SetActive(false);
                btn_working.gameObject.SetActive(false);
            }
        }
        else
        {
            Debug.Log("没有打工");
            btn_gowork.gameObject.SetActive(true);
            btn_recwork.gameObject.SetActive(false);
            btn_working.gameObject.SetActive(false);
        }
    }

    public void Gowork()
    {
        // Starting is allowed only while gameProgress.work is below the integer parsed from the
        // rewardRate of RandomConfig entry 11; otherwise message 149 floats.
        if (PlayerManager.Ins.Player.gameProgress.work < int.Parse(RandomConfig.Get(11).rewardRate))
        {
            // Only one work can run at a time: with none current, Startwork is sent for this row's
            // config id.
            if (PlayerManager.Ins.Player.WorkInfos.Count == 0)
            {
                PlayerManager.Ins.Player.Startwork(config.id, () =>
                {
                    // During guide step 7, the main and top-info views reopen and this view closes
                    // after 500 ms.
                    if (PlayerManager.Ins.Player.CurrentState == PlayerState.Guide
                    && PlayerPrefsManager.GuideStep == 7)
                    {
                        TimerManager.Ins.SetOnceTimer(500, () =>
                        {
                            ViewManager.Ins.open(ViewDef.UIMainView);
                            ViewManager.Ins.open(ViewDef.UITopInfoView);
                            ViewManager.Ins.close(ViewDef.UIWorkView);
                        });
                    }
                    // The callback here is empty, so no UI refresh happens in this method after
                    // the fetch.
                    PlayerManager.Ins.Player.GetWorkInfo(() =>
                    {
                    });
                });
            }
            else
            {
                // With a current work, a finished but unclaimed work floats 131 and an unfinished
                // one floats 77; a finished work that is already claimed shows no message.
                if (!PlayerManager.Ins.Player.WorkInfos[0].isGetReward
                     && PlayerManager.Ins.Player.WorkInfos[0].isComplete)
                {
                    EventMgrHelper.Ins.PushEvent(EventDef.floating, 131);
                }
                if (!PlayerManager.Ins.Player.WorkInfos[0].isComplete)
                {
                    EventMgrHelper.Ins.PushEvent(EventDef.floating, 77);
                }
            }
        }
        else
        {
            EventMgrHelper.Ins.PushEvent(EventDef.floating, 149);
        }
    }

    public void Recwork()
    {
        if (PlayerManager.Ins.Player.WorkInfos.Count != 0)
        {
            // Claims the current work's id, while the reward shown and granted uses this row's
            // config; they agree because the claim button is visible only on the current work's
            // row.
            if (PlayerManager.Ins.Player.WorkInfos[0].isComplete)
            {
                PlayerManager.Ins.Player.Rewardwork(PlayerManager.Ins.Player.WorkInfos[0].workId, () =>
                {
                    // The reward is granted locally only once both the claim callback and the
                    // fetch callback run.
                    PlayerManager.Ins.Player.GetWorkInfo(() =>
                    {
                        CommonPromptTips tips = new CommonPromptTips();
                        tips.isShowAd = config.showAd;
                        if (config.rewardType == 1)
                        {
                            tips.count = config.rewardCount * PlayerManager.Ins.Player.MinerCost.GetSecondIncome() * 60;
                            PlayerManager.Ins.Player.AddGold(tips.count);
                        }
                        if (config.rewardType == 2)
                        {
                            tips.count = config.rewardCount;
                            PlayerManager.Ins.Player.AddDiamand(config.rewardCount);
                        }
                        // The prompt is set up as in UIWorkView.Receive: multiplier 1, a
                        // DoubleWork video ad, an end action that closes the prompt, and a layout
                        // chosen by reward type.
                        tips.mult = 1;
                        tips.optType = OptType.VIDEO_AD;
                        tips.adsIndex = AdsIndex.DoubleWork;
                        tips.entAction = () =>
                        {
                            ViewManager.Ins.close(ViewDef.UICommonPromptView);
                        };
                        ViewManager.Ins.open(ViewDef.UICommonPromptView, config.rewardType == 1 ? TipsType.Common : TipsType.Diamnd, tips);
                    });
                });
            }
        }
    }

}
