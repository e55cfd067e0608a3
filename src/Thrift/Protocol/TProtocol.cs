/*
 * Base for protocols: it holds the transport and declares the primitive reads and writes that each
 * subclass encodes, and builds strings on top of the binary forms. A string travels as its UTF-8
 * bytes written as binary, so its length prefix counts bytes, not characters.
 */
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Reads and writes values on a transport. Transport is the very object given to the constructor.
    /// </summary>
    public abstract class TProtocol
    {
        protected TTransport trans;

        protected TProtocol(TTransport trans)
        {
            this.trans = trans;
        }

        public TTransport Transport
        {
            get { return trans; }
        }

        public abstract void WriteBool(bool b);
        public abstract void WriteByte(byte b);
        public abstract void WriteI16(short i16);
        public abstract void WriteI32(int i32);
        public abstract void WriteI64(long i64);
        public abstract void WriteDouble(double d);
        public abstract void WriteBinary(byte[] b);

        public void WriteString(string s)
        {
            // Example: "é" becomes two UTF-8 bytes, so the prefix is 2 while s.Length is 1.
            WriteBinary(Encoding.UTF8.GetBytes(s));
        }

        public abstract bool ReadBool();
        public abstract byte ReadByte();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract double ReadDouble();
        public abstract byte[] ReadBinary();

        public string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBinary());
        }
    }
}
