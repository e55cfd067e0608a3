using System;

namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// Method name that a peer calls, after the service name and a dot.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RpcMethodAttribute : Attribute
    {
        public RpcMethodAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
