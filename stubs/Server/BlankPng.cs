// The stand-in for the game's servers: the avatar picture it hands out, a blank (white) PNG image written
// here: signature, IHDR, one IDAT (zlib: header, deflate data, Adler-32) and IEND, each chunk with its CRC-32.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

public static class BlankPng
{
    public static byte[] Create(int width, int height)
    {
        // 8-bit RGB rows, each after filter byte 0 (none)
        int stride = 1 + width * 3;
        byte[] raw = new byte[stride * height];
        for (int y = 0; y < height; y++)
        {
            for (int i = 1; i < stride; i++) raw[y * stride + i] = 0xFF;
        }

        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

        var header = new MemoryStream();
        WriteBigEndian(header, (uint)width);
        WriteBigEndian(header, (uint)height);
        header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);  // bit depth 8, RGB, deflate, no filter method, no interlace
        WriteChunk(png, "IHDR", header.ToArray());
        WriteChunk(png, "IDAT", Zlib(raw));
        WriteChunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static byte[] Zlib(byte[] data)
    {
        var zlib = new MemoryStream();
        zlib.WriteByte(0x78);
        zlib.WriteByte(0x9C);
        using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true))
        {
            deflate.Write(data, 0, data.Length);
        }
        WriteBigEndian(zlib, Adler32(data));
        return zlib.ToArray();
    }

    static void WriteChunk(Stream png, string type, byte[] data)
    {
        byte[] typeBytes = Encoding.ASCII.GetBytes(type);
        WriteBigEndian(png, (uint)data.Length);
        png.Write(typeBytes, 0, 4);
        png.Write(data, 0, data.Length);
        uint crc = Crc32(Crc32(0xFFFFFFFF, typeBytes), data) ^ 0xFFFFFFFF;
        WriteBigEndian(png, crc);
    }

    static void WriteBigEndian(Stream stream, uint value)
    {
        stream.WriteByte((byte)(value >> 24));
        stream.WriteByte((byte)(value >> 16));
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }

    static uint Adler32(byte[] data)
    {
        uint a = 1, b = 0;
        foreach (byte d in data)
        {
            a = (a + d) % 65521;
            b = (b + a) % 65521;
        }
        return (b << 16) | a;
    }

    // CRC-32 (polynomial 0xEDB88320) continued over data; start with 0xFFFFFFFF, finish with ^ 0xFFFFFFFF.
    static uint Crc32(uint crc, byte[] data)
    {
        foreach (byte d in data)
        {
            crc ^= d;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
        }
        return crc;
    }
}
