/// <summary>
/// StartClient's commands, sent as RpcParams.Cmd; the server reads these numbers (jump and down as
/// CommondType's JUMP and DOWN).
/// </summary>
public enum Cmd
{
    init = 0,
    updateCoin = 1,
    jump = 2,
    down = 3,
}
