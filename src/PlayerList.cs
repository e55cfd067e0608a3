/*
 * An RPC payload carrying an array of RpcPlayer entries, a master id and a room id, each exposed
 * as a numbered RpcProperty.
 */
using UnityEngine;
using GALNONIX.Rpc.Serialize;



public class PlayerList : RpcSerializable
{
    private RpcPlayer[] players;
    private int masterId;
    private string roomId;

    /// <summary>
    /// The numbers 1 to 3 are distinct per property.
    /// </summary>
    [RpcProperty(1)]
    public RpcPlayer[] Players
    {
        get { return this.players; }
        set { this.players = value; }
    }
    [RpcProperty(2)]
    public int MasterId
    {
        get { return this.masterId; }
        set { this.masterId = value; }
    }

    [RpcProperty(3)]
    public string RoomId
    {
        get { return this.roomId; }
        set { this.roomId = value; }
    }
}
