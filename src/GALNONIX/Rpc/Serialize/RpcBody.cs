using GALNONIX.Rpc.Tcp.Transport;
using Thrift.Protocol;

namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// One message: the head (type byte, seqid i32, method-name hash i32) and the encoded args or
    /// result, kept undecoded until the receiver knows the types.
    /// </summary>
    public class RpcBody
    {
        private const int HeadSize = 9;

        internal RpcBody(byte type, int seqid, int serviceMethodName, byte[] payload)
        {
            Head = new RpcHead { Type = type, Seqid = seqid, ServiceMethodName = serviceMethodName };
            Payload = payload;
        }

        public RpcHead Head { get; private set; }

        internal byte[] Payload { get; private set; }

        public byte[] ToBinary()
        {
            var trans = new RpcBodyEndodeTransport();
            var proto = new TBinaryProtocol(trans);
            proto.WriteByte(Head.Type);
            proto.WriteI32(Head.Seqid);
            proto.WriteI32(Head.ServiceMethodName);
            trans.Write(Payload, 0, Payload.Length);
            return trans.GetBuffer();
        }

        /// <summary>
        /// buf is one frame without its length prefix.
        /// </summary>
        public static RpcBody FromBuffer(byte[] buf)
        {
            var proto = new TBinaryProtocol(new RpcBodyDecodeTransport(buf));
            byte type = proto.ReadByte();
            int seqid = proto.ReadI32();
            int name = proto.ReadI32();
            return new RpcBody(type, seqid, name, buf[HeadSize..]);
        }
    }
}
