/// <summary>
/// 服务器统计的任务进度。The name is sent to the server as UpdateTaskRequest.taskLabel.
/// </summary>
public enum TaskType
{
    speed_up,
    lottery,
    video,
    quick_buy_fail
}
