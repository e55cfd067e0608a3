/*
 * Holds one sign-in table row and, through the static config, the whole table. Init reads the JSON
 * array via ConfigManager, wraps it as {"datas": ...} and deserializes that into a SignConfig
 * whose datas list holds the rows.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class SignConfig
{
    public int id
    {
        get ;
        set ;
    }

    public int signCount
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
    public static SignConfig config {
        get;
        set;
    }
    public List<SignConfig> datas {
        get;
        set;
    }

    public static string configName = "SignConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init()
    {
         ConfigManager.Ins.Readjson(configName,(json) => {
            if (json != "") config = JsonConvert.DeserializeObject<SignConfig>("{ \"datas\":" + json + "}");
        } );

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static SignConfig Get(int id) {
        // Returns the earliest row with this id, or null when none has it. config must already be
        // loaded.
        foreach (SignConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
