/*
 * Builds a table of purchase cost and output for each miner id from character config rows. Each
 * row after id 1 scales the previous id's base cost and output by its own multipliers. Init must
 * run first, because it captures the player and fills the table. After that, current prices are
 * recomputed from the player's purchase counts as baseSpend × rate^buyCount. The table also serves
 * random quick-buy picks and the summed income of the player's roles.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

public class MinerRealCost
{
    Player player;
    /// <summary>
    /// Keyed by config id. Entries are mutable, so a CostItem a caller already holds sees later
    /// price updates.
    /// </summary>
    public Dictionary<int, CostItem> dic = new Dictionary<int, CostItem>();
    /// <summary>
    /// Without this guard, a second Init would call Add with existing ids, and Dictionary.Add
    /// throws on duplicates. UpdateSpend still runs on every call.
    /// </summary>
    bool isInit = false;
    public void Init()
    {
        if (!isInit)
        {
            isInit = true;
            player = BaseClass<PlayerManager>.Ins.Player;
            List<CharacterConfig> list = CharacterConfig.config.datas;
            for (int i = 0; i < list.Count; i++)
            {
                CostItem item = new CostItem();
                if (list[i].id == 1)
                {
                    item.output = new BigInteger(list[i].productivity);
                    item.baseSpend = (int)list[i].spend;
                    item.rate = list[i].rate;
                    item.Spend = item.baseSpend;
                }
                else
                {
                    CostItem before;
                    // Chains from the previous id, so id n-1 must already be in the table. For
                    // example, id 1 with spend 10 and id 2 with spend 1.5 gives id 2 a baseSpend
                    // of 15.
                    if (dic.TryGetValue(list[i].id - 1, out before))
                    {
                        item.baseSpend = (BigInteger)((float)before.baseSpend * list[i].spend);
                        item.Spend = item.baseSpend;
                        item.output = (BigInteger)((float)before.output * list[i].productivity);
                        item.rate = list[i].rate;
                    }
                }

                item.config = list[i];
                dic.Add(list[i].id, item);
            }
        }
        UpdateSpend();
    }
    public void UpdateSpend()
    {
        if (player.levelCountList != null)
        {
            foreach (LevelCountListItem item in player.levelCountList)
            {
                if (CharacterConfig.Get(item.minerId) != null)
                {
                    if (item.buyCount > 0)
                    {
                        if (dic.TryGetValue(item.minerId, out CostItem tempRealCost))
                        {
                            if (item.buyCount != 0)
                            {
                                // baseSpend 15, rate 1.1 and buyCount 2 give 15 × 1.21 = 18.15,
                                // truncated to 18.
                                tempRealCost.Spend = (BigInteger)((float)tempRealCost.baseSpend * Mathf.Pow(CharacterConfig.Get(item.minerId).rate, (float)item.buyCount));
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError("UpdateSpend config null id:" + item.minerId);
                }
            }
        }
    }
    public void UpdateSpendById(int id)
    {
        bool append = false;
        // Increments the matching entry in player.levelCountList. If there is no match, a new
        // entry with count 1 is added below.
        foreach (LevelCountListItem item in player.levelCountList)
        {
            if (id == item.minerId)
            {
                append = true;
                item.buyCount += 1;
                CostItem tempRealCost = GetCost(id);
                tempRealCost.Spend = (BigInteger)((float)tempRealCost.baseSpend * Mathf.Pow(CharacterConfig.Get(item.minerId).rate, (float)item.buyCount));
            }
        }
        if (!append)
        {
            LevelCountListItem l1 = new LevelCountListItem();
            l1.buyCount = 1;
            l1.minerId = id;
            CostItem tempRealCost = GetCost(id);
            tempRealCost.Spend = (BigInteger)((float)tempRealCost.baseSpend * Mathf.Pow(CharacterConfig.Get(l1.minerId).rate, (float)l1.buyCount));
            BaseClass<PlayerManager>.Ins.Player.levelCountList.Add(l1);
        }

        // Player.Data.levelCountList keeps its own count, incremented here separately. Only the
        // first matching entry is changed.
        foreach (LevelCountListItem item in BaseClass<PlayerManager>.Ins.Player.Data.levelCountList)
        {
            if (item.minerId == id)
            {
                item.buyCount += 1;
                return;
            }
        }
        LevelCountListItem l = new LevelCountListItem();
        l.buyCount = 1;
        l.minerId = id;
        BaseClass<PlayerManager>.Ins.Player.Data.levelCountList.Add(l);
    }
    public CostItem GetCost(int level)
    {
        if (dic.TryGetValue(level, out CostItem cost))
        {
            return cost;
        }
        Debug.Log("GetCost error level:" + level);
        // Ids not in the table return null.
        return null;
    }
    public CostItem GetBuyQuickly()
    {
        CostItem item;
        int random;
        // With MaxLevel 10, Range(3, 7) picks 3 to 6, since the int maximum is exclusive. With
        // MaxLevel 6, 6 − 7 ≤ 0, so Range(1, 3) picks 1 or 2. With MaxLevel 4 or less, the pick is
        // always id 1.
        if (player.MaxLevel > 4)
        {
            int max=player.MaxLevel-3;
            int min=-7;
            if(player.MaxLevel+min>0){
                random = UnityEngine.Random.Range(player.MaxLevel+min,max);
            }else{
                random = UnityEngine.Random.Range(1 ,max);
            }
        }
        else
        {
            random = 1;
        }
        // item stays null if the picked id has no entry.
        dic.TryGetValue(random, out item);
        return item;
    }
    public BigInteger GetSecondIncome()
    {
        BigInteger result = new BigInteger();
        // Each roleList entry adds its id's output, so repeated ids count again. The result is
        // zero when the player or the list is null.
        if (player != null)
            if (player.roleList != null)
                foreach (int index in player.roleList)
                {
                    if (dic.TryGetValue(index, out CostItem item))
                    {
                        result = BigInteger.Add(result, item.output);
                    }
                }
        return result;
    }
}
/// <summary>
/// Spend is the current price after purchases, and baseSpend is the price before any purchase.
/// </summary>
public class CostItem
{
    public CharacterConfig config;
    public BigInteger baseSpend;
    public BigInteger Spend;
    public BigInteger output;
    public float rate;
}
