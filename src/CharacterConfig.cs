/*
 * Holds one character table row and, through the static config, the whole table. Init has
 * ConfigManager read the JSON array, wraps it as {"datas": ...} and deserializes it into a
 * CharacterConfig whose datas list holds the rows. Get then looks rows up by id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class CharacterConfig
{
    public int id
    {
        get ;
        set ;
    }

    public string res
    {
        get ;
        set ;
    }

    public string toolRes
    {
        get ;
        set ;
    }

    public float spend
    {
        get ;
        set ;
    }

    public float rate
    {
        get ;
        set ;
    }

    public float productivity
    {
        get ;
        set ;
    }

    public int rewardType
    {
        get ;
        set ;
    }

    public int rewardCount
    {
        get ;
        set ;
    }

    public float recycleGold
    {
        get ;
        set ;
    }

    public int showAd
    {
        get ;
        set ;
    }
    public static CharacterConfig config {
        get;
        set;
    }
    public List<CharacterConfig> datas {
        get;
        set;
    }

    public static string configName = "CharacterConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init()
    {
         ConfigManager.Ins.Readjson(configName,(json) => {
            // An empty string leaves config as it was, so config stays null if no earlier load
            // succeeded.
            if (json != "") config = JsonConvert.DeserializeObject<CharacterConfig>("{ \"datas\":" + json + "}");
        } );

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static CharacterConfig Get(int id) {
        // The first matching id wins and an absent id gives null. Init must already have set
        // config.
        foreach (CharacterConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
