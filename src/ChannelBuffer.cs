/*
 * Reads values in sequence from a payload that the constructor first decompresses with
 * ZipUtil.ungzip. Each read copies bytes at readIndex and then advances it, so values must be read
 * in the same order and widths they were written.
 */
using System;
using System.IO.Compression;
using System.Net.Sockets;
using UnityEngine;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

public class ChannelBuffer
{
    private int readIndex;
    private byte[] bytedata = new byte[0];
    public ChannelBuffer(byte[] data, int bufferSize)
    {
        bytedata = ZipUtil.ungzip(data, bufferSize);
    }
    public int readToInt()
    {
        byte[] bytes = new byte[4];
        // Array.Copy throws ArgumentException when fewer than four bytes remain. BitConverter uses
        // the machine's byte order, while readToShort goes through ConvertUtil instead.
        Array.Copy(bytedata, readIndex, bytes, 0, 4);
        readIndex = readIndex + 4;
        return BitConverter.ToInt32(bytes, 0);
    }

    public short readToShort()
    {
        byte[] bytes = new byte[2];
        Array.Copy(bytedata, readIndex, bytes, 0, 2);
        readIndex = readIndex + 2;
        return ConvertUtil.covertShort(bytes, true);
    }

    public char readToChar()
    {
        byte[] bytes = new byte[1];
        Array.Copy(bytedata, readIndex, bytes, 0, 1);
        readIndex = readIndex + 1;
        // Convert.ToChar maps the single byte straight to a char code 0–255; for example, 0x41
        // gives 'A'.
        return System.Convert.ToChar(bytes[0]);
    }

    public void readBytes(ref byte[] data)
    {
        Array.Copy(bytedata, readIndex, data, 0, data.Length);
        readIndex = readIndex + data.Length;
    }

    public void skipBytes(int skip)
    {
        // This does no bounds check, so an overrun only surfaces on the next read.
        readIndex = readIndex + skip;
    }
}
