/*
 * Opens a UDP duplex RPC link to the endpoint given in the version data and logs the player in. It
 * then keeps the link checked with a heartbeat. OnConnection connects, sends the login and hands
 * Login to the thread pool, which starts a two-second repeating timer. Each tick calls the
 * heartbeat synchronously and rewrites isConnected, so that flag is written from timer threads.
 * Close shuts the client and stops the timer, and a later OnConnection builds both again.
 */
using GALNONIX.Rpc.Tcp.Client.Duplex;
using GALNONIX.Rpc.Udp.Client.Duplex;
using System;
using System.Net;
using System.Timers;
using UnityEngine;

public class ConnectManager : SingletonObject<ConnectManager>
{
    string ip="192.168.1.140";
    int port=6100;
    public bool isConnected;
    RpcUdpDuplexClient rpcClient;
    Timer Mytimer;
    int failuerCount;
    public void OnConnection()
    {
        string pkServer = UpdateManager.Ins.verData.rpcEndpoint;
        if (string.IsNullOrEmpty(pkServer))
        {
            Debug.LogError("UpdateManager.Ins.verData.data.rpcEndpoint is NullorEmpty!");
            APP.SendLog("rpcEndpoint is NullorEmpty :" + BaseClass<PlayerManager>.Ins.Player.Uid, APP.LogType.Error);
            return;
        }
        string[] parts = pkServer.Split(':');
        ip = parts[0];
        port = int.Parse(parts[1]);
        Logger.LogUI("pkServer :" + string.Format("ip:{0} , port:{1}", ip, port));
        rpcClient = RpcUdpDuplexClient.Instance;
        rpcClient.Callback(new MyCallback());
        rpcClient.Connect(ip, port);
        // The login goes out right after Connect, before the first heartbeat can confirm the link.
        Send("playerServer.login", new object[] { BaseClass<PlayerManager>.Ins.Player.Uid });
        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Login), this);
    }

    public void Close()
    {
        if (rpcClient != null)
        {
            rpcClient.Close();
        }
        rpcClient = null;
        if (Mytimer != null)
        {
            Mytimer.Stop();
            Mytimer = null;
        }
    }

    private void Login(object o)
    {
        // The null check keeps repeated OnConnection calls from stacking timers. A tick that stops
        // the timer clears the field, so the next Login starts a new timer.
        if (Mytimer == null)
        {
            int interval = 2000;
            Mytimer = new Timer(interval);
            Mytimer.AutoReset = true;
            Mytimer.Elapsed += new ElapsedEventHandler(Mytimer_tick);
            Mytimer.Start();
        }
    }

    private void Mytimer_tick(object sender, ElapsedEventArgs e)
    {
        // Once the app stops playing, the timer ends itself instead of waiting for Close.
        if (BaseClass<APP>.Ins.isPlaying==false)
        {
            ((Timer)sender).Stop();
            Mytimer = null;
            return;
        }
        Debug.Log("Mytimer_tick");
        RpcResult rs=null;
        long result;
        try
        {
            // The call blocks this timer thread for at most 2000 ms, which is the same as the tick
            // interval. An exception leaves rs null.
            rs = rpcClient.InvokeSync("playerServer.heartbeat", new object[] { BaseClass<PlayerManager>.Ins.Player.Uid }, 2000);
        }
        catch (Exception ex)
        {
            Debug.Log("Mytimer_tick：" + ex);
        }
        // A failed call (the link lost or timed out) counts as no reply.
        if (rs == null || rs.GetError() != null)
        {
            isConnected = false;
            Debug.LogError("rs==null Connection failuer!");
            OpenTips();
            return;
        }
        result = (long)rs.GetValue(typeof(long));
        Debug.LogError(" result!" + result);
        // The server reports a live session only with a positive value. Zero or a negative value
        // counts as a failure, just like no reply.
        if (result <= 0)
        {
            isConnected = false;
            Debug.LogError("Connection failuer!");
            OpenTips();
            return;
        }
        // A successful beat resets the failure counter and marks the link as connected.
        failuerCount = 0;
        isConnected = true;
        Debug.Log("Connection success!");
    }

    private void OpenTips()
    { 
        // The action posted with the Callback event returns straight away, so posting the event is
        // the only effect.
        Action action = () =>
        {
            return;
        };
        SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, action);
        
    }

    public static string getIP(string domain)
    {
        domain = domain.Replace("http://", "").Replace("https://", "");
        IPAddress ip = new IPEndPoint(Dns.GetHostEntry(domain).AddressList[0], 0).Address;
        return ip.ToString();
    }

    public void Send(string interStr, object[] args)
    {
        try
        {
            // A null args array selects the overload that takes only the method name. Any
            // exception is logged locally and also sent through APP.SendLog rather than thrown to
            // the caller.
            if (args != null)
            {
                rpcClient.Service(interStr, args);
            }
            else
            {
                rpcClient.Service(interStr);
            }

        }
        catch(Exception ex)
        {
            Debug.LogError("Send:" + ex);
            APP.SendLog("Send:" + ex, APP.LogType.Log);
        }
    }
}
