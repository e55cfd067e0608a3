using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One game a test process, started as the host starts it (game server stand-in, Main on a GameObject),
/// played through the host's commands.
/// </summary>
public static class Play
{
    private static GameHost host;

    public static GameHost Host
    {
        get
        {
            if (host == null)
            {
                string root = Path.GetFullPath(Path.Combine(Here(), "..", ".."));
                string data = Path.Combine(Path.GetTempPath(), "game-jobs-" + Guid.NewGuid().ToString("N"));
                host = new GameHost(data, Path.Combine(root, "Resources")) { FrameSleepMs = 3 };
                Application.logMessageReceived += (condition, stackTrace, type) =>
                {
                    lock (StartLog)
                    {
                        if (!loggedIn)
                        {
                            StartLog.Add(type + ": " + condition);
                        }
                    }
                };
                host.Start();
            }
            return host;
        }
    }

    /// <summary>What the game logged from its start until the player is in the game.</summary>
    public static readonly System.Collections.Generic.List<string> StartLog = new System.Collections.Generic.List<string>();
    private static bool loggedIn;

    private static string Here([CallerFilePath] string file = "")
    {
        return Path.GetDirectoryName(file);
    }

    public static string Do(string command)
    {
        return Host.Execute(command);
    }

    public static bool Until(Func<bool> condition, float seconds = 30)
    {
        return Host.RunUntil(condition, seconds);
    }

    public static bool Shown(ViewDef view)
    {
        return ViewManager.Ins.isShow(view);
    }

    /// <summary>The text shown at an active path, "" when nothing is active there.</summary>
    public static string Text(string path)
    {
        GameObject go = GameHost.Find(path);
        return go == null ? "" : go.GetComponent<Text>().text;
    }

    /// <summary>Whether the floating words of a StrConfig id are on screen.</summary>
    public static bool Floated(int id)
    {
        return GameHost.Show("txt_fly").Contains(StrUtils.GetStr(id));
    }

    /// <summary>Closes the reward popup with its close button, once the button shows (after 3 s).</summary>
    public static void CloseReward()
    {
        while (Shown(ViewDef.UICommonPromptView))
        {
            Assert.True(Until(() => GameHost.Find("UICommonPromptView/btn_close") != null, 5));
            Do("press UICommonPromptView/btn_close");
            Host.Frame();
        }
    }

    /// <summary>Whether the first login's press without the consent tick was refused with floating words 136.</summary>
    public static bool RefusedWithoutTick;

    /// <summary>Logs in from the login view (consent ticked) and waits for the main screen.</summary>
    public static Player LoggedIn()
    {
        // The host first: the Player, once made, fetches the legal texts through the host's settings.
        Host.Frame();
        Player player = PlayerManager.Ins.Player;
        if (!player.isStart)
        {
            // Start-up downloads the version data and nine tables: give it time on a loaded machine.
            Until(() => Shown(ViewDef.UILoginView) || player.isStart, 600);
            if (!player.isStart)
            {
                if (GameHost.Find("btn_accept/img_duihao") == null)
                {
                    // Without the consent tick the login view answers with floating words 136.
                    Do("press btn_log");
                    RefusedWithoutTick = Until(() => GameHost.Show("txt_fly").Contains(StrUtils.GetStr(136)), 5) && !player.isStart;
                    Do("press btn_accept");
                }
                Do("press btn_log");
                Until(() => player.isStart, 600);
            }
        }
        loggedIn = true;
        return player;
    }
}
