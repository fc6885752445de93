using System;

/// <summary>
/// Byte order conversions for the game server's frames.
/// </summary>
public class ConvertUtil
{
    /// <summary>
    /// Reads a short from the first two bytes: network (big-endian) order when bNetworkOrder is
    /// set, machine order otherwise.
    /// </summary>
    public static short covertShort(byte[] bytes, bool bNetworkOrder)
    {
        if (bNetworkOrder)
        {
            return (short)((bytes[0] << 8) | bytes[1]);
        }
        return BitConverter.ToInt16(bytes, 0);
    }
}
