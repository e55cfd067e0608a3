namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// Head.Type values, numbered as TMessageType: a CALL gets a REPLY or an EXCEPT with its seqid, a
    /// SERVICE (one-way) gets nothing. CALLBACK is read and ignored.
    /// </summary>
    public static class MessageType
    {
        public const byte CALL = 1;
        public const byte REPLY = 2;
        public const byte EXCEPT = 3;
        public const byte SERVICE = 4;
        public const byte CALLBACK = 5;
    }
}
