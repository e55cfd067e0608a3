using UnityEngine;


/// <summary>
///  message body coding 
/// </summary>
public abstract class Resp
{
    /// <summary>
    /// Subclasses must override this. Unlike Request, the base Serialize here writes no protocol id
    /// at all.
    /// </summary>
    public virtual int GetProtocol()
    {
        Debug.LogError("can't get Protocol");
        return 0;
    }

    /// <summary>
    /// bottom layer :forming the primary data structure
    /// </summary>
    /// <param name="writer">Writer.</param>
    public virtual void Serialize(DataStream writer)
    {

    }

    /// <summary>
    /// bottom layer:Assigning value the primary data structure.
    /// </summary>
    /// <param name="reader">Data.</param>

    public virtual void Deserialize(DataStream reader)
    {

    }

}
