using System;
using System.Reflection;

namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// The answer to a CALL: a REPLY carries Result as field 0 (nothing for void), an EXCEPT carries
    /// the exception's type name and message as fields 1 and 2.
    /// </summary>
    public class RpcResponse
    {
        public RpcBody Body { get; set; }
        public object Result { get; set; }
        public System.Exception Exception { get; private set; }
        public MethodInfo Method { get; set; }
        public int SeqId { get; set; }
        public int ServiceMethodName { get; set; }

        public void Encode()
        {
            Body = new RpcBody(MessageType.REPLY, SeqId, ServiceMethodName, RpcCodec.EncodeFields(new object[] { Result }, 0));
        }

        /// <summary>
        /// A REPLY's value is read as types[0] (typeof(void) reads nothing); an EXCEPT fills Exception,
        /// unless it was built here by FromException and holds the original already.
        /// </summary>
        public void Decode(Type[] types)
        {
            if (Body.Head.Type == MessageType.EXCEPT)
            {
                if (Exception == null)
                {
                    object[] error = RpcCodec.DecodeFields(Body.Payload, new Type[] { typeof(string), typeof(string) }, 1);
                    Exception = new System.Exception(error[0] + ": " + error[1]);
                }
            }
            else if (types[0] != typeof(void))
            {
                Result = RpcCodec.DecodeFields(Body.Payload, types, 0)[0];
            }
        }

        /// <summary>
        /// An EXCEPT answer to requestBody. The wrapper that reflection puts around a handler's
        /// exception is taken off, so the peer gets the handler's own.
        /// </summary>
        public static RpcResponse FromException(System.Exception e, RpcBody requestBody)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            RpcResponse response = new RpcResponse();
            response.Exception = e;
            response.Body = new RpcBody(MessageType.EXCEPT, requestBody.Head.Seqid, requestBody.Head.ServiceMethodName,
                RpcCodec.EncodeFields(new object[] { e.GetType().FullName, e.Message }, 1));
            return response;
        }
    }
}
