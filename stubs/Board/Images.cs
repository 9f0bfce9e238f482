// Test images for the board stand-in, made to the layout that FileBytesReader describes: a
// console flash image, and the list file that holds the stored copies.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BoardStandIn
{
    public static class Images
    {
        private const string HeaderId = "\\82414|*";
        private const string Variant = "\\82574|*";
        public const string ListFileName = "85516|*";

        /// <summary>
        /// A sealed 256 KB image. Its code differs from that of other seeds in sector
        /// 0x8000 + seed * 0x1000; patch fills its patch area.
        /// </summary>
        public static byte[] Make(string version, string calibration, int seed, bool patch)
        {
            byte[] image = new byte[Board.ChipSize];
            for (int i = 0; i < image.Length; i++)
            {
                image[i] = i >= 0x3E000 && i < 0x3F000 && !patch ? (byte)0xFF : (byte)(i * 7 + (i >> 12));
            }
            for (int i = 0x8000 + seed * 0x1000; i < 0x9000 + seed * 0x1000; i++)
            {
                image[i] ^= 0x5A;
            }
            Text(image, 0x0, HeaderId);
            Text(image, 0x10, Variant);
            Text(image, 0x20, version);
            BitConverter.GetBytes(0x6000).CopyTo(image, 0x30);
            Text(image, 0x4000, calibration);
            BitConverter.GetBytes(calibration.Length).CopyTo(image, 0x4010);
            Encoding.ASCII.GetBytes("MAP\0").CopyTo(image, 0x6000);
            return Seal(image);
        }

        /// <summary>Stores the hash of the code, 0x05000 to 0x3DFFF, at 0x40.</summary>
        private static byte[] Seal(byte[] image)
        {
            using (MD5 md5 = MD5.Create())
            {
                md5.ComputeHash(image, 0x5000, 0x3E000 - 0x5000).CopyTo(image, 0x40);
            }
            return image;
        }

        /// <summary>A list file: a table of 64-byte entries, then the images from 0x8400.</summary>
        public static byte[] ListFile(params byte[][] images)
        {
            byte[] list = new byte[0x8400 + images.Length * Board.ChipSize];
            for (int i = 0; i < images.Length; i++)
            {
                Array.Copy(images[i], 0, list, i * 64, 48);
                BitConverter.GetBytes(i * Board.ChipSize).CopyTo(list, i * 64 + 48);
                BitConverter.GetBytes(Board.ChipSize).CopyTo(list, i * 64 + 52);
                images[i].CopyTo(list, 0x8400 + i * Board.ChipSize);
            }
            return list;
        }

        /// <summary>
        /// For a try by hand: chip.bin, a console image without patch area, in runFolder; the list
        /// file with its stored copy, and firmware.bin, a newer image to compare with, beside the exe.
        /// </summary>
        public static void MakeDemo(string runFolder, string exeFolder)
        {
            File.WriteAllBytes(Path.Combine(runFolder, "chip.bin"), Make("1.00", "CAL-A", 1, false));
            File.WriteAllBytes(Path.Combine(exeFolder, ListFileName), ListFile(Make("1.00", "CAL-A", 2, true)));
            File.WriteAllBytes(Path.Combine(exeFolder, "firmware.bin"), Make("1.00", "CAL-B", 3, true));
        }

        private static void Text(byte[] image, int offset, string text)
        {
            Encoding.GetEncoding(28591).GetBytes(text.PadRight(16)).CopyTo(image, offset);
        }
    }
}
