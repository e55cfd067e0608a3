/*
 * Contract for objects that serialize themselves to and from a Thrift protocol.
 */
using Thrift.Protocol;
using GALNONIX.Rpc.Serialize;

namespace Thrift.Protocol
{
    public interface TBase
    {
        void Read(TProtocol tProtocol);
        void Write(TProtocol tProtocol);
    }
}
