namespace GALNONIX.Rpc.Serialize
{
    /// <summary>
    /// Base of the objects sent as args: each public property marked [RpcProperty(n)] is a field
    /// with id n. The receiver builds the object with its parameterless constructor, sets the fields
    /// it knows and skips the others.
    /// </summary>
    public abstract class RpcSerializable
    {
    }
}
