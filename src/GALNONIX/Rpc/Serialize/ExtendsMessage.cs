namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// Extra data a call could carry beside its args; callers pass null and nothing is sent.
    /// </summary>
    public class ExtendsMessage
    {
    }
}
