using AppServer;
using Player;
using Xunit;

public class OnlineTests
{
    [Fact]
    public void TheGameLogsInToBothServersAndFindsTheSameUserAfterARestart()
    {
        var player = new GamePlayer();
        player.Start();
        var online = ManagerCollection.Get<OnlineServiceManager>();
        Assert.True(online.LoggedIntoPCubed());
        Assert.True(online.IsDedicatedServerConnected());
        long pcubedId = PCubedLoginRequest.LoadPCubedId();
        OnlineServiceUser serverUser = online.GetService<UserService>().User;
        Assert.Equal(pcubedId, serverUser.PCubedID);

        player.Execute("quit");
        new GamePlayer().Start();

        online = ManagerCollection.Get<OnlineServiceManager>();
        Assert.True(online.IsDedicatedServerConnected());
        Assert.Equal(pcubedId, PCubedLoginRequest.LoadPCubedId());
        Assert.Equal(serverUser.PCubedID, online.GetService<UserService>().User.PCubedID);
    }
}
