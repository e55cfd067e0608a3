/*
 * Holds one scene table row and, through the static config, the whole table. Init reads the JSON
 * array via ConfigManager, wraps it as {"datas": ...} and deserializes it into a SceneConfig whose
 * datas list holds the rows. Get looks them up by id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class SceneConfig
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

    public int remark
    {
        get ;
        set ;
    }

    public string prefabName
    {
        get ;
        set ;
    }

    public string mainuiRes
    {
        get ;
        set ;
    }

    public string level
    {
        get ;
        set ;
    }

    public string rewards
    {
        get ;
        set ;
    }
    public static SceneConfig config {
        get;
        set;
    }
    public List<SceneConfig> datas {
        get;
        set;
    }

    public static string configName = "SceneConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init()
    {
         // Readjson raises ConfigManager.loadCount, so if this runs after the other tables finish,
         // LoadCallback fires again when this read completes.
         ConfigManager.Ins.Readjson(configName,(json) => {
            if (json != "") config = JsonConvert.DeserializeObject<SceneConfig>("{ \"datas\":" + json + "}");
        } );

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static SceneConfig Get(int id) {
        // The first row with a matching id wins, and no match gives null.
        foreach (SceneConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
