/*
 * Holds one random table row and, through the static config, the whole table. Init wraps the array
 * read by ConfigManager as {"datas": ...} and deserializes it. Get finds a row by id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class RandomConfig
{
    public int id {
        get;
        set;
    }

    public string rewardRate {
        get;
        set;
    }

    public static RandomConfig config {
        get;
        set;
    }
    public List<RandomConfig> datas {
        get;
        set;
    }

    public static string configName = "RandomConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init() {
        ConfigManager.Ins.Readjson(configName, (json) => {
            // An empty string leaves config unchanged.
            if (json != "") config = JsonConvert.DeserializeObject<RandomConfig>("{ \"datas\":" + json + "}");
        });

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static RandomConfig Get(int id) {
        // Returns the first id match or null, and needs config set.
        foreach (RandomConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
