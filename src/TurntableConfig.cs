/*
 * Holds one turntable table row and, through the static config, the whole table. Init reads the
 * JSON array via ConfigManager, wraps it as {"datas": ...} and deserializes it into a
 * TurntableConfig whose datas list holds the rows.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class TurntableConfig
{
    public int id {
        get;
        set;
    }

    public int rewardType {
        get;
        set;
    }

    public int rewardCount {
        get;
        set;
    }

    public float probability {
        get;
        set;
    }
    public static TurntableConfig config {
        get;
        set;
    }
    public List<TurntableConfig> datas {
        get;
        set;
    }

    public static string configName = "TurntableConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init()
    {
         ConfigManager.Ins.Readjson(configName,(json) => {
            if (json != "") config = JsonConvert.DeserializeObject<TurntableConfig>("{ \"datas\":" + json + "}");
        } );

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static TurntableConfig Get(int id) {
        // Returns the first row with this id or null. config must be loaded first.
        foreach (TurntableConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
