/*
 * Wraps one duplex connection from a connection manager, so the caller can both call remote
 * methods and serve calls that come back from the peer. Connect must run and return true before
 * Service, Invoke or OnDisconnection, because those methods use the connection directly. Objects
 * registered through Callback go into one dispatcher, which Connect attaches to each open
 * connection it gets.
 */
using System;
using System.Net.Sockets;
using Thrift.Transport;
using Thrift.Protocol;
using GALNONIX.Rpc.Tcp.Transport;
using GALNONIX.Rpc.Tcp.Util;
using System.Security.Cryptography;
using GALNONIX.Rpc.Serialize;
using Thrift;

namespace GALNONIX.Rpc.Tcp.Client.Duplex
{
    public class RpcDuplexClient
    {

        /// <summary>
        /// Shared instance. The constructor is private and binds it to the global connection
        /// manager; Init can replace that manager before Connect.
        /// </summary>
        public static RpcDuplexClient INSTANCE = new RpcDuplexClient();
        private String address;
        private int port;
        private RealRpcConnection conn = null;
        private RpcConnectionManager connManager;
        private ServiceDispatcher dispatcher = new ServiceDispatcher();

        private RpcDuplexClient()
        {
            Init(RpcConnectionManager.INSTANCE);
        }

        public void Init(RpcConnectionManager connManager)
        {
            this.connManager = connManager;
        }

        public bool Connect(String address, int port)
        {
            this.address = address;
            this.port = port;
            // If the connection is not open, it is still kept in conn, but the dispatcher is not
            // attached to it.
            conn = (RealRpcConnection)connManager.GetConnection(address, port, RpcConnectionType.DUPLEX);
            var ok = conn.IsOpen;
            if (ok) { 
                conn.Dispatcher = dispatcher;
            }
            return ok;
        }

		public void Close() {
            // Setting conn to null makes a second Close do nothing.
            if (conn != null) {
                conn.Close();
                conn.Destroy();
                conn = null;
            }
        }

        public void Callback(Object service)
        {
            dispatcher.Regist(service);
        }

        public void Service(String serviceMethodName, params Object[] args)
        {
            conn.Service(serviceMethodName, args);
        }

        public void Service(String serviceMethodName) {
            conn.Service(serviceMethodName, new Object[0]);
        }

        public void Invoke(String serviceMethodName, Action<RpcResult> callback, Object[] args)
        {
            conn.Invoke(null, serviceMethodName, callback, 1, args);
        }

        public void Invoke(String serviceMethodName, Action<RpcResult> callback) {
            Invoke(serviceMethodName, callback, new Object[0]);
        }

        public void OnDisconnection(OnDisconnection eventArgs)
        {
            conn.DisconnectionEvent = eventArgs;
        }

    }
}
