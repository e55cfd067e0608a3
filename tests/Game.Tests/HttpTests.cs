/*
 * Checks that a POST to a port with no listener hands its callback an empty body.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ClientCore;
using Xunit;

public class HttpTests
{
    // Callers treat "" as a failed request (ConfigManager skips the table, Player keeps its data).
    [Fact]
    public void RefusedConnectionGivesEmptyBody()
    {
        // Binding port 0 and stopping at once yields a free port with nothing listening, so the
        // connection is refused.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        HttpServerAddress saved = APP.Ins.httpAddress;
        APP.Ins.httpAddress = new HttpServerAddress("http://127.0.0.1:" + port + "/");
        try
        {
            string body = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // The callback may run on another thread, so the test waits on an event for up to 10
            // s.
            HTTP.Ins.HttpAsyncPost("/player/sign", "{}", (str) => { body = str; done.Set(); }, true);
            Assert.True(done.Wait(10000));
            Assert.Equal("", body);
        }
        finally
        {
            APP.Ins.httpAddress = saved;
        }
    }
}
