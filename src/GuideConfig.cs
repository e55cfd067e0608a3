/*
 * Holds one guide table row and, through the static config, the whole table. Init reads the JSON
 * array via ConfigManager, wraps it as {"datas": ...} and deserializes that into a GuideConfig
 * whose datas list carries every row. Get searches that list by id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class GuideConfig
{
    public int id
    {
        get ;
        set ;
    }

    public string position
    {
        get ;
        set ;
    }

    public int highlight
    {
        get ;
        set ;
    }

    public int radius
    {
        get ;
        set ;
    }

    public int strId
    {
        get ;
        set ;
    }

    public bool isReturnMain
    {
        get ;
        set ;
    }

    public bool isShowArrow
    {
        get ;
        set ;
    }

    public bool isHide
    {
        get ;
        set ;
    }
    public static GuideConfig config {
        get;
        set;
    }
    /// <summary>
    /// Filled only if the JSON has a "version" key. The wrapper built by Init holds only "datas",
    /// so config.version stays null.
    /// </summary>
    public string version {
        get;
        set;
    }
    public List<GuideConfig> datas {
        get;
        set;
    }

    public static string configName = "GuideConfig";
    /// <summary> 
    /// 初始化表数据 
    /// </summary> 
    public static void Init()
    {
         ConfigManager.Ins.Readjson(configName,(json) => {
            if (json != "") config = JsonConvert.DeserializeObject<GuideConfig>("{ \"datas\":" + json + "}");
        } );

    }

    /// <summary> 
    /// 根据索引获取数据 
    /// </summary> 
    /// <param name="id"></param> 
    /// <returns></returns> 
    public static GuideConfig Get(int id) {
        // A linear scan that returns the first row with this id, or null. It needs config loaded
        // by Init.
        foreach (GuideConfig cfg in config.datas) {
            if (cfg.id == id)
                return cfg;
        }
        return null;
    }

}
