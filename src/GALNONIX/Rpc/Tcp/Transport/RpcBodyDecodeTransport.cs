/*
 * Read-only Thrift transport over a fixed byte array. IsOpen is always true, and Open and Write
 * throw NotImplementedException. Once the array runs out, Read returns fewer bytes than asked,
 * down to 0.
 */
using System;
using System.IO;

namespace GALNONIX.Rpc.Tcp.Transport
{
    public class RpcBodyDecodeTransport : Thrift.Transport.TTransport
    {
        MemoryStream buffer;

        public RpcBodyDecodeTransport(byte[] buf)
        {
            buffer = new MemoryStream(buf);
        }

        public override bool IsOpen
        {
            get { return true; }
        }

        public override void Open()
        {
            throw new NotImplementedException();
        }

        public override void Close()
        {
            buffer.Close();
        }

        public override int Read(byte[] buf, int off, int len)
        {
            return buffer.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            throw new NotImplementedException();
        }

        protected override void Dispose(bool disposing)
        {
            buffer.Dispose();
        }
    }
}
