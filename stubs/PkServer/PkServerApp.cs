// Stand-in for the PK RPC server: TCP and UDP on 127.0.0.1, messages built and read with the game's own GALNONIX Serialize classes.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GALNONIX.Rpc.Serialize;
using GALNONIX.Rpc.Util;

namespace PkServer
{
    /// <summary>
    /// Takes LoginService.login and LoginService.broadcast(RpcParams) (StartClient, TCP) and
    /// playerServer.login(uid) and playerServer.heartbeat(uid) (ConnectManager, UDP); records each
    /// broadcast in Broadcasts and sends nothing back for it; CallClient calls the clients' GameCallback handlers.
    /// Every message is a frame: a big-endian int32 length, then the body; over UDP one datagram.
    /// </summary>
    public class PkServerApp
    {
        private static readonly int LoginServiceLogin = Utils.StringHashCode("LoginService.login");
        private static readonly int LoginServiceBroadcast = Utils.StringHashCode("LoginService.broadcast");
        private static readonly int PlayerLogin = Utils.StringHashCode("playerServer.login");
        private static readonly int PlayerHeartbeat = Utils.StringHashCode("playerServer.heartbeat");

        private class Peer
        {
            public int Id;
            public bool LoggedIn;
            public int Uid;
            public TcpClient Tcp;
            public IPEndPoint Udp;
        }

        private readonly object sync = new object();
        private readonly List<Peer> peers = new List<Peer>();
        private readonly Dictionary<int, TaskCompletionSource<RpcResponse>> pending = new Dictionary<int, TaskCompletionSource<RpcResponse>>();
        private readonly List<RpcParams> broadcasts = new List<RpcParams>();
        private readonly List<int> playerLogins = new List<int>();
        private TcpListener listener;
        private Socket udp;
        private int lastId;
        private int seqid;
        private int logins;
        private int heartbeats;

        public int TcpPort { get; private set; }
        public int UdpPort { get; private set; }

        /// <summary> LoginService.login calls taken. </summary>
        public int Logins { get { lock (sync) return logins; } }
        /// <summary> LoginService.broadcast args in arrival order, ConnId set to the sender's id. </summary>
        public RpcParams[] Broadcasts { get { lock (sync) return broadcasts.ToArray(); } }
        /// <summary> Uids of the playerServer.login calls taken. </summary>
        public int[] PlayerLogins { get { lock (sync) return playerLogins.ToArray(); } }
        /// <summary> playerServer.heartbeat calls taken. </summary>
        public int Heartbeats { get { lock (sync) return heartbeats; } }
        /// <summary> TCP clients connected now. </summary>
        public int TcpClients { get { lock (sync) return peers.FindAll(p => p.Tcp != null).Count; } }

        /// <summary>
        /// Binds both ports on 127.0.0.1 (0 = a free port, the UDP one differing from the TCP one,
        /// since the client keys its connections by address and port alone).
        /// </summary>
        public void Start(int tcpPort = 0, int udpPort = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, tcpPort);
            listener.Start();
            TcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            do
            {
                udp?.Close();
                udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                udp.Bind(new IPEndPoint(IPAddress.Loopback, udpPort));
                UdpPort = ((IPEndPoint)udp.LocalEndPoint).Port;
            } while (udpPort == 0 && UdpPort == TcpPort);
            Run(AcceptLoop);
            Run(UdpLoop);
        }

        public void Stop()
        {
            listener.Stop();
            udp.Close();
            lock (sync)
            {
                foreach (Peer p in peers)
                {
                    p.Tcp?.Close();
                }
                peers.Clear();
            }
        }

        /// <summary>
        /// Calls name ("GameCallback.method") as a CALL on every logged-in client and returns the
        /// answers (REPLY or EXCEPT bodies) that came within 2 s each.
        /// </summary>
        public RpcResponse[] CallClient(string name, object[] args)
        {
            Peer[] targets;
            lock (sync)
            {
                targets = peers.FindAll(p => p.LoggedIn).ToArray();
            }
            var answers = new List<RpcResponse>();
            foreach (Peer peer in targets)
            {
                var answer = new TaskCompletionSource<RpcResponse>();
                RpcRequest request = new RpcRequest();
                request.ReqArgs = args;
                request.SeqId = Interlocked.Increment(ref seqid);
                request.ServiceMethodName = Utils.StringHashCode(name);
                request.RequestType = MessageType.CALL;
                request.Encode();
                lock (sync)
                {
                    pending[request.SeqId] = answer;
                }
                Send(peer, request.Body.ToBinary());
                if (answer.Task.Wait(2000))
                {
                    answers.Add(answer.Task.Result);
                }
                lock (sync)
                {
                    pending.Remove(request.SeqId);
                }
            }
            return answers.ToArray();
        }

        private static void Run(ThreadStart loop)
        {
            new Thread(loop) { IsBackground = true }.Start();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    Peer peer = new Peer { Tcp = listener.AcceptTcpClient() };
                    lock (sync)
                    {
                        peer.Id = ++lastId;
                        peers.Add(peer);
                    }
                    Run(() => TcpLoop(peer));
                }
            }
            catch (SocketException)
            {
                // Stop closed the listener.
            }
        }

        private void TcpLoop(Peer peer)
        {
            try
            {
                NetworkStream stream = peer.Tcp.GetStream();
                byte[] head = new byte[4];
                while (true)
                {
                    stream.ReadExactly(head, 0, 4);
                    byte[] body = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
                    stream.ReadExactly(body, 0, body.Length);
                    Handle(peer, RpcBody.FromBuffer(body));
                }
            }
            catch (Exception)
            {
                // The client closed the link, or Stop did.
            }
            lock (sync)
            {
                peers.Remove(peer);
            }
            peer.Tcp.Close();
        }

        private void UdpLoop()
        {
            byte[] buf = new byte[65536];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try
                {
                    n = udp.ReceiveFrom(buf, ref from);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    if (udp.SafeHandle.IsClosed)
                    {
                        return;
                    }
                    continue;
                }
                if (n < 4 || BinaryPrimitives.ReadInt32BigEndian(buf) != n - 4)
                {
                    continue;
                }
                Peer peer;
                lock (sync)
                {
                    peer = peers.Find(p => from.Equals(p.Udp));
                    if (peer == null)
                    {
                        peer = new Peer { Id = ++lastId, Udp = (IPEndPoint)from };
                        peers.Add(peer);
                    }
                }
                try
                {
                    Handle(peer, RpcBody.FromBuffer(buf[4..n]));
                }
                catch (Exception e)
                {
                    Console.WriteLine("PkServer: bad message from client " + peer.Id + ": " + e.Message);
                }
            }
        }

        private void Handle(Peer peer, RpcBody body)
        {
            int name = body.Head.ServiceMethodName;
            switch (body.Head.Type)
            {
                case MessageType.CALL:
                case MessageType.SERVICE:
                    if (name == LoginServiceLogin)
                    {
                        lock (sync)
                        {
                            peer.LoggedIn = true;
                            logins++;
                        }
                    }
                    else if (name == LoginServiceBroadcast)
                    {
                        RpcParams rpcParams = (RpcParams)Args(body, typeof(RpcParams))[0];
                        rpcParams.ConnId = peer.Id;
                        lock (sync)
                        {
                            broadcasts.Add(rpcParams);
                        }
                    }
                    else if (name == PlayerLogin)
                    {
                        lock (sync)
                        {
                            peer.Uid = (int)Args(body, typeof(int))[0];
                            peer.LoggedIn = true;
                            playerLogins.Add(peer.Uid);
                        }
                    }
                    else if (name == PlayerHeartbeat)
                    {
                        int uid = (int)Args(body, typeof(int))[0];
                        bool known;
                        lock (sync)
                        {
                            heartbeats++;
                            known = peer.LoggedIn && peer.Uid == uid;
                        }
                        // The server's clock for a player that logged in on this link, 0 (a failure
                        // to the client) for one that did not.
                        RpcResponse response = new RpcResponse();
                        response.Result = known ? Utils.CurrentTimeMillis() : 0L;
                        response.SeqId = body.Head.Seqid;
                        response.ServiceMethodName = name;
                        response.Encode();
                        Send(peer, response.Body.ToBinary());
                    }
                    else
                    {
                        Console.WriteLine("PkServer: no handler for method " + name);
                    }
                    break;
                case MessageType.REPLY:
                case MessageType.EXCEPT:
                    TaskCompletionSource<RpcResponse> answer;
                    lock (sync)
                    {
                        pending.TryGetValue(body.Head.Seqid, out answer);
                    }
                    RpcResponse got = new RpcResponse();
                    got.Body = body;
                    answer?.TrySetResult(got);
                    break;
            }
        }

        private static object[] Args(RpcBody body, Type type)
        {
            RpcRequest request = new RpcRequest();
            request.Body = body;
            request.Decode(new Type[] { type });
            return request.ReqArgs;
        }

        private void Send(Peer peer, byte[] body)
        {
            byte[] frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
            body.CopyTo(frame, 4);
            try
            {
                if (peer.Tcp != null)
                {
                    lock (peer)
                    {
                        peer.Tcp.GetStream().Write(frame, 0, frame.Length);
                    }
                }
                else
                {
                    udp.SendTo(frame, peer.Udp);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("PkServer: send to client " + peer.Id + " failed: " + e.Message);
            }
        }
    }
}
