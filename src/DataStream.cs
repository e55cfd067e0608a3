/*
 * Builds a message's bytes in memory. Values are appended in call order, and ToArray returns them
 * all.
 */
using System.IO;

/// <summary>
/// 消息数据流
/// </summary>
public class DataStream
{
    private MemoryStream stream = new MemoryStream();

    /// <summary>
    /// 写入有符号32位整数（大端）
    /// </summary>
    public void WriteSInt32(int value)
    {
        // The most significant byte comes first, so 258 writes 00 00 01 02.
        stream.WriteByte((byte)(value >> 24));
        stream.WriteByte((byte)(value >> 16));
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }

    public byte[] ToArray()
    {
        return stream.ToArray();
    }
}
