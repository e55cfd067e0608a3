using System;
using System.Net.Sockets;

namespace Thrift.Transport
{
    /// <summary>
    /// TCP client transport. Open throws when the host is empty or the connect fails; Read blocks and
    /// returns 0 once the peer has closed.
    /// </summary>
    public class TSocket : TTransport
    {
        private TcpClient client;
        private NetworkStream stream;
        private string host;
        private int port;

        public TSocket(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public override bool IsOpen
        {
            get { return client != null && client.Connected; }
        }

        public override void Open()
        {
            if (string.IsNullOrEmpty(host))
            {
                throw new InvalidOperationException("Cannot open null host");
            }
            client = new TcpClient();
            client.NoDelay = true;
            client.Connect(host, port);
            stream = client.GetStream();
        }

        public override void Close()
        {
            TcpClient closing = client;
            client = null;
            stream = null;
            if (closing != null)
            {
                closing.Close();
            }
        }

        /// <summary>
        /// After Close it returns 0 without touching the socket, so a reader that tries again does
        /// not hold up the close.
        /// </summary>
        public override int Read(byte[] buf, int off, int len)
        {
            NetworkStream s = stream;
            return s == null ? 0 : s.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            stream.Write(buf, off, len);
        }

        public override void Flush()
        {
            stream.Flush();
        }
    }
}
