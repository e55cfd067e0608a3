/*
 * Holds one system table row and, through the static config, the whole table. Init wraps the array
 * that ConfigManager reads as {"datas": ...} and deserializes it. Get finds a row by id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class SystemConfig
{
    public int id {
        get;
        set;
    }

    public float randNum {
        get;
        set;
    }

    public float randNumSpc {
        get;
        set;
    }
    public static SystemConfig config {
        get;
        set;
    }
    public List<SystemConfig> datas {
        get;
        set;
    }

    public static string configName = "SystemConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init() {
        // This read also counts in ConfigManager.loadCount, so LoadCallback fires again when it
        // finishes after the other tables.
        ConfigManager.Ins.Readjson(configName, (json) => {
            if (json != "") config = JsonConvert.DeserializeObject<SystemConfig>("{ \"datas\":" + json + "}");
        });

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static SystemConfig Get(int id) {
        foreach (SystemConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
