using System;

namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// Field id of an RpcSerializable property on the wire.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RpcPropertyAttribute : Attribute
    {
        public RpcPropertyAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }
}
