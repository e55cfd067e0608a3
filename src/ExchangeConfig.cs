/*
 * Holds one exchange table row and, through the static config, the whole table. Init reads the
 * JSON array via ConfigManager, wraps it as {"datas": ...} and deserializes it into the config
 * instance whose datas list holds the rows.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class ExchangeConfig
{
    public int id
    {
        get ;
        set ;
    }

    public int exchangeType
    {
        get ;
        set ;
    }

    public int exchangeCount
    {
        get ;
        set ;
    }

    public float money
    {
        get ;
        set ;
    }

    public bool isNew
    {
        get ;
        set ;
    }
    public static ExchangeConfig config {
        get;
        set;
    }
    public List<ExchangeConfig> datas {
        get;
        set;
    }

    public static string configName = "ExchangeConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init()
    {
         ConfigManager.Ins.Readjson(configName,(json) => {
            if (json != "") config = JsonConvert.DeserializeObject<ExchangeConfig>("{ \"datas\":" + json + "}");
        } );

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static ExchangeConfig Get(int id) {
        // Returns the first row whose id matches, or null. config must be set first.
        foreach (ExchangeConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
