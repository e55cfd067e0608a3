/*
 * Holds one task table row and, through the static config, the whole table. Init has ConfigManager
 * read the JSON array, wraps it as {"datas": ...} and deserializes that into a TaskConfig whose
 * datas list carries the rows. Get then looks rows up by id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class TaskConfig
{
    public int id
    {
        get ;
        set ;
    }

    public int name
    {
        get ;
        set ;
    }

    public string label
    {
        get ;
        set ;
    }

    public int taskType
    {
        get ;
        set ;
    }

    public int sort
    {
        get ;
        set ;
    }

    public int aims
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

    public bool isHide
    {
        get ;
        set ;
    }
    public static TaskConfig config {
        get;
        set;
    }
    /// <summary>
    /// Set only when the JSON has a "version" key. Init's wrapper contains only "datas", so
    /// config.version remains null.
    /// </summary>
    public string version {
        get;
        set;
    }
    public List<TaskConfig> datas {
        get;
        set;
    }

    public static string configName = "TaskConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init() {
        ConfigManager.Ins.Readjson(configName, (json) => {
            if (json != "") config = JsonConvert.DeserializeObject<TaskConfig>("{ \"datas\":" + json + "}");
        } );

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static TaskConfig Get(int id) {
        // The first matching id wins, an absent id gives null, and config must already be set.
        foreach (TaskConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
