using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FileValidation
{
    /// <summary>
    /// Reads the fields of a console flash image. The image is 256 KB, 64 sectors of 4 KB, laid
    /// out as follows (texts are Latin-1, padded with spaces; numbers are little-endian):
    ///   0x00000  header id, 16 bytes of text
    ///   0x00010  variant, 16 bytes of text
    ///   0x00020  version, 16 bytes of text
    ///   0x00030  map address, 4 bytes
    ///   0x00040  stored hash: the MD5 of 0x05000 to 0x3DFFF, 16 bytes
    ///   0x04000  calibration id, 16 bytes of text; 0x04010 its number, 4 bytes
    ///   0x05000 to 0x3DFFF  the code; the map is the sector there that starts with "MAP\0"
    ///   0x3E000  patch area, erased (all 0xFF) when the image holds no patch
    ///   0x3F000  the sector that is always written first; CompareSectors does not mark it, the
    ///            analysis adds it
    /// </summary>
    public static class FileBytesReader
    {
        private const int ImageSize = 262144;
        private const int SectorSize = 4096;
        private const int HashStart = 0x5000;
        private const int PatchArea = 0x3E000;
        private const int FirstWritten = 0x3F000;
        private static readonly byte[] MapTag = { 77, 65, 80, 0 };

        public static string ReadHeaderId(string file, ref string err)
        {
            return ReadText(file, 0x0, ref err);
        }

        public static string ReadVariant(string headerId, string file, ref string err)
        {
            return ReadText(file, 0x10, ref err);
        }

        public static string ReadVersion(string headerId, string variant, string file, ref string err)
        {
            return ReadText(file, 0x20, ref err);
        }

        public static string ReadCalibrationId(string headerId, string variant, string version, string file, ref string err, ref long info)
        {
            byte[] image = ReadImage(file, ref err);
            if (image == null)
            {
                return "";
            }
            info = BitConverter.ToUInt32(image, 0x4010);
            return Text(image, 0x4000);
        }

        /// <summary>True when the hash stored in the image does not match the one computed over it.</summary>
        public static bool IsCorrupted(string headerId, string variant, string file, ref string err)
        {
            byte[] image = ReadImage(file, ref err);
            if (image == null)
            {
                return true;
            }
            byte[] stored = new byte[16];
            Array.Copy(image, 0x40, stored, 0, 16);
            return Convert.ToBase64String(stored) != Convert.ToBase64String(ComputeHash(image));
        }

        private static byte[] ComputeHash(byte[] image)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return md5.ComputeHash(image, HashStart, PatchArea - HashStart);
            }
        }

        /// <summary>True when sector 0x3E000 holds a patch rather than erased bytes.</summary>
        public static bool HasPatchArea(string headerId, string variant, string file, bool hashBad, ref string err)
        {
            byte[] image = ReadImage(file, ref err);
            if (image == null)
            {
                return false;
            }
            for (int i = PatchArea; i < PatchArea + SectorSize; i++)
            {
                if (image[i] != 0xFF)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the map sector; fitted tells whether the map address in the image already points
        /// at it.
        /// </summary>
        public static bool TryFindMap(string file, ref bool fitted, ref uint mapStart)
        {
            string err = "";
            byte[] image = ReadImage(file, ref err);
            if (image == null)
            {
                return false;
            }
            for (int sector = HashStart; sector < PatchArea; sector += SectorSize)
            {
                if (image[sector] == MapTag[0] && image[sector + 1] == MapTag[1] && image[sector + 2] == MapTag[2] && image[sector + 3] == MapTag[3])
                {
                    mapStart = (uint)sector;
                    fitted = BitConverter.ToUInt32(image, 0x30) == mapStart;
                    return true;
                }
            }
            return false;
        }

        public static void WriteMapAddress(string file, uint address)
        {
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Write))
            {
                stream.Seek(0x30, SeekOrigin.Begin);
                stream.Write(BitConverter.GetBytes(address), 0, 4);
            }
        }

        /// <summary>
        /// The addresses of the 4 KB sectors below 0x3F000 whose bytes differ, in address order, and
        /// their count; with patchFirst, the patch area's sector leads when it differs.
        /// </summary>
        public static void CompareSectors(string fileA, string fileB, ref int[] marks, ref int count, bool patchFirst)
        {
            byte[] a = File.ReadAllBytes(fileA);
            byte[] b = File.ReadAllBytes(fileB);
            List<int> differ = new List<int>();
            for (int sector = 0; sector < FirstWritten; sector += SectorSize)
            {
                for (int i = sector; i < sector + SectorSize; i++)
                {
                    if (a[i] != b[i])
                    {
                        differ.Add(sector);
                        break;
                    }
                }
            }
            if (patchFirst && differ.Remove(PatchArea))
            {
                differ.Insert(0, PatchArea);
            }
            marks = differ.ToArray();
            count = marks.Length;
        }

        /// <summary>True when a 256 KB file is not a firmware image: no header id, or a bad hash.</summary>
        public static bool IsInvalid(string file)
        {
            string err = "";
            string headerId = ReadHeaderId(file, ref err);
            return err != "" || headerId.Trim() == "" || IsCorrupted(headerId, "", file, ref err);
        }

        /// <summary>count bytes of the file from offset; bytes past its end, or of a file that can't be read, are 0.</summary>
        public static byte[] GetByteArrayFromFile(string file, long offset, int count)
        {
            byte[] data = new byte[count];
            try
            {
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    stream.Seek(offset, SeekOrigin.Begin);
                    stream.Read(data, 0, count);
                }
            }
            catch (IOException)
            {
            }
            return data;
        }

        private static byte[] ReadImage(string file, ref string err)
        {
            try
            {
                byte[] image = File.ReadAllBytes(file);
                if (image.Length < ImageSize)
                {
                    err = "file too short: " + image.Length + " bytes";
                    return null;
                }
                return image;
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return null;
            }
        }

        private static string ReadText(string file, int offset, ref string err)
        {
            byte[] image = ReadImage(file, ref err);
            return image == null ? "" : Text(image, offset);
        }

        private static string Text(byte[] image, int offset)
        {
            return Encoding.GetEncoding(28591).GetString(image, offset, 16).TrimEnd(' ', '\0');
        }
    }
}
