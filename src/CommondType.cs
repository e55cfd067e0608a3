/*
 * Integer codes 1 to 4 for the connect, jump, down and move commands.
 */
using UnityEngine;

public class CommondType
{
    public const int CONNECT = 1;

    public const int JUMP = 2;

    public const int DOWN = 3;

    public const int MOVE = 4;
}
