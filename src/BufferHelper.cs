using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Protocol
{
    /// <summary>
    /// Byte and file helpers for the board protocol and the firmware files.
    /// </summary>
    public static class BufferHelper
    {
        private static int timeoutMode;

        /// <summary>Two upper-case hex digits, "0A" for 10.</summary>
        public static string ToHex(byte value)
        {
            return value.ToString("X2");
        }

        /// <summary>The frame checksum: the sum of the first count bytes, modulo 256.</summary>
        public static byte ComputeChecksum(byte[] buf, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += buf[i];
            }
            return (byte)(sum & 255);
        }

        public static void CopyBytes(ref byte[] src, int srcOffset, int count, ref byte[] dst, int dstOffset)
        {
            Array.Copy(src, srcOffset, dst, dstOffset, count);
        }

        public static void FillBytes(ref byte[] buf, int start, int count, byte value)
        {
            for (int i = start; i < start + count; i++)
            {
                buf[i] = value;
            }
        }

        public static bool BlocksEqual(ref byte[] a, int aOffset, int count, ref byte[] b, int bOffset)
        {
            for (int i = 0; i < count; i++)
            {
                if (a[aOffset + i] != b[bOffset + i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The MD5 of the buffer as hex text.</summary>
        public static string HashBytes(ref byte[] buf)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(buf)).Replace("-", "");
            }
        }

        /// <summary>
        /// The bytes that hex text stands for; spaces and dashes between them are passed over.
        /// Reading stops at the first pair that is not hex, so a typing mistake gives fewer bytes.
        /// </summary>
        public static byte[] HexToBytes(string hex)
        {
            string digits = (hex ?? "").Replace(" ", "").Replace("-", "");
            byte[] result = new byte[digits.Length / 2];
            int count = 0;
            while (count < result.Length && byte.TryParse(digits.Substring(count * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out result[count]))
            {
                count++;
            }
            Array.Resize(ref result, count);
            return result;
        }

        /// <summary>
        /// With a count, the first count bytes as hex digits without separators; with -1, the
        /// whole buffer as characters.
        /// </summary>
        public static string ToText(ref byte[] buf, int count)
        {
            if (count < 0)
            {
                return Encoding.GetEncoding(28591).GetString(buf);
            }
            StringBuilder text = new StringBuilder(count * 2);
            for (int i = 0; i < count; i++)
            {
                text.Append(ToHex(buf[i]));
            }
            return text.ToString();
        }

        /// <summary>Moves the item at from to index to; the items between shift by one.</summary>
        public static void MoveItem(ref int[] items, int from, int to)
        {
            int item = items[from];
            if (from < to)
            {
                Array.Copy(items, from + 1, items, from, to - from);
            }
            else
            {
                Array.Copy(items, to, items, to + 1, from - to);
            }
            items[to] = item;
        }

        /// <summary>
        /// Writes length bytes of source, from offset, into a new file target. False when source
        /// is too short or can't be read.
        /// </summary>
        public static bool ExtractRange(string source, string target, long offset, long length)
        {
            try
            {
                byte[] data = new byte[length];
                using (FileStream input = new FileStream(source, FileMode.Open, FileAccess.Read))
                {
                    if (offset < 0 || input.Length < offset + length)
                    {
                        return false;
                    }
                    input.Seek(offset, SeekOrigin.Begin);
                    input.Read(data, 0, data.Length);
                }
                File.WriteAllBytes(target, data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The version of the file named; an empty string when there is none.</summary>
        public static string ReadVersion(string file)
        {
            if (!File.Exists(file))
            {
                return "";
            }
            return FileVersionInfo.GetVersionInfo(file).FileVersion ?? "";
        }

        /// <summary>
        /// Stand-in: on the real board this sets the USB adapter driver's long read timeout before
        /// the read-out, which Mono's SerialPort has no call for; it only keeps the mode given.
        /// </summary>
        public static void Prepare(int mode)
        {
            timeoutMode = mode;
        }
    }
}

namespace NativeLayouts
{
    public static class NativeStructs
    {
        /// <summary>The 14-byte bitmap file header, fields in file order.</summary>
        public struct CompactRecord
        {
            public short Signature;
            public int FileSize;
            public short Reserved1;
            public short Reserved2;
            public int Offset;
        }

        /// <summary>The 40-byte bitmap info header, fields in file order.</summary>
        public struct WideRecord
        {
            public int HeaderSize;
            public int Width;
            public int Height;
            public short Channels;
            public short BitCount;
            public int Offset;
            public int ImageSize;
            public int XPixelsPerMeter;
            public int YPixelsPerMeter;
            public int ColorsUsed;
            public int Reserved;
        }
    }
}
