/*
 * Turns each Thrift primitive into a fixed-size group of bytes and back on the transport held by
 * TProtocol. Writes stage the value in outBuf and hand the transport a slice of it; reads pull
 * exactly the needed count into inBuf through ReadAll, which throws if the data ends partway
 * through a value. Bool and double are built on the byte and i64 forms.
 */
using System;
using System.Buffers.Binary;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Big-endian values; binary is an i32 length and the bytes. Reading and writing keep separate
    /// scratch buffers, since a reader thread reads while other threads write on the same instance.
    /// </summary>
    public class TBinaryProtocol : TProtocol
    {
        /// <summary>
        /// Eight bytes hold the widest value, an i64 or the bits of a double.
        /// </summary>
        private byte[] outBuf = new byte[8];
        private byte[] inBuf = new byte[8];

        public TBinaryProtocol(TTransport trans) : base(trans)
        {
        }

        public override void WriteBool(bool b)
        {
            WriteByte(b ? (byte)1 : (byte)0);
        }

        public override void WriteByte(byte b)
        {
            outBuf[0] = b;
            trans.Write(outBuf, 0, 1);
        }

        public override void WriteI16(short i16)
        {
            BinaryPrimitives.WriteInt16BigEndian(outBuf, i16);
            trans.Write(outBuf, 0, 2);
        }

        public override void WriteI32(int i32)
        {
            BinaryPrimitives.WriteInt32BigEndian(outBuf, i32);
            trans.Write(outBuf, 0, 4);
        }

        public override void WriteI64(long i64)
        {
            BinaryPrimitives.WriteInt64BigEndian(outBuf, i64);
            trans.Write(outBuf, 0, 8);
        }

        public override void WriteDouble(double d)
        {
            // The raw IEEE 754 bits are sent, so values such as -0.0 and NaN come back bit for
            // bit.
            WriteI64(BitConverter.DoubleToInt64Bits(d));
        }

        public override void WriteBinary(byte[] b)
        {
            // The length goes first so ReadBinary knows how many bytes to wait for; an empty array
            // is sent as four zero bytes.
            WriteI32(b.Length);
            trans.Write(b, 0, b.Length);
        }

        public override bool ReadBool()
        {
            // Any byte other than 1 reads as false, 2 and 255 included.
            return ReadByte() == 1;
        }

        public override byte ReadByte()
        {
            trans.ReadAll(inBuf, 0, 1);
            return inBuf[0];
        }

        public override short ReadI16()
        {
            trans.ReadAll(inBuf, 0, 2);
            return BinaryPrimitives.ReadInt16BigEndian(inBuf);
        }

        public override int ReadI32()
        {
            trans.ReadAll(inBuf, 0, 4);
            return BinaryPrimitives.ReadInt32BigEndian(inBuf);
        }

        public override long ReadI64()
        {
            trans.ReadAll(inBuf, 0, 8);
            return BinaryPrimitives.ReadInt64BigEndian(inBuf);
        }

        public override double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble(ReadI64());
        }

        public override byte[] ReadBinary()
        {
            // The length prefix written by WriteBinary decides how many bytes ReadAll then waits
            // for.
            int size = ReadI32();
            byte[] buf = new byte[size];
            trans.ReadAll(buf, 0, size);
            return buf;
        }
    }
}
