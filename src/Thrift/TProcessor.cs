using Thrift.Protocol;
using GALNONIX.Rpc.Tcp;

namespace Thrift
{
    /// <summary>
    /// 这种情况是invoke在收到前不返回的情况
    /// </summary>
    public interface TProcessor
    {

        /// <summary>
        /// 应用层的服务处理器实现
        /// </summary>
        ///<param name="iprot">iprot</param>
        ///<param name="oprot">oprot</param>
        bool Process(TProtocol iprot, TProtocol oprot);

        /// <summary>
        /// 应用层的服务处理器实现
        /// </summary>
        ///<param name="conn">conn</param>
        bool Process(RpcConnection conn);


    }

}
