using System;
using System.Reflection;

namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// A call. The sender sets the fields and Encode builds Body, each arg written by its runtime
    /// type as field 1, 2, ...; the receiver sets Body and Decode reads the args by the handler's
    /// parameter types.
    /// </summary>
    public class RpcRequest
    {
        public object[] ReqArgs { get; set; }
        public int SeqId { get; set; }
        public int ServiceMethodName { get; set; }
        public byte RequestType { get; set; }
        public MethodInfo Method { get; set; }
        public RpcBody Body { get; set; }

        public void Encode()
        {
            Body = new RpcBody(RequestType, SeqId, ServiceMethodName, RpcCodec.EncodeFields(ReqArgs, 1));
        }

        public void Decode(Type[] types)
        {
            ReqArgs = RpcCodec.DecodeFields(Body.Payload, types, 1);
        }
    }
}
