using UnityEngine;

public abstract class Request
{
    /// <summary>
    /// Subclasses must override this. The base logs an error and returns 0, which Serialize would
    /// then write as the protocol id.
    /// </summary>
    public virtual int GetProtocol()
    {
        Debug.LogError("can't get Protocol");
        return 0;
    }

    /// <summary>
    /// bottom layer: forming the primary data structure
    /// </summary>
    /// <param name="writer">Writer.</param>
    public virtual void Serialize(DataStream writer)
    {
        // The protocol id goes first, so an override of Serialize must call this base before
        // writing its own fields.
        writer.WriteSInt32(GetProtocol());
    }

    /// <summary>
    /// bottom layer: Assigning value the primary data structure.
    /// </summary>
    /// <param name="reader">Data.</param>

    public virtual void Deserialize(DataStream reader)
    {
    }

    /// <summary>
    /// main entrance of sending message
    /// </summary>
    public void Send()
    {
        SocketHelper.GetInstance().SendMessage(this);
    }
}
