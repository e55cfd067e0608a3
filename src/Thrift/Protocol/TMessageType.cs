/*
 * Byte-sized message kinds, numbered 1 to 5, including a Heartbeat kind.
 */
using System;

namespace Thrift.Protocol
{
    public enum TMessageType: byte
    {
        Call  = 1,
        Reply = 2,
        Exception = 3,

        Oneway= 4,

        Heartbeat=5,
    }
}
