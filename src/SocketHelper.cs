/*
 * Sends requests to the server over one lazily created TCP connection: GetInstance hands out a
 * single shared helper, and SendMessage serializes a request into a DataStream, opens a new client
 * when none is connected, and writes the bytes to it.
 */
using System.Net.Sockets;

/// <summary>
/// 长连接发送消息
/// </summary>
public class SocketHelper
{
    public static string host = ""; //服务器地址，由运行方设置
    public static int port;
    private static SocketHelper instance;
    private TcpClient client;

    public static SocketHelper GetInstance()
    {
        if (instance == null)
        {
            instance = new SocketHelper();
        }
        return instance;
    }

    /// <summary>
    /// 把消息序列化进数据流，写到连接上
    /// </summary>
    public void SendMessage(Request request)
    {
        DataStream writer = new DataStream();
        request.Serialize(writer);
        if (client == null || !client.Connected)
        {
            // host and port are read only here, so they must be set before the first send and
            // before any reconnect.
            client = new TcpClient(host, port);
        }
        byte[] data = writer.ToArray();
        client.GetStream().Write(data, 0, data.Length);
    }
}
