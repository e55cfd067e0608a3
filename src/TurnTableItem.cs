/*
 * Wraps one turntable slot object, caching its two icons and its count text, and fills them from a
 * TurntableConfig.
 */
using Torbedex.Net;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;


public class TurnTableItem
{
    private GameObject entity;

    private Image img_gold;
    private Image img_zuanshi;
    private Text txt_goldcount;

    public TurntableConfig config;
    public BigInteger realCount;
    public TurnTableItem(GameObject obj)
    {
        this.entity = obj;
        img_gold = entity.transform.FindChild<Image>("img_gold");
        img_zuanshi = entity.transform.FindChild<Image>("img_zuanshi");
        txt_goldcount = entity.transform.FindChild<Text>("txt_goldcount");
    }
    public void SetActive(bool act)
    {
        entity.SetActive(act);
    }

    public void UpdateUI(TurntableConfig config)
    {
        this.config = config;
        // Reward type 1 scales the configured count by income per second times 60, e.g. count 5 at
        // income 100 gives 30000, shown in big-number format; any other type shows the raw count.
        if (this.config.rewardType == 1)
        {
            realCount = this.config.rewardCount * PlayerManager.Ins.Player.MinerCost.GetSecondIncome() * 60;
            txt_goldcount.text = StrUtils.BigFormat(realCount);

        }
        else
        {
            realCount = this.config.rewardCount;
            txt_goldcount.text = realCount.ToString();
        }

        // Type 1 shows only img_gold and type 2 only img_zuanshi; any other type hides both.
        img_gold.gameObject.SetActive(this.config.rewardType == 1);
        img_zuanshi.gameObject.SetActive(this.config.rewardType == 2);
    }
}
