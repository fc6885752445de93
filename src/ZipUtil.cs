using System.IO;
using ICSharpCode.SharpZipLib.GZip;

/// <summary>
/// Gzip helpers for the game server's frames.
/// </summary>
public class ZipUtil
{
    /// <summary>
    /// Decompresses the gzip stream held in the first bufferSize bytes of data.
    /// </summary>
    public static byte[] ungzip(byte[] data, int bufferSize)
    {
        using (GZipInputStream gzip = new GZipInputStream(new MemoryStream(data, 0, bufferSize)))
        using (MemoryStream output = new MemoryStream())
        {
            gzip.CopyTo(output);
            return output.ToArray();
        }
    }
}
