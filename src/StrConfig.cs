/*
 * Holds one string table row of id and zh text and, through the static config, the whole table.
 * Init wraps the array that ConfigManager reads as {"datas": ...} and deserializes it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class StrConfig
{
    public int id {
        get;
        set;
    }

    public string zh {
        get;
        set;
    }

    public static StrConfig config {
        get;
        set;
    }
    public List<StrConfig> datas {
        get;
        set;
    }

    public static string configName = "StrConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init() {
        ConfigManager.Ins.Readjson(configName, (json) => {
            if (json != "") config = JsonConvert.DeserializeObject<StrConfig>("{ \"datas\":" + json + "}");
        });

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static StrConfig Get(int id) {
        // Linear search by id. The first match is returned, or null.
        foreach (StrConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
