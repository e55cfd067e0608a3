/*
 * An RPC payload holding a command number, a connection id, and horizontal and vertical values
 * kept as doubles.
 */
using UnityEngine;
using GALNONIX.Rpc.Serialize;


public class RpcParams : RpcSerializable
{
    private int cmd;
    /// <summary>
    /// StartClient never sets this, so its payloads carry the default 0.
    /// </summary>
    private int connId;
    /// <summary>
    /// FixedUpdate fills H and V from Input.GetAxis floats, each between -1 and 1.
    /// </summary>
    private double h;
    private double v;

    [RpcProperty(1)]
    public int Cmd
    {
        get { return this.cmd; }
        set { this.cmd = value; }
    }
    [RpcProperty(2)]
    public int ConnId
    {
        get { return this.connId; }
        set { this.connId = value; }
    }
    [RpcProperty(3)]
    public double H
    {
        get { return this.h; }
        set { this.h = value; }
    }

    [RpcProperty(4)]
    public double V
    {
        get { return this.v; }
        set { this.v = value; }
    }
}
