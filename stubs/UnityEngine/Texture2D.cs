// Stand-in for Unity's Texture2D: a texture that holds real pixels (Color[], row 0 at the bottom as in Unity,
// 8 bits per channel), with LoadImage decoding PNG files (8-bit gray, RGB, palette, gray+alpha, RGBA; not
// interlaced) and EncodeToPNG writing a real RGBA PNG. Plus the enums TextureFormat, FilterMode and
// TextureWrapMode.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum FilterMode
    {
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public class Texture2D : Texture
    {
        int mWidth;
        int mHeight;
        Color[] mPixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture2D: width and height must not be negative");
            mWidth = width;
            mHeight = height;
            mPixels = new Color[width * height];
        }

        public override int width { get { return mWidth; } }
        public override int height { get { return mHeight; } }

        public bool Resize(int width, int height)
        {
            mWidth = width;
            mHeight = height;
            mPixels = new Color[width * height];
            return true;
        }

        // Out of range coordinates in SetPixel are clamped or repeated according to wrapMode, as in Unity.
        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                v %= size;
                return v < 0 ? v + size : v;
            }
            return v < 0 ? 0 : (v >= size ? size - 1 : v);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (mWidth == 0 || mHeight == 0) return;
            mPixels[Wrap(y, mHeight) * mWidth + Wrap(x, mWidth)] = Store(color);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(mPixels, (y + row) * mWidth + x, result, row * blockWidth, blockWidth);
            }
            return result;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, mWidth, mHeight, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("SetPixels: array size mismatch");
            }
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    mPixels[(y + row) * mWidth + x + col] = Store(colors[row * blockWidth + col]);
                }
            }
        }

        void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > mWidth || y + blockHeight > mHeight)
            {
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + ", " + y + ", " + blockWidth + ", "
                    + blockHeight + ") in a " + mWidth + "x" + mHeight + " texture");
            }
        }

        // What the texture's formats hold: 8 bits per channel.
        static Color Store(Color c) { return (Color32)c; }

        // Pixels are always readable here; uploading to a GPU has nothing to do.
        public void Apply() { }

        // Replaces the texture's size and pixels with the PNG image's; false (texture unchanged) when the data is
        // not a PNG this decoder handles.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            Color32[] topDown = Png.Decode(data, out w, out h);
            if (topDown == null) return false;

            mWidth = w;
            mHeight = h;
            mPixels = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    mPixels[y * w + x] = Store(topDown[(h - 1 - y) * w + x]);
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            Color32[] topDown = new Color32[mWidth * mHeight];
            for (int y = 0; y < mHeight; y++)
            {
                for (int x = 0; x < mWidth; x++)
                {
                    topDown[(mHeight - 1 - y) * mWidth + x] = mPixels[y * mWidth + x];
                }
            }
            return Png.Encode(topDown, mWidth, mHeight);
        }
    }

    // A small PNG codec: zlib streams are a 2-byte header, raw deflate data and an Adler-32 checksum;
    // chunks are length, type, data and a CRC-32.
    static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static byte[] Encode(Color32[] topDown, int width, int height)
        {
            // Raw scanlines: filter byte 0 then RGBA.
            byte[] raw = new byte[height * (1 + width * 4)];
            int p = 0;
            for (int y = 0; y < height; y++)
            {
                raw[p++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = topDown[y * width + x];
                    raw[p++] = c.r; raw[p++] = c.g; raw[p++] = c.b; raw[p++] = c.a;
                }
            }

            var output = new MemoryStream();
            output.Write(Signature, 0, Signature.Length);

            byte[] ihdr = new byte[13];
            PutInt(ihdr, 0, width);
            PutInt(ihdr, 4, height);
            ihdr[8] = 8;   // bit depth
            ihdr[9] = 6;   // RGBA
            ihdr[10] = 0;  // deflate
            ihdr[11] = 0;  // adaptive filtering
            ihdr[12] = 0;  // not interlaced
            WriteChunk(output, "IHDR", ihdr);
            WriteChunk(output, "IDAT", ZlibCompress(raw));
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        // Returns the pixels top row first, or null when the data is not a PNG this handles.
        public static Color32[] Decode(byte[] data, out int width, out int height)
        {
            width = height = 0;
            try
            {
                return DecodeOrThrow(data, out width, out height);
            }
            catch (Exception)
            {
                width = height = 0;
                return null;
            }
        }

        static Color32[] DecodeOrThrow(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < Signature.Length + 12) return null;
            for (int i = 0; i < Signature.Length; i++) if (data[i] != Signature[i]) return null;

            int bitDepth = 0, colorType = -1, interlace = 0;
            byte[] palette = null, transparency = null;
            var idat = new MemoryStream();

            int pos = Signature.Length;
            while (pos + 12 <= data.Length)
            {
                int length = GetInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (length < 0 || start + length + 4 > data.Length) return null;
                if (Crc32(data, pos + 4, length + 4) != (uint)GetInt(data, start + length)) return null;

                switch (type)
                {
                    case "IHDR":
                        width = GetInt(data, start);
                        height = GetInt(data, start + 4);
                        bitDepth = data[start + 8];
                        colorType = data[start + 9];
                        interlace = data[start + 12];
                        break;
                    case "PLTE":
                        palette = new byte[length];
                        Array.Copy(data, start, palette, 0, length);
                        break;
                    case "tRNS":
                        transparency = new byte[length];
                        Array.Copy(data, start, transparency, 0, length);
                        break;
                    case "IDAT":
                        idat.Write(data, start, length);
                        break;
                }
                pos = start + length + 4;
                if (type == "IEND") break;
            }

            if (width <= 0 || height <= 0 || interlace != 0 || bitDepth != 8) return null;
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; if (palette == null) return null; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return null;
            }

            int bytesPerPixel = channels;
            int stride = width * channels;
            byte[] raw = ZlibDecompress(idat.ToArray(), height * (stride + 1));
            if (raw == null) return null;

            // Undo the per-row filters in place.
            byte[] prev = new byte[stride];
            byte[] line = new byte[stride];
            var pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int rowStart = y * (stride + 1);
                int filter = raw[rowStart];
                Array.Copy(raw, rowStart + 1, line, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= bytesPerPixel ? line[i - bytesPerPixel] : 0;
                    int up = prev[i];
                    int upLeft = i >= bytesPerPixel ? prev[i - bytesPerPixel] : 0;
                    int value = line[i];
                    switch (filter)
                    {
                        case 0: break;
                        case 1: value += left; break;
                        case 2: value += up; break;
                        case 3: value += (left + up) / 2; break;
                        case 4: value += Paeth(left, up, upLeft); break;
                        default: return null;
                    }
                    line[i] = (byte)value;
                }

                for (int x = 0; x < width; x++)
                {
                    pixels[y * width + x] = ReadPixel(line, x, colorType, palette, transparency);
                }
                byte[] swap = prev; prev = line; line = swap;
            }
            return pixels;
        }

        // Pixel x of an unfiltered 8-bit row; tRNS gives gray and RGB a transparent colour (16-bit samples in the
        // chunk) and palette entries their alpha.
        static Color32 ReadPixel(byte[] line, int x, int colorType, byte[] palette, byte[] trns)
        {
            switch (colorType)
            {
                case 0:
                {
                    byte gray = line[x];
                    byte alpha = (trns != null && trns.Length >= 2 && gray == ((trns[0] << 8) | trns[1])) ? (byte)0 : (byte)255;
                    return new Color32(gray, gray, gray, alpha);
                }
                case 2:
                {
                    byte r = line[x * 3], g = line[x * 3 + 1], b = line[x * 3 + 2];
                    bool keyed = trns != null && trns.Length >= 6
                        && r == ((trns[0] << 8) | trns[1]) && g == ((trns[2] << 8) | trns[3]) && b == ((trns[4] << 8) | trns[5]);
                    return new Color32(r, g, b, keyed ? (byte)0 : (byte)255);
                }
                case 3:
                {
                    int index = line[x];
                    if (index * 3 + 2 >= palette.Length) return new Color32(0, 0, 0, 255);
                    byte alpha = (trns != null && index < trns.Length) ? trns[index] : (byte)255;
                    return new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alpha);
                }
                case 4:
                    return new Color32(line[x * 2], line[x * 2], line[x * 2], line[x * 2 + 1]);
                default:
                    return new Color32(line[x * 4], line[x * 4 + 1], line[x * 4 + 2], line[x * 4 + 3]);
            }
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc) return a;
            return pb <= pc ? b : c;
        }

        static byte[] ZlibCompress(byte[] raw)
        {
            var output = new MemoryStream();
            output.WriteByte(0x78);  // deflate, 32K window
            output.WriteByte(0x9C);  // default compression; (0x78 << 8 | 0x9C) % 31 == 0
            using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(raw, 0, raw.Length);
            }
            uint adler = Adler32(raw);
            output.WriteByte((byte)(adler >> 24));
            output.WriteByte((byte)(adler >> 16));
            output.WriteByte((byte)(adler >> 8));
            output.WriteByte((byte)adler);
            return output.ToArray();
        }

        static byte[] ZlibDecompress(byte[] zlib, int expectedLength)
        {
            if (zlib.Length < 6 || (zlib[0] & 0x0F) != 8 || ((zlib[0] << 8) | zlib[1]) % 31 != 0) return null;
            if ((zlib[1] & 0x20) != 0) return null;  // preset dictionary: not used by PNG

            byte[] result = new byte[expectedLength];
            using (var input = new MemoryStream(zlib, 2, zlib.Length - 2))
            using (var inflate = new DeflateStream(input, CompressionMode.Decompress))
            {
                int total = 0;
                while (total < expectedLength)
                {
                    int n = inflate.Read(result, total, expectedLength - total);
                    if (n <= 0) break;
                    total += n;
                }
                if (total < expectedLength) return null;
            }
            return result;
        }

        static void WriteChunk(Stream output, string type, byte[] data)
        {
            byte[] header = new byte[8];
            PutInt(header, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, header, 4);
            output.Write(header, 0, 8);
            output.Write(data, 0, data.Length);

            byte[] typeAndData = new byte[4 + data.Length];
            Array.Copy(header, 4, typeAndData, 0, 4);
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            byte[] crc = new byte[4];
            PutInt(crc, 0, (int)Crc32(typeAndData, 0, typeAndData.Length));
            output.Write(crc, 0, 4);
        }

        static void PutInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static int GetInt(byte[] buffer, int offset)
        {
            return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
        }

        static uint[] crcTable;

        static uint Crc32(byte[] data, int offset, int count)
        {
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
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
    }
}
