// Stand-in for UnityEngine's ScreenCapture (no renderer: writes a valid blank black PNG of the screen's size, at once).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        /// <summary>A relative file name is taken from the working directory, as the desktop player does.</summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int scale = Math.Max(1, superSize);
            string path = Path.GetFullPath(filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Unity saves the rendered image once the current frame has finished; here the file
            // exists as soon as this call returns.
            File.WriteAllBytes(path, BlankPng(Screen.width * scale, Screen.height * scale));
        }

        #region PNG
        private static readonly uint[] s_crcTable = BuildCrcTable();

        private static uint[] BuildCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        private static uint Crc32(ReadOnlySpan<byte> _data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in _data)
            {
                c = s_crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            }
            return c ^ 0xFFFFFFFFu;
        }

        /// <summary>Length, type, data, then the CRC of type and data; numbers big-endian.</summary>
        private static void WriteChunk(Stream _s, string _type, byte[] _data)
        {
            byte[] chunk = new byte[12 + _data.Length];
            BinaryPrimitives.WriteUInt32BigEndian(chunk, (uint)_data.Length);
            Encoding.ASCII.GetBytes(_type, 0, 4, chunk, 4);
            _data.CopyTo(chunk, 8);
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(8 + _data.Length), Crc32(chunk.AsSpan(4, 4 + _data.Length)));
            _s.Write(chunk);
        }

        /// <summary>8-bit RGB, every row filter 0 and every pixel black.</summary>
        private static byte[] BlankPng(int _width, int _height)
        {
            byte[] header = new byte[13];
            BinaryPrimitives.WriteUInt32BigEndian(header, (uint)_width);
            BinaryPrimitives.WriteUInt32BigEndian(header.AsSpan(4), (uint)_height);
            header[8] = 8; // bit depth
            header[9] = 2; // colour type: RGB

            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + _width * 3];
                for (int y = 0; y < _height; y++)
                {
                    z.Write(row);
                }
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }
        #endregion
    }
}
