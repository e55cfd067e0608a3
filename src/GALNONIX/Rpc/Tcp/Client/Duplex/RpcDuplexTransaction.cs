using GALNONIX.Rpc.Serialize;

namespace GALNONIX.Rpc.Tcp.Client.Duplex
{
    /// <summary>
    /// 双向通信的事物
    /// </summary>
    public interface RpcDuplexTransaction
    {
        /// <summary>
        /// 发送请求包
        /// </summary>
        void SendRequest();

        /// <summary>
        /// 发送响应包
        /// </summary>
        void SendResponse(RpcResponse response);

        /// <summary>
        /// 接收请求包
        /// </summary>
        void RecRequest(RpcBody rpcbody);
        /// <summary>
        /// 接收请求包
        /// </summary>
        void RecRequest(RpcRequest request);

        /// <summary>
        /// 接收响应包
        /// </summary>
        void RecResponse(RpcBody rpcbody);

        /// <summary>
        /// 接收响应包
        /// </summary>
        void RecResponse(RpcResponse response);
    }
}
