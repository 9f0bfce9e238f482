using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System.Drawing;
using System.IO.Ports;
using System.IO;
using Lzard_TBX_NET40.My;

namespace Lzard_TBX_NET40
{
	public partial class Form1 : System.Windows.Forms.Form
	{
	
		public void hitminilog(string sMsg, bool bClear = false)
		{
			if (bClear == true) {
				TxbLog.Text = "";
			}
			// Pumping messages before the empty check lets a clear call with no message still
			// repaint the box.
			Application.DoEvents();
			if (((sMsg == "") || (sMsg == null))) {
				return;
			}
			// A line break is added only when the log already has text, so the first line has no
			// leading blank line.
			TxbLog.Text = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(TxbLog.Text, Interaction.IIf(TxbLog.Text == "", "", "\r\n")), sMsg));
			TxbLog.SelectionStart = TxbLog.TextLength - 1;
			TxbLog.SelectionLength = 0;
			TxbLog.ScrollToCaret();
			Application.DoEvents();
		}
		
		public void tbmode_refreshlabel()
		{
			if (turboMode == true) {
				lblSpeedMode.ForeColor = System.Drawing.Color.Green;
				lblSpeedMode.Text = "High Speed USB";
			} else {
				lblSpeedMode.ForeColor = System.Drawing.Color.Black;
				lblSpeedMode.Text = "Normal USB";
			}
		}
		
		private void BrowseFirmware(System.Object sender, System.EventArgs e)
        {

            OpenFileDialog1.Filter = "All supported Files(*.hit &*.bin)" + "|*.hit;*.bin|" + "HIT Files (*.hit)" + "|*.hit|" + "Bin Files (*.bin)" + "|*.bin";
            OpenFileDialog1.FileName = "";
            var result = OpenFileDialog1.ShowDialog();
            if (!(result == DialogResult.OK))
            {
                return;
            }
            txbFile2Flash.Text = OpenFileDialog1.FileName;
            OpenFileDialog1.InitialDirectory = "";
        }
		
		private void UpdateFileControls(System.Object sender, System.EventArgs e)
        {
            if (RadioButton1.Checked)
            {
                txbFile2Flash.Enabled = false;
                LoadHitCFW.Enabled = false;
            }
            else
            {
                txbFile2Flash.Enabled = true;
                LoadHitCFW.Enabled = true;
            }
            // Changing the source selection clears the sector list, and this also blocks flashing
            // until the device is read again.
            lstSectors.Items.Clear();

        }
		
		private void FlashFirmware(System.Object sender, System.EventArgs e)
        {
            byte[] Buf = new byte[4];
            byte[] Ret = new byte[4 * 12 + 3];

            // Flashing is refused until the sector list has been filled by a backup or a read,
            // which serves as a sign that the device has answered before.
            if (lstSectors.Items.Count == 0)
            {
                Interaction.MsgBox("Please Flash or make a backup first" + "\r\n" +
                               "You Are trying a dangerous operation", MsgBoxStyle.Information, "Lizard.HIT");
                return;
            }

            if (Interaction.MsgBox("WARNING!!! ARE YOU REALLY SURE? " + "\r\n" + "EXPERIMENTAL FEATURE" + "\r\n" +
                               "Make a backup before using this command" + "\r\n" + "ONCE STARTED, DO NOT POWER OFF", MsgBoxStyle.Critical | MsgBoxStyle.Question | MsgBoxStyle.YesNo, null) == MsgBoxResult.No)
            {
                return;
            }
            BaudRate = 115200;
            PortClose();
            SerialPort1.PortName = ComPortLabel.Text;
            SerialPort1.BaudRate = BaudRate;

            if (OpenPort() != true)
            {
                Interaction.MsgBox("Selected PORT cannot be accessed." + "\r\n" + "Please check USB plug", MsgBoxStyle.Exclamation, "Lizard.HIT");
                return;
            }

            Buf[0] = 0x40;
            Buf[1] = 0x55;
            Buf[2] = 0x72;
            Buf[3] = 0x40;
            try
            {
                SerialPort1.Write(Buf, 0, 4);
            }
            catch (TimeoutException timeoError)
            {
                Interaction.MsgBox("No response from PS2 CFW (Code 0003). Cannot start flash chip operations. Exiting.", MsgBoxStyle.Information, StringDecoder.StringTable.Get(89006));
                return;
            }
            // The form stays disabled while it waits for the acknowledge, so no second command can
            // be started; every exit path below turns it back on.
            Enabled = false;
            if (ReadUSARTw_to(ref Ret, 1, false) == true)
            {
                if (Ret[0] != 0x06)
                {
                    Interaction.MsgBox("The target did not reply as waited (Code 0004). Cannot start flash chip operations. Exiting.", MsgBoxStyle.Information, "Lizard.HIT");
                    Enabled = true;
                    return;
                }
            }
            else
            {
                Interaction.MsgBox("No response from PS2 CFW. Cannot start flash chip operations. Exiting.", MsgBoxStyle.Information, "Lizard.HIT");
                Enabled = true;
                return;
            }

            Enabled = true;
            // The list is cleared after a flash, so another flash needs a new backup or read
            // first.
            lstSectors.Items.Clear();
            hitminilog(StringDecoder.StringTable.Get(89290), false);

        }
		
		private void DumpFlash(System.Object sender, System.EventArgs e)
        {
            byte[] Buf = new byte[4];
            byte[] Ret = new byte[4 * 12 + 3];

            SaveFileDialog1.CreatePrompt = true;
            SaveFileDialog1.OverwritePrompt = true;
            SaveFileDialog1.FileName = "BiosBackup.bin";
            SaveFileDialog1.DefaultExt = "bin";
            SaveFileDialog1.Filter = "BIN Files(*.bin)" + "|*.bin";

            var result = SaveFileDialog1.ShowDialog();
            if (!(result == DialogResult.OK))
            {
                return;
            }
            txbhitread.Text = SaveFileDialog1.FileName;
            string Filename = SaveFileDialog1.FileName;
            BaudRate = 115200;
            PortClose();
            SerialPort1.PortName = ComPortLabel.Text;
            SerialPort1.BaudRate = BaudRate;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 5000;
            hitminilog("*** STARTING BIOS READING ***", true);

            if (OpenPort() != true)
            {
                Interaction.MsgBox("Selected PORT cannot be accessed." + "\r\n" + "Please check USB plug", MsgBoxStyle.Exclamation, "Lizard.HIT");
                return;
            }

            // The speed mode is negotiated at 115200 before the read command, because
            // ApplyHighBaud later switches the port based on the turboMode this sets.
            if (SetSpeedMode(Conversions.ToInteger(Interaction.IIf(chkTurbo.Checked, 1, 0))) == false)
            {
                return;
            }

            Protocol.BufferHelper.Prepare(1);

            Buf[0] = 0x40;
            Buf[1] = 0x55;
            Buf[2] = 0x71;
            Buf[3] = 0x40;
            try
            {
                SerialPort1.Write(Buf, 0, 4);
            }
            catch (TimeoutException timeoError)
            {
                Interaction.MsgBox("No response from PS2 CFW (Code 0017). Cannot start bios reading.", MsgBoxStyle.Information, StringDecoder.StringTable.Get(89678));
                return;
            }
            Enabled = false;
            if (ReadUSARTw_to(ref Ret, 1, false) == true)
            {
                if (Ret[0] != 0x06)
                {
                    Interaction.MsgBox("The target did not reply as waited (Code 0004). Cannot start bios reading." + "\r\n" +
                                   "Returned : 0x" + Conversion.Hex(Ret[0]) + StringDecoder.StringTable.Get(89832), MsgBoxStyle.Information, "Lizard.HIT");
                    Enabled = true;
                    return;
                }
            }
            else
            {
                Interaction.MsgBox("No response from PS2 CFW. Cannot start bios reading." + "\r\n" +
                               "Try Disabling Turbo mode", MsgBoxStyle.Information, "Lizard.HIT");
                Enabled = true;
                return;
            }

            // The baud rate may be raised only after the device has acknowledged the read command
            // at 115200.
            if (ApplyHighBaud() == false)
            {
                Enabled = true;
                return;
            }

            // ************ STARTING READING 8MB DUMP **********

            byte[] part = new byte[1024 + 1];

            var fileReader = new FileStream(Filename, FileMode.Create);
            // 256 pages of 1024 bytes make 262144 bytes in all.
            int Fct = 256;
            {
                ProgressBar1.Maximum = Fct - 1;
                ProgressBar1.Value = 0;
                ProgressBar1.Visible = true;
                lblAction.Text = "Reading Flash chip...";
                var loopTo = Fct - 1;
                for (int Ino = 0; Ino <= loopTo; Ino++)
                {
                    if (Ino == 0)
                    {
                        // The start byte is sent once before the first page; each later page is
                        // fetched with no new start.
                        send_STX();
                    }
                    // On a failed page the file is closed but left on disk with the pages read so
                    // far; the error address is the page number times 1024.
                    if (liz_GETPAGE(1024, ref part) != 0)
                    {
                        lblAction.Text = "Read Error";
                        ProgressBar1.Visible = false;
                        Interaction.MsgBox("Error on reading Flash chip at " + Conversion.Hex(Ino * 1024), MsgBoxStyle.Exclamation, "Lizard.HIT");
                        fileReader.Close();
                        Enabled = true;
                        return;
                    }
                    ProgressBar1.Value = Ino;
                    fileReader.Write(part, 0, 1024);
                    Application.DoEvents();
                }

            }
            fileReader.Close();

            lblAction.Text = "Reading Flash chip OK.";
            Enabled = true;
            ProgressBar1.Visible = false;
            hitminilog("*** BIOS READ COMPLETE ***", false);


            // ********* FILE ANALYZE ****************
            string errorText = "";
            string headerTag = FileValidation.FileBytesReader.ReadHeaderId(Filename, ref errorText);
            if (!string.IsNullOrEmpty(errorText))
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(90166) + errorText, MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(90200));
                return;
            }
            if (Strings.Trim(headerTag) != StringDecoder.StringTable.Get(90216))
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(90234), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(90344));
                return;
            }
            string versionTag = FileValidation.FileBytesReader.ReadVariant(headerTag, Filename, ref errorText);
            if (!string.IsNullOrEmpty(errorText))
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(90360) + errorText, MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(90394));
                return;
            }
            if (Strings.Trim(versionTag) != StringDecoder.StringTable.Get(90410))
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(90430), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(90540));
                return;
            }
            string keyTag = FileValidation.FileBytesReader.ReadVersion(headerTag, versionTag, Filename, ref errorText);
            if (!string.IsNullOrEmpty(errorText))
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(90556) + errorText, MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(90590));
                return;
            }
            long checkedLength = 0;
            FileValidation.FileBytesReader.ReadCalibrationId(headerTag, versionTag, keyTag, Filename, ref errorText, ref checkedLength);
            // Damage is checked even though the checksum call above may have set errorText; only
            // the boolean result decides here.
            bool isDamaged = FileValidation.FileBytesReader.IsCorrupted(headerTag, versionTag, Filename, ref errorText);
            if (isDamaged)
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(90606), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(90722));
                return;
            }
            // A changed but undamaged dump is passed on for analysis only after the user confirms.
            bool isUnchanged = FileValidation.FileBytesReader.HasPatchArea(headerTag, versionTag, Filename, isDamaged, ref errorText);
            if (!isUnchanged)
            {
                if (Interaction.MsgBox(StringDecoder.StringTable.Get(90738), MsgBoxStyle.YesNo | MsgBoxStyle.Question, null) == MsgBoxResult.No)
                {
                    return;
                }
                Hit_Analyze_Changes(true, Filename);
            }

        }
		
		private void SplitAndVerifyImage(System.Object sender, System.EventArgs e)
        {
            byte[] File_Head = new byte[1024 + 1];
            byte[] out_buffer;
            OpenFileDialog1.Filter = "Firmware Files(*.bin)" + "|*.bin";
            OpenFileDialog1.FileName = "";
            var result = OpenFileDialog1.ShowDialog();
            if (!(result == DialogResult.OK))
            {
                return;
            }
            string Openfilename = OpenFileDialog1.FileName;
            OpenFileDialog1.InitialDirectory = "";

            // Only the first ".bin" is removed, and the match is case-sensitive, so a name ending
            // in ".BIN" keeps its extension in the output name.
            string progname = Strings.Replace(Openfilename, ".bin", "", 1, -1, Constants.vbBinaryCompare);
            File_Head = FileValidation.FileBytesReader.GetByteArrayFromFile(Openfilename, 0, 1024);
            // Byte 1 is read as the file count and byte 0 as the number of table entries, and the
            // loop below runs over byte 0.
            short num_of_files = File_Head[1];
            short header_strings_size = File_Head[0];
            var hit_activefilebase = 0L;
            out_buffer = new byte[1024 + 1];

            string infos_full_filename = Strings.Mid(Openfilename, 1, Strings.InStrRev(Openfilename, @"\", -1, CompareMethod.Text));
            // Entry data begins right after the 1024-byte header block.
            hit_activefilebase = 1024;
            int loopTo = header_strings_size - 1;
            DateTime start;
            var NewFs = new FileStream(Openfilename, FileMode.Open);
            {
                FileStream NewFile;


                for (int Ino = 0; Ino <= loopTo; Ino++)
                {
                    string curname = ReadEntryName(ref File_Head, Ino);
                    long curlen = ReadEntryLength(ref File_Head, Ino);
                    bool hasneedalign = HasEntryFlag(ref File_Head, Ino);
                    // Entry length is rounded up to whole 1024-byte blocks plus one, so an exact
                    // multiple still gets one extra block; a 2048-byte entry gives 3 blocks, and
                    // the last one has length 2048 & 1023 = 0, which copies nothing.
                    int curblockcount = (int)(curlen / (1024L) + 1L);
                    if (hasneedalign)
                    {
                        if ((hit_activefilebase & 1023L) > 0L)
                        {
                            // Alignment moves the base to the next 1024 boundary only when it is
                            // not already on one; a base of 1500 becomes (1500 + 1024) & ~1023 =
                            // 2048, while 2048 stays unchanged.
                            hit_activefilebase = ((hit_activefilebase + 1024L) & ~1023L);
                        }
                    }
                    long currentpos = hit_activefilebase;
                    // Entry names come from the image header, so the resolved path must stay
                    // inside the folder of the image before any file is created.
                    string entrypath = ResolveEntryPath(infos_full_filename, curname);
                    if (entrypath == null)
                    {
                        // An entry whose path falls outside the folder of the source image is
                        // skipped, but the base still moves past its bytes so the entries after it
                        // stay at their right offsets.
                        hit_activefilebase = currentpos + curlen;
                        continue;
                    }
                    NewFs.Seek(currentpos, SeekOrigin.Begin);
                    NewFile = new FileStream(entrypath, FileMode.Create);
                    var loopTo1 = curblockcount - 1;
                    int Ino2;
                    for (Ino2 = 0; Ino2 <= loopTo1; Ino2++)
                    {

                        int curblocklen;
                        if (Ino2 == (curblockcount - 1))
                        {
                            // The last block takes only the remainder of the entry length, so a
                            // 2500-byte entry reads 1024, 1024 and then 452 bytes.
                            curblocklen = (int)(curlen & (1023L));
                        }
                        else
                        {
                            curblocklen = 1024;
                        }
                        NewFs.Read(out_buffer, 0, curblocklen);
                        NewFile.Write(out_buffer, 0, curblocklen);
                    }
                    NewFile.Close();
                    // The next entry starts where this one ended, counted from the possibly
                    // aligned start, not from where the last read left the stream.
                    hit_activefilebase = currentpos + curlen;
                }
            }
            NewFs.Close();
            start = Microsoft.VisualBasic.DateAndTime.TimeOfDay;
            if (LoadLicense(Openfilename, progname) != true)
            {
                Interaction.MsgBox("Impossible to write recovered firmware into " + progname + "_recovered.bin", MsgBoxStyle.Exclamation, "Lizard.HIT");
            }
            else
            {
                Interaction.MsgBox("Recovered firmware * " + progname + "_recovered.bin" + " * OK. Recovery performed in " +
                    Conversions.ToString(Microsoft.VisualBasic.DateAndTime.DateDiff(Microsoft.VisualBasic.DateInterval.Second, start, Microsoft.VisualBasic.DateAndTime.TimeOfDay, FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.Jan1)) + "s",
                    MsgBoxStyle.Information, "Lizard.HIT");
            }
            ProgressBar1.Value = 0;
            ProgressBar1.Visible = false;
            lblAction.Text = "HIT Recover OK";
            Enabled = true;
            // The port is closed here even though this action never opens it.
            SerialPort1.Close();

        }

       
		
		private void ReadSectorTable(System.Object sender, System.EventArgs e)
        {
            byte[] Buf = new byte[4];
            byte[] Ret = new byte[4 * 12 + 3];
            byte[] Dtmp = new byte[13];

            BaudRate = 115200;
            PortClose();
            SerialPort1.PortName = ComPortLabel.Text;
            SerialPort1.BaudRate = BaudRate;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 5000;
            AutoRetry = false;

            if (OpenPort() != true)
            {
                Interaction.MsgBox("Selected PORT cannot be accessed." + "\r\n" + "Please check USB plug", MsgBoxStyle.Exclamation, "Lizard.HIT");
                return;
            }

            // ******* SETUP PROGRESS BAR ON FORM ****

            int in_sectors = 16;
            ProgressBar1.Maximum = in_sectors - 1;
            ProgressBar1.Value = 0;
            ProgressBar1.Visible = true;
            lblAction.Text = "Reading Mechacon...";
            Enabled = false;

            TreeView1.Nodes.Clear();
            byte[] in_Buf = new byte[1024 + 1];

            bool readOk = true;
            var loopTo = in_sectors - 1;
            for (int in_Sectorsp = 0; in_Sectorsp <= loopTo; in_Sectorsp++)
            {
                // Each sector sits 8192 bytes apart from a base of 786432; the first page of
                // sector 3 is at 786432 + 3 * 8192 = 811008. The flag is false only for the first
                // read, so only that read starts a new transfer.
                if (SPIF_READPAGE(786432 + Conversions.ToInteger(in_Sectorsp) * 8192, 1024, ref in_Buf, Conversions.ToBoolean(Interaction.IIf(in_Sectorsp == 0, 0, 1)), true) != 0)
                {
                    Interaction.MsgBox("ERROR ON READING MECHACON(Code 0003). Impossible to go", MsgBoxStyle.Information, "Lizard.HIT");
                    readOk = false;
                    break;
                }
                ProgressBar1.Value = in_Sectorsp;
                entries[in_Sectorsp].any_sector_unused = (in_Buf[1]);
                entries[in_Sectorsp].any_sector_type = (in_Buf[2]);
                // A first byte of 0xFF marks the sector as not valid, which is the value of erased
                // flash.
                entries[in_Sectorsp].any_sector_valid = Conversions.ToBoolean(Interaction.IIf(in_Buf[0] == 0xFF, 0, 1));

                // The 13-byte buffer is zeroed before the 12 bytes from offset 3 are copied in, so
                // the last byte fed to the hash is always zero.
                Protocol.BufferHelper.FillBytes(ref Dtmp, 0, 13, 0);
                Protocol.BufferHelper.CopyBytes(ref in_Buf, 3, 12, ref Dtmp, 0);
                entries[in_Sectorsp].any_sector_md5 = Protocol.BufferHelper.HashBytes(ref Dtmp);


                // ******* READ HIT/PLUG BUFFER ***************

                entries[in_Sectorsp].any_sector_serial_nr = new byte[16];
                entries[in_Sectorsp].any_sector_chipid_data = new byte[96];
                entries[in_Sectorsp].any_sector_chipid_data_copy = new byte[96];
                entries[in_Sectorsp].any_sector_hit_data = new byte[512];
                entries[in_Sectorsp].any_sector_plug_data = new byte[320];
                entries[in_Sectorsp].any_sector_plug_sign = new byte[16];
                entries[in_Sectorsp].any_sector_plug_reserved = new byte[32];
                Protocol.BufferHelper.CopyBytes(ref in_Buf, 35, 16, ref entries[in_Sectorsp].any_sector_serial_nr, 0);
                Protocol.BufferHelper.CopyBytes(ref in_Buf, 64, 96, ref entries[in_Sectorsp].any_sector_chipid_data, 0);
                Protocol.BufferHelper.CopyBytes(ref in_Buf, 256, 96, ref entries[in_Sectorsp].any_sector_chipid_data_copy, 0);
                Protocol.BufferHelper.CopyBytes(ref in_Buf, 512, 512, ref entries[in_Sectorsp].any_sector_hit_data, 0);
                // The second 1024-byte page of the same sector, at the sector start plus 1024,
                // holds the plug data; it is always read as a continuation.
                if (SPIF_READPAGE(786432 + Conversions.ToInteger(in_Sectorsp) * 8192 + 1024, 1024, ref in_Buf, true, true) != 0)
                {
                    Interaction.MsgBox("ERROR ON READING PLUG(Code 0004). Impossible to go", MsgBoxStyle.Information, "Lizard.HIT");
                    readOk = false;
                    break;
                }
                Protocol.BufferHelper.CopyBytes(ref in_Buf, 0, 320, ref entries[in_Sectorsp].any_sector_plug_data, 0);

                Protocol.BufferHelper.CopyBytes(ref in_Buf, 512, 16, ref entries[in_Sectorsp].any_sector_plug_sign, 0);
                Protocol.BufferHelper.CopyBytes(ref in_Buf, 768, 32, ref entries[in_Sectorsp].any_sector_plug_reserved, 0);
                Application.DoEvents();
            }

            // The tree is rebuilt only when all 16 sectors were read; after a break, the entries
            // may be only partly filled.
            if (readOk)
            {
                ms_refresh_tree();
            }
            ProgressBar1.Value = 0;
            ProgressBar1.Visible = false;
            lblAction.Text = "Read Mechacon OK";
            Enabled = true;
            PortClose();
        }
		
		private void OnSectorSelected(object sender, TreeViewEventArgs e)
        {
            ms_filldet(TreeView1.SelectedNode.Index);
        }
		
		private bool SetSpeedMode(int mode_id)
        {
			
            byte[] Buf = new byte[5];
            byte[] Ret = new byte[5];

            Buf[0] = 0x40;
            Buf[1] = 0x55;
            if (mode_id == 0)
            {
                Buf[2] = 4;
            }
            else
            {
                Buf[2] = 5;
            }
            Buf[3] = 0x40;

            try
            {
                SerialPort1.Write(Buf, 0, 4);
            }
            catch (TimeoutException timeoError)
            {
                Interaction.MsgBox("No response from PS2 CFW (Code 0001). Cannot start bios reading.", MsgBoxStyle.Information, StringDecoder.StringTable.Get(88100));
                return false;
            }
            if (ReadUSARTw_to(ref Ret, 1, false) == true)
            {
                // A 0x15 reply means the device refused high speed; this counts as success and
                // falls back to normal mode, so the caller carries on at normal speed.
                if (Ret[0] == 0x15)
                {
                    lblSpeedMode.ForeColor = System.Drawing.Color.Black;
                    lblSpeedMode.Text = "Normal USB";
                    turboMode = false;
                    return true;
                }
                else if (Ret[0] != 0x06)
                {
                    Interaction.MsgBox("The target did not reply as waited (Code 0002). Cannot start bios reading." + "\r\n" +
                                   "Returned : 0x" + Conversion.Hex(Ret[0]) + StringDecoder.StringTable.Get(88198), MsgBoxStyle.Information, "Lizard.HIT");
                    return false;
                }
            }
            else
            {
                Interaction.MsgBox("No response from PS2 CFW. Cannot start bios reading." + "\r\n" + "Try Disabling Turbo mode", MsgBoxStyle.Information, "Lizard.HIT");
                return false;
            }

            // The mode is recorded only after a 0x06 acknowledge.
            if (mode_id == 1)
            {
                turboMode = true;
            }
            else
            {
                turboMode = false;
            }

            tbmode_refreshlabel();


            return true;
        }
		
		private static string ResolveEntryPath(string baseDir, string name)
        {
            // With an empty or null base the current directory is the root, so relative names
            // still resolve against a fixed folder.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(Path.Combine(root, name));
            // A resolved path that does not start with the root, for example one climbing out
            // through "..", gives null, and the caller treats null as "skip this entry". The root
            // ends in a separator, so a sibling folder whose name begins the same way does not
            // match.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full : null;
        }
		
		private bool ApplyHighBaud()
        {
            if (turboMode == true)
            {
                PortClose();
                // High speed reopens the port at 1000000 baud; if opening fails, the caller stops
                // instead of going on at a speed the device may already have switched to.
                SerialPort1.BaudRate = 1000000;
                if (OpenPort() != true)
                {
                    Interaction.MsgBox("Your PC might not support High Speed USB mode, reverting to Normal Speed", MsgBoxStyle.Exclamation, "Lizard.HIT");
                    return false;
                }
            }
            return true;
        }
		
	}
}
