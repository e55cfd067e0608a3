/*
 * Tracks one outgoing call on the client side: the request, the callback and the protocol to write
 * to, and later the response. SendRequest serializes the request body and writes it under a lock
 * on the protocol. When the reply arrives, RecResponse stores it and hands the transaction to the
 * thread pool, where InvokeCallback wraps the response in an RpcResult for the caller's callback.
 * The members for receiving requests and sending responses throw NotSupportedException; the server
 * transaction implements that direction.
 */
using System;
using Thrift.Protocol;
using GALNONIX.Rpc.Serialize;
using System.Threading;
using GALNONIX.Rpc.Util;

namespace GALNONIX.Rpc.Tcp.Client.Duplex
{
    public class RpcDuplexClientTransaction : RpcDuplexTransaction
    {

        private Action<RpcResult> callback = null;
        public Action<RpcResult> Callback{
            get { return this.callback; }
            set { this.callback = value; }
        }

        private TProtocol proto;

        private RpcResponse response;

        public RpcResponse Response
        {
            get { return this.response; }
            set { this.response = value; }
        }

        private RpcRequest request;

        public RpcRequest Request
        {
            get { return this.request; }
        }

        /// <summary>
        /// Milliseconds from Utils.CurrentTimeMillis, set once when the transaction is built.
        /// </summary>
        private long startTime;

        public long StartTime
        {
            get { return this.startTime; }
        }

        public RpcDuplexClientTransaction(RpcRequest request, Action<RpcResult> callback, TProtocol proto)
        {
            this.Callback = callback;
            this.proto = proto;
            this.request = request;
            UpdateTime();
        }

        void UpdateTime(){
            startTime = Utils.CurrentTimeMillis();
        }

        public void SendRequest()
        {
            if (request.Body == null)
            {
                throw new ArgumentNullException("Rpcbody is null");
            }
            // Serializing before taking the lock means the lock is held only for the write and
            // flush.
            var rpcBytes = request.Body.ToBinary();
            // Locking the protocol object stops writes from other threads that share it from
            // interleaving with this message's bytes.
            lock (proto) {
                // If the write or flush fails, the buffering transport is rewound so this
                // message's bytes are not sent with the next Flush, and the error is rethrown to
                // the caller.
                try
                {
                    proto.WriteBinary(rpcBytes);
                    proto.Transport.Flush();
                }
                catch (System.Exception e) {
                    ((GALNONIX.Rpc.Tcp.Transport.BufferIOStreamTransport)proto.Transport).Reset();
                    APP.SendLog("SendRequest  ++error" + e, APP.LogType.Log);
                    Logger.LogUI("SendRequest  ++error" + e);
                    throw e;
                }
            }
        }

        public void RecResponse(RpcBody rpcbody)
        {
            RpcResponse response = new RpcResponse();
            response.Body = rpcbody;
            RecResponse(response);
        }

        public void RecResponse(RpcResponse response)
        {
            this.Response = response;
            var body = response.Body;
            UnityEngine.Debug.Log("Has read a response message. seq " + body.Head.Seqid + " name " + body.Head.ServiceMethodName);
            // The callback runs on a pool thread, so this method returns without waiting for it;
            // the transaction itself is passed as the state object.
            ThreadPool.QueueUserWorkItem(new WaitCallback(InvokeCallback), this); 
        }

        public void InvokeCallback(Object stateInfo)
        {
            try
            {
                RpcDuplexClientTransaction trans = (RpcDuplexClientTransaction)stateInfo;
                // With no callback, the response is only logged and then dropped.
                if (trans.Callback != null)
                {
                    UnityEngine.Debug.Log("Invoke client callback");
                    RpcResult rs = new RpcResult(trans.Response);
                    // Already on a pool thread (RecResponse queued this), so the callback is
                    // called here; exceptions it throws are logged by this catch.
                    trans.Callback(rs);
                }
                else
                {
                    UnityEngine.Debug.Log("There is no return value");
                }
            }
            catch (System.Exception e)
            {
                APP.SendLog("InvokeCallback client response " + e.Message, APP.LogType.Log);
                UnityEngine.Debug.Log("InvokeCallback client response " + e.Message);
                UnityEngine.Debug.LogError(e);
            }
        }

        public void SendResponse(RpcResponse response)
        {
            throw new NotSupportedException();
        }

        public void RecRequest(RpcBody rpcbody)
        {
            throw new NotSupportedException();
        }

        public void RecRequest(RpcRequest request)
        {
            throw new NotSupportedException();
        }
    }
}
