/*
 * Checks that start-up reads its tables, logs in to the main screen and then connects to the PK
 * server with a heartbeat, using the shared game and the log Play collected until login.
 */
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartReadsTheTablesThenShowsLoginAndSignsInToTheMainScreen()
    {
        Player player = Play.LoggedIn();

        Assert.Equal(ShareSdk.ShareClient.Profile.userID, player.WxID);
        Assert.True(player.Uid > 0);
        Assert.Contains(player.roleList, id => id > 0);
        Assert.False(Play.Shown(ViewDef.UILoginView));
        Assert.True(Play.Shown(ViewDef.UIMainView));
        Assert.True(Play.Shown(ViewDef.UITopInfoView));
        Assert.True(Play.Shown(ViewDef.UIFlywordsView));
        Assert.NotEmpty(player.entitys);

        // The screens are built once, after all nine tables are read, and nothing throws on the way.
        string[] reads;
        // The lock is the same one the log handler takes, so the list does not change while it is
        // read.
        lock (Play.StartLog)
        {
            Assert.DoesNotContain(Play.StartLog, line => line.StartsWith("Exception"));
            reads = Play.StartLog.Where(line => line.Contains("Readjson:")).ToArray();
        }
        // Exactly nine table reads must be logged, with the one ending "www--0" appearing once and
        // as the ninth.
        Assert.Equal(9, reads.Length);
        Assert.Single(reads, line => line.EndsWith("www--0"));
        Assert.EndsWith("www--0", reads[8]);
    }

    [Fact]
    public void AfterLoginTheGameLogsInToThePkServerAndKeepsTheHeartbeat()
    {
        Player player = Play.LoggedIn();
        PkServer.PkServerApp pk = Play.Host.PkServer;
        int beats = pk.Heartbeats;

        // Waits for at least one heartbeat beyond the count read above, and for the connection to
        // be up.
        Assert.True(Play.Until(() => pk.Heartbeats > beats && SingletonObject<ConnectManager>.Ins.isConnected, 300));
        Assert.Contains(player.Uid, pk.PlayerLogins);
    }
}
