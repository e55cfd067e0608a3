namespace GALNONIX.Rpc.Tcp
{
    /// <summary>
    /// 连接类型
    /// </summary>
    public enum RpcConnectionType
    {
        /// <summary>
        /// 简单通信(无法推)
        /// </summary>
        SIMPLEX = 0,

        /// <summary>
        /// 双向通信(可以用来推)
         /// </summary>
         DUPLEX = 1,

         /// <summary>
         /// 简单通信(无法推)
         /// </summary>
         UDP_SIMPLEX = 2,

        /// <summary>
        /// 双向通信(可以用来推)
         /// </summary>
        UDP_DUPLEX = 3,

        /// <summary>
        /// 类型未知
        /// </summary>
        UNKNOW = 4,

        /// <summary>
        /// 非阻塞TCP(同DUPLEX走TCP)
        /// </summary>
        TCP_NONBLOCK = 5,


    }
}
