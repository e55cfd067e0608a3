/*
 * Wraps another Thrift transport so that writes collect in memory. They reach the wrapped
 * transport only on Flush, as one write followed by its flush, while reads pass straight through.
 * Reset drops whatever was collected since the last Flush.
 */
using System;
using System.IO;

namespace GALNONIX.Rpc.Tcp.Transport
{
    public class BufferIOStreamTransport : Thrift.Transport.TTransport
    {
        private Thrift.Transport.TTransport transport;
        private MemoryStream buffer = new MemoryStream();

        public BufferIOStreamTransport(Thrift.Transport.TTransport transport)
        {
            this.transport = transport;
        }

        public override void Write(byte[] buf, int off, int len)
        {
            buffer.Write(buf, off, len);
            buffer.Flush();
        }

        public override void Flush()
        {
            // GetBuffer returns the whole backing array, which can be longer than the pending
            // data, so only bytes up to Position are sent. For example, writes of 10 and 5 bytes
            // send 15; after the rewind, a 3-byte write sends only 3.
            byte[] buff = buffer.GetBuffer();
            transport.Write(buff, 0, Convert.ToInt32(buffer.Position));
            transport.Flush();
            buffer.Seek(0, SeekOrigin.Begin);
        }
        public void Reset()
        {
            buffer.Seek(0, SeekOrigin.Begin);
        }

        public override bool IsOpen
        {
            get { return transport.IsOpen; }
        }
        public override void Open()
        {
            transport.Open();
        }
        public override void Close()
        {
            transport.Close();
            buffer.Close();
        }

        public override int Read(byte[] buf, int off, int len)
        {
            return transport.Read(buf, off, len);
        }

        public string getFromAddress()
        {
            // Works only when the wrapped transport is a TUdp; otherwise the cast throws
            // InvalidCastException.
            return ((Thrift.Transport.TUdp)transport).Host;
        }

        protected override void Dispose(bool disposing)
        {
            buffer.Dispose();
        }
    }

}
