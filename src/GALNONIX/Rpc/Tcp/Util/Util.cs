// Named by the using lines of RpcDuplexClient.cs and RpcDuplexServerTransaction.cs, which take
// nothing from it; the namespace only has to exist.
namespace GALNONIX.Rpc.Tcp.Util
{
}
