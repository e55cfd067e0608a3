/// <summary>
/// 控制器基类：创建并注册自己的界面，通过 RegisterEvent 侦听事件，在 HandleEvent 里处理。
/// </summary>
public class BaseController : EventHandler
{
}
