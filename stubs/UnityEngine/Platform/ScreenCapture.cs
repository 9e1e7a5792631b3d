// Stand-in for UnityEngine's ScreenCapture (no renderer: writes a valid blank black PNG of the screen's size, at once).
using System;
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
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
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

        private static uint Crc32(byte[] _data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in _data)
            {
                c = s_crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            }
            return c ^ 0xFFFFFFFFu;
        }

        private static void WriteUInt(Stream _s, uint _v)
        {
            _s.WriteByte((byte)(_v >> 24));
            _s.WriteByte((byte)(_v >> 16));
            _s.WriteByte((byte)(_v >> 8));
            _s.WriteByte((byte)_v);
        }

        private static void WriteChunk(Stream _s, string _type, byte[] _data)
        {
            byte[] typed = new byte[4 + _data.Length];
            Encoding.ASCII.GetBytes(_type).CopyTo(typed, 0);
            _data.CopyTo(typed, 4);
            WriteUInt(_s, (uint)_data.Length);
            _s.Write(typed);
            WriteUInt(_s, Crc32(typed));
        }

        /// <summary>8-bit RGB, every row filter 0 and every pixel black.</summary>
        internal static byte[] BlankPng(int _width, int _height)
        {
            var header = new MemoryStream();
            WriteUInt(header, (uint)_width);
            WriteUInt(header, (uint)_height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 });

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
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }
        #endregion
    }
}
