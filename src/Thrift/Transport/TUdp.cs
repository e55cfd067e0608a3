using System;
using System.Net;
using System.Net.Sockets;

namespace Thrift.Transport
{
    /// <summary>
    /// UDP transport to one server: each Write goes out as one datagram, and each datagram read is
    /// kept and handed out piece by piece, since a frame is read as its length and then its body.
    /// </summary>
    public class TUdp : TTransport
    {
        private Socket socket;
        private string host;
        private int port;
        private byte[] datagram = new byte[65536];
        private int pos;
        private int count;
        private EndPoint from = new IPEndPoint(IPAddress.Any, 0);

        public TUdp(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        /// <summary>
        /// Sender address of the last datagram read.
        /// </summary>
        public string Host
        {
            get { return ((IPEndPoint)from).Address.ToString(); }
        }

        public override bool IsOpen
        {
            get { return socket != null; }
        }

        public override void Open()
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Connect(IPAddress.Parse(host), port);
        }

        public override void Close()
        {
            Socket closing = socket;
            socket = null;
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
            Socket s = socket;
            if (s == null)
            {
                return 0;
            }
            if (pos >= count)
            {
                count = s.ReceiveFrom(datagram, ref from);
                pos = 0;
            }
            int n = Math.Min(len, count - pos);
            Buffer.BlockCopy(datagram, pos, buf, off, n);
            pos += n;
            return n;
        }

        /// <summary>
        /// BufferIOStreamTransport writes a whole frame at once, so a frame is one datagram.
        /// </summary>
        public override void Write(byte[] buf, int off, int len)
        {
            socket.Send(buf, off, len, SocketFlags.None);
        }
    }
}
