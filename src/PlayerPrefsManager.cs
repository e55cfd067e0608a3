/*
 * Maps each setting to one PlayerPrefs key, with a default when the key is missing; the setters
 * never call PlayerPrefs.Save.
 */
using UnityEngine;

/// <summary>
/// 本地存档，全部存在 PlayerPrefs 里。Bools are stored as 0/1, longs as strings.
/// </summary>
public static class PlayerPrefsManager
{
    //新手引导是否完成
    public static bool IsGuide
    {
        // A missing key reads as 0, so the guide counts as not done.
        get { return PlayerPrefs.GetInt("IsGuide", 0) == 1; }
        set { PlayerPrefs.SetInt("IsGuide", value ? 1 : 0); }
    }

    //新手引导步骤
    public static int GuideStep
    {
        get { return PlayerPrefs.GetInt("GuideStep", 0); }
        set { PlayerPrefs.SetInt("GuideStep", value); }
    }

    //是否去过地图2（地图红点）
    public static bool IsMap
    {
        get { return PlayerPrefs.GetInt("IsMap", 0) == 1; }
        set { PlayerPrefs.SetInt("IsMap", value ? 1 : 0); }
    }

    //当前地图
    public static int Mapid
    {
        get { return PlayerPrefs.GetInt("Mapid", 0); }
        set { PlayerPrefs.SetInt("Mapid", value); }
    }

    public static bool MusicSwitch
    {
        // Defaults to 1, so music and sound start on until the player turns them off.
        get { return PlayerPrefs.GetInt("MusicSwitch", 1) == 1; }
        set { PlayerPrefs.SetInt("MusicSwitch", value ? 1 : 0); }
    }

    public static bool SoundSwitch
    {
        get { return PlayerPrefs.GetInt("SoundSwitch", 1) == 1; }
        set { PlayerPrefs.SetInt("SoundSwitch", value ? 1 : 0); }
    }

    //加速开始时间（秒）
    public static long DepartureTime
    {
        // PlayerPrefs has no long type, so the value is kept as text; a non-numeric stored string
        // makes long.Parse throw.
        get { return long.Parse(PlayerPrefs.GetString("DepartureTime", "0")); }
        set { PlayerPrefs.SetString("DepartureTime", value.ToString()); }
    }

    //自动合成开始时间（秒）
    public static long DepartureAuto
    {
        get { return long.Parse(PlayerPrefs.GetString("DepartureAuto", "0")); }
        set { PlayerPrefs.SetString("DepartureAuto", value.ToString()); }
    }

    /// <summary>
    /// 转盘每次抽奖是否要看广告（0 免费，1 广告），10 次
    /// </summary>
    public static string AdRule
    {
        // Only a getter; with no stored key the ten draws are five free ones followed by five that
        // need an ad.
        get { return PlayerPrefs.GetString("AdRule", "0,0,0,0,0,1,1,1,1,1"); }
    }

    public static string Device
    {
        get
        {
            // 设备id只取一次
            string device = PlayerPrefs.GetString("Device", "");
            // An empty string means never stored; if APP.GetDevice returns "" it is asked again on
            // every read.
            if (device == "")
            {
                device = APP.GetDevice();
                PlayerPrefs.SetString("Device", device);
            }
            return device;
        }
    }
}
