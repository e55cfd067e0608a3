using UnityEngine;

/// <summary>
/// 服务器调用的方法
/// </summary>
public class PkServerConst
{
    /// <summary>
    /// 心跳
    /// </summary>
    public const string Heartbeat = "playerServer.heartbeat";
    /// <summary>
    /// 玩家连接
    /// </summary>
    public const string Login = "playerServer.login";
    /// <summary>
    /// 邀请匹配
    /// </summary>
    public const string pkInvite = "playerServer.pkInvite";
    /// <summary>
    /// 邀请匹配确认
    /// </summary>
    public const string pkInviteConfirm = "playerServer.pkInviteConfirm";


    /// <summary>
    /// 邀请加好友
    /// </summary>
    public const string friendInvite = "playerServer.friendInvite";
    /// <summary>
    /// 邀请加好友确认
    /// </summary>
    public const string friendInviteConfirm = "playerServer.friendInviteConfirm";
    /// <summary>
    /// 查询玩家状态
    /// </summary>
    public const string queryPlayerStatus = "playerServer.queryPlayerStatus";

    /// <summary>
    /// 创建房间
    /// </summary>
    public const string createRoom = "roomServer.createRoom";
    /// <summary>
    /// 加入房间
    /// </summary>
    public const string joinRoom = "roomServer.joinRoom";
    /// <summary>
    /// 退出房间
    /// </summary>
    public const string exitRoom = "roomServer.exitRoom";

    /// <summary>
    /// 房主把其他玩家踢出房间（房主退出）
    /// </summary>
    public const string masterLeavePlayer = "roomServer.masterLeavePlayer";

    /// <summary>
    /// Names have the form "service.method". The playerServer and roomServer prefixes must name the
    /// server-side service that handles the call.
    /// </summary>
    public const string beginQuestion = "roomServer.beginQuestion";
    /// <summary>
    /// Matching the room. 
    /// </summary>
    public const string matchingRoom = "roomServer.matchingRoom";
        /// <summary>
    /// Toss props.
    /// </summary>
    public const string fireProp = "roomServer.fireProp";

    /// <summary>
    /// Answer the question
    /// </summary>
    public const string finisheQuestion = "roomServer.finisheQuestion";
    /// <summary>
    /// Each string must match the server's method name character for character, including spellings
    /// such as finisheQuestion. Renaming a constant is fine, but its value must not change.
    /// </summary>
    public const string getQuestionByIndex = "roomServer.getQuestionByIndex";



}
