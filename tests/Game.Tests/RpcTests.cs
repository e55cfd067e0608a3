/*
 * Runs the game's RPC client against an in-process server on loopback: over TCP through
 * StartClient, the connection manager and the proxy, and over UDP through the duplex client
 * singleton. Each test builds and starts its own server in the constructor and stops it in
 * Dispose. The client singletons (RpcConnectionManager.INSTANCE, RpcUdpDuplexClient.Instance,
 * ConnectManager.Ins) outlive a test, so each test closes or removes the links, handlers and
 * settings it changes in a finally block. Replies and pushes arrive on pool threads, so assertions
 * poll the server's counters and recorded broadcasts through WaitFor.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using GALNONIX.Rpc.Serialize;
using GALNONIX.Rpc.Tcp;
using GALNONIX.Rpc.Tcp.Client.Duplex;
using GALNONIX.Rpc.Tcp.Client.Simplex;
using GALNONIX.Rpc.Tcp.Exception;
using GALNONIX.Rpc.Udp.Client.Duplex;
using PkServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The RPC client (StartClient over TCP, ConnectManager and RpcUdpDuplexClient over UDP) against the
/// PK server stand-in on loopback.
/// </summary>
public class RpcTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new class instance for every test, so each test gets its own server, ports and
    /// counters.
    /// </summary>
    private readonly PkServerApp server = new PkServerApp();
    /// <summary>
    /// Only tests that connect through StartClient set this; elsewhere it stays null and Dispose's
    /// ?. skips the closing connect.
    /// </summary>
    private StartClient client;

    public RpcTests()
    {
        // Each connection's reader holds a pool thread for its life and every reply reaches its
        // caller through more pool work: a small pool can hold a reply past InvokeSync's 2 s.
        int workers, io;
        ThreadPool.GetMinThreads(out workers, out io);
        // Only the worker minimum is raised and the IO minimum is kept; Math.Max keeps a higher
        // existing floor, e.g. 4 becomes 16 but 32 stays 32.
        ThreadPool.SetMinThreads(Math.Max(workers, 16), io);
        server.Start();
    }

    public void Dispose()
    {
        // A second connect() closes the link; the client goes first so its reader ends quietly.
        client?.connect();
        server.Stop();
    }

    /// <summary>
    /// Checks done before the deadline, so a condition that turns true at the last poll still
    /// counts; with the 5000 ms default that is about 250 polls 20 ms apart. It returns false
    /// instead of throwing so that Assert.True reports the failure.
    /// </summary>
    private static bool WaitFor(Func<bool> done, int ms = 5000)
    {
        DateTime end = DateTime.UtcNow.AddMilliseconds(ms);
        while (!done())
        {
            if (DateTime.UtcNow > end)
            {
                return false;
            }
            Thread.Sleep(20);
        }
        return true;
    }

    private int[] Cmds()
    {
        // Keeps the server's recorded order, so comparing arrays checks both which commands
        // arrived and their sequence.
        return server.Broadcasts.Select(p => p.Cmd).ToArray();
    }

    private void ConnectStartClient()
    {
        // These are static, so they stay set for later tests and must be assigned before the
        // component is created.
        StartClient.serverHost = "127.0.0.1";
        StartClient.serverPort = server.TcpPort;
        client = new GameObject().AddComponent<StartClient>();
        Engine.Frame(0.02f);
        client.connect();
    }

    [Fact]
    public void StartClientJumpAndDownAreBroadcast()
    {
        ConnectStartClient();

        client.jump();
        client.down();

        Assert.True(WaitFor(() => server.Broadcasts.Length == 3));
        // Connect logs in, then asks for coins.
        Assert.Equal(1, server.Logins);
        // Exact array equality means the coin request from connect precedes jump, which precedes
        // down.
        Assert.Equal(new[] { (int)Cmd.updateCoin, (int)Cmd.jump, (int)Cmd.down }, Cmds());
    }

    [Fact]
    public void StartClientFixedUpdateBroadcastsTheArrowKeysMoveWhileConnected()
    {
        ConnectStartClient();

        Engine.PressKey(KeyCode.RightArrow);
        Engine.Frame(0.02f);

        // Pressing only the right arrow should give a horizontal value of 1 and a vertical value
        // of 0 in the move broadcast.
        Assert.True(WaitFor(() => server.Broadcasts.Any(p => p.Cmd == (int)Cmd.init && p.H == 1 && p.V == 0)));
    }

    [Fact]
    public void StartClientSecondConnectClosesTheLink()
    {
        ConnectStartClient();
        // Waiting for the login's single broadcast puts the second connect after the first one has
        // finished.
        Assert.True(WaitFor(() => server.Broadcasts.Length == 1));

        client.connect();
        // Cleared so that Dispose does not call connect again on this client.
        client = null;
        Engine.Frame(0.02f);

        // Zero TCP clients shows the server saw the close; the single broadcast shows nothing was
        // sent after it.
        Assert.True(WaitFor(() => server.TcpClients == 0));
        Assert.Single(server.Broadcasts);
    }

    [Fact]
    public void ServerCallReachesMyCallbackFriendStatus()
    {
        ConnectStartClient();
        Assert.True(WaitFor(() => server.Logins == 1));
        RpcPlayer[] got = null;
        EventHandler handler = new EventHandler();
        // The event carries the pushed players as its first object.
        handler.Handler = (ev, le) => got = (RpcPlayer[])le.Object0;
        // Registration outlives the test, so finally removes it and later tests see no stale
        // handler.
        handler.RegisterEvent(EventDef.UpdatePlayerStatus);
        try
        {
            RpcPlayer friend = new RpcPlayer { Id = 7, Name = "Ann", Status = 1 };
            RpcResponse[] answers = server.CallClient("GameCallback.friendStatus", new object[] { new[] { friend } });

            // CallClient returns one answer per reached client, so Single also proves exactly one
            // client replied.
            Assert.Equal(MessageType.REPLY, Assert.Single(answers).Body.Head.Type);
            // got is read only after a frame, which gives queued event work a chance to run.
            Engine.Frame(0.02f);
            RpcPlayer player = Assert.Single(got);
            Assert.Equal(7, player.Id);
            Assert.Equal("Ann", player.Name);
            // Photo was never set, so an unset field comes through the round trip as null.
            Assert.Null(player.Photo);
        }
        finally
        {
            handler.UnRegisterEvent(EventDef.UpdatePlayerStatus);
        }
    }

    [Fact]
    public void StartClientLinkClosedByTheServerIsReported()
    {
        ConnectStartClient();
        Assert.True(WaitFor(() => server.Logins == 1));
        RealRpcConnection lost = null;
        // The handler receives the connection that was lost; it is kept so its state can be
        // checked.
        RpcDuplexClient.INSTANCE.OnDisconnection(conn => lost = conn);

        server.Stop();

        Assert.True(WaitFor(() => lost != null));
        Assert.False(lost.IsOpen);
    }

    [Fact]
    public void ATcpLinkThatIsClosedFailsOnlyItsOwnCalls()
    {
        RpcConnectionManager manager = RpcConnectionManager.INSTANCE;
        // The manager keys links by host and port, so the two host names give two separate
        // connections to the same server.
        RealRpcConnection closed = (RealRpcConnection)manager.GetConnection("127.0.0.1", server.TcpPort, RpcConnectionType.DUPLEX);
        RealRpcConnection other = (RealRpcConnection)manager.GetConnection("localhost", server.TcpPort, RpcConnectionType.DUPLEX);
        RpcResult lost = null;
        RpcResult kept = null;
        try
        {
            // The stand-in never answers queryPlayerStatus.
            closed.Invoke(PkServerConst.queryPlayerStatus, rs => lost = rs, new object[] { 42 });
            other.Invoke(PkServerConst.queryPlayerStatus, rs => kept = rs, new object[] { 42 });

            manager.RemoveConnection("127.0.0.1", server.TcpPort);

            Assert.True(WaitFor(() => lost != null));
            Assert.Throws<DisconnectionException>(() => lost.GetValue(typeof(long)));
            // The pause gives a wrongly failed call time to show up; kept staying null proves the
            // failure stayed on one link.
            Thread.Sleep(300);
            Assert.Null(kept);
        }
        finally
        {
            manager.RemoveConnection("localhost", server.TcpPort);
        }
    }

    [Fact]
    public void RpcProxyCallsTheServerOverTcp()
    {
        try
        {
            RpcResult rs = RpcProxy.GetProxy("127.0.0.1", server.TcpPort).InvokeSync(PkServerConst.Heartbeat, new object[] { 42 });

            // No player logged in on this link: the server answers 0.
            Assert.Equal(0L, rs.GetValue(typeof(long)));
        }
        finally
        {
            // The manager is shared, so the link is removed here rather than left pointing at a
            // server that Dispose stops.
            RpcConnectionManager.INSTANCE.RemoveConnection("127.0.0.1", server.TcpPort);
        }
    }

    /// <summary>
    /// A second registered service; the empty method is enough because only the reply type is
    /// checked.
    /// </summary>
    [RpcService("Probe")]
    public class ProbeCallback
    {
        [RpcMethod("ping")]
        public void ping()
        {
        }
    }

    [Fact]
    public void HandlersOfTwoServicesAreBothCalled()
    {
        RpcUdpDuplexClient udp = RpcUdpDuplexClient.Instance;
        udp.Callback(new MyCallback());
        // Both services go on the same client, so the test asserts that registering the second
        // does not displace the first.
        udp.Callback(new ProbeCallback());
        udp.Connect("127.0.0.1", server.UdpPort);
        try
        {
            udp.Service(PkServerConst.Login, new object[] { 5 });
            // Waiting for the recorded login means the server knows this client before it calls
            // back.
            Assert.True(WaitFor(() => server.PlayerLogins.Length == 1));

            Assert.Equal(MessageType.REPLY, Assert.Single(server.CallClient("GameCallback.kickOutMe", new object[0])).Body.Head.Type);
            Assert.Equal(MessageType.REPLY, Assert.Single(server.CallClient("Probe.ping", new object[0])).Body.Head.Type);
        }
        finally
        {
            udp.Close();
        }
    }

    [Fact]
    public void AUdpLinkThatFailsIsReportedAndFailsItsPendingCalls()
    {
        RpcUdpDuplexClient udp = RpcUdpDuplexClient.Instance;
        int lost = 0;
        RpcResult result = null;
        ManualResetEventSlim done = new ManualResetEventSlim();
        // The handler is set before Connect, as a game sets it up.
        udp.OnDisconnection(conn => Interlocked.Increment(ref lost));
        udp.Connect("127.0.0.1", server.UdpPort);
        try
        {
            udp.Invoke(PkServerConst.queryPlayerStatus, rs => { result = rs; done.Set(); }, new object[] { 42 });
            server.Stop();
            // The next datagram is refused, which fails the link's reading.
            udp.Service(PkServerConst.Login, new object[] { 5 });

            // The pending call must be failed within 5 s of the server stopping.
            Assert.True(done.Wait(5000));
            Assert.Throws<DisconnectionException>(() => result.GetValue(typeof(long)));
            // After a pause the counter is still 1, so the failure is reported once even though
            // both the read and the pending call fail.
            Thread.Sleep(300);
            Assert.Equal(1, lost);
        }
        finally
        {
            // The client is a singleton, so the handler is cleared before later tests use it.
            udp.OnDisconnection(null);
            udp.Close();
        }
    }

    [Fact]
    public void HandlerExceptionComesBackAsExcept()
    {
        RpcUdpDuplexClient udp = RpcUdpDuplexClient.Instance;
        udp.Callback(new MyCallback());
        udp.Connect("127.0.0.1", server.UdpPort);
        try
        {
            udp.Service(PkServerConst.Login, new object[] { 5 });
            Assert.True(WaitFor(() => server.PlayerLogins.Length == 1));

            // A null list leaves friendStatus's list.Length to throw.
            RpcResponse answer = Assert.Single(server.CallClient("GameCallback.friendStatus", new object[] { null }));

            Assert.Equal(MessageType.EXCEPT, answer.Body.Head.Type);
            // Decoding with a void return type gives access to the exception carried in the EXCEPT
            // body.
            answer.Decode(new Type[] { typeof(void) });
            Assert.Contains("NullReferenceException", answer.Exception.Message);
        }
        finally
        {
            udp.Close();
        }
    }

    [Fact]
    public void ConnectManagerHeartbeatKeepsTheLinkAndFailsWhenTheServerStops()
    {
        // UpdateManager.Ins is shared, so its settings are saved here and restored in finally.
        VerData old = UpdateManager.Ins.verData;
        // The endpoint is given as host:port and points ConnectManager at this server's UDP port.
        UpdateManager.Ins.verData = new VerData { isLog = "true", rpcEndpoint = "127.0.0.1:" + server.UdpPort };
        // This uid is what the login sends; the check on PlayerLogins below expects it.
        BaseClass<PlayerManager>.Ins.Player.Uid = 42;
        BaseClass<APP>.Ins.isPlaying = true;
        ConnectManager manager = ConnectManager.Ins;
        // Reset so that the wait below can only succeed through this test's connection.
        manager.isConnected = false;
        try
        {
            manager.OnConnection();

            Assert.True(WaitFor(() => manager.isConnected, 7000));
            Assert.Equal(new[] { 42 }, server.PlayerLogins);
            // At least one heartbeat must have reached the server by the time the link is reported
            // connected.
            Assert.True(server.Heartbeats >= 1);

            server.Stop();
            Assert.True(WaitFor(() => !manager.isConnected, 7000));
        }
        finally
        {
            // The heartbeat timer stops itself at its next tick once the game is not playing.
            BaseClass<APP>.Ins.isPlaying = false;
            manager.Close();
            UpdateManager.Ins.verData = old;
        }
    }

    [Fact]
    public void UnansweredCallFailsWithTransactionTimeout()
    {
        // The sweep runs every 60 s and fails calls older than 60 s: shorten the limit and run it now.
        FieldInfo limit = typeof(RpcConnectionManager).GetField("maxTransactionTime", BindingFlags.NonPublic | BindingFlags.Static);
        MethodInfo sweep = typeof(RpcConnectionManager).GetMethod("TimeoutTransactionDetector", BindingFlags.NonPublic | BindingFlags.Instance);
        RpcUdpDuplexClient udp = RpcUdpDuplexClient.Instance;
        udp.Connect("127.0.0.1", server.UdpPort);
        RpcResult result = null;
        ManualResetEventSlim done = new ManualResetEventSlim();
        try
        {
            // A 100 ms limit, followed by a 200 ms sleep, leaves the call older than the limit
            // when the sweep runs.
            limit.SetValue(null, 100L);
            // The stand-in has no playerServer.queryPlayerStatus and never answers it.
            udp.Invoke(PkServerConst.queryPlayerStatus, rs => { result = rs; done.Set(); }, new object[] { 42 });
            Thread.Sleep(200);
            // The sweep takes one parameter and is given null for it.
            sweep.Invoke(RpcConnectionManager.INSTANCE, new object[] { null });

            Assert.True(done.Wait(2000));
            Assert.Throws<TransactionTimeoutException>(() => result.GetValue(typeof(long)));
        }
        finally
        {
            // The limit is static, so it is put back to 60 s for later tests.
            limit.SetValue(null, 60000L);
            udp.Close();
        }
    }

    [Fact]
    public void ArgsDecodeByDeclaredTypesAndSkipUndeclaredOnes()
    {
        // A negative fraction and an integer on the double fields check both signs and the
        // conversion on decode.
        RpcParams move = new RpcParams { Cmd = (int)Cmd.init, H = -0.5, V = 1 };
        RpcRequest sent = new RpcRequest();
        sent.ReqArgs = new object[] { move, 3L, "extra" };
        sent.RequestType = MessageType.SERVICE;
        sent.Encode();

        RpcRequest got = new RpcRequest();
        // ToBinary and FromBuffer pass the body through bytes, as a real message would travel.
        got.Body = RpcBody.FromBuffer(sent.Body.ToBinary());
        // Only two types are declared, so the trailing string is dropped and ReqArgs ends with 2
        // entries.
        got.Decode(new Type[] { typeof(RpcParams), typeof(long) });

        Assert.Equal(2, got.ReqArgs.Length);
        RpcParams p = (RpcParams)got.ReqArgs[0];
        Assert.Equal((int)Cmd.init, p.Cmd);
        Assert.Equal(-0.5, p.H);
        Assert.Equal(1.0, p.V);
        Assert.Equal(3L, got.ReqArgs[1]);
    }
}
