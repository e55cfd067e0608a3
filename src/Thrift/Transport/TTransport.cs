using System;

namespace Thrift.Transport
{
    /// <summary>
    /// Blocking byte transport. GetBuffer is this copy's own addition: a memory transport hands back
    /// the bytes written to it.
    /// </summary>
    public abstract class TTransport
    {
        public abstract bool IsOpen { get; }

        public abstract void Open();

        public abstract void Close();

        /// <summary>
        /// Returns at most len bytes, 0 at the end of the data.
        /// </summary>
        public abstract int Read(byte[] buf, int off, int len);

        /// <summary>
        /// Reads exactly len bytes and throws if the data ends first.
        /// </summary>
        public int ReadAll(byte[] buf, int off, int len)
        {
            int got = 0;
            while (got < len)
            {
                int ret = Read(buf, off + got, len - got);
                if (ret <= 0)
                {
                    throw new System.IO.EndOfStreamException("Cannot read, Remote side has closed");
                }
                got += ret;
            }
            return got;
        }

        public abstract void Write(byte[] buf, int off, int len);

        public virtual void Flush()
        {
        }

        public virtual byte[] GetBuffer()
        {
            throw new NotSupportedException();
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
