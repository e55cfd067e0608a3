using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using ClientCore;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// APP's platform calls through the device stand-in, the Facebook sign-in, and the scripts that reach the game
// server stand-in (Player.Inquire, MainTest, Creach, APP.SendLog, ConfigManager), and the socket layer under Request.
public class PlatformTests : IDisposable
{
    /// <summary>
    /// Filled from Unity's log event and read by Logged; both lock it so a log raised off the test
    /// thread can't race a read.
    /// </summary>
    readonly List<string> logs = new List<string>();
    /// <summary>
    /// Captured before any test changes it; Dispose restores it only when a server was started.
    /// </summary>
    readonly HttpServerAddress savedAddress = APP.Ins.httpAddress;
    GameServer.GameServerApp server;

    public PlatformTests()
    {
        Engine.Reset();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (logs) logs.Add(condition);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        if (server != null)
        {
            server.Stop();
            APP.Ins.httpAddress = savedAddress;
        }
    }

    bool Logged(string text)
    {
        lock (logs) return logs.Any(l => l.Contains(text));
    }

    static string Root([CallerFilePath] string file = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
    }

    // The game server stand-in on a free port, the game pointed at it as the host does it, and (unless Main will make
    // it) the controller that runs Callback events.
    void StartServer(bool controller = true)
    {
        server = new GameServer.GameServerApp(Path.Combine(Root(), "Resources"));
        Uri url = new Uri(server.Start(0));
        APP.Ins.httpAddress = new HttpServerAddress(url.ToString());
        Engine.HostMap["game.example"] = url.Host + ":" + url.Port;
        if (controller)
        {
            new GameController();
        }
    }

    // Runs frames until done() holds, for at most 10 s.
    static bool Until(Func<bool> done)
    {
        // Runs up to 2000 frames with a 5 ms sleep after each, at least 10 s in all, giving worker
        // threads time to finish; the last check returns the result even after a time-out.
        for (int i = 0; i < 2000 && !done(); i++)
        {
            Engine.Frame(0.02f);
            Thread.Sleep(5);
        }
        return done();
    }

    [Fact]
    public void OpenShopShowsAToastWhenTheStoreCannotOpen()
    {
        APP.OpenShop();

        Assert.True(Logged("toMarket(\"com.obdator.Miner\", \"com.taptap\")"));
        Assert.True(Logged("showToast(\"商店打开失败！\")"));
    }

    [Fact]
    public void CopyPutsTheTextOnTheClipboardAndSaysSo()
    {
        APP.Copy("INVITE42");

        Assert.Equal("INVITE42", Engine.Clipboard);
        Assert.True(Logged("showToast(\"已复制到粘贴板！\")"));
    }

    [Fact]
    public void InstallApkDownloadsThePackageThenInstallsIt()
    {
        StartServer();
        string apk = Application.persistentDataPath + "/miner.apk";
        // Deleting the package first lets File.Exists prove the download; version data is loaded
        // from the server before InstallAPK runs.
        File.Delete(apk);
        UpdateManager.Ins.verData = null;
        UpdateManager.Ins.LoadVersion(null);
        Assert.True(Until(() => UpdateManager.Ins.verData != null));

        APP.InstallAPK();
        // Installation is logged after the download, so waiting for that log also waits for the
        // file.
        Assert.True(Until(() => Logged("installAPK")));

        Assert.True(File.Exists(apk));
        Assert.True(Logged("installAPK(\"" + apk + "\")"));
    }

    [Fact]
    public void ExitGameQuitsTheApp()
    {
        APP.Ins.ExitGame();

        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void RestartReopensTheMainScreenAndSignsInAgain()
    {
        // A fresh data folder: no stored sign-in, so the game waits on the login view.
        string saved = Engine.PersistentDataPath;
        // Each run gets its own empty folder, which is deleted afterwards, and the old data path
        // is restored.
        string folder = Path.Combine(Path.GetTempPath(), "hook-restart-" + Guid.NewGuid().ToString("N"));
        Engine.PersistentDataPath = folder;
        try
        {
            PlayAndRestart();
        }
        finally
        {
            Engine.PersistentDataPath = saved;
            Directory.Delete(folder, true);
        }
    }

    void PlayAndRestart()
    {
        StartServer(false);
        new GameObject("Main").AddComponent<Main>();
        // Main makes its own controller, hence StartServer(false); Authorize completes the sign-in
        // the login view is waiting on.
        Assert.True(Until(() => ViewManager.Ins.isShow(ViewDef.UILoginView)));
        ShareMng.Ins.Authorize();
        Assert.True(Until(() => ViewManager.Ins.isShow(ViewDef.UIMainView) && PlayerManager.Ins.Player.entitys.Count > 0));
        // Closing the views and blanking the name let the checks after Restart show which views it
        // reopened and that it signed in again.
        ViewManager.Ins.close(ViewDef.UIMainView);
        ViewManager.Ins.close(ViewDef.UITopInfoView);
        PlayerManager.Ins.Player.Name = "";

        APP.Ins.Restart();
        Assert.True(ViewManager.Ins.isShow(ViewDef.UIMainView));
        Assert.True(ViewManager.Ins.isShow(ViewDef.UITopInfoView));
        Assert.True(ViewManager.Ins.isShow(ViewDef.UIFlywordsView));
        // Right after Restart the entity list is empty, and the name stays blank until the new
        // sign-in answers.
        Assert.Empty(PlayerManager.Ins.Player.entitys);
        Assert.True(Until(() => PlayerManager.Ins.Player.Name != "" && PlayerManager.Ins.Player.entitys.Count > 0));
    }

    [Fact]
    public void SendLogPostsLogsToInfoAndErrorsToError()
    {
        StartServer();
        UpdateManager.Ins.verData = new VerData { isLog = "true" };
        TextWriter console = Console.Out;
        ConsoleTee tee = new ConsoleTee(console);
        Console.SetOut(tee);
        try
        {
            APP.SendLog("miner log line");
            APP.SendLog("miner error line", APP.LogType.Error);
            Assert.True(Until(() => tee.Has("/info: miner log line") && tee.Has("/error: miner error line")));
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    [Fact]
    public void AFailedTableDownloadKeepsTheOldVersionSoTheNextStartTriesAgain()
    {
        StartServer();
        // Stopping the server at once makes the table download fail. The stored version 1 is older
        // than the task version 2 in verData, so a download is attempted.
        server.Stop(); // the download fails
        UpdateManager.Ins.verData = new VerData { task = "2" };
        string saved = Engine.PersistentDataPath;
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "tables-" + Guid.NewGuid().ToString("N"));
        try
        {
            string key = APP.AppName + TaskConfig.configName;
            PlayerPrefs.SetString(key, "1");
            // A local copy of the table exists under the stored version.
            File.WriteAllText(PathUtils.JsonSavePath + TaskConfig.configName + ".json", "[]");
            bool done = false;

            ConfigManager.Ins.jsons.Add(TaskConfig.configName);
            ConfigManager.Ins.LoadJson(() => done = true);

            Assert.True(Until(() => done));
            Assert.Equal("1", PlayerPrefs.GetString(key));
        }
        finally
        {
            Directory.Delete(Engine.PersistentDataPath, true);
            Engine.PersistentDataPath = saved;
        }
    }

    [Fact]
    public void FacebookInitMarksTheAccountAndSignsInWhenTheProfileCannotBeReadYet()
    {
        PlayerManager.Ins.IsFaceBook = false;
        bool done = false;

        // done is checked without running any frames, so the callback runs within FackBookInit.
        PlayerManager.Ins.FackBookInit(() => done = true);

        Assert.True(done);
        Assert.True(PlayerManager.Ins.IsFaceBook);
        Assert.True(Logged("FaceBookManager Login True"));
    }

    [Fact]
    public void InquireRefreshesThePlayerFromTheServer()
    {
        StartServer();
        // Loads the character table from the repository's miner.json, as NewPlayer in
        // HookLevelTests does.
        CharacterConfig.config = JsonConvert.DeserializeObject<CharacterConfig>(
            "{ \"datas\":" + File.ReadAllText(Path.Combine(Root(), "Resources", "Config", "miner.json")) + "}");
        Player player = PlayerManager.Ins.Player;
        bool signed = false;
        player.Login("face-n", "inquirer", "wx-inquire-test", () => signed = true);
        Assert.True(Until(() => signed));
        // A local change that only a refresh from the server undoes.
        player.Name = "changed here";

        bool done = false;
        player.Inquire(() => done = true);
        Assert.True(Until(() => done));
        Assert.Equal("inquirer", player.Name);
    }

    [Fact]
    public void MainTestFetchesTheRankFromItsServer()
    {
        StartServer();
        MainTest.serverUrl = APP.Ins.httpAddress.url;
        using (var http = new System.Net.Http.HttpClient())
        {
            foreach (string name in new[] { "ann", "bob" })
            {
                // Two players are signed in directly over HTTP on a new server, so its rank holds
                // just those two, each at level 1.
                string login = "{\"avata\":\"\",\"name\":\"" + name + "\",\"wxId\":\"wx-" + name + "\"}";
                http.PostAsync(MainTest.serverUrl + "player/sign", new System.Net.Http.StringContent(login)).Result.EnsureSuccessStatusCode();
            }
        }

        new GameObject("MainTest").AddComponent<MainTest>();

        // SendGet logs the body: the server's rank of its two players.
        Assert.True(Until(() => Logged("\"name\":\"ann\"")));
        Newtonsoft.Json.Linq.JArray rank;
        // The log line holding ann is the whole response body, parsed here as a JSON array.
        lock (logs) rank = Newtonsoft.Json.Linq.JArray.Parse(logs.Single(l => l.Contains("\"name\":\"ann\"")));
        Assert.Equal(new[] { "ann", "bob" }, rank.Select(p => (string)p["name"]));
        Assert.All(rank, p => Assert.Equal(1, (int)p["maxMinerLevel"]));
    }

    [Fact]
    public void CreachReportsAnErrorLogToTrackCrashWithTheDeviceId()
    {
        StartServer();
        // The server's version data turns logging on.
        UpdateManager.Ins.verData = null;
        UpdateManager.Ins.LoadVersion(null);
        Assert.True(Until(() => UpdateManager.Ins.verData != null));
        Creach creach = new GameObject("Creach").AddComponent<Creach>();
        TextWriter console = Console.Out;
        ConsoleTee tee = new ConsoleTee(console);
        Console.SetOut(tee);
        // A fresh data folder: no device id stored yet.
        string saved = Engine.PersistentDataPath;
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "creach-" + Guid.NewGuid().ToString("N"));
        try
        {
            // Asking for an unknown table logs an error; Creach's log callback reports it to
            // track/crash with the device id.
            ConfigManager.Ins.GetResName("NoSuchConfig");

            // GetDevice is read after the data path switch, so it reads the same folder Creach
            // used.
            Assert.True(Until(() => tee.Has("/track/crash: {\"aid\":\"" + APP.GetDevice()
                + "\",\"crash\":\"Error log:,condition=GetResName error： Nonexistent table nameNoSuchConfig")));
        }
        finally
        {
            Directory.Delete(Engine.PersistentDataPath, true);
            Engine.PersistentDataPath = saved;
            Console.SetOut(console);
            // Creach would otherwise stay subscribed to the process-wide log event and report
            // errors from later tests.
            Application.logMessageReceived -= creach.MyLogCallback;
        }
    }

    /// <summary>
    /// A minimal request whose only content is its protocol number.
    /// </summary>
    class PingRequest : Request
    {
        public override int GetProtocol()
        {
            return 1001;
        }
    }

    [Fact]
    public void RequestSendWritesTheSerializedRequestToTheSocket()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            // SocketHelper's host and port are static; pointing them at the listener's free port
            // sends the request there.
            SocketHelper.host = "127.0.0.1";
            SocketHelper.port = ((IPEndPoint)listener.LocalEndpoint).Port;

            new PingRequest().Send();

            using (TcpClient peer = listener.AcceptTcpClient())
            {
                byte[] data = new byte[4];
                int read = 0;
                while (read < 4) read += peer.GetStream().Read(data, read, 4 - read);
                Assert.Equal(new byte[] { 0, 0, 0x03, 0xE9 }, data);
            }
        }
        finally
        {
            listener.Stop();
        }
    }

    // Keeps what is written to the console (the game server stand-in logs each request there) and passes it on.
    class ConsoleTee : TextWriter
    {
        /// <summary>
        /// inner receives every write unchanged; text keeps a copy for Has.
        /// </summary>
        readonly TextWriter inner;
        readonly StringBuilder text = new StringBuilder();

        public ConsoleTee(TextWriter inner)
        {
            this.inner = inner;
        }

        public override Encoding Encoding => inner.Encoding;

        /// <summary>
        /// Both Write overloads append under the lock, so Has sees whole writes while another
        /// thread prints.
        /// </summary>
        public override void Write(char value)
        {
            lock (text) text.Append(value);
            inner.Write(value);
        }

        public override void Write(string value)
        {
            lock (text) text.Append(value);
            inner.Write(value);
        }

        public bool Has(string s)
        {
            lock (text) return text.ToString().Contains(s);
        }
    }
}
