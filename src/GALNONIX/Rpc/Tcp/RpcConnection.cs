/*
 * Describes one connection: the Thrift protocol it reads and writes through, a dispatcher that can
 * be set after creation, and a hashtable holding its transactions. Server-side transactions are
 * created from a reflected method plus the object that implements it, while client-side ones are
 * fetched by an int sequence id.
 */
using System.Net.Sockets;
using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;
using Newtonsoft.Json.Linq;
using GALNONIX.Rpc.Tcp;
using GALNONIX.Rpc.Serialize;
using GALNONIX.Rpc.Tcp.Client;
using GALNONIX.Rpc.Tcp.Client.Duplex;

namespace GALNONIX.Rpc.Tcp
{
    /// <summary>
    /// RpcConnection是对一个具体连接的描述
    /// </summary>
    public interface RpcConnection
    {

        /// <summary>
        /// Thrift protocol that messages on this connection pass through.
        /// </summary>
        TProtocol Proto { get; }
        /// <summary>
        /// 目前只有服务端需要用到的io分派器
        /// </summary>
        ServiceDispatcher Dispatcher { get; set; }

        /// <summary>
        /// 事物集合
        /// </summary>
        Hashtable TransMap { get; }

        void Close();
        /// <summary>
        /// 主要用于线程关闭
        /// </summary>
        void Destroy();
        /// <summary>
        /// 创建一个新的服务端事物
        /// </summary>
        RpcDuplexServerTransaction CreateServerTransaction(MethodInfo method, object iface);
        /// <summary>
        /// 获取一个客户端事物
        /// </summary>
        RpcDuplexClientTransaction GetClientTransaction(int seqid);


    }

}
