/*
 * Holds one work table row and, through the static config, the whole table. Init reads the JSON
 * array via ConfigManager, wraps it as {"datas": ...} and deserializes that into a WorkConfig
 * whose datas list holds the rows.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class WorkConfig
{
    public int id
    {
        get ;
        set ;
    }

    public int workDesc
    {
        get ;
        set ;
    }

    public int workMinute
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

    public bool showAd
    {
        get ;
        set ;
    }
    public static WorkConfig config {
        get;
        set;
    }
    public List<WorkConfig> datas {
        get;
        set;
    }

    public static string configName = "WorkConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init()
    {
         ConfigManager.Ins.Readjson(configName,(json) => {
            if (json != "") config = JsonConvert.DeserializeObject<WorkConfig>("{ \"datas\":" + json + "}");
        } );

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static WorkConfig Get(int id) {
        // Scans in list order, so with row ids 2, 7, 7, Get(7) returns the earlier 7 and Get(9)
        // returns null.
        foreach (WorkConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
