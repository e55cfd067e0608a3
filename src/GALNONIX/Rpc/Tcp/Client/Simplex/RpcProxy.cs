/*
 * Calls remote methods on one address and port through a SIMPLEX connection, which it takes from
 * the shared connection manager on every call; the proxy holds no connection itself. The Invoke
 * overloads take a callback. The InvokeSync overloads block the calling thread on an event until
 * that callback delivers the result.
 */
using System;
using GALNONIX.Rpc.Tcp.Client.Duplex;
using GALNONIX.Rpc.Serialize;

namespace GALNONIX.Rpc.Tcp.Client.Simplex
{

    public class RpcProxy
    {
        private String address = null;
        private int port = 0;

        private RpcProxy(String address, int port)
        {
            this.address = address;
            this.port = port;
        }

        public static RpcProxy GetProxy(String address, int port)
        {

            return new RpcProxy(address, port);
        }

        void SyncCallback(RpcResult result)
        {
        }

        public void Invoke(String serviceMethodName, Action<RpcResult> callback, Object[] args)
        {
            ((RealRpcConnection)RpcConnectionManager.INSTANCE.GetConnection(address, port, RpcConnectionType.SIMPLEX)).Invoke(serviceMethodName, callback, args);
        }

        public void Invoke(String serviceMethodName, Action<RpcResult> callback)
        {
            Invoke(serviceMethodName, callback, new Object[0]);
        }
        public void Invoke(ExtendsMessage extMsg, String serviceMethodName, Action<RpcResult> callback, Object[] args)
        {
            ((RealRpcConnection)RpcConnectionManager.INSTANCE.GetConnection(address, port, RpcConnectionType.SIMPLEX)).Invoke(extMsg, serviceMethodName, callback, 1, args);
        }
        public void Invoke(ExtendsMessage extMsg, String serviceMethodName, Action<RpcResult> callback)
        {
            Invoke(extMsg, serviceMethodName, callback, new Object[0]);
        }

        public RpcResult InvokeSync(ExtendsMessage extMsg, String serviceMethodName, Object[] args)
        {
            // The event starts unsignaled; the callback sets it after storing the result.
            using var sync = new System.Threading.AutoResetEvent(false);
            RpcResult rs = null;
            Action<RpcResult> processCallback = (RpcResult t) => {
                    rs = t;
                    sync.Set();
            };
            this.Invoke(extMsg, serviceMethodName, processCallback, args);
            // If the callback already ran before Invoke returned, rs is set and the wait is
            // skipped. If it runs between this check and WaitOne, the event stays signaled and
            // WaitOne returns at once. WaitOne has no timeout, so it blocks until the callback
            // runs.
            if (rs == null)
            {
                sync.WaitOne();
            }
            return rs;
        }

        public RpcResult InvokeSync(ExtendsMessage extMsg, String serviceMethodName)
        {
            return InvokeSync(extMsg, serviceMethodName, new Object[0]);
        }

        public RpcResult InvokeSync(String serviceMethodName, Object[] args)
        {
            using var sync = new System.Threading.AutoResetEvent(false);
            RpcResult rs = null;
            Action<RpcResult> processCallback = (RpcResult t) => {
                rs = t;
                sync.Set();
            };
            this.Invoke(serviceMethodName, processCallback, args);
            if (rs == null)
            {
                sync.WaitOne();
            }
            return rs;
        }

        public RpcResult InvokeSync(String serviceMethodName)
        {
            return InvokeSync(serviceMethodName, new Object[0]);
        }
    }
}
