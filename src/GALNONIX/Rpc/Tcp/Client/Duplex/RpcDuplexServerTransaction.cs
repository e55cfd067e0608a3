/*
 * Serves one call that the peer sends over the duplex connection. It decodes the request's
 * arguments by the parameter types of a reflected method, invokes that method on a target object,
 * and writes the encoded result back through the connection's protocol. Unlike the client
 * transaction, RecRequest runs the whole call and reply on the calling thread. Method and Iface
 * must be set before RecRequest, because decoding reads Method's parameters. Errors from the
 * invocation or the reply are caught and logged in InvokeCallback.
 */
using System;
using Thrift.Protocol;
using System.Reflection;
using GALNONIX.Rpc.Serialize;
using Thrift.Transport;
using GALNONIX.Rpc.Tcp.Util;
using GALNONIX.Rpc.Util;

namespace GALNONIX.Rpc.Tcp.Client.Duplex
{
    public class RpcDuplexServerTransaction : RpcDuplexTransaction
    {

        private MethodInfo method;
        public MethodInfo Method{
            get { return this.method; }
            set { if(this.method!=value) this.method = value; }
        }

        private Object iface;
        public Object Iface{
            get { return this.iface; }
            set { if(this.iface!=value) this.iface = value; }
        }

        private RpcRequest request;
        public RpcRequest Request
        {
            get { return this.request;}
            set { if(this.request != value ) this.request = value; }
        }

        private RpcConnection conn;

        public RpcConnection Conn
        {
            get { return this.conn;}
            set { if(this.conn != value) this.conn = value; }
        }

        public RpcDuplexServerTransaction(MethodInfo method, object iface, RpcConnection conn)
        {
            Method = method;
            Iface = iface;
            Conn = conn;
        }

        /// <summary>
        /// Leaves Method and Iface null; both must be assigned before RecRequest is called.
        /// </summary>
        public RpcDuplexServerTransaction(RpcConnection conn)
        {
            Conn = conn;
        }

        public void RecRequest(RpcBody rpcBody)
        {
            this.request = new RpcRequest();
            request.Body = rpcBody;
            this.RecRequest(request);
        }

        public void RecRequest(RpcRequest rpcRequest)
        {
            this.Request = rpcRequest;
            request.Method = this.Method;
            // The parameter types tell Decode, in declaration order, which types to read the
            // arguments as; a method with no parameters gives an empty array.
            var rpcParameters = Method.GetParameters();
            var rpcParameterTypes = new Type[rpcParameters.Length];
            for (int i = 0; i < rpcParameters.Length; i++)
            {
                rpcParameterTypes[i] = rpcParameters[i].ParameterType;
            }
            request.Decode(rpcParameterTypes);
            // Called directly rather than queued, so the reply is written before RecRequest
            // returns.
            this.InvokeCallback(this);
        }

        public void RecResponse(RpcBody rpcbody)
        {
            throw new NotSupportedException();
        }

        public void RecResponse(RpcResponse response)
        {
            throw new NotSupportedException();
        }

        public void InvokeCallback(Object state)
        {
            try
            {
                var trans = (RpcDuplexServerTransaction)state;
                // A null response means no reply is due, either because of the message type or
                // because the call failed without an error reply; nothing is written then.
                var response = trans.GetResponse();
                if (response != null)
                {
                    trans.SendResponse(response);
                }
            }
            catch (System.Exception e)
            {
                APP.SendLog("InvokeCallback " + e.Message, APP.LogType.Log);
                UnityEngine.Debug.LogError(e);
            }
        }

        public RpcResponse GetResponse()
        {
            RpcResponse rpcResponse = null;
            // The header's message type decides the reply: type 0 is rejected before the call,
            // type 4 gets no response, and on failure only type 1 gets an error response.
            var msgType = request.Body.Head.Type;
            if (msgType == 0)
            {
                // This is thrown outside the try below, so it reaches InvokeCallback's catch and
                // is logged there.
                throw new System.Exception("Message type is empty!");
            }
            try
            {
                // Exceptions thrown by the target method come out of MethodInfo.Invoke wrapped in
                // TargetInvocationException, so the catch below and FromException receive that
                // wrapper.
                var rs = Method.Invoke(Iface, Request.ReqArgs);
                if (msgType != 4)
                {
                    rpcResponse = new RpcResponse();
                    rpcResponse.Result = rs;
                    rpcResponse.Method = method;
                    // The reply reuses the request's sequence id, so the peer can match it to its
                    // call, and it carries a hash of the method name.
                    rpcResponse.SeqId = request.Body.Head.Seqid;
                    rpcResponse.ServiceMethodName = Utils.StringHashCode(method.Name);
                    rpcResponse.Encode();
                }
            }
            catch (System.Exception ex)
            {
                APP.SendLog("getResponse. " + ex.StackTrace, APP.LogType.Log);
                if (Iface != null && Method != null && request != null)
                {
                    UnityEngine.Debug.LogError("method name " + Iface.GetType().Name + "." + Method.Name);
                }
                else
                {
                    UnityEngine.Debug.LogError("getResponse. " + ex.StackTrace);
                }
                if (msgType == 1)
                {
                    try
                    {
                        rpcResponse = RpcResponse.FromException(ex, request.Body);
                    }
                    catch (System.Exception ex2)
                    {
                        UnityEngine.Debug.LogError("occur an error when serialize an exception object. " + ex2.StackTrace);
                    }
                }
            }
            return rpcResponse;
        }

        public void SendResponse(RpcResponse response)
        {
            if (response == null)
                throw new ArgumentNullException("response is null");
            if (response.Body == null)
                throw new ArgumentNullException("Rpcbody is null");
            // The body is serialized before locking Conn.Proto, and the lock stops writes from
            // other threads on the same protocol from mixing into this reply.
            var bytes = response.Body.ToBinary();
            lock (Conn.Proto)
            {
                // On a failed write, the buffering transport is rewound to drop the partial reply,
                // and the exception goes back to InvokeCallback, which logs it.
                try
                {
                    Conn.Proto.WriteBinary(bytes);
                    Conn.Proto.Transport.Flush();
                }
                catch (System.Exception e)
                {
                        APP.SendLog("SendResponse. " + e, APP.LogType.Log);
					((GALNONIX.Rpc.Tcp.Transport.BufferIOStreamTransport)Conn.Proto.Transport).Reset();
					throw e;
                }
                UnityEngine.Debug.Log ("encoding done, service name is " + request.Body.Head.ServiceMethodName + " seqid " + request.Body.Head.Seqid);
            }
        }

        public void SendRequest()
        {
            throw new NotImplementedException();
        }

    }
}
