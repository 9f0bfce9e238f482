namespace Lzard_TBX_NET40 {
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using FirmwareFiles;

    public partial class Form1 : Form
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public void Hit_Analyze_Changes(bool bForceRestore, string sFileBaseForRestore)
        {
            byte[] abufwrTo2Disk = new byte[4];
            bool Fitted = default(bool);
            uint MapStartAddress = default(uint);
            byte[] Buf = new byte[51];
            string FileHeaderId;
            string FileVariant;
            bool FileHasPatch;
            bool FlashHasPatch;
            Int64 FileInfoValue = default(Int64);
            string FileBase;
            string FlashHeaderId;
            string FlashFile;
            string FileVersion;
            string ErrMsg;
            int XSectorSerial = default(int);
            int i;
            int[] SectorMark = default(int[]);
            int nSectors;
            string SectorString;
            string FlashVersion;
            string FlashVariant;
            string FlashKey;
            string FileKey;
            bool FlashHashBad = default(bool);
            bool cmp_hash;
            string Action;
            string FlashAction;
            Int64 FlashInfoValue = default(Int64);
            // The buffer has 1025 bytes, but only the first 1024 are written for each page.
            byte[] Page = new byte[1025];
            object OutAppFName;
            FileStream FS;
            TimeoutException exsws;
            bool IsInList;
            bool Result1;
            string IniFNameSrc;
            string IniFNameSrcCmp;
            string ListFile;
            FileHelpers.HexSectorEntry[] sections = default(FileHelpers.HexSectorEntry[]);
            int nSections = default(int);
            byte[] Page1k;
            string DumpFile;
            string ExtractFile;
            FileStream FS3;
            TimeoutException exSC;
            string[] Parts;
            int lastSection;
            // A forced restore selects RadioButton1 and lets the UI update. The else branch below
            // then takes the restore path, and later checks use that mode.
            if (bForceRestore)
            {
                this.RadioButton1.Checked = true;
                Application.DoEvents();
            };
            this.lstSectors.Items.Clear();
            Application.DoEvents();
            // The port is closed and set to 115200 baud again on every run, with a 1 s write
            // timeout and a 5 s read timeout. This way, a higher rate left over from an earlier
            // run is not used for the handshake.
            BaudRate = 115200;
            PortClose();
            this.SerialPort1.PortName = this.ComPortLabel.Text;
            this.SerialPort1.BaudRate = BaudRate;
            this.SerialPort1.WriteTimeout = 1000;
            this.SerialPort1.ReadTimeout = 5000;
            hitminilog("", true);
            // RadioButton2 is the chosen-file mode. The file is checked first, then the flash is
            // read and checked. In the other modes, the flash, or the given restore file, is
            // checked first, and then the stored copy is taken from the list file.
            if (this.RadioButton2.Checked)
            {
                // An empty file box stops the run before the port is touched.
                if (Operators.CompareString(this.txbFile2Flash.Text, "", false) == 0)
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(82226), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(82296));
                    return;
                };
                hitminilog(StringDecoder.StringTable.Get(82312), true);
                FileBase = this.txbFile2Flash.Text;
                ErrMsg = "";
                FileHeaderId = FileValidation.FileBytesReader.ReadHeaderId(FileBase, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(82364) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(82398));
                    return;
                };
                if (Operators.CompareString(Strings.Trim(FileHeaderId), StringDecoder.StringTable.Get(82414), false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(82432) + FileBase + StringDecoder.StringTable.Get(82454)), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(82508));
                    return;
                };
                FileVariant = FileValidation.FileBytesReader.ReadVariant(FileHeaderId, FileBase, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(82524) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(82558));
                    return;
                };
                if (Operators.CompareString(Strings.Trim(FileVariant), StringDecoder.StringTable.Get(82574), false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(82594) + FileBase + StringDecoder.StringTable.Get(82616)), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(82670));
                    return;
                };
                FileVersion = FileValidation.FileBytesReader.ReadVersion(FileHeaderId, FileVariant, FileBase, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(82686) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(82720));
                    return;
                };
                Action = FileValidation.FileBytesReader.ReadCalibrationId(FileHeaderId, FileVariant, FileVersion, FileBase, ref ErrMsg, ref FileInfoValue);
                // A file that IsCorrupted reports as bad is rejected here. It is never compared or
                // written.
                cmp_hash = FileValidation.FileBytesReader.IsCorrupted(FileHeaderId, FileVariant, FileBase, ref ErrMsg);
                if (cmp_hash)
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(82736), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(82848));
                    return;
                };
                FileHasPatch = FileValidation.FileBytesReader.HasPatchArea(FileHeaderId, FileVariant, FileBase, FlashHashBad, ref ErrMsg);
                // If no map is found in the file, a map address of 0 is written into that file
                // before it is compared.
                if (!FileValidation.FileBytesReader.TryFindMap(FileBase, ref Fitted, ref MapStartAddress))
                {
                    FileValidation.FileBytesReader.WriteMapAddress(FileBase, 0u);
                };
                hitminilog(StringDecoder.StringTable.Get(82864), false);
                if (!OpenPort())
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(82920), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(83006));
                    return;
                };
                if (!SetSpeedMode((Conversions.ToInteger(Interaction.IIf(this.chkTurbo.Checked, 1, 0)))))
                {
                    return;
                };
                Protocol.BufferHelper.Prepare(1);
                // This 4-byte command is sent after the speed mode is set. The device must answer
                // with a single byte equal to 6 before the baud rate is raised.
                abufwrTo2Disk[0] = 64;
                abufwrTo2Disk[1] = 85;
                abufwrTo2Disk[2] = 113;
                abufwrTo2Disk[3] = 64;
                try
                {
                    this.SerialPort1.Write(abufwrTo2Disk, 0, 4);
                }
                catch (TimeoutException ex)
                {
                    ProjectData.SetProjectError(ex);
                    exsws = ex;
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(83022), MsgBoxStyle.Information, (object)StringDecoder.StringTable.Get(83066));
                    ProjectData.ClearProjectError();
                    return;
                };
                // Either no reply within the read timeout or any other reply byte ends the run. In
                // both cases, ApplyHighBaud is never reached.
                if (ReadUSARTw_to(ref Buf, 1, false))
                {
                    if (Buf[0] != 6)
                    {
                        Interaction.MsgBox((object)(StringDecoder.StringTable.Get(83082) + Conversion.Hex(Buf[0]) + StringDecoder.StringTable.Get(83220)), MsgBoxStyle.Information, (object)StringDecoder.StringTable.Get(83226));
                        return;
                    };
                }
                else
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(83242), MsgBoxStyle.Information, (object)StringDecoder.StringTable.Get(83362));
                    return;
                };
                // The rate is switched only after the device has acknowledged. The port starts at
                // 115200 because the handshake above runs at that rate.
                if (!ApplyHighBaud())
                {
                    return;
                };
                OutAppFName = (Application.StartupPath + StringDecoder.StringTable.Get(83378));
                FS = new FileStream(Conversions.ToString(OutAppFName), FileMode.Create);
                nSectors = 256;
                this.Enabled = false;
                this.ProgressBar1.Maximum = nSectors - 1;
                this.ProgressBar1.Value = 0;
                this.ProgressBar1.Visible = true;
                this.lblAction.Text = StringDecoder.StringTable.Get(83408);
                // 256 pages of 1024 bytes are read, which is 262144 bytes in all. This is the
                // whole flash, written to the dump file in address order.
                for (i = 0; i <= nSectors - 1; i++)
                {
                    // STX is sent only once, before the first page. Later pages are requested one
                    // after another with liz_GETPAGE.
                    if (i == 0)
                    {
                        send_STX();
                    };
                    // Any nonzero result from liz_GETPAGE aborts the read. The message shows the
                    // failing address as hex of i * 1024; for example, page 3 gives C00. The file
                    // is closed and the form is enabled again before returning.
                    if ((liz_GETPAGE(1024, ref Page) != 0))
                    {
                        this.lblAction.Text = StringDecoder.StringTable.Get(83448);
                        this.ProgressBar1.Visible = false;
                        Interaction.MsgBox((object)(StringDecoder.StringTable.Get(83460) + Conversion.Hex(i * 1024)), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(83516));
                        FS.Close();
                        this.Enabled = true;
                        return;
                    };
                    this.ProgressBar1.Value = i;
                    FS.Write(Page, 0, 1024);
                    Application.DoEvents();
                };
                FS.Close();
                this.lblAction.Text = StringDecoder.StringTable.Get(83532);
                this.Enabled = true;
                this.ProgressBar1.Visible = false;
                hitminilog(StringDecoder.StringTable.Get(83544), false);
                FlashFile = (Conversions.ToString(OutAppFName));
                ErrMsg = "";
                FlashHeaderId = FileValidation.FileBytesReader.ReadHeaderId(FlashFile, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(83584) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(83618));
                    return;
                };
                if (Operators.CompareString(Strings.Trim(FlashHeaderId), StringDecoder.StringTable.Get(83634), false) != 0)
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(83652), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(83762));
                    return;
                };
                FlashVariant = FileValidation.FileBytesReader.ReadVariant(FlashHeaderId, FlashFile, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(83778) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(83812));
                    return;
                };
                if (Operators.CompareString(Strings.Trim(FlashVariant), StringDecoder.StringTable.Get(83828), false) != 0)
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(83848), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(83958));
                    return;
                };
                FlashVersion = FileValidation.FileBytesReader.ReadVersion(FlashHeaderId, FlashVariant, FlashFile, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(83974) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(84008));
                    return;
                };
                FlashAction = FileValidation.FileBytesReader.ReadCalibrationId(FlashHeaderId, FlashVariant, FlashVersion, FlashFile, ref ErrMsg, ref FlashInfoValue);
                FlashHashBad = FileValidation.FileBytesReader.IsCorrupted(FlashHeaderId, FlashVariant, FlashFile, ref ErrMsg);
                if (FlashHashBad)
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(84024), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(84140));
                    return;
                };
                FlashHasPatch = FileValidation.FileBytesReader.HasPatchArea(FlashHeaderId, FlashVariant, FlashFile, FlashHashBad, ref ErrMsg);
            }
            else
            {
                // Without a forced restore, the flash is read from the device into a dump file.
                // With a forced restore, no port is opened and sFileBaseForRestore is used in its
                // place as the flash image.
                if (!bForceRestore)
                {
                    hitminilog(StringDecoder.StringTable.Get(84156), false);
                    if (!OpenPort())
                    {
                        Interaction.MsgBox((object)StringDecoder.StringTable.Get(84212), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(84298));
                        return;
                    };
                    if (!SetSpeedMode((Conversions.ToInteger(Interaction.IIf(this.chkTurbo.Checked, 1, 0)))))
                    {
                        return;
                    };
                    Protocol.BufferHelper.Prepare(1);
                    abufwrTo2Disk[0] = 64;
                    abufwrTo2Disk[1] = 85;
                    abufwrTo2Disk[2] = 113;
                    abufwrTo2Disk[3] = 64;
                    try
                    {
                        this.SerialPort1.Write(abufwrTo2Disk, 0, 4);
                    }
                    catch (TimeoutException ex2)
                    {
                        ProjectData.SetProjectError(ex2);
                        exSC = ex2;
                        Interaction.MsgBox((object)StringDecoder.StringTable.Get(84314), MsgBoxStyle.Information, (object)StringDecoder.StringTable.Get(84358));
                        ProjectData.ClearProjectError();
                        return;
                    };
                    if (ReadUSARTw_to(ref Buf, 1, false))
                    {
                        if (Buf[0] != 6)
                        {
                            Interaction.MsgBox((object)(StringDecoder.StringTable.Get(84374) + Conversion.Hex(Buf[0]) + StringDecoder.StringTable.Get(84512)), MsgBoxStyle.Information, (object)StringDecoder.StringTable.Get(84518));
                            return;
                        };
                    }
                    else
                    {
                        Interaction.MsgBox((object)StringDecoder.StringTable.Get(84534), MsgBoxStyle.Information, (object)StringDecoder.StringTable.Get(84654));
                        return;
                    };
                    if (!ApplyHighBaud())
                    {
                        return;
                    };
                    Page1k = new byte[1025];
                    DumpFile = Application.StartupPath + StringDecoder.StringTable.Get(84670);
                    FS3 = new FileStream(DumpFile, FileMode.Create);
                    nSectors = 256;
                    this.Enabled = false;
                    this.ProgressBar1.Maximum = nSectors - 1;
                    this.ProgressBar1.Value = 0;
                    this.ProgressBar1.Visible = true;
                    this.lblAction.Text = StringDecoder.StringTable.Get(84700);
                    for (i = 0; i <= nSectors - 1; i++)
                    {
                        if (i == 0)
                        {
                            send_STX();
                        };
                        if ((liz_GETPAGE(1024, ref Page1k) != 0))
                        {
                            this.lblAction.Text = StringDecoder.StringTable.Get(84740);
                            this.ProgressBar1.Visible = false;
                            Interaction.MsgBox((object)(StringDecoder.StringTable.Get(84752) + Conversion.Hex(i * 1024)), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(84808));
                            this.Enabled = true;
                            FS3.Close();
                            return;
                        };
                        this.ProgressBar1.Value = i;
                        FS3.Write(Page1k, 0, 1024);
                        Application.DoEvents();
                    };
                    FS3.Close();
                    this.lblAction.Text = StringDecoder.StringTable.Get(84824);
                    this.ProgressBar1.Visible = false;
                    this.Enabled = true;
                    FlashFile = DumpFile;
                }
                else
                {
                    FlashFile = sFileBaseForRestore;
                };
                hitminilog(StringDecoder.StringTable.Get(84836), false);
                ErrMsg = "";
                FlashHeaderId = FileValidation.FileBytesReader.ReadHeaderId(FlashFile, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(84876) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(84910));
                    return;
                };
                if (Operators.CompareString(Strings.Trim(FlashHeaderId), StringDecoder.StringTable.Get(84926), false) != 0)
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(84944), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(85054));
                    return;
                };
                FlashVariant = FileValidation.FileBytesReader.ReadVariant(FlashHeaderId, FlashFile, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(85070) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(85104));
                    return;
                };
                if (Operators.CompareString(Strings.Trim(FlashVariant), StringDecoder.StringTable.Get(85120), false) != 0)
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(85140), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(85250));
                    return;
                };
                FlashVersion = FileValidation.FileBytesReader.ReadVersion(FlashHeaderId, FlashVariant, FlashFile, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(85266) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(85300));
                    return;
                };
                FlashAction = FileValidation.FileBytesReader.ReadCalibrationId(FlashHeaderId, FlashVariant, FlashVersion, FlashFile, ref ErrMsg, ref FlashInfoValue);
                FlashHashBad = FileValidation.FileBytesReader.IsCorrupted(FlashHeaderId, FlashVariant, FlashFile, ref ErrMsg);
                if (FlashHashBad)
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(85316), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(85432));
                    return;
                };
                FlashHasPatch = FileValidation.FileBytesReader.HasPatchArea(FlashHeaderId, FlashVariant, FlashFile, FlashHashBad, ref ErrMsg);
                hitminilog(StringDecoder.StringTable.Get(85448), false);
                ListFile = Application.StartupPath + StringDecoder.StringTable.Get(85516);
                // Dir returns an empty string when the list file does not exist. In that case, or
                // when the file yields no entries, the run stops.
                if (Operators.CompareString(FileSystem.Dir(ListFile, FileAttribute.Normal), "", false) == 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(85590) + ListFile + StringDecoder.StringTable.Get(85636)), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(85698));
                    return;
                };
                FileHelpers.LoadEntries(ListFile, ref sections, ref nSections);
                if (nSections == 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(85714) + ListFile), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(85790));
                    return;
                };
                Parts = new string[5];
                Parts[0] = Strings.Trim(FlashHeaderId);
                Parts[1] = StringDecoder.StringTable.Get(85806);
                Parts[2] = Strings.Trim(FlashVariant);
                Parts[3] = StringDecoder.StringTable.Get(85812);
                Parts[4] = Strings.Trim(FlashVersion);
                IniFNameSrc = string.Concat(Parts);
                IsInList = false;
                lastSection = nSections - 1;
                // This is a linear search for the first entry whose trimmed id, variant and
                // version match the flash image. Only the first match is used.
                for (i = 0; i <= lastSection; i++)
                {
                    Parts = new string[5];
                    Parts[0] = Strings.Trim(sections[i].HeaderId);
                    Parts[1] = StringDecoder.StringTable.Get(85818);
                    Parts[2] = Strings.Trim(sections[i].Variant);
                    Parts[3] = StringDecoder.StringTable.Get(85824);
                    Parts[4] = Strings.Trim(sections[i].Version);
                    IniFNameSrcCmp = string.Concat(Parts);
                    if (Operators.CompareString(IniFNameSrc, IniFNameSrcCmp, false) == 0)
                    {
                        IsInList = true;
                        break;
                    };
                };
                if (!IsInList)
                {
                    Parts = new string[5];
                    Parts[0] = StringDecoder.StringTable.Get(85830);
                    Parts[1] = IniFNameSrc;
                    Parts[2] = StringDecoder.StringTable.Get(85904);
                    Parts[3] = ListFile;
                    Parts[4] = StringDecoder.StringTable.Get(85980);
                    Interaction.MsgBox((object)string.Concat(Parts), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(86042));
                    return;
                };
                ExtractFile = Application.StartupPath + StringDecoder.StringTable.Get(86058);
                // Here i still holds the index where the search loop broke out, so the range is
                // taken from the matching list entry. The range starts 33792 bytes (0x8400) into
                // the list file, plus that entry's own Offset, and is Length bytes long.
                Result1 = Protocol.BufferHelper.ExtractRange(ListFile, ExtractFile, 33792L + sections[i].Offset, sections[i].Length);
                if (!Result1)
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(86078), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(86396));
                    return;
                };
                hitminilog(StringDecoder.StringTable.Get(86412), false);
                // The extracted range becomes the file side of the comparison. It goes through the
                // same header, variant, version and integrity checks as a user-chosen file.
                FileBase = ExtractFile;
                ErrMsg = "";
                FileHeaderId = FileValidation.FileBytesReader.ReadHeaderId(FileBase, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(86458) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(86492));
                    return;
                };
                if (Operators.CompareString(Strings.Trim(FileHeaderId), StringDecoder.StringTable.Get(86508), false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(86526) + FileBase + StringDecoder.StringTable.Get(86548)), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(86602));
                    return;
                };
                FileVariant = FileValidation.FileBytesReader.ReadVariant(FileHeaderId, FileBase, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(86618) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(86652));
                    return;
                };
                if (Operators.CompareString(Strings.Trim(FileVariant), StringDecoder.StringTable.Get(86668), false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(86688) + FileBase + StringDecoder.StringTable.Get(86710)), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(86764));
                    return;
                };
                FileVersion = FileValidation.FileBytesReader.ReadVersion(FileHeaderId, FileVariant, FileBase, ref ErrMsg);
                if (Operators.CompareString(ErrMsg, "", false) != 0)
                {
                    Interaction.MsgBox((object)(StringDecoder.StringTable.Get(86780) + ErrMsg), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(86814));
                    return;
                };
                Action = FileValidation.FileBytesReader.ReadCalibrationId(FileHeaderId, FileVariant, FileVersion, FileBase, ref ErrMsg, ref FileInfoValue);
                cmp_hash = FileValidation.FileBytesReader.IsCorrupted(FileHeaderId, FileVariant, FileBase, ref ErrMsg);
                if (cmp_hash)
                {
                    Interaction.MsgBox((object)StringDecoder.StringTable.Get(86830), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(86942));
                    return;
                };
                FileHasPatch = FileValidation.FileBytesReader.HasPatchArea(FileHeaderId, FileVariant, FileBase, FlashHashBad, ref ErrMsg);
                if (!FileValidation.FileBytesReader.TryFindMap(FileBase, ref Fitted, ref MapStartAddress))
                {
                    FileValidation.FileBytesReader.WriteMapAddress(FileBase, 0u);
                };
            };
            Parts = new string[5];
            Parts[0] = Strings.Trim(FlashHeaderId);
            Parts[1] = StringDecoder.StringTable.Get(86958);
            Parts[2] = Strings.Trim(FlashVariant);
            Parts[3] = StringDecoder.StringTable.Get(86964);
            Parts[4] = Strings.Trim(FlashVersion);
            FlashKey = string.Concat(Parts);
            Parts = new string[5];
            Parts[0] = Strings.Trim(FileHeaderId);
            Parts[1] = StringDecoder.StringTable.Get(86970);
            Parts[2] = Strings.Trim(FileVariant);
            Parts[3] = StringDecoder.StringTable.Get(86976);
            Parts[4] = Strings.Trim(FileVersion);
            FileKey = string.Concat(Parts);
            // Flash and file must agree on header id, variant and version. Each key joins the
            // three trimmed fields with separators from the string table. Any difference stops the
            // run before a sector is compared.
            if (Operators.CompareString(FlashKey, FileKey, false) != 0)
            {
                Parts = new string[5];
                Parts[0] = StringDecoder.StringTable.Get(86982);
                Parts[1] = Strings.Trim(FlashHeaderId);
                Parts[2] = StringDecoder.StringTable.Get(87202);
                Parts[3] = FlashVersion;
                Parts[4] = StringDecoder.StringTable.Get(87208);
                Interaction.MsgBox((object)string.Concat(Parts), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(87278));
                return;
            };
            // Both sides having a patch area is the plain case. If neither has one, the run stops.
            // The two mixed cases are handled below with their own ordering rules.
            if (FlashHasPatch && FileHasPatch)
            {
                FileValidation.FileBytesReader.CompareSectors(FlashFile, FileBase, ref SectorMark, ref XSectorSerial, false);
                // In the RadioButton1 mode, a single difference at sector 16384 (0x4000) does not
                // count. The count drops to zero, so no sector list is built from it.
                if (this.RadioButton1.Checked && XSectorSerial == 1)
                {
                    if (SectorMark[0] == 16384)
                    {
                        XSectorSerial -= 1;
                    };
                };
            }
            else if (!FlashHasPatch && !FileHasPatch)
            {
                Interaction.MsgBox((object)StringDecoder.StringTable.Get(87296), MsgBoxStyle.Exclamation, (object)StringDecoder.StringTable.Get(87526));
                return;
            };
            hitminilog(StringDecoder.StringTable.Get(87544), false);
            if (FlashHasPatch && !FileHasPatch)
            {
                FileValidation.FileBytesReader.CompareSectors(FlashFile, FileBase, ref SectorMark, ref XSectorSerial, false);
                // When only the flash has the patch area, the last marked sector is tested for
                // 253952 (0x3E000) and, if it matches, is moved to the front. This changes the
                // order in which sectors are written.
                if (SectorMark[XSectorSerial - 1] == 253952)
                {
                    Protocol.BufferHelper.MoveItem(ref SectorMark, (XSectorSerial - 1), 0);
                };
            };
            if (!FlashHasPatch && FileHasPatch)
            {
                FileValidation.FileBytesReader.CompareSectors(FlashFile, FileBase, ref SectorMark, ref XSectorSerial, true);
                // When only the file has the patch area, CompareSectors is called with its last
                // flag set to true. If sector 253952 comes first, it is moved to the end instead.
                if (SectorMark[0] == 253952)
                {
                    Protocol.BufferHelper.MoveItem(ref SectorMark, 0, (XSectorSerial - 1));
                };
            };
            // When XSectorSerial is zero, nothing is appended, so the list stays empty and the
            // "nothing to write" message is shown.
            if (XSectorSerial > 0)
            {
                // Grows the array by one slot and appends sector 258048 (0x3F000), so that sector
                // is listed whenever any sector differs. MoveItem then brings it to the front, so
                // it goes first in the write order. With three marked sectors, XSectorSerial
                // becomes 4 and the array holds 4 entries.
                SectorMark = (int[])Utils.CopyArray((Array)SectorMark, new int[XSectorSerial + 1]);
                SectorMark[XSectorSerial] = 258048;
                XSectorSerial += 1;
                Protocol.BufferHelper.MoveItem(ref SectorMark, (XSectorSerial - 1), 0);
            };
            for (i = 0; i <= XSectorSerial - 1; i++)
            {
                // Sector 16384 is skipped in three cases: the RadioButton1 mode is on, the
                // calibration ids of flash and file already match, or the user answers Yes. Every
                // other marked sector is always listed.
                if (SectorMark[i] == 16384)
                {
                    if (this.RadioButton1.Checked)
                    {
                        continue;
                    };
                    if (Operators.CompareString(FlashAction, Action, false) == 0)
                    {
                        continue;
                    };
                    if (Interaction.MsgBox((object)StringDecoder.StringTable.Get(87592), MsgBoxStyle.YesNo | MsgBoxStyle.Question, null) == MsgBoxResult.Yes)
                    {
                        continue;
                    };
                };
                // Adds the prefix from the table in front of the hex address and keeps the
                // rightmost five characters. For example, 258048 gives the hex "3F000".
                SectorString = Strings.Right((StringDecoder.StringTable.Get(87834) + Conversion.Hex(SectorMark[i])), 5);
                this.lstSectors.Items.Add(SectorString);
            };
            // An empty list means the flash already matches, apart from any sectors that were
            // skipped. Nothing is sent to the device.
            if (this.lstSectors.Items.Count > 0)
            {
                this.Enabled = false;
                hitminilog(StringDecoder.StringTable.Get(87842), false);
                // Only sectors that made it into lstSectors are sent. The form stays disabled
                // during the send so no second run can start.
                send_HitSectors2FlashBuffer(FileBase);
                this.Enabled = true;
            }
            else
            {
                Interaction.MsgBox((object)StringDecoder.StringTable.Get(87968), MsgBoxStyle.Information, (object)StringDecoder.StringTable.Get(88018));
            };
        }
    }
}
