using System;

namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// Service name of a callback class; its methods are called as "Service.method".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RpcServiceAttribute : Attribute
    {
        public RpcServiceAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
