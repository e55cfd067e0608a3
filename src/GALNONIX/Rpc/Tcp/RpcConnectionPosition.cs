namespace GALNONIX.Rpc.Tcp
{
    /// <summary>
    /// 连接的位置
    /// </summary>
    public enum RpcConnectionPosition
    {

        /// <summary>
        /// 连接到服务器一端
        /// </summary>
        SERVER = 0,

        /// <summary>
        /// 连接到客户端一端
        /// </summary>
        CLIENT = 1,

        /// <summary>
        /// 位置未知的一端
        /// </summary>
        UNKNOW = 2


    }
}
