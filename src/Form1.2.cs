using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using FirmwareFiles;
using Protocol;
using StringDecoder;

namespace Lzard_TBX_NET40
{
    public partial class Form1 : global::System.Windows.Forms.Form
    {
        internal virtual System.Windows.Forms.Label Label40
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return queryLabel;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                // The handler is detached from the old label before the new one is attached, so
                // replacing the label never leaves a doubled or stale Click subscription.
                global::System.EventHandler obj = new global::System.EventHandler(OnQueryLabelClick);
                if (queryLabel != null)
                {
                    queryLabel.Click -= obj;
                }
                queryLabel = value;
                if (queryLabel != null)
                {
                    queryLabel.Click += obj;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private void OnFormLoad(object sender, global::System.EventArgs e)
        {
            loadPending = false;
            if (!CheckInstallFiles())
            {
                // EndApp stops the process here, so nothing after this runs when an install file
                // is missing.
                ProjectData.EndApp();
            }
            if ((Conversions.ToDouble(Interaction.GetSetting(StringTable.Get(14248), StringTable.Get(14266), StringTable.Get(14286), Conversions.ToString(0))) == 0d))
            {
                Interaction.SaveSetting(StringTable.Get(14314), StringTable.Get(14332), StringTable.Get(14352), Conversions.ToString(0));
            }
            if ((Conversions.ToDouble(Interaction.GetSetting(StringTable.Get(14380), StringTable.Get(14398), StringTable.Get(14418), Conversions.ToString(0))) == 0d))
            {
                Interaction.SaveSetting(StringTable.Get(14442), StringTable.Get(14460), StringTable.Get(14480), Conversions.ToString(0));
            }
            appVersion = BufferHelper.ReadVersion(StringTable.Get(14504));
            progress = 0d;
            LoadTemplates();
            // entryCount is only valid after LoadTemplates, so this prompt must stay after that
            // call.
            if ((entryCount == 0) && (Interaction.MsgBox(StringTable.Get(14516), MsgBoxStyle.Question | MsgBoxStyle.YesNo, StringTable.Get(14814)) == MsgBoxResult.Yes))
            {
                global::System.Diagnostics.Process.Start(StringTable.Get(14834));
            }
            RefreshPortMenu();
            LoadAppSettings();
            // These port settings are fixed here. PortName and BaudRate are set per command in
            // cmd_SPIF_QUERY.
            SerialPort1.DataBits = 8;
            SerialPort1.Parity = global::System.IO.Ports.Parity.None;
            SerialPort1.StopBits = global::System.IO.Ports.StopBits.One;
            SerialPort1.Handshake = global::System.IO.Ports.Handshake.None;
            SerialPort1.ReadTimeout = 1000;
            SerialPort1.WriteTimeout = 1000;
            // init_controls fills the template combo from fileEntries, so it must run after
            // LoadTemplates.
            init_controls();
            MonitorActive = false;
            Text = (Text + StringTable.Get(14900));
            cmbxkeylang.SelectedIndex = 0;
            cmbxkeydash.SelectedIndex = 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void init_controls()
        {
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(14914));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(14934));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(14976));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15018));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15060));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15102));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15144));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15186));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15228));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15270));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15312));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15356));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15400));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15440));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15480));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15520));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15564));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15608));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15656));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15700));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15744));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15786));
            cmbAV_DstLogDrive.Items.Add(StringTable.Get(15828));
            cmbAV_DstLogDrive.SelectedIndex = 0;
            init_templatecombo();
        } // init_controls
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void init_templatecombo()
        {
            cmbEV_DstCFWTemplate.Items.Clear();
            // The fixed first item keeps SelectedIndex 0 valid even when no templates were found.
            cmbEV_DstCFWTemplate.Items.Add(StringTable.Get(15870));
            int start = 0;
            int last = (entryCount - 1);
            for (int i = start; i <= last; i = (i + 1))
            {
                cmbEV_DstCFWTemplate.Items.Add(fileEntries[i].Title);
            } // for
            cmbEV_DstCFWTemplate.SelectedIndex = 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private void LoadTemplates()
        {
            bool found;
            string pattern = Application.StartupPath + StringTable.Get(15890);
            // Dir with a pattern starts the listing, and each Dir() call without arguments returns
            // the next match until it returns "".
            string name = FileSystem.Dir(pattern, FileAttribute.Normal);
            entryCount = 0;
            FileHelpers.FirmwareFileInfo info = default(FileHelpers.FirmwareFileInfo);
            info.Title = "";
            info.Description = "";
            info.Version = "";
            info.FileName = "";
            while (Operators.CompareString(name, "", false) != 0)
            {
                string path = Application.StartupPath + StringTable.Get(15924) + name;
                if (FileHelpers.ReadInfo(path, ref info))
                {
                    // The array grows by one element for each file that ReadInfo accepts, keeping
                    // the listing order. Rejected files leave entryCount unchanged.
                    fileEntries = ((FileHelpers.FirmwareFileInfo[])Utils.CopyArray(fileEntries, new FileHelpers.FirmwareFileInfo[entryCount + 1]));
                    fileEntries[entryCount] = info;
                    entryCount += 1;
                }
                name = FileSystem.Dir();
            }
            found = false;
            langVersion = 0d;
            int langStart = 0;
            int langLast = (entryCount - 1);
            for (int i = langStart; i <= langLast; i = (i + 1))
            {
                // Every matching entry at version 106 or above overwrites the previous one, so the
                // last match in Dir order wins, not the highest version. The non-short-circuit &
                // converts Version for every entry, and Convert.ToDecimal throws on a non-numeric
                // version.
                if (((Strings.InStr(fileEntries[i].Title, StringTable.Get(15958), CompareMethod.Text) != 0)
                     & ((decimal.Compare(Convert.ToDecimal(fileEntries[i].Version), 106m) >= 0))))
                {
                    langVersion = Convert.ToDouble(Convert.ToDecimal(fileEntries[i].Version));
                    langFileName = fileEntries[i].FileName;
                    found = true;
                }
            } // for
            if ((!found && (Interaction.MsgBox(StringTable.Get(15974), MsgBoxStyle.Question | MsgBoxStyle.YesNo, StringTable.Get(16560)) == MsgBoxResult.Yes)))
            {
                global::System.Diagnostics.Process.Start(StringTable.Get(16614));
            }
            found = false;
            dashVersion = 0d;
            int dashStart = 0;
            int dashLast = (entryCount - 1);
            for (int i = dashStart; i <= dashLast; i = (i + 1))
            {
                // The same last-match rule applies here, with a different title substring.
                if (((Strings.InStr(fileEntries[i].Title, StringTable.Get(16680), CompareMethod.Text) != 0)
                     & ((decimal.Compare(Convert.ToDecimal(fileEntries[i].Version), 106m) >= 0))))
                {
                    dashVersion = Convert.ToDouble(Convert.ToDecimal(fileEntries[i].Version));
                    dashFileName = fileEntries[i].FileName;
                    found = true;
                }
            } // for
            if ((!found && (Interaction.MsgBox(StringTable.Get(16700), MsgBoxStyle.Question | MsgBoxStyle.YesNo, StringTable.Get(17288)) == MsgBoxResult.Yes)))
            {
                global::System.Diagnostics.Process.Start(StringTable.Get(17342));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private bool CheckInstallFiles()
        {
            // The files are checked in this order and only the first one missing is reported.
            if ((Operators.CompareString(FileSystem.Dir(Application.StartupPath + StringTable.Get(17408), FileAttribute.Normal), "", false) == 0))
            {
                Interaction.MsgBox(StringTable.Get(17432) + Application.StartupPath + StringTable.Get(17454), MsgBoxStyle.Exclamation, StringTable.Get(17510));
                return false;
            }
            if ((Operators.CompareString(FileSystem.Dir(Application.StartupPath + StringTable.Get(17538), FileAttribute.Directory), "", false) == 0))
            {
                Interaction.MsgBox(StringTable.Get(17570) + Application.StartupPath + StringTable.Get(17596), MsgBoxStyle.Exclamation, StringTable.Get(17660));
                return false;
            }
            if ((Operators.CompareString(FileSystem.Dir(Application.StartupPath + StringTable.Get(17692), FileAttribute.Normal), "", false) == 0))
            {
                Interaction.MsgBox(StringTable.Get(17714) + Application.StartupPath + StringTable.Get(17736), MsgBoxStyle.Exclamation, StringTable.Get(17790));
                return false;
            }
            if ((Operators.CompareString(FileSystem.Dir(Application.StartupPath + StringTable.Get(17818), FileAttribute.Normal), "", false) == 0))
            {
                Interaction.MsgBox(StringTable.Get(17854) + Application.StartupPath + StringTable.Get(17876), MsgBoxStyle.Exclamation, StringTable.Get(17944));
                return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQueryLabelClick(object sender, global::System.EventArgs e)
        {
            cmd_SPIF_QUERY();
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool convertBMP(ref byte[] buf, ref byte bheight, ref byte bwidth, ref int size, string sfile, bool Invertbits = true)
        {
            // The file is read twice: once through VB file number 1 for the two headers, then
            // again through a FileStream for the pixel data. Number 1 must be free here and is
            // closed before the stream opens.
            FileSystem.FileOpen(1, sfile, OpenMode.Binary, OpenAccess.Default, OpenShare.Default, -1);
            int ln = 1;
            byte[,] rgb;
            byte x;
            int y;
            int z, j;
            int k;

            int b_per_line;
            int bit_padding;
            int bit_align;
            int i;
            int traw;
            string temp;
            FileStream fstream;
            byte[,] bits;
            int j0;

            // FileGet needs a boxed ValueType passed by ref, so each header is boxed, filled and
            // unboxed back. A null result leaves the default record.
            ValueType record = bmpFileHeader;
            FileSystem.FileGet(ln, ref record, -1L);
            bmpFileHeader = (record == null) ? default(NativeLayouts.NativeStructs.CompactRecord) : (NativeLayouts.NativeStructs.CompactRecord)record;
            record = bmpInfoHeader;
            FileSystem.FileGet(ln, ref record, -1L);
            bmpInfoHeader = (record == null) ? default(NativeLayouts.NativeStructs.WideRecord) : (NativeLayouts.NativeStructs.WideRecord)record;
            int[] fileNumbers = new int[1];
            fileNumbers[0] = 1;
            FileSystem.FileClose(fileNumbers);
            // first 14 bytes = header
            if (bmpFileHeader.Signature != 19778)
            {
                Interaction.MsgBox(StringTable.Get(17972), MsgBoxStyle.Exclamation, StringTable.Get(18018));
                return false;
            }
            // next 40 bytes, a bmp info header with header size of 40 bytes
            if (bmpInfoHeader.HeaderSize != 40)
            {
                Interaction.MsgBox(StringTable.Get(18034), MsgBoxStyle.Exclamation, StringTable.Get(18192));
                return false;
            }
            // check color plane (should be 1)
            if (bmpInfoHeader.Channels != 1)
            {
                Interaction.MsgBox(StringTable.Get(18208), MsgBoxStyle.Exclamation, StringTable.Get(18328));
                return false;
            }
            // (should be 0 - no compression)
            if (bmpInfoHeader.Offset != 0)
            {
                Interaction.MsgBox(StringTable.Get(18344), MsgBoxStyle.Exclamation, StringTable.Get(18428));
                return false;
            }
            // These byte casts keep only the low 8 bits, so the reported height and width are
            // exact only up to 255 pixels.
            bheight = (byte)bmpInfoHeader.Height;
            bwidth = (byte)bmpInfoHeader.Width;

            // This is whole bytes per row. For Width 20 that gives 2, so the last 4 pixel columns
            // are never read from the file.
            b_per_line = bmpInfoHeader.Width / 8;  // bytes per line (padding)

            // Bitmaps are stored in 4-byte boundaries starting from right to left  
            size = bmpInfoHeader.Height * b_per_line; // number of bytes
            // Each stored row is padded to a multiple of 4 bytes. For 2 bytes per row that is 2
            // skipped bytes. For 4 bytes per row it is 0.
            bit_padding = Conversions.ToInteger(Interaction.IIf((b_per_line % 4) > 0, 4 - (b_per_line % 4), 0));
            // Rows are grouped in bands of 8, so the height is rounded up. Height 20 gives 4 extra
            // zero rows, and rgb ends up with 24 rows.
            bit_align = Conversions.ToInteger(Interaction.IIf((bmpInfoHeader.Height % 8) > 0, 8 - (bmpInfoHeader.Height % 8), 0));

            rgb = new byte[(bmpInfoHeader.Height) + bit_align - 1 + 1, b_per_line - 1 + 1];
            // push the byte array to form byte array bits

            fstream = new FileStream(sfile, FileMode.Open);
            fstream.Seek((long)bmpFileHeader.Offset, SeekOrigin.Begin);
            // Rows are stored bottom-up, so the first row read goes into the last rgb row.
            i = ((int)bmpInfoHeader.Height - 1);
            for (j = i; j >= 0; j += -1)
            {
                for (z = 0; z <= (b_per_line - 1); z++)
                {
                    x = (byte)fstream.ReadByte();
                    // With Reserved 0 the byte is inverted when Invertbits is true. With any other
                    // Reserved value the meaning of Invertbits is reversed, so either way exactly
                    // one of the two paths applies the inversion.
                    if (bmpInfoHeader.Reserved == 0)
                    {
                        rgb[j, z] = Conversions.ToByte(Interaction.IIf(Invertbits, (byte)~x, x));
                    }
                    else
                    {
                        rgb[j, z] = Conversions.ToByte(Interaction.IIf(Invertbits, x, (byte)~x));
                    }
                } // for z
                // Padding bytes are consumed but not stored. Skipping this would shift every later
                // row.
                for (traw = 1; traw <= bit_padding; traw++)
                {
                    fstream.ReadByte();
                } // for raw
            } // for j
            fstream.Close();

            // rotate bits right byte to left byte, padding ignored
            j = ((int)(bmpInfoHeader.Height + bit_align) / 8);
            i = Conversions.ToInteger(Operators.AddObject((bmpInfoHeader.Width / 8), Interaction.IIf(bmpInfoHeader.Width % 8 != 0, 1, 0)));
            i *= 8;
            bits = new byte[j - 1 + 1, i - 1 + 1];
            for (y = 0; y <= (j - 1); y++)
            {
                // Each output byte holds one column of one band. Row y*8+k becomes bit k, so the
                // top row of the band is the least significant bit.
                for (j0 = 0; j0 <= (bmpInfoHeader.Width - 1); j0++)
                {
                    bits[y, j0] = 0;
                    k = 0;
                    do
                    {
                        x = rgb[y * 8 + k, j0 / 8];
                        // getbit counts from the least significant bit, while the leftmost pixel
                        // sits in the most significant bit. Columns inside each 8-column group
                        // therefore come out mirrored, and the swap below undoes that.
                        z = (int)getbit(x, j0 % 8);
                        bits[y, j0] |= (byte)Math.Round((z * Math.Pow(2.0, k)));
                        k += 1;
                    } while (k <= 7);
                } // for j0
            } // for y

            // flip byte right to left at index 0,7 xor ... 

            for (z = 0; z <= (j - 1); z++)
            {
                // Positions y and 7-y are swapped for y from 0 to 3. That reverses each group of 8
                // columns; going up to 7 would swap every pair back.
                for (j0 = 0; j0 <= ((i / 8)) - 1; j0++)
                {
                    y = 0;
                    do
                    {
                        x = bits[z, j0 * 8 + (7 - y)];
                        bits[z, j0 * 8 + (7 - y)] = bits[z, j0 * 8 + y];
                        bits[z, j0 * 8 + y] = x;
                        y += 1;
                    } while (y <= 3);
                } // for j0
            } // for z


            // The buffer is j*i bytes, band-major, with i bytes per band. Columns from Width up to
            // i-1 are never written and stay 0.
            buf = new byte[(j) * (i) - 1 + 1];
            for (z = 0; z <= (j - 1); z++) // pixel raws
            {
                temp = "";
                for (j0 = 0; j0 <= (bmpInfoHeader.Width - 1); j0++) // bits
                {
                    // temp is rebuilt on every band and is never kept after the loop.
                    temp += (BufferHelper.ToHex(bits[z, j0]) + StringTable.Get(18444));
                    buf[z * i + j0] = bits[z, j0];
                } // for j0
            } // for z
            // This replaces the earlier value of size, which was Height times bytes per row, with
            // the padded band size. For the example, that is 3*24 = 72.
            size = (j) * (i);
            return true;

        }
        /// <summary>
        /// This returns bit numbit, counted from the least significant bit. For 0x08 and numbit 3
        /// it gives 1. A numbit of 8 or more always gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte getbit(byte bbyte, int numbit)
        {
            byte x = bbyte;
            int first = 1;
            int last = numbit;
            for (int i = first; i <= last; i = (i + 1))
            {
                x = (byte)(x / 2);
            } // for
            return (byte)(x & 1);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object maskbit(byte bbyte, int numbit)
        {
            byte x = 1;
            int first = 1;
            int last = numbit;
            for (int i = first; i <= last; i = (i + 1))
            {
                x = (byte)(x * 2);
            } // for
            return (byte)(bbyte & x);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQueryItemClick(object sender, global::System.EventArgs e)
        {
            cmd_SPIF_QUERY();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cmd_SPIF_QUERY()
        {
            // PortName and BaudRate are set before OpenPort because they are assigned while the
            // port is closed.
            SerialPort1.PortName = (StringTable.Get(18450));
            SerialPort1.BaudRate = 115200;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 2000;
            byte[] b4 = new byte[4];
            byte[] outs = new byte[11];

            if (!OpenPort())
            {
                Interaction.MsgBox(StringTable.Get(18462), MsgBoxStyle.Exclamation, StringTable.Get(18548));
                return;
            }
            // The fixed 4-byte request sent to the device.
            b4[0] = 64;
            b4[1] = 85;
            b4[2] = 90;
            b4[3] = 64;
            try
            {
                SerialPort1.Write(b4, 0, 4);
            }
            catch (global::System.TimeoutException ex)
            {
                ProjectData.SetProjectError((global::System.Exception)ex);
                Interaction.MsgBox(StringTable.Get(18564), MsgBoxStyle.Information, StringTable.Get(18608));
                ProjectData.ClearProjectError();
            }

            // Three bytes are expected: two identifier bytes, then a byte that must equal 6 for
            // the identifier to be shown.
            if (ReadUSARTw_to(ref outs, 3, false))
            {
                if ((outs[2] == 6))
                {
                    Label1.Text = BufferHelper.ToHex(outs[0]) + BufferHelper.ToHex(outs[1]);
                }
                else
                {
                    Interaction.MsgBox(StringTable.Get(18624), MsgBoxStyle.Information, StringTable.Get(18674));
                }
            }
            else
            {
                Interaction.MsgBox(StringTable.Get(18690), MsgBoxStyle.Information, StringTable.Get(18734));
            }
            // The port is closed on every path that reaches here, including after either failure
            // message.
            SerialPort1.Close();
        }

    }
}
