using System.Numerics;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsLoginThenSignsInAndRunsTheMainScreenWithIncome()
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

        BigInteger gold = player.Gold;
        Play.Host.Run(2);
        Assert.True(player.Gold > gold);
    }
}
