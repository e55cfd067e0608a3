/*
 * Holds the client-side handlers that the server calls through the "GameCallback" RPC service,
 * each bound by its RpcMethod name. Several handlers are empty. Others write the same message to
 * both the Unity error log and Logger.LogUI. createdRoomSuccess and friendStatus pass their work
 * on by pushing events through EventMgrHelper, and addFriendConfirm arms a timer through
 * TimerManager.
 */
using System;
using GALNONIX.Rpc.Serialize;
using UnityEngine;

[RpcService("GameCallback")]
public class MyCallback
{

    [RpcMethod("inviteJoinRoom")]
    public void inviteJoinRoom(int playerid, string roomid)
    {
    }

    [RpcMethod("inviteJoinRoomConfirm")]
    public void inviteJoinRoomConfirm(int playerid, int status)
    {

    }

    /// <summary>
    /// Res when enter Room
    /// </summary>
    /// <param name="players"></param>
    [RpcMethod("playersInRoom")]
    public void playersInRoom(PlayerList players)
    {

    }

    [RpcMethod("kickOutMe")]
    public void kickOutMe()
    {
        Debug.LogError("kickOutMe: ");
        Logger.LogUI("kickOutMe: ");
    }

    /// <summary>
    /// when another player has added you in his friend list
    /// </summary>
    /// <param name="targetid"></param>
    [RpcMethod("addFriend")]
    public void addFriend(int sourceid, int targetid)
    {

    }

    /// <summary>
    /// Invited Player's reply to add friend request
    /// </summary>
    /// <param name="targetid">Targetid.</param>
    /// <param name="statu">1:Accept 2:Reject 3:Invalid Operation 4: Target player is offline.</param>
    [RpcMethod("addFriendConfirm")]
    public void addFriendConfirm(int targetid, int statu)
    {
        Debug.LogError("addFriendConfirm: targetid " + targetid + " : statu " + statu);
        Logger.LogUI("addFriendConfirm: targetid " + targetid + " : statu " + statu);

        // Only status 1, which the doc comment lists as accept, arms the timer; every other status
        // is only logged.
        if (statu == 1)
        {
            // This arms the InquireFriends timer with an interval of 1000, and its callback kills
            // that same timer id, so the timer ends the first time the callback runs.
            BaseClass<TimerManager>.Ins.SetTimer(TimerID.InquireFriends, (int)(1000f), new _OnTimer(delegate ()
            {
                BaseClass<TimerManager>.Ins.KillTimer(TimerID.InquireFriends);
            }));
        }
    }

    [RpcMethod("heartbeat")]
    public void heartbeat(long timestamp)
    {
        Debug.LogError("heartbeat: timestamp " + timestamp + " ");
        Logger.LogUI("heartbeat: timestamp " + timestamp + " ");
    }

    [RpcMethod("unleashProp")]
    public void unleashProp(int playerid, int propid)
    {
    }

    [RpcMethod("question")]
    public void question(int questid, int questiMark, int currentPlayerid)
    {
    }

    /// <summary>
    /// 游戏结束
    /// </summary>
    [RpcMethod("gameEnd")]
    public void gameEnd(int currentPlayerId)
    {
    }

    //排名返回结果(测试使用)
    [RpcMethod("playerRank")]
    public void playerRank(int playerid, int questid, bool correct, int rank)
    {

    }


    [RpcMethod("createdRoomSuccess")]
    public void createdRoomSuccess(string roomid)
    {
        Debug.LogError("createdRoomSuccess : roomid " + roomid + " ");
        Logger.LogUI("createdRoomSuccess : roomid " + roomid + " ");

        // 快速匹配不跳转，直接进游戏
        if (BaseClass<PlayerManager>.Ins.Player.CurrentState != PlayerState.randommatch)
        {
            // The close is wrapped in a delegate rather than run here, so it happens wherever the
            // Callback event is handled.
            Action del = delegate ()
            {
                BaseClass<ViewManager>.Ins.close(ViewDef.UIMainView);
            };
            // The delegate itself is the event payload, so listeners on EventDef.Callback must
            // invoke it for the view to close.
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, del);
        }
    }

    /// <summary>
    /// 一题结束
    /// </summary>
    [RpcMethod("questionEnd")]
    public void questionEnd()
    {
    }

    /// <summary>
    /// 服务器错误码
    /// </summary>
    [RpcMethod("errorCode")]
    public void errorCode(int code, int playerid)
    {
        Debug.LogError("errorCode : code" + code + "  playerid" + playerid + " ");
        Logger.LogUI("errorCode :code" + code + "  playerid" + playerid + " ");
    }

    /// <summary>
    /// 好友列表在线状态返回接口
    /// </summary>
    /// <param name="list"></param>
    [RpcMethod("friendStatus")]
    public void friendStatus(RpcPlayer[] list)
    {
        // If list is null, reading Length throws here, so the event below is never pushed.
        Logger.LogUI("friendStatus :count" + list.Length + " ");
        // The received array is handed unchanged to UpdatePlayerStatus listeners, which read each
        // entry's Id, Name, Photo and Status.
        SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.UpdatePlayerStatus, list);
    }
}
