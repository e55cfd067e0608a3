/*
 * Write-only Thrift transport that collects everything written into a memory stream. GetBuffer
 * returns a new array holding exactly the bytes written so far. IsOpen is always true, and Open
 * and Read throw NotImplementedException.
 */
using System;
using System.IO;
using System.Linq;

namespace GALNONIX.Rpc.Tcp.Transport
{
    public class RpcBodyEndodeTransport : Thrift.Transport.TTransport
    {

        private MemoryStream buffer = new MemoryStream();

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
            throw new NotImplementedException();
        }

        public override void Write(byte[] buf, int off, int len)
        {
            buffer.Write(buf, off, len);
        }

        public override byte[] GetBuffer() {
            // ToArray copies only the written bytes, unlike MemoryStream.GetBuffer, whose array
            // may include unused capacity.
            return buffer.ToArray();
        }

        protected override void Dispose(bool disposing)
        {
            buffer.Dispose();
        }
    }
}
