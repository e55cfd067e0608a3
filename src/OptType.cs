/// <summary>
/// 钻石来源。The name is sent to the server as DiamandReport.optType.
/// </summary>
public enum OptType
{
    LEVEL_UP,
    LOTTERY,
    MAP,
    RANDOM,
    SIGN,
    VIDEO_AD
}
