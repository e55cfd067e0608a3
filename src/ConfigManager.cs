/*
 * Brings the listed JSON tables up to date and then loads them. Init queues the table names, and
 * LoadJson works through that queue one name at a time. It downloads a table over HTTP when the
 * file is missing or the stored version differs from UpdateManager's. Once the queue is empty,
 * each table's Init calls Readjson. loadCount tracks reads still in flight, and LoadCallback fires
 * when it falls to zero.
 */
using ClientCore;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConfigManager : BaseClass<ConfigManager> {
    /// <summary> 
    /// 表注册 
    /// </summary> 

    public List<string> jsons = new List<string>();
    /// <summary>
    /// When true, Readjson reads from PathUtils.dataPath + "Json/" even when the caller did not ask
    /// for a local read.
    /// </summary>
    public bool userLocalConfig=false;
    /// <summary>
    /// The number of Readjson calls started minus WWWLoad completions. ReadjsonFromLoacl leaves it
    /// unchanged.
    /// </summary>
    public int loadCount;
    /// <summary>
    /// Set by Init and never cleared, so it runs again whenever loadCount returns to zero.
    /// </summary>
    public Action LoadCallback;

    public void Init(Action action) {
        LoadCallback = action;
        // Each name queued here also needs cases in GetResName and GetVersion, which log an error
        // and return "" for an unknown name.
        jsons.Add(StrConfig.configName);
        jsons.Add(SignConfig.configName);
        jsons.Add(TaskConfig.configName);
        jsons.Add(TurntableConfig.configName);
        jsons.Add(WorkConfig.configName);
        jsons.Add(CharacterConfig.configName);
        jsons.Add(RandomConfig.configName);
        jsons.Add(ExchangeConfig.configName);
        jsons.Add(GuideConfig.configName);

        // The table Inits start only after every queued name is handled, so no table is read while
        // a download for it is pending.
        LoadJson(() => {
            StrConfig.Init();
            SignConfig.Init();
            TaskConfig.Init();
            TurntableConfig.Init();
            WorkConfig.Init();
            CharacterConfig.Init();
            RandomConfig.Init();
            ExchangeConfig.Init();
            GuideConfig.Init();
        });

    }
    /// <summary>
    /// Handles jsons[0] and removes it only when done, then recurses for the next name. action runs
    /// once the queue is empty. An up-to-date file recurses at once, while a download continues
    /// from the pushed callback.
    /// </summary>
    public void LoadJson( Action action) {
        if (jsons.Count>0) {
            var fileName = jsons[0];
            // Null or empty entries are dropped without any version check.
            if (string.IsNullOrEmpty(fileName))
            {
                jsons.RemoveAt(0);
                LoadJson(action);
                return;
            }
            // PlayerPrefs returns "" for a missing key, so on the first run oldVer is "" and a
            // newVer of, say, "4" forces a download.
            string oldVer = PlayerPrefs.GetString(APP.AppName + fileName);
           var  jsonfile = PathUtils.JsonSavePath + fileName + ".json";
            string newVer = GetVersion(fileName);
            if (!System.IO.File.Exists(jsonfile) || oldVer != newVer)
            {
                // The version is stored only once the new file is written, so a failed download
                // is tried again on the next run.
                HTTP.Ins.HttpAsyncGet("/res/get/"+ GetResName(fileName), (str) =>
               {
                   Debug.Log(fileName+":"+str);
                   // An empty reply moves on to the next name and leaves any old file in place.
                   if (string.IsNullOrEmpty(str))
                   {
                        EventMgrHelper.Ins.PushEventEx(EventDef.Callback, () => {
                            jsons.RemoveAt(0);
                            LoadJson(action);
                        });
                       return;
                   }
                   if (System.IO.File.Exists(jsonfile)) System.IO.File.Delete(jsonfile);
                   // WriteAllLines writes the response followed by a line break.
                   System.IO.File.WriteAllLines(jsonfile,new string[] {str });
                   EventMgrHelper.Ins.PushEventEx(EventDef.Callback, () => {
                       // The key is APP.AppName + fileName, the same key read above.
                       PlayerPrefs.SetString(APP.AppName + fileName, newVer);
                       jsons.RemoveAt(0);
                       LoadJson(action);
                   });

               },true);
            }
            else
            {
                jsons.RemoveAt(0);
                LoadJson(action);
            }
               

        } else
        {
            // Every name is handled. For Init, this starts the table loads.
            action();
        }
        return;
        



    }
    /// <summary> 
    /// 读取本地的Json数据 
    /// </summary> 
    /// <param name="fileName"></param> 
    /// <param name="action"></param> 
    public void ReadjsonFromLoacl(string fileName, Action<string> action,bool local=true) {
        // Uses the same path choice as Readjson but leaves loadCount and LoadCallback alone, so
        // these reads do not count toward completion.
        if (local)
        {
            string configPath = PathUtils.dataPath + "Json/" + fileName + ".json";
            WWWLoadLocal(configPath, action);
        } else
        {
            string configPath = PathUtils.JsonReadPath + fileName + ".json";
            Debug.Log(configPath);
            WWWLoadLocal(configPath, action);
        }
      




    }

    /// <summary> 
    /// 异步读取Json数据 
    /// </summary> 
    /// <param name="fileName"></param> 
    /// <param name="action"></param> 
    public void Readjson(string fileName, Action<string> action,bool local=false) {
        // Counted before the read starts. WWWLoad decrements it in its completion callback.
        loadCount++;
        if (local)
        {
            string configPath = PathUtils.dataPath + "Json/" + fileName + ".json";
            WWWLoad(configPath, action);
        }
        else
        {
            // With local=false, userLocalConfig selects the dataPath copy; otherwise the file is
            // read from JsonReadPath.
            if (userLocalConfig)
            {
                string configPath = PathUtils.dataPath + "Json/" + fileName + ".json";
                WWWLoad(configPath, action);
            } else
            {
                string configPath = PathUtils.JsonReadPath + fileName + ".json";
                WWWLoad(configPath, action);
            }
           
        }
       

    }

    public void WWWLoad(string path, Action<string> action) {
        WWWEngine.Ins.LoadTextStr(path, (str) => {
            // The caller's action runs before the count drops, so the last table's config is
            // already assigned when LoadCallback fires.
            if (action != null) action(str);
            loadCount--;
            string[] strs = path.Split('/');
            // Only the last path segment is logged, e.g. ".../Json/WorkConfig.json" gives
            // "WorkConfig.json".
            Logger.LogUI("Readjson:" + strs[strs.Length - 1] +"   www--"+ loadCount);
            if (loadCount <= 0 && LoadCallback !=null)
            {
                LoadCallback();
            }
        });
    }

    public void WWWLoadLocal(string path, Action<string> action) {
        WWWEngine.Ins.LoadTextStr(path, (str) => {
            if (action != null) action(str);
        });
    }

    /// <summary>
    /// 获取资源名字
    /// </summary>
    /// <param name="conName"></param>
    /// <returns></returns>
    public string GetResName(string conName)
    {
        // Maps a table name to the resource name used in the "/res/get/" request, e.g.
        // "CharacterConfig" to "miner".
        switch (conName)
        {
            case "StrConfig":
                return "const" ;
            case "SignConfig":
                return "sign";
            case "TaskConfig":
                return "task";
            case "TurntableConfig":
                return "turntable";
            case "WorkConfig":
                return "work";
            case "CharacterConfig":
                return "miner";
            case "RandomConfig":
                return "randomconfig";
            case "ExchangeConfig":
                return "exchange";
            case "GuideConfig":
                return "guideconfig";
        }
        Debug.LogError("GetResName error： Nonexistent table name"+conName);
        return "";
    }

    /// <summary>
    /// 获取上传的各个表的版本号
    /// </summary>
    /// <param name="conName"></param>
    /// <returns></returns>
    public string GetVersion(string conName)
    {
        // Reads the table's version from UpdateManager.Ins.verData as text. With no verData it
        // logs and returns "", which LoadJson then compares against the stored version.
        if (UpdateManager.Ins.verData != null)
        {

            switch (conName)
            {
                case "StrConfig":
                    return UpdateManager.Ins.verData.constStr.ToString();
                case "SignConfig":
                    return UpdateManager.Ins.verData.sign.ToString();
                case "TaskConfig":
                    return UpdateManager.Ins.verData.task.ToString();
                case "TurntableConfig":
                    return UpdateManager.Ins.verData.turntable.ToString();
                case "WorkConfig":
                    return UpdateManager.Ins.verData.work.ToString();
                case "CharacterConfig":
                    return UpdateManager.Ins.verData.miner.ToString();
                case "RandomConfig":
                    return UpdateManager.Ins.verData.randomconfig.ToString();
                case "ExchangeConfig":
                    return UpdateManager.Ins.verData.exchange.ToString();
                case "GuideConfig":
                    return UpdateManager.Ins.verData.guideConfig.ToString();
            }
        }
        else
        {
            Debug.LogError("GetVersion error： UpdateManager.Ins.verData is null" + conName);
            return "";
        }
        Debug.LogError("GetVersion error： Nonexistent table name"+conName);
        return "";
    }
}
