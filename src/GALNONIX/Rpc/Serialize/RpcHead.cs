namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// Start of every body: the message type, the seqid that pairs a reply with its call, and the
    /// Utils.StringHashCode of "Service.method".
    /// </summary>
    public class RpcHead
    {
        public byte Type { get; internal set; }
        public int Seqid { get; internal set; }
        public int ServiceMethodName { get; internal set; }
    }
}
