/*
 * Registers for the Callback event and, when it arrives, invokes the Action carried in Object0;
 * other payloads are ignored.
 */
using System;
public class GameController : BaseController
{
    public GameController()
    {
        RegisterEvent(EventDef.Callback);
    }
    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);
        switch(ev)
        {
            case EventDef.Callback:
                Action action = le.Object0 as Action;
                action?.Invoke();
                break;
        }
    }
}
