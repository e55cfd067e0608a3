using GALNONIX.Rpc.Serialize;
using UnityEngine;

/// <summary>
/// Holds one player's id, name, photo and status for the RPC serialization library, which reads the
/// four properties by their RpcProperty numbers 1 to 4; friendStatus receives an array of these.
/// </summary>
public class RpcPlayer : RpcSerializable
{

    /// <summary>
    /// The backing fields add nothing to plain storage, since each property's getter and setter
    /// only read and write them.
    /// </summary>
    private int id;
    private string name;
    private string photo;
    private int status;
    [RpcProperty(1)]
    public int Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }
    [RpcProperty(2)]
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }
    [RpcProperty(3)]
    public string Photo
    {
        get
        {
            return photo;
        }
        set
        {
            photo = value;
        }
    }
    [RpcProperty(4)]
    public int Status
    {
        get
        {
            return status;
        }
        set
        {
            status = value;
        }
    }
}
