using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BoardStandIn;
using Microsoft.VisualBasic;
using Xunit;

namespace Lzard_TBX_NET40.Tests
{
    /// <summary>One test a job of the program, each started from its control in the window.</summary>
    public class JobTests
    {
        public static byte[] Pattern(int size, int seed)
        {
            return Enumerable.Range(0, size).Select(i => (byte)(i * 13 + seed + (i >> 10))).ToArray();
        }

        public static byte[] Slice(byte[] data, int start, int count)
        {
            return data.Skip(start).Take(count).ToArray();
        }

        /// <summary>A 16 x 8 bitmap of 1 bit a pixel; row r (top down) holds the bytes r and 0x80 | r.</summary>
        public static byte[] Bitmap()
        {
            MemoryStream file = new MemoryStream();
            BinaryWriter w = new BinaryWriter(file);
            w.Write((short)19778); w.Write(94); w.Write(0); w.Write(62);
            w.Write(40); w.Write(16); w.Write(8); w.Write((short)1); w.Write((short)1);
            w.Write(0); w.Write(32); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            w.Write(0); w.Write(0xFFFFFF);
            for (int r = 7; r >= 0; r--)
            {
                w.Write(new byte[] { (byte)r, (byte)(0x80 | r), 0, 0 });
            }
            return file.ToArray();
        }

        /// <summary>What the display shows of the bitmap at (row, column): a lit pixel where the file has 0.</summary>
        public static void AssertShown(Rig rig, int row, int column)
        {
            string[] lines = File.ReadAllLines(rig.In("display.pbm"));
            for (int r = 0; r < 8; r++)
            {
                byte[] bytes = { (byte)r, (byte)(0x80 | r) };
                for (int c = 0; c < 16; c++)
                {
                    bool lit = (bytes[c / 8] >> (7 - c % 8) & 1) == 0;
                    Assert.Equal(lit ? '1' : '0', lines[2 + row + r][column + c]);
                }
            }
        }

        [Fact]
        public void StartAsksItsQuestionsAndFillsTheWindow()
        {
            using (Rig rig = new Rig())
            {
                Assert.Equal(new[] { "\\15974|*", "\\16700|*", "\\14516|*" }, rig.Messages);
                Assert.Equal(23, rig.Get<ComboBox>("cmbAV_DstLogDrive").Items.Count);
                Assert.Equal("\\15870|*", rig.Get<ComboBox>("cmbEV_DstCFWTemplate").Text);
                Assert.EndsWith("\\14900|*", rig.Form.Text);
            }
        }

        [Fact]
        public void PortMenuChoosesTheBoardsPortAndKeepsIt()
        {
            using (Rig rig = new Rig())
            {
                ToolStripMenuItem menu = rig.Get<ToolStripMenuItem>("PortMenu");
                menu.ShowDropDown();
                ToolStripItem item = menu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == rig.Port);
                menu.HideDropDown();
                rig.Get<ToolStripStatusLabel>("ComPortLabel").Text = "";
                item.PerformClick();
                Assert.Equal(rig.Port, rig.Get<ToolStripStatusLabel>("ComPortLabel").Text);
                rig.Form.Close();
                rig.Form = new Form1();
                rig.Form.Show();
                Assert.Equal(rig.Port, rig.Get<ToolStripStatusLabel>("ComPortLabel").Text);
            }
        }

        [Fact]
        public void QueryShowsTheBoardId()
        {
            using (Rig rig = new Rig())
            {
                rig.Click("Label40");
                Assert.Equal("EF14", rig.Get<Label>("Label1").Text);
                rig.Get<Label>("Label1").Text = "";
                rig.Click("QueryMenuItem");
                Assert.Equal("EF14", rig.Get<Label>("Label1").Text);
            }
        }

        [Fact]
        public void ChipEraseErasesTheWholeFlash()
        {
            using (Rig rig = new Rig(Pattern(Board.FlashSize, 1)))
            {
                rig.Click("btnChipErase");
                Assert.Contains("Chip Erase OK!", rig.Messages);
                Assert.All(rig.Flash, b => Assert.Equal(0xFF, b));
            }
        }

        [Fact]
        public void BlockEraseErasesTwo4KBlocks()
        {
            byte[] flash = Pattern(Board.FlashSize, 2);
            using (Rig rig = new Rig(flash))
            {
                rig.Click("btnBlockErase");
                Assert.StartsWith("\\21692|*", rig.Messages.Last());
                Assert.All(Slice(rig.Flash, 0, 8192), b => Assert.Equal(0xFF, b));
                Assert.Equal(Slice(flash, 8192, 4096), Slice(rig.Flash, 8192, 4096));
            }
        }

        [Fact]
        public void ReadPageChecksThePage()
        {
            using (Rig rig = new Rig(Pattern(Board.FlashSize, 3)))
            {
                rig.Click("btnReadPage");
                Assert.Equal("Read Data OK!", rig.Messages.Last());
            }
        }

        [Fact]
        public void DumpWrites256KOfFlashToAFile()
        {
            byte[] flash = Pattern(Board.FlashSize, 4);
            using (Rig rig = new Rig(flash))
            {
                rig.Click("Button6");
                Assert.StartsWith("\\21050|*", rig.Messages.Last());
                Assert.Equal(Slice(flash, 0, 262144), File.ReadAllBytes(Path.Combine(Rig.ExeFolder, "20958|*")));
            }
        }

        [Fact]
        public void WriteCopiesAFileIntoFlash()
        {
            using (Rig rig = new Rig())
            {
                byte[] file = Pattern(262144, 5);
                File.WriteAllBytes(rig.In("in.bin"), file);
                rig.Click("btnWriteFlash", rig.In("in.bin"));
                Assert.StartsWith("\\21416|*", rig.Messages.Last());
                Assert.Equal(file, Slice(rig.Flash, 0, 262144));
            }
        }

        [Fact]
        public void ClearBlanksTheDisplay()
        {
            using (Rig rig = new Rig())
            {
                File.WriteAllBytes(rig.In("a.bmp"), Bitmap());
                rig.Click("btnShowBmp", rig.In("a.bmp"));
                rig.Click("btnOledClear");
                Assert.DoesNotContain('1', File.ReadAllText(rig.In("display.pbm")).Substring(10));
                Assert.Equal(3, rig.Messages.Count);
            }
        }

        [Fact]
        public void BitmapsShowOnTheDisplay()
        {
            using (Rig rig = new Rig())
            {
                File.WriteAllBytes(rig.In("a.bmp"), Bitmap());
                rig.Click("btnShowBmp", rig.In("a.bmp"));
                AssertShown(rig, 0, 0);
                rig.Click("btnLargeBmp", rig.In("a.bmp"));
                AssertShown(rig, 24, 56);
                rig.Click("btnSmallBmp", rig.In("a.bmp"));
                AssertShown(rig, 16, 48);
            }
        }

        [Fact]
        public void UploadWritesAFirmwareFileToTheBoard()
        {
            using (Rig rig = new Rig())
            {
                // The second counter, under the ids that the start seeds it.
                int uploads = int.Parse(Interaction.GetSetting("\\14380|*", "\\14398|*", "\\14418|*"));
                byte[] image = Images.Make("1.00", "CAL-A", 1, true);
                File.WriteAllBytes(rig.In("fw.bin"), image);
                rig.Click("btnUpload", rig.In("fw.bin"));
                Assert.StartsWith("\\22714|*", rig.Messages.Last());
                Assert.Equal(image, Slice(rig.Flash, 0, 262144));
                Assert.True(rig.Form.Enabled);
                Assert.Equal((uploads + 1).ToString(), Interaction.GetSetting("\\14380|*", "\\14398|*", "\\14418|*"));
            }
        }

        [Fact]
        public void DownloadWritesTheBoardsPagesToAFile()
        {
            byte[] flash = Pattern(Board.FlashSize, 6);
            using (Rig rig = new Rig(flash))
            {
                rig.Click("btnDownload", rig.In("out.bin"), "OK");
                Assert.StartsWith("\\23056|*", rig.Messages.Last());
                Assert.Equal(Slice(flash, 0, 262144), File.ReadAllBytes(rig.In("out.bin")));
            }
        }

        /// <summary>An image of two files: "one" of 1500 bytes, then "two" of 700 bytes aligned to 1 KB.</summary>
        public static byte[] SplitImage()
        {
            byte[] image = new byte[1024 + 3 * 1024];
            image[0] = 2;
            image[1] = 3;
            Encoding.ASCII.GetBytes("one").CopyTo(image, 16);
            BitConverter.GetBytes(1500).CopyTo(image, 16 + 24);
            Encoding.ASCII.GetBytes("two").CopyTo(image, 48);
            BitConverter.GetBytes(700).CopyTo(image, 48 + 24);
            image[48 + 28] = 1;
            Pattern(3072, 7).CopyTo(image, 1024);
            return image;
        }

        [Fact]
        public void ExtractReadsTheBoardsImageAndSplitsIt()
        {
            byte[] flash = Pattern(Board.FlashSize, 8);
            SplitImage().CopyTo(flash, 0);
            using (Rig rig = new Rig(flash))
            {
                rig.Click("btnExtract", rig.In("image.bin"), "OK");
                Assert.StartsWith("\\24170|*", rig.Messages.Last());
                Assert.Equal(SplitImage(), File.ReadAllBytes(rig.In("image.bin")));
                Assert.Equal(Slice(SplitImage(), 1024, 1500), File.ReadAllBytes(rig.In("one")));
                Assert.Equal(Slice(SplitImage(), 3072, 700), File.ReadAllBytes(rig.In("two")));
                Assert.Equal(Slice(SplitImage(), 1024, 3072), File.ReadAllBytes(rig.In("image.bin_recovered.bin")));
            }
        }

        [Fact]
        public void SplitImageFileWritesItsFilesAndTheRecoveredFirmware()
        {
            using (Rig rig = new Rig())
            {
                File.WriteAllBytes(rig.In("image.bin"), SplitImage());
                rig.Click("Button20", rig.In("image.bin"));
                Assert.StartsWith("Recovered firmware * " + rig.In("image") + "_recovered.bin * OK", rig.Messages.Last());
                Assert.Equal(Slice(SplitImage(), 1024, 1500), File.ReadAllBytes(rig.In("one")));
                Assert.Equal(Slice(SplitImage(), 3072, 700), File.ReadAllBytes(rig.In("two")));
                Assert.Equal(Slice(SplitImage(), 1024, 3072), File.ReadAllBytes(rig.In("image_recovered.bin")));
            }
        }

        [Fact]
        public void BackupReadsTheChipAndSendsTheStoredCopysSectors()
        {
            byte[] chip = Images.Make("1.00", "CAL-A", 1, false);
            using (Rig rig = new Rig(null, chip))
            {
                rig.WriteBesideExe(Images.ListFileName, Images.ListFile(Images.Make("1.00", "CAL-A", 2, true)));
                rig.Get<CheckBox>("chkTurbo").Checked = true;
                rig.Click("BtnHitRead", rig.In("backup.bin"), "OK", "Yes");
                Assert.Equal(chip, File.ReadAllBytes(rig.In("backup.bin")));
                Assert.Equal("\\90738|*", rig.Messages.Last());
                Assert.Equal("High Speed USB", rig.Get<ToolStripStatusLabel>("lblSpeedMode").Text);
                Assert.Equal(new[] { "3F000", "34|*0", "*9000", "*A000", "3E000" }, rig.Get<ListBox>("lstSectors").Items.Cast<string>());
                Assert.Equal("Sectors sent", rig.Get<ToolStripStatusLabel>("lblAction").Text);
            }
        }

        [Fact]
        public void AnalysisWithAChosenFileListsAndSendsTheSectorsThatDiffer()
        {
            byte[] file = Images.Make("1.00", "CAL-B", 3, true);
            using (Rig rig = new Rig(null, Images.Make("1.00", "CAL-A", 1, true)))
            {
                File.WriteAllBytes(rig.In("new.bin"), file);
                rig.Click("LoadHitCFW", rig.In("new.bin"));
                rig.Click("Button19", "No");
                Assert.Equal("\\87592|*", rig.Messages.Last());
                Assert.Equal(new[] { "3F000", "34|*0", "*4000", "*9000", "*B000" }, rig.Get<ListBox>("lstSectors").Items.Cast<string>());
                rig.Click("Button14", "Yes");
                Assert.Equal(file, rig.Chip);
            }
        }

        [Fact]
        public void FlashWritesTheSectorsSentFromTheStoredCopy()
        {
            byte[] stored = Images.Make("1.00", "CAL-A", 2, true);
            using (Rig rig = new Rig(null, Images.Make("1.00", "CAL-A", 1, true)))
            {
                rig.WriteBesideExe(Images.ListFileName, Images.ListFile(Images.Make("0.90", "CAL-A", 4, true), stored));
                rig.Get<RadioButton>("RadioButton1").Checked = true;
                Assert.False(rig.Get<Button>("LoadHitCFW").Enabled);
                rig.Get<CheckBox>("chkTurbo").Checked = true;
                rig.Click("Button19");
                Assert.Equal(4, rig.Get<ListBox>("lstSectors").Items.Count);
                rig.Click("Button14", "Yes");
                Assert.Equal(stored, rig.Chip);
                Assert.Empty(rig.Get<ListBox>("lstSectors").Items);
            }
        }

        public static byte[] RecordFlash()
        {
            byte[] flash = Enumerable.Repeat((byte)0xFF, Board.FlashSize).ToArray();
            int at = 0xC0000 + 3 * 8192;
            Pattern(2048, 11).CopyTo(flash, at);
            flash[at] = 0;
            flash[at + 2] = 7;
            return flash;
        }

        [Fact]
        public void SectorRecordsAreReadShownSavedAndErased()
        {
            byte[] flash = RecordFlash();
            int at = 0xC0000 + 3 * 8192;
            using (Rig rig = new Rig(flash))
            {
                rig.Get<TextBox>("sett_tbxjobspath").Text = rig.Folder;
                rig.Click("Button21");
                TreeView tree = rig.Get<TreeView>("TreeView1");
                Assert.Equal(16, tree.Nodes.Count);
                rig.Get<TabControl>("TabControl1").SelectedTab = rig.Get<TabPage>("tabRecords");
                tree.SelectedNode = tree.Nodes[3];
                Assert.Equal(BitConverter.ToString(Slice(flash, at + 35, 16)).Replace("-", ""), rig.Get<TextBox>("mstxb_key").Text);
                Assert.Equal("In use", rig.Get<Label>("mslbl_status").Text);
                Assert.Equal("7", rig.Get<Label>("mslbl_logdrive").Text);
                byte[] name = new byte[13];
                Array.Copy(flash, at + 3, name, 0, 12);
                Assert.Equal(BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(name)).Replace("-", ""), rig.Get<Label>("mslbl_jobname").Text);
                rig.Click("btn_mssave");
                byte[] saved = File.ReadAllBytes(rig.In("record3.bin"));
                Assert.Equal(1088, saved.Length);
                Assert.Equal(Slice(flash, at + 512, 512), Slice(saved, 208, 512));
                Assert.Equal(Slice(flash, at + 1024, 320), Slice(saved, 720, 320));
                rig.Click("btn_mserase");
                Assert.Equal("Record 3 erased", rig.Messages.Last());
                Assert.All(Slice(rig.Flash, at, 8192), b => Assert.Equal(0xFF, b));
            }
        }

        public static byte[] LogFlash()
        {
            byte[] flash = Pattern(Board.FlashSize, 12);
            Enumerable.Range(1, 16).Select(i => (byte)i).ToArray().CopyTo(flash, Board.KeyAddress);
            return flash;
        }

        public const string Key = "0102030405060708090A0B0C0D0E0F10";

        [Fact]
        public void LogsAreSavedToFiles()
        {
            byte[] flash = LogFlash();
            using (Rig rig = new Rig(flash))
            {
                rig.Get<TextBox>("txbEV_SrcKey").Text = Key;
                rig.Click("Button23", rig.In("boot.bin"), "OK");
                Assert.Equal(Slice(flash, Board.LogAddress, 1008), File.ReadAllBytes(rig.In("boot.bin")));
                rig.Click("Button24", rig.In("sens.bin"), "OK");
                Assert.Equal(Slice(flash, Board.LogAddress + 1024, 1008), File.ReadAllBytes(rig.In("sens.bin")));
            }
        }

        [Fact]
        public void LogsAreComparedWithTheBoardsOrWithEachOther()
        {
            byte[] flash = LogFlash();
            using (Rig rig = new Rig(flash))
            {
                byte[] log = Slice(flash, Board.LogAddress, 1008);
                File.WriteAllBytes(rig.In("a.bin"), log);
                rig.Get<TextBox>("txbEV_SrcKey").Text = Key;
                rig.Click("btnCompareLog35", rig.In("a.bin"));
                string[] lines = rig.Get<TextBox>("txbCompareLog").Lines;
                Assert.Equal(62, lines.Count(l => l.EndsWith(" Same")));
                Assert.Equal(BitConverter.ToString(Slice(log, 16, 16)).Replace("-", "") + " : " + BitConverter.ToString(Slice(log, 16, 16)).Replace("-", "") + " Same", lines[1].Substring(67));
                log[100] ^= 1;
                File.WriteAllBytes(rig.In("b.bin"), log);
                rig.Click("btnCompareLogFiles", rig.In("a.bin"), rig.In("b.bin"));
                lines = rig.Get<TextBox>("txbCompareLog").Lines;
                Assert.EndsWith(" Diff", lines[6]);
                Assert.Equal(61, lines.Count(l => l.EndsWith(" Same")));
            }
        }

        [Fact]
        public void BuzzerTestSendsPeriodAndTime()
        {
            using (Rig rig = new Rig())
            {
                StringWriter output = new StringWriter();
                TextWriter console = Console.Out;
                Console.SetOut(output);
                try
                {
                    rig.Get<TextBox>("txbPeriod").Text = "1A";
                    rig.Get<TextBox>("txbTime").Text = "5";
                    rig.Click("Button26");
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains("buzzer: period 0x1A, time 5", output.ToString());
                Assert.Equal(3, rig.Messages.Count);
            }
        }

        [Fact]
        public void BuzzMonitorStartsSoundsAndStops()
        {
            using (Rig rig = new Rig())
            {
                // Mono's SerialPort has no ReceivedBytesThreshold: StartMonitor stops there.
                Exception e = Assert.ThrowsAny<Exception>(() => rig.Click("Button27"));
                Assert.IsType<NotImplementedException>(e.InnerException);
                Assert.True(rig.Get<bool>("MonitorActive"));
                rig.Call("PlayAlarmSound", null, EventArgs.Empty);
                rig.Click("Button28");
                Assert.False(rig.Get<bool>("MonitorActive"));
                Assert.False(rig.Get<Timer>("Timer1").Enabled);
            }
        }

        [Fact]
        public void LastOperationResultShowsTheBoardsRefusal()
        {
            using (Rig rig = new Rig(LogFlash()))
            {
                rig.Get<TextBox>("txbEV_SrcKey").Text = "FF";
                rig.Click("Button23");
                Assert.Equal("It's fail to receive any vaild response", rig.Messages.Last());
                rig.Click("btnLastResult");
                Assert.Equal("Last operation result: 0x15", rig.Messages.Last());
            }
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int mkdir(string path, uint mode);

        [Fact]
        public void LogFoldersAreListed()
        {
            using (Rig rig = new Rig())
            {
                foreach (string folder in new[] { "one", "two" })
                {
                    byte[] log = new byte[258064];
                    Encoding.ASCII.GetBytes(folder == "one" ? "IMGSTS0123456789" : "OTHER           ").CopyTo(log, 258048);
                    // Under MONO_IOMAP, Dir and FileStream take C:\LogArea\ as the folder C:/LogArea here,
                    // but VB's GetAttr looks for the name as it is written (made past MONO_IOMAP).
                    mkdir(rig.In("C:\\LogArea\\" + folder), 0x1FF);
                    Directory.CreateDirectory(rig.In("C:/LogArea/" + folder));
                    File.WriteAllBytes(rig.In("C:/LogArea/" + folder + "/log.bin"), log);
                }
                rig.Click("Button25");
                string text = rig.Get<TextBox>("TxbUARTLog").Text;
                Assert.Contains("C:\\LogArea\\one\\log.bin", text);
                Assert.Contains("IMGSTS0123456789 <<", text);
                Assert.Contains("C:\\LogArea\\two\\log.bin", text);
                Assert.Equal(text, File.ReadAllText(rig.In("C:/LogArea/AllLog.dat")));
            }
        }

        [Fact]
        public void SettingsAreKeptAcrossARestart()
        {
            using (Rig rig = new Rig())
            {
                rig.Get<CheckBox>("chkTurbo").Checked = true;
                rig.Get<RadioButton>("sett_rb_usbpowins").Checked = true;
                rig.Click("Button22", rig.Folder);
                Assert.Equal(rig.Folder, rig.Get<TextBox>("sett_tbxjobspath").Text);
                rig.Restart();
                Assert.True(rig.Get<CheckBox>("chkTurbo").Checked);
                Assert.True(rig.Get<RadioButton>("sett_rb_usbpowins").Checked);
                Assert.Equal(rig.Folder, rig.Get<TextBox>("sett_tbxjobspath").Text);
            }
        }
    }
}
