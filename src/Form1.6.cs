using System;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using FirmwareFiles;
using Protocol;

namespace Lzard_TBX_NET40
{
    public partial class Form1 : Form
    {
        /// <summary>One of the 16 sector records that ReadSectorTable reads from 0xC0000.</summary>
        public struct SectorRecord
        {
            public byte any_sector_unused;
            public byte any_sector_type;
            public bool any_sector_valid;
            public string any_sector_md5;
            public byte[] any_sector_serial_nr;
            public byte[] any_sector_chipid_data;
            public byte[] any_sector_chipid_data_copy;
            public byte[] any_sector_hit_data;
            public byte[] any_sector_plug_data;
            public byte[] any_sector_plug_sign;
            public byte[] any_sector_plug_reserved;
        }

        private const string SettingsApp = "Lzard_TBX_NET40";
        private const string SettingsSection = "Settings";

        public int BaudRate = 115200;
        public bool AutoRetry;
        public bool turboMode;
        public bool MonitorActive;
        private bool loadPending = true;
        private double progress;
        private string appVersion = "";
        private int entryCount;
        private FileHelpers.FirmwareFileInfo[] fileEntries;
        private double langVersion;
        private string langFileName = "";
        private double dashVersion;
        private string dashFileName = "";
        private Label queryLabel;
        private NativeLayouts.NativeStructs.CompactRecord bmpFileHeader;
        private NativeLayouts.NativeStructs.WideRecord bmpInfoHeader;
        private SectorRecord[] entries = new SectorRecord[16];
        /// <summary>The program's way to the sound player, as VB's My.Computer.Audio.</summary>
        private readonly Microsoft.VisualBasic.Devices.Computer AudioHost = new Microsoft.VisualBasic.Devices.Computer();

        public Form1()
        {
            InitializeComponent();
        }

        public void PortClose()
        {
            if (SerialPort1.IsOpen)
            {
                SerialPort1.Close();
            }
        }

        /// <summary>Lists the serial ports in the port menu; choosing one makes it the board's port.</summary>
        private void RefreshPortMenu()
        {
            PortMenu.DropDownItems.Clear();
            foreach (string name in SerialPort.GetPortNames())
            {
                PortMenu.DropDownItems.Add(name, null, OnPortItemClick);
            }
        }

        private void OnPortItemClick(object sender, EventArgs e)
        {
            ComPortLabel.Text = ((ToolStripItem)sender).Text;
            Interaction.SaveSetting(SettingsApp, SettingsSection, "Port", ComPortLabel.Text);
        }

        private void LoadAppSettings()
        {
            ComPortLabel.Text = Interaction.GetSetting(SettingsApp, SettingsSection, "Port", "");
            chkTurbo.Checked = Conversions.ToBoolean(Interaction.GetSetting(SettingsApp, SettingsSection, "Turbo", "False"));
            if (Conversions.ToBoolean(Interaction.GetSetting(SettingsApp, SettingsSection, "UsbPowerDefault", "True")))
            {
                sett_rb_usbpowdef.Checked = true;
            }
            else
            {
                sett_rb_usbpowins.Checked = true;
            }
            sett_tbxjobspath.Text = Interaction.GetSetting(SettingsApp, SettingsSection, "JobsPath", "");
        }

        private void chkTurbo_CheckedChanged(object sender, EventArgs e)
        {
            Interaction.SaveSetting(SettingsApp, SettingsSection, "Turbo", Conversions.ToString(chkTurbo.Checked));
        }

        private void sett_rb_usbpowdef_CheckedChanged(object sender, EventArgs e)
        {
            Interaction.SaveSetting(SettingsApp, SettingsSection, "UsbPowerDefault", Conversions.ToString(sett_rb_usbpowdef.Checked));
        }

        private void BrowseJobsFolder(object sender, EventArgs e)
        {
            FolderBrowserDialog1.SelectedPath = sett_tbxjobspath.Text;
            if (FolderBrowserDialog1.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            sett_tbxjobspath.Text = FolderBrowserDialog1.SelectedPath;
            Interaction.SaveSetting(SettingsApp, SettingsSection, "JobsPath", sett_tbxjobspath.Text);
        }

        private void AnalyzeChangesClick(object sender, EventArgs e)
        {
            Hit_Analyze_Changes(false, "");
        }

        private void GroupBox7_Enter(object sender, EventArgs e)
        {
        }

        private void GroupBox8_Enter(object sender, EventArgs e)
        {
        }

        private void TabPage8_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the board's port at 115200 baud, as the liz_ commands do; shows a message and
        /// gives false when the port cannot be opened.
        /// </summary>
        private bool OpenBoardPort()
        {
            BaudRate = 115200;
            PortClose();
            SerialPort1.PortName = ComPortLabel.Text;
            SerialPort1.BaudRate = BaudRate;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 5000;
            if (!OpenPort())
            {
                Interaction.MsgBox("Selected PORT cannot be accessed." + "\r\n" + "Please check USB plug", MsgBoxStyle.Exclamation, "Error!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the frame 0x40 0x55 cmd 0x40 (or the single byte 2 of a continued command) and
        /// waits for the acknowledgement 6, then sends the parameter block with its checksum in
        /// its last byte. Return codes as SPIF_READPAGE: 0, 129, 132 or 136.
        /// </summary>
        private byte SendCommand(byte cmd, bool continued, byte[] parameters)
        {
            byte[] array = new byte[11];
            byte[] frame = continued ? new byte[] { 2 } : new byte[] { 64, 85, cmd, 64 };
            parameters[parameters.Length - 1] = BufferHelper.ComputeChecksum(parameters, parameters.Length - 1);
            try
            {
                SerialPort1.Write(frame, 0, frame.Length);
                if (!ReadUSARTw_to(ref array, 1, false))
                {
                    return 132;
                }
                if (array[0] != 6)
                {
                    return 136;
                }
                SerialPort1.Write(parameters, 0, parameters.Length);
            }
            catch (TimeoutException)
            {
                return 129;
            }
            return 0;
        }

        /// <summary>
        /// Reads the board's log pc (35 the power-up log, 36 LogSENS) with the 16-byte key. valid
        /// is true when a log with a good checksum came back, false when the board refused (0x15).
        /// </summary>
        public byte LIZ_PageCodeLog(byte pc, ref byte[] key, ref byte[] log, ref bool valid, bool continued)
        {
            byte[] parameters = new byte[18];
            byte[] reply = new byte[1009];
            valid = false;
            parameters[0] = pc;
            Array.Copy(key, 0, parameters, 1, Math.Min(key.Length, 16));
            byte result = SendCommand(0x30, continued, parameters);
            if (result != 0)
            {
                return result;
            }
            if (!ReadUSARTw_to(ref reply, 1, false))
            {
                return 132;
            }
            if (reply[0] == 0x15)
            {
                return 0;
            }
            if (reply[0] != 6)
            {
                return 136;
            }
            if (!ReadUSARTw_to(ref reply, 1009, false))
            {
                return 132;
            }
            Array.Copy(reply, log, 1008);
            valid = BufferHelper.ComputeChecksum(reply, 1008) == reply[1008];
            return 0;
        }

        /// <summary>Sends the 16 parameter bytes (period, time) of the board's buzzer test.</summary>
        public byte LIZ_BUZZTEST(byte[] parameters)
        {
            byte[] array = new byte[17];
            Array.Copy(parameters, array, 16);
            byte result = SendCommand(0x31, false, array);
            if (result != 0)
            {
                return result;
            }
            return AckResult();
        }

        /// <summary>Reads one reply byte: 0 when it is the acknowledgement 6, else 136, or 132 on a timeout.</summary>
        private byte AckResult()
        {
            byte[] array = new byte[11];
            if (!ReadUSARTw_to(ref array, 1, false))
            {
                return 132;
            }
            return (byte)(array[0] == 6 ? 0 : 136);
        }

        /// <summary>Asks the board for the result of its last operation (one byte back) and shows it.</summary>
        public void BatOperResult()
        {
            byte[] array = new byte[11];
            if (!OpenBoardPort())
            {
                return;
            }
            byte result = SendCommand(0x32, false, new byte[1]);
            if (result == 0 && !ReadUSARTw_to(ref array, 1, false))
            {
                result = 132;
            }
            if (result == 0)
            {
                Interaction.MsgBox("Last operation result: 0x" + Conversion.Hex(array[0]), MsgBoxStyle.Information, "Information");
            }
            else
            {
                Interaction.MsgBox("Error on asking for the last result, code " + Conversions.ToString(result), MsgBoxStyle.Exclamation, "Error!");
            }
            PortClose();
        }

        /// <summary>
        /// Sends each 4 KB sector that lstSectors lists, read from file, into the board's buffer;
        /// FlashFirmware then has the board write the buffer into the console's chip.
        /// </summary>
        public void send_HitSectors2FlashBuffer(string file)
        {
            if (!OpenBoardPort())
            {
                return;
            }
            int count = lstSectors.Items.Count;
            ProgressBar1.Maximum = count - 1;
            ProgressBar1.Value = 0;
            ProgressBar1.Visible = true;
            lblAction.Text = "Sending sectors...";
            for (int i = 0; i < count; i++)
            {
                string item = Conversions.ToString(lstSectors.Items[i]);
                int start = item.Length;
                while (start > 0 && Uri.IsHexDigit(item[start - 1]))
                {
                    start--;
                }
                int address = Convert.ToInt32(item.Substring(start), 16);
                byte[] parameters = BitConverter.GetBytes(address);
                Array.Resize(ref parameters, 5);
                byte[] sector = FileValidation.FileBytesReader.GetByteArrayFromFile(file, address, 4097);
                sector[4096] = BufferHelper.ComputeChecksum(sector, 4096);
                byte result = SendCommand(0x73, false, parameters);
                if (result == 0)
                {
                    result = AckResult();
                }
                if (result == 0)
                {
                    try
                    {
                        SerialPort1.Write(sector, 0, 4097);
                        result = AckResult();
                    }
                    catch (TimeoutException)
                    {
                        result = 129;
                    }
                }
                if (result != 0)
                {
                    ProgressBar1.Visible = false;
                    lblAction.Text = "Send Error";
                    Interaction.MsgBox("Error on sending sector " + Conversion.Hex(address) + ", code " + Conversions.ToString(result), MsgBoxStyle.Exclamation, "Error!");
                    PortClose();
                    return;
                }
                ProgressBar1.Value = i;
                Application.DoEvents();
            }
            ProgressBar1.Visible = false;
            lblAction.Text = "Sectors sent";
            hitminilog(Conversions.ToString(count) + " sectors sent to the board", false);
            PortClose();
        }

        public void ms_refresh_tree()
        {
            TreeView1.Nodes.Clear();
            for (int i = 0; i < entries.Length; i++)
            {
                TreeView1.Nodes.Add("Record " + Conversions.ToString(i) + (entries[i].any_sector_valid ? "" : " (empty)"));
            }
        }

        public void ms_filldet(int i)
        {
            mslbl_jobname.Text = entries[i].any_sector_md5;
            mslbl_status.Text = entries[i].any_sector_valid ? "In use" : "Empty";
            mslbl_logdrive.Text = Conversions.ToString(entries[i].any_sector_type);
            mstxb_key.Text = BufferHelper.ToText(ref entries[i].any_sector_serial_nr, 16);
        }

        private void btn_mserase_Click(object sender, EventArgs e)
        {
            if (TreeView1.SelectedNode == null || !OpenBoardPort())
            {
                return;
            }
            int i = TreeView1.SelectedNode.Index;
            byte result = SPIF_BSERASE(786432 + i * 8192, 8, false);
            PortClose();
            if (result != 0)
            {
                Interaction.MsgBox("Error on erasing record " + Conversions.ToString(i) + ", code " + Conversions.ToString(result), MsgBoxStyle.Exclamation, "Error!");
                return;
            }
            entries[i].any_sector_valid = false;
            Interaction.MsgBox("Record " + Conversions.ToString(i) + " erased", MsgBoxStyle.Information, "Information");
        }

        /// <summary>Saves the selected record's data, in the order it has on the board, into the jobs folder.</summary>
        private void btn_mssave_Click(object sender, EventArgs e)
        {
            if (TreeView1.SelectedNode == null)
            {
                return;
            }
            int i = TreeView1.SelectedNode.Index;
            string file = Path.Combine(sett_tbxjobspath.Text, "record" + Conversions.ToString(i) + ".bin");
            using (FileStream stream = new FileStream(file, FileMode.Create))
            {
                foreach (byte[] part in new[] { entries[i].any_sector_serial_nr, entries[i].any_sector_chipid_data, entries[i].any_sector_chipid_data_copy, entries[i].any_sector_hit_data, entries[i].any_sector_plug_data, entries[i].any_sector_plug_sign, entries[i].any_sector_plug_reserved })
                {
                    stream.Write(part, 0, part.Length);
                }
            }
            Interaction.MsgBox("Record " + Conversions.ToString(i) + " saved to " + file, MsgBoxStyle.Information, "Information");
        }

        // An image's 1024-byte head: byte 0 the number of entries, byte 1 the number of 1 KB blocks
        // after the head, and from byte 16 a table of 32-byte entries: the name in 24 bytes of
        // text (padded with 0), the length in 4 bytes (little-endian), then a flag byte whose bit 0
        // asks for the entry to start on a 1 KB boundary.
        private const int EntryTable = 16;
        private const int EntrySize = 32;

        public string ReadEntryName(ref byte[] head, int i)
        {
            return System.Text.Encoding.GetEncoding(28591).GetString(head, EntryTable + i * EntrySize, 24).TrimEnd('\0');
        }

        public long ReadEntryLength(ref byte[] head, int i)
        {
            return BitConverter.ToUInt32(head, EntryTable + i * EntrySize + 24);
        }

        public bool HasEntryFlag(ref byte[] head, int i)
        {
            return (head[EntryTable + i * EntrySize + 28] & 1) != 0;
        }

        /// <summary>
        /// Writes the firmware recovered from an image, its blocks after the head, into
        /// name + "_recovered.bin". False when the image can't be read or the file can't be written.
        /// </summary>
        public bool LoadLicense(string image, string name)
        {
            try
            {
                byte[] data = File.ReadAllBytes(image);
                int length = Math.Min(data[1] * 1024, data.Length - 1024);
                using (FileStream output = new FileStream(name + "_recovered.bin", FileMode.Create))
                {
                    output.Write(data, 1024, length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
