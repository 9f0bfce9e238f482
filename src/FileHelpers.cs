using System;
using System.IO;
using System.Text;

namespace FirmwareFiles
{
    public static class FileHelpers
    {
        public struct FirmwareFileInfo
        {
            public string Title;
            public string Description;
            public string Version;
            public string FileName;
        }

        public struct HexSectorEntry
        {
            public string HeaderId;
            public string Variant;
            public string Version;
            public long Offset;
            public long Length;
        }

        /// <summary>
        /// Reads one template info file: lines of key=value with the keys Title, Description,
        /// Version and FileName. False for a file that is missing or has no Title or Version.
        /// </summary>
        public static bool ReadInfo(string path, ref FirmwareFileInfo info)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            FirmwareFileInfo read = new FirmwareFileInfo { Title = "", Description = "", Version = "", FileName = "" };
            foreach (string line in File.ReadAllLines(path))
            {
                int equals = line.IndexOf('=');
                string value = equals < 0 ? "" : line.Substring(equals + 1).Trim();
                switch (equals < 0 ? "" : line.Substring(0, equals).Trim())
                {
                    case "Title": read.Title = value; break;
                    case "Description": read.Description = value; break;
                    case "Version": read.Version = value; break;
                    case "FileName": read.FileName = value; break;
                }
            }
            if (read.Title == "" || read.Version == "")
            {
                return false;
            }
            info = read;
            return true;
        }

        /// <summary>
        /// Reads the table at the start of the list file: records of 64 bytes, each a header id,
        /// variant and version of 16 bytes of text, then the offset and the length of 4 bytes each
        /// (little-endian), then 8 spare bytes. A record whose first byte is 0 or 0xFF ends the
        /// table. The stored images begin at 0x8400, and each Offset counts from there.
        /// </summary>
        public static void LoadEntries(string listFile, ref HexSectorEntry[] entries, ref int count)
        {
            byte[] table = FileValidation.FileBytesReader.GetByteArrayFromFile(listFile, 0, 0x8400);
            Encoding latin1 = Encoding.GetEncoding(28591);
            count = 0;
            entries = new HexSectorEntry[0];
            for (int at = 0; at + 64 <= table.Length && table[at] != 0 && table[at] != 0xFF; at += 64)
            {
                Array.Resize(ref entries, count + 1);
                entries[count].HeaderId = latin1.GetString(table, at, 16);
                entries[count].Variant = latin1.GetString(table, at + 16, 16);
                entries[count].Version = latin1.GetString(table, at + 32, 16);
                entries[count].Offset = BitConverter.ToUInt32(table, at + 48);
                entries[count].Length = BitConverter.ToUInt32(table, at + 52);
                count++;
            }
        }
    }
}
