using System;
using System.IO;
using System.Linq;
using System.Text;
using BoardStandIn;
using FileValidation;
using FirmwareFiles;
using Protocol;
using Xunit;

namespace Lzard_TBX_NET40.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void FrameChecksumIsTheByteSumModulo256()
        {
            // SPIF_READPAGE's parameter block for address 256, size 512.
            Assert.Equal(3, BufferHelper.ComputeChecksum(new byte[] { 0, 1, 0, 0, 0, 2, 99 }, 6));
            Assert.Equal(0x01, BufferHelper.ComputeChecksum(new byte[] { 0xFF, 0x02 }, 2));
        }

        [Fact]
        public void MoveItemShiftsTheItemsBetween()
        {
            int[] items = { 0x0, 0x9000, 0x3E000, 0x3F000 };
            BufferHelper.MoveItem(ref items, 3, 0);
            Assert.Equal(new[] { 0x3F000, 0x0, 0x9000, 0x3E000 }, items);
            BufferHelper.MoveItem(ref items, 0, 3);
            Assert.Equal(new[] { 0x0, 0x9000, 0x3E000, 0x3F000 }, items);
        }

        [Fact]
        public void ExtractRangeRefusesARangePastTheEnd()
        {
            string source = Path.GetTempFileName(), target = source + ".out";
            File.WriteAllBytes(source, JobTests.Pattern(100, 1));
            Assert.True(BufferHelper.ExtractRange(source, target, 10, 90));
            Assert.Equal(JobTests.Slice(JobTests.Pattern(100, 1), 10, 90), File.ReadAllBytes(target));
            File.Delete(target);
            Assert.False(BufferHelper.ExtractRange(source, target, 10, 91));
            Assert.False(File.Exists(target));
            Assert.False(BufferHelper.ExtractRange(source + ".missing", target, 0, 1));
            File.Delete(source);
        }

        [Fact]
        public void ToTextGivesHexDigitsOrTheCharacters()
        {
            byte[] buf = Encoding.ASCII.GetBytes("IMGSTS\n");
            Assert.Equal("494D47", BufferHelper.ToText(ref buf, 3));
            Assert.Equal("IMGSTS\n", BufferHelper.ToText(ref buf, -1));
        }

        [Fact]
        public void HexToBytesStopsAtAMistake()
        {
            Assert.Equal(new byte[] { 0x01, 0xAB }, BufferHelper.HexToBytes("01 ab"));
            Assert.Equal(new byte[] { 0x01 }, BufferHelper.HexToBytes("01zz02"));
        }

        [Fact]
        public void ConvertBmpTurnsRowsIntoColumnBytes()
        {
            using (Rig rig = new Rig())
            {
                File.WriteAllBytes(rig.In("a.bmp"), JobTests.Bitmap());
                object[] args = { new byte[1], (byte)0, (byte)0, 0, rig.In("a.bmp"), true };
                Assert.True((bool)rig.Call("convertBMP", args));
                byte[] expected = new byte[16];
                for (int c = 0; c < 16; c++)
                {
                    for (int r = 0; r < 8; r++)
                    {
                        int fileByte = c < 8 ? r : 0x80 | r;
                        expected[c] |= (byte)((fileByte >> (7 - c % 8) & 1) == 0 ? 1 << r : 0);
                    }
                }
                Assert.Equal(expected, (byte[])args[0]);
                Assert.Equal(new object[] { (byte)8, (byte)16, 16 }, args.Skip(1).Take(3));
                File.WriteAllText(rig.In("b.bmp"), new string('x', 100));
                args[4] = rig.In("b.bmp");
                Assert.False((bool)rig.Call("convertBMP", args));
                Assert.Equal("\\17972|*", rig.Messages.Last());
            }
        }

        private static string Write(byte[] data)
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, data);
            return file;
        }

        [Fact]
        public void ReadersGiveTheFieldsOfAGoodImage()
        {
            string file = Write(Images.Make("1.00", "CAL-A", 1, true));
            string err = "";
            long info = 0;
            bool fitted = false;
            uint mapStart = 0;
            Assert.Equal("\\82414|*", FileBytesReader.ReadHeaderId(file, ref err));
            Assert.Equal("\\82574|*", FileBytesReader.ReadVariant("", file, ref err));
            Assert.Equal("1.00", FileBytesReader.ReadVersion("", "", file, ref err));
            Assert.Equal("CAL-A", FileBytesReader.ReadCalibrationId("", "", "", file, ref err, ref info));
            Assert.Equal(5, info);
            Assert.False(FileBytesReader.IsCorrupted("", "", file, ref err));
            Assert.True(FileBytesReader.HasPatchArea("", "", file, false, ref err));
            Assert.False(FileBytesReader.IsInvalid(file));
            Assert.True(FileBytesReader.TryFindMap(file, ref fitted, ref mapStart));
            Assert.Equal((0x6000u, true), (mapStart, fitted));
            FileBytesReader.WriteMapAddress(file, 0);
            Assert.True(FileBytesReader.TryFindMap(file, ref fitted, ref mapStart));
            Assert.False(fitted);
            Assert.Equal("", err);
            File.Delete(file);
        }

        [Fact]
        public void ReadersFindABrokenHashNoPatchAreaAndAShortFile()
        {
            byte[] image = Images.Make("1.00", "CAL-A", 1, false);
            string err = "";
            string noPatch = Write(image);
            Assert.False(FileBytesReader.HasPatchArea("", "", noPatch, false, ref err));
            image[0x20000] ^= 1;
            string broken = Write(image);
            Assert.True(FileBytesReader.IsCorrupted("", "", broken, ref err));
            Assert.True(FileBytesReader.IsInvalid(broken));
            Assert.Equal("", err);
            string shortFile = Write(new byte[1000]);
            Assert.Equal("", FileBytesReader.ReadHeaderId(shortFile, ref err));
            Assert.NotEqual("", err);
            Assert.True(FileBytesReader.IsInvalid(Write(new byte[Board.ChipSize])));
        }

        [Fact]
        public void CompareSectorsListsTheSectorsThatDiffer()
        {
            string a = Write(Images.Make("1.00", "CAL-A", 1, false));
            byte[] image = Images.Make("1.00", "CAL-B", 3, true);
            image[0x3F000] ^= 1; // the analysis adds 0x3F000 itself
            string b = Write(image);
            int[] marks = null;
            int count = 0;
            FileBytesReader.CompareSectors(a, b, ref marks, ref count, false);
            Assert.Equal(new[] { 0x0, 0x4000, 0x9000, 0xB000, 0x3E000 }, marks.Take(count));
            FileBytesReader.CompareSectors(a, b, ref marks, ref count, true);
            Assert.Equal(new[] { 0x3E000, 0x0, 0x4000, 0x9000, 0xB000 }, marks.Take(count));
        }

        [Fact]
        public void LoadEntriesReadsTheListFilesTable()
        {
            string list = Write(Images.ListFile(Images.Make("0.90", "CAL-A", 1, true), Images.Make("1.00", "CAL-A", 2, true)));
            FileHelpers.HexSectorEntry[] entries = null;
            int count = 0;
            FileHelpers.LoadEntries(list, ref entries, ref count);
            Assert.Equal(2, count);
            Assert.Equal("\\82414|*", entries[1].HeaderId.Trim());
            Assert.Equal("1.00", entries[1].Version.Trim());
            Assert.Equal((262144L, 262144L), (entries[1].Offset, entries[1].Length));
        }

        [Fact]
        public void ReadInfoReadsATemplateAndRefusesOthers()
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "Title=Lang pack", "Description=d", "Version=1.07", "FileName=lang.bin" });
            FileHelpers.FirmwareFileInfo info = default(FileHelpers.FirmwareFileInfo);
            Assert.True(FileHelpers.ReadInfo(file, ref info));
            Assert.Equal(("Lang pack", "1.07", "lang.bin"), (info.Title, info.Version, info.FileName));
            File.WriteAllText(file, "not a template");
            Assert.False(FileHelpers.ReadInfo(file, ref info));
            Assert.False(FileHelpers.ReadInfo(file + ".missing", ref info));
        }

        [Fact]
        public void UploadRefusesAFileThatIsNotAnImage()
        {
            using (Rig rig = new Rig())
            {
                File.WriteAllBytes(rig.In("zero.bin"), new byte[262144]);
                rig.Click("btnUpload", rig.In("zero.bin"));
                Assert.Equal("\\22026|*", rig.Messages.Last());
                Assert.All(rig.Flash, b => Assert.Equal(0xFF, b));
            }
        }

        [Fact]
        public void AnalysisRefusesAChosenFileWithABrokenHash()
        {
            using (Rig rig = new Rig())
            {
                byte[] image = Images.Make("1.00", "CAL-A", 1, true);
                image[0x20000] ^= 1;
                File.WriteAllBytes(rig.In("broken.bin"), image);
                rig.Get<System.Windows.Forms.TextBox>("txbFile2Flash").Text = rig.In("broken.bin");
                rig.Click("Button19");
                Assert.Equal("\\82736|*", rig.Messages.Last());
            }
        }

        [Fact]
        public void FlashRefusesWhenNoSectorsWereSent()
        {
            using (Rig rig = new Rig())
            {
                rig.Click("Button14");
                Assert.StartsWith("Please Flash or make a backup first", rig.Messages.Last());
            }
        }

        [Fact]
        public void LoadLicenseFailsOnAnImageThatCannotBeRead()
        {
            using (Rig rig = new Rig())
            {
                Assert.False((bool)rig.Call("LoadLicense", rig.In("missing.bin"), rig.In("x")));
                Assert.False(File.Exists(rig.In("x_recovered.bin")));
            }
        }
    }
}
