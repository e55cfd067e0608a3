/// <summary>
/// The payload of one pushed event. PushEvent fills the int and string params, PushEventEx the
/// objects.
/// </summary>
public class LogicEvent
{
    public int IntParam0;
    public string StrParam0;
    public string StrParam1;
    public object Object0;
    public object Object1;
}
