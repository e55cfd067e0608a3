/*
 * Turns args and results into Thrift-binary structs and back. EncodeFields sends each value
 * through WriteField, where TagOf picks the tag from the runtime type and Write recurses into
 * marked properties and array items. DecodeFields reads tags until STOP and maps each id to a
 * slot; Read checks the tag against the declared type and rebuilds structs and arrays. Ids with no
 * slot or property go through Skip, which must consume exactly the bytes Write produced, or every
 * later field is misread. No state is shared: each call makes its own transport and protocol.
 */
using System;
using System.Reflection;
using GALNONIX.Rpc.Tcp.Exception;
using GALNONIX.Rpc.Tcp.Transport;
using Thrift.Protocol;

namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// Values as Thrift-style structs: each field is a type tag byte, an i16 id and the value; a null
    /// value is left out and a 0 byte ends the struct. The sender tags values by their runtime types;
    /// the receiver reads them by the declared types and skips ids it does not know.
    /// </summary>
    internal static class RpcCodec
    {
        // Type tags, the numbers Thrift's TType uses.
        private const byte STOP = 0;
        private const byte BOOL = 2;
        private const byte DOUBLE = 4;
        private const byte I32 = 8;
        private const byte I64 = 10;
        private const byte STRING = 11;
        private const byte STRUCT = 12;
        private const byte LIST = 15;

        /// <summary>
        /// values[i] becomes field firstId + i.
        /// </summary>
        internal static byte[] EncodeFields(object[] values, int firstId)
        {
            // A new transport per call, so the returned buffer holds only this payload.
            var trans = new RpcBodyEndodeTransport();
            var proto = new TBinaryProtocol(trans);
            for (int i = 0; i < values.Length; i++)
            {
                // With firstId 1 and values {5, "a"}, field 1 is tagged I32 and holds 5, and field
                // 2 is tagged STRING; a null in between leaves a gap but keeps the later ids in
                // place.
                WriteField(proto, firstId + i, values[i]);
            }
            // The closing STOP is what ends the loop in DecodeFields on the other side.
            proto.WriteByte(STOP);
            return trans.GetBuffer();
        }

        /// <summary>
        /// Field firstId + i is read as types[i]; a field that did not come stays null.
        /// </summary>
        internal static object[] DecodeFields(byte[] payload, Type[] types, int firstId)
        {
            var proto = new TBinaryProtocol(new RpcBodyDecodeTransport(payload));
            object[] values = new object[types.Length];
            byte tag;
            while ((tag = proto.ReadByte()) != STOP)
            {
                // The id minus firstId gives the slot: with firstId 0, id 0 lands in slot 0. Ids
                // outside the array, such as extra args from the peer, are skipped instead of
                // failing.
                int i = proto.ReadI16() - firstId;
                if (i >= 0 && i < types.Length)
                {
                    // If an id comes twice, the later value overwrites the earlier one.
                    values[i] = Read(proto, tag, types[i]);
                }
                else
                {
                    Skip(proto, tag);
                }
            }
            return values;
        }

        private static void WriteField(TProtocol proto, int id, object value)
        {
            if (value == null)
            {
                return;
            }
            proto.WriteByte(TagOf(value.GetType()));
            // The cast keeps only the low 16 bits, so an id above 32767 arrives as a different
            // number.
            proto.WriteI16((short)id);
            Write(proto, value);
        }

        /// <summary>
        /// Primitive tags need an exact type match: byte, float, short and enums have no tag and
        /// throw. The RpcSerializable check comes before IsArray, and any array gets LIST whatever
        /// its elements.
        /// </summary>
        private static byte TagOf(Type type)
        {
            if (type == typeof(bool)) return BOOL;
            if (type == typeof(double)) return DOUBLE;
            if (type == typeof(int)) return I32;
            if (type == typeof(long)) return I64;
            if (type == typeof(string)) return STRING;
            if (typeof(RpcSerializable).IsAssignableFrom(type)) return STRUCT;
            if (type.IsArray) return LIST;
            throw new NotFoundWrapObjectException("No wire type for " + type);
        }

        private static void Write(TProtocol proto, object value)
        {
            switch (TagOf(value.GetType()))
            {
                case BOOL: proto.WriteBool((bool)value); break;
                case DOUBLE: proto.WriteDouble((double)value); break;
                case I32: proto.WriteI32((int)value); break;
                case I64: proto.WriteI64((long)value); break;
                case STRING: proto.WriteString((string)value); break;
                case STRUCT:
                    // Properties may be written in any order, because the reader matches them by
                    // id; properties without RpcProperty are never sent.
                    foreach (PropertyInfo p in value.GetType().GetProperties())
                    {
                        var attr = p.GetCustomAttribute<RpcPropertyAttribute>();
                        if (attr == null)
                        {
                            continue;
                        }
                        try
                        {
                            // A null property is left out. A failure deep in nested structs is
                            // wrapped once per level, giving a message like "Outer.p: Inner.q:
                            // cause".
                            WriteField(proto, attr.Index, p.GetValue(value));
                        }
                        catch (System.Exception e)
                        {
                            throw new WriteStructException(value.GetType().Name + "." + p.Name + ": " + e.Message);
                        }
                    }
                    proto.WriteByte(STOP);
                    break;
                case LIST:
                    var array = (Array)value;
                    // The element tag comes from the declared element type, not from each item, so
                    // items carry no tag or id of their own; an object[] throws here because
                    // object has no tag.
                    proto.WriteByte(TagOf(value.GetType().GetElementType()));
                    proto.WriteI32(array.Length);
                    foreach (object item in array)
                    {
                        Write(proto, item);
                    }
                    break;
            }
        }

        private static object Read(TProtocol proto, byte tag, Type type)
        {
            // A sender's long read into an int parameter throws here instead of misreading four
            // bytes.
            if (TagOf(type) != tag)
            {
                throw new NotFoundWrapObjectException("Type tag " + tag + " cannot be read as " + type);
            }
            // default handles only LIST: TagOf returns no other tag, and the check above
            // guarantees the tag matches.
            switch (tag)
            {
                case BOOL: return proto.ReadBool();
                case DOUBLE: return proto.ReadDouble();
                case I32: return proto.ReadI32();
                case I64: return proto.ReadI64();
                case STRING: return proto.ReadString();
                case STRUCT:
                    // Needs a parameterless constructor; properties whose fields never arrive keep
                    // the values the constructor gives them.
                    object obj = Activator.CreateInstance(type);
                    while ((tag = proto.ReadByte()) != STOP)
                    {
                        PropertyInfo prop = FindProperty(type, proto.ReadI16());
                        if (prop != null)
                        {
                            prop.SetValue(obj, Read(proto, tag, prop.PropertyType));
                        }
                        else
                        {
                            Skip(proto, tag);
                        }
                    }
                    return obj;
                default:
                    Type elemType = type.GetElementType();
                    byte elemTag = proto.ReadByte();
                    // A negative count makes Array.CreateInstance throw.
                    Array array = Array.CreateInstance(elemType, proto.ReadI32());
                    for (int i = 0; i < array.Length; i++)
                    {
                        // Each element is checked against elemType by the tag test at the top of
                        // Read.
                        array.SetValue(Read(proto, elemTag, elemType), i);
                    }
                    return array;
            }
        }

        /// <summary>
        /// A linear scan for every field read; if two properties share an index, the first one
        /// GetProperties returns wins.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, int index)
        {
            foreach (PropertyInfo p in type.GetProperties())
            {
                var attr = p.GetCustomAttribute<RpcPropertyAttribute>();
                if (attr != null && attr.Index == index)
                {
                    return p;
                }
            }
            return null;
        }

        private static void Skip(TProtocol proto, byte tag)
        {
            switch (tag)
            {
                case BOOL: proto.ReadBool(); break;
                // DOUBLE and I64 are both eight bytes, so ReadI64 consumes a double without
                // converting it.
                case DOUBLE:
                case I64: proto.ReadI64(); break;
                case I32: proto.ReadI32(); break;
                // A string is an i32 length and bytes; reading it as binary skips the same bytes
                // without UTF-8 decoding.
                case STRING: proto.ReadBinary(); break;
                case STRUCT:
                    while ((tag = proto.ReadByte()) != STOP)
                    {
                        // The nested field id only needs consuming, not matching.
                        proto.ReadI16();
                        Skip(proto, tag);
                    }
                    break;
                case LIST:
                    byte elemTag = proto.ReadByte();
                    int count = proto.ReadI32();
                    for (int i = 0; i < count; i++)
                    {
                        Skip(proto, elemTag);
                    }
                    break;
                default:
                    // An unknown tag has no known length, so the rest of the stream cannot be
                    // read.
                    throw new NotFoundWrapObjectException("Unknown type tag " + tag);
            }
        }
    }
}
