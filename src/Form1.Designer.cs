using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Lzard_TBX_NET40
{
    public partial class Form1 : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DumpFlashToBinFile(object e, EventArgs o)
        {
            SerialPort1.PortName = StringDecoder.StringTable.Get(20844);
            SerialPort1.BaudRate = 115200;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 2000;

            short page;
            bool continued;
            int blockcount, bytecount;
            DateTime s;
            DateTime f;
            FileStream o1;

            s = DateAndTime.TimeOfDay;

            bytecount = 1024;
            blockcount = (int)Math.Round(262144.0 / bytecount);

            byte[] bytebuffer = new byte[bytecount + 1];
            if (!OpenPort())
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(20856), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(20942));
                return;
            }
            o1 = new FileStream(Application.StartupPath + StringDecoder.StringTable.Get(20958), FileMode.Create);

            for (page = 0; page <= blockcount - 1; page++)
            {
                if (page == 0)
                {
                    continued = false;
                }
                else
                {
                    continued = true;
                }
                if (SPIF_READPAGE(page * bytecount, bytecount, ref bytebuffer, continued, false) != 0)
                {
                    Interaction.MsgBox(StringDecoder.StringTable.Get(20978) + Conversion.Hex(page * bytecount), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(21034));
                    break;
                }
                o1.Write(bytebuffer, 0, bytecount);
            }
            o1.Close();
            SerialPort1.Close();

            f = DateAndTime.TimeOfDay;
            Interaction.MsgBox(StringDecoder.StringTable.Get(21050) + Conversions.ToString(DateAndTime.DateDiff(DateInterval.Second, s, f)) + StringDecoder.StringTable.Get(21094), MsgBoxStyle.Information, StringDecoder.StringTable.Get(21108));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChipEraseClick(object e, EventArgs o)
        {
            cmd_SPIF_CERASE();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteFlashFromFile(object e, EventArgs o)
        {
            OpenFileDialog1.Filter = StringDecoder.StringTable.Get(21140);
            OpenFileDialog1.FileName = "";
            DialogResult dr = OpenFileDialog1.ShowDialog();
            if (dr != DialogResult.OK)
            {
                return;
            }
            OpenFileDialog1.InitialDirectory = "";
            SerialPort1.PortName = StringDecoder.StringTable.Get(21230);
            SerialPort1.BaudRate = 115200;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 2000;

            short page;
            bool continued;
            int blockcount, bytecount;
            DateTime s;
            DateTime f;
            FileStream o1;

            s = DateAndTime.TimeOfDay;

            bytecount = 1024;
            blockcount = (int)Math.Round(262144.0 / bytecount);

            byte[] bytebuffer = new byte[bytecount + 1];

            if (!OpenPort())
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(21242), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(21328));
                return;
            }
            o1 = new FileStream(OpenFileDialog1.FileName, FileMode.Open);

            for (page = 0; page < blockcount; page++)
            {
                if (page == 0)
                {
                    continued = false;
                }
                else
                {
                    continued = true;
                }
                o1.Read(bytebuffer, 0, bytecount);
                if (SPIF_WRITEPAGE(page * bytecount, bytecount, ref bytebuffer, continued) != 0)
                {
                    Interaction.MsgBox(StringDecoder.StringTable.Get(21344) + Conversion.Hex(page * bytecount), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(21400));
                    break;
                }
            }
            o1.Close();
            SerialPort1.Close();

            f = DateAndTime.TimeOfDay;
            Interaction.MsgBox(StringDecoder.StringTable.Get(21416) + Conversions.ToString(DateAndTime.DateDiff(DateInterval.Second, s, f)) + StringDecoder.StringTable.Get(21460), MsgBoxStyle.Information, StringDecoder.StringTable.Get(21474));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OledClearClick(object e, EventArgs o)
        {
            cmd_OLED_Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BlockEraseClick(object e, EventArgs o)
        {
            SerialPort1.PortName = StringDecoder.StringTable.Get(21506);
            SerialPort1.BaudRate = 115200;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 2000;

            short i;
            bool continued;
            byte blocksize;
            DateTime s;
            DateTime f;

            s = DateAndTime.TimeOfDay;

            blocksize = 4;

            if (!OpenPort())
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(21518), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(21604));
                return;
            }

            for (i = 0; i <= 1; i++)
            {
                if (i == 0)
                {
                    continued = false;
                }
                else
                {
                    continued = true;
                }
                if (SPIF_BSERASE(i * blocksize * 1024, blocksize, continued) != 0)
                {
                    Interaction.MsgBox(StringDecoder.StringTable.Get(21620) + Conversion.Hex(i * blocksize * 1024), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(21676));
                    break;
                }
            }

            SerialPort1.Close();
            f = DateAndTime.TimeOfDay;
            Interaction.MsgBox(StringDecoder.StringTable.Get(21692) + Conversions.ToString(DateAndTime.DateDiff(DateInterval.Second, s, f)) + StringDecoder.StringTable.Get(21736), MsgBoxStyle.Information, StringDecoder.StringTable.Get(21750));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UploadFirmwareFile(object e, EventArgs o)
        {
            PortClose();
            SerialPort1.PortName = ComPortLabel.Text;
            SerialPort1.BaudRate = 115200;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 5000;
            OpenFileDialog1.Filter = StringDecoder.StringTable.Get(21784);
            OpenFileDialog1.FileName = "";
            DialogResult dr = OpenFileDialog1.ShowDialog();
            if (dr != DialogResult.OK)
            {
                return;
            }
            OpenFileDialog1.InitialDirectory = "";

            if (FileSystem.FileLen(OpenFileDialog1.FileName) / 1024.0 != 256.0)
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(21874), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(22012));
                return;
            }
            if (FileValidation.FileBytesReader.IsInvalid(OpenFileDialog1.FileName))
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(22026), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(22294));
                return;
            }

            short i, j;
            int blockcount, bytecount;
            bool failed = false;
            DateTime s;
            DateTime f;
            FileStream o1;

            s = DateAndTime.TimeOfDay;

            bytecount = 1024;
            blockcount = (int)Math.Round(FileSystem.FileLen(OpenFileDialog1.FileName) / (double)bytecount);

            byte[] bytebuffer = new byte[bytecount + 1];

            if (!OpenPort())
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(22308), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(22394));
                return;
            }
            o1 = new FileStream(OpenFileDialog1.FileName, FileMode.Open);
            ProgressBar1.Maximum = blockcount - 1;
            ProgressBar1.Value = 0;
            ProgressBar1.Visible = true;
            lblAction.Text = StringDecoder.StringTable.Get(22410);
            Enabled = false;

            for (i = 0; i <= blockcount - 1; i++)
            {
                o1.Read(bytebuffer, 0, bytecount);
                if (i == 0)
                {
                    send_STX();
                }

                if (liz_SERVEPAGE(bytecount, ref bytebuffer) != 0)
                {
                    Interaction.MsgBox(StringDecoder.StringTable.Get(22428) + Conversion.Hex(i * bytecount), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(22484));
                    failed = true;
                    break;
                }

                ProgressBar1.Value = i;
            }
            if (!failed)
            {
                j = Convert.ToInt16(Interaction.GetSetting(StringDecoder.StringTable.Get(22500), StringDecoder.StringTable.Get(22518), StringDecoder.StringTable.Get(22538), StringDecoder.StringTable.Get(22566)));
                i = Convert.ToInt16(Interaction.GetSetting(StringDecoder.StringTable.Get(22572), StringDecoder.StringTable.Get(22590), StringDecoder.StringTable.Get(22610), StringDecoder.StringTable.Get(22634)));
                try
                {
                    Interaction.SaveSetting(StringDecoder.StringTable.Get(22640), StringDecoder.StringTable.Get(22658), StringDecoder.StringTable.Get(22678), Conversions.ToString(i + 1));
                }
                catch (Exception ex)
                {
                }
            }

            ProgressBar1.Value = 0;
            ProgressBar1.Visible = false;
            lblAction.Text = StringDecoder.StringTable.Get(22702);
            Enabled = true;

            o1.Close();
            SerialPort1.Close();

            f = DateAndTime.TimeOfDay;
            Interaction.MsgBox(StringDecoder.StringTable.Get(22714) + Conversions.ToString(DateAndTime.DateDiff(DateInterval.Second, s, f)) + StringDecoder.StringTable.Get(22758), MsgBoxStyle.Information, StringDecoder.StringTable.Get(22772));
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && full.Length > root.Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OpenPort()
        {
            bool functionReturnValue;
            try
            {
                SerialPort1.Open();
                functionReturnValue = true;
            }
            catch (Exception ex)
            {
                functionReturnValue = false;
            }
            return functionReturnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownloadPagesToFile(object e, EventArgs o)
        {
            PortClose();
            SerialPort1.PortName = ComPortLabel.Text;
            SerialPort1.BaudRate = 115200;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 5000;
            SaveFileDialog1.CreatePrompt = true;
            SaveFileDialog1.OverwritePrompt = true;
            SaveFileDialog1.FileName = StringDecoder.StringTable.Get(22806);
            SaveFileDialog1.DefaultExt = StringDecoder.StringTable.Get(22822);
            SaveFileDialog1.Filter = StringDecoder.StringTable.Get(22832);

            short page;
            int blockcount, bytecount;
            DateTime s;
            DateTime f;
            FileStream o1;

            DialogResult dr = SaveFileDialog1.ShowDialog();
            if (dr != DialogResult.OK)
            {
                return;
            }

            s = DateAndTime.TimeOfDay;
            bytecount = 1024;
            blockcount = (int)Math.Round(262144.0 / bytecount);

            byte[] bytebuffer = new byte[bytecount + 1];

            if (!OpenPort())
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(22882), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(22968));
                return;
            }
            o1 = new FileStream(SaveFileDialog1.FileName, FileMode.Create);

            for (page = 0; page <= blockcount - 1; page++)
            {
                if (page == 0)
                {
                    send_STX();
                }
                if (liz_GETPAGE(bytecount, ref bytebuffer) != 0)
                {
                    Interaction.MsgBox(StringDecoder.StringTable.Get(22984) + Conversion.Hex(page * bytecount), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(23040));
                    break;
                }
                o1.Write(bytebuffer, 0, bytecount);
            }
            o1.Close();
            SerialPort1.Close();

            f = DateAndTime.TimeOfDay;
            Interaction.MsgBox(StringDecoder.StringTable.Get(23056) + Conversions.ToString(DateAndTime.DateDiff(DateInterval.Second, s, f)) + StringDecoder.StringTable.Get(23100), MsgBoxStyle.Information, StringDecoder.StringTable.Get(23114));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowLargeBmpFromFile(object e, EventArgs o)
        {
            OpenFileDialog1.Filter = StringDecoder.StringTable.Get(23146);
            OpenFileDialog1.FileName = "";
            DialogResult dr = OpenFileDialog1.ShowDialog();
            if (dr != DialogResult.OK)
            {
                return;
            }

            OpenFileDialog1.InitialDirectory = "";

            cmd_OLED_SHOWBMP(OpenFileDialog1.FileName, 24, 56, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSmallBmpFromFile(object e, EventArgs o)
        {
            OpenFileDialog1.Filter = StringDecoder.StringTable.Get(23236);
            OpenFileDialog1.FileName = "";
            DialogResult dr = OpenFileDialog1.ShowDialog();
            if (dr != DialogResult.OK)
            {
                return;
            }

            OpenFileDialog1.InitialDirectory = "";

            cmd_OLED_SHOWBMP(OpenFileDialog1.FileName, 16, 48, true);
        }

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private void ShowSmallBmpFolder(object e, EventArgs o)
        {
            string kk;
            for (kk = Microsoft.VisualBasic.FileSystem.Dir(StringDecoder.StringTable.Get(23326), Microsoft.VisualBasic.FileAttribute.Archive); Operators.CompareString(kk, "", false) != 0; kk = Microsoft.VisualBasic.FileSystem.Dir())
            {
                cmd_OLED_SHOWBMP(StringDecoder.StringTable.Get(23412) + kk, 16, 48, true);
                if (Interaction.MsgBox(StringDecoder.StringTable.Get(23498), MsgBoxStyle.OkCancel | MsgBoxStyle.Information, StringDecoder.StringTable.Get(23548)) == MsgBoxResult.Cancel)
                {
                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private void ShowLargeBmpFolder(object e, EventArgs o)
        {
            string kk;
            for (kk = Microsoft.VisualBasic.FileSystem.Dir(StringDecoder.StringTable.Get(23562), Microsoft.VisualBasic.FileAttribute.Archive); Operators.CompareString(kk, "", false) != 0; kk = Microsoft.VisualBasic.FileSystem.Dir())
            {
                cmd_OLED_SHOWBMP(StringDecoder.StringTable.Get(23636) + kk, 24, 56, true);
                if (Interaction.MsgBox(StringDecoder.StringTable.Get(23710), MsgBoxStyle.OkCancel | MsgBoxStyle.Information, StringDecoder.StringTable.Get(23760)) == MsgBoxResult.Cancel)
                {
                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExtractFilesFromFlash(object e, EventArgs o)
        {
            // file read out to main file & spilt files
            int i = 0;
            byte i1;

            byte[] b0;
            byte[] b1;

            string tex;
            string outmainname;
            string outname;

            bool dum;
            bool failed = false;
            int bnum;
            int count;
            long i2;
            int l;
            long filelenth;

            long startp;
            int blocnum;

            PortClose();
            SerialPort1.PortName = ComPortLabel.Text;
            SerialPort1.BaudRate = 115200;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 5000;
            SaveFileDialog1.CreatePrompt = true;
            SaveFileDialog1.OverwritePrompt = true;
            SaveFileDialog1.FileName = StringDecoder.StringTable.Get(23774);
            SaveFileDialog1.DefaultExt = StringDecoder.StringTable.Get(23796);
            SaveFileDialog1.Filter = StringDecoder.StringTable.Get(23806);

            DialogResult dr = SaveFileDialog1.ShowDialog();
            if (dr != DialogResult.OK)
            {
                return;
            }
            if (!OpenPort())
            {
                Interaction.MsgBox(StringDecoder.StringTable.Get(23856), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(23942));
                return;
            }

            tex = Strings.Replace(SaveFileDialog1.FileName, StringDecoder.StringTable.Get(23958), StringDecoder.StringTable.Get(23970), 1, -1, CompareMethod.Binary);
            var s = DateAndTime.TimeOfDay;

            b0 = new byte[1025];
            b1 = new byte[1025];

            System.IO.FileStream i0 = new System.IO.FileStream(tex, System.IO.FileMode.Create);
            send_STX();
            if (liz_GETPAGE(1024, ref b0) != 0)
            {
                i0.Close();
                Interaction.MsgBox(StringDecoder.StringTable.Get(23982) + Conversions.ToString(i), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(24072));
            }
            else
            {
                i0.Write(b0, 0, 1024);
                blocnum = b0[1];
                i1 = b0[0];

                for (i = 0; i <= blocnum - 1; i++)
                {
                    if (liz_GETPAGE(1024, ref b1) != 0)
                    {
                        i0.Close();
                        Interaction.MsgBox(StringDecoder.StringTable.Get(24088) + Conversions.ToString(i), MsgBoxStyle.Exclamation, StringDecoder.StringTable.Get(24148));
                        failed = true;
                        break;
                    }
                    i0.Write(b1, 0, 1024);
                }

                if (!failed)
                {
                    i0.Close();

                    outmainname = Strings.Mid(tex, 1, Strings.InStrRev(tex, StringDecoder.StringTable.Get(24164), -1, CompareMethod.Text));

                    startp = 1024;
                    i0 = new System.IO.FileStream(tex, System.IO.FileMode.Open);
                    for (i = 0; i <= i1 - 1; i++)
                    {
                        outname = ReadEntryName(ref b0, i);
                        filelenth = ReadEntryLength(ref b0, i);
                        dum = HasEntryFlag(ref b0, i);
                        bnum = (int)(filelenth / 1024L + 1L);
                        if (dum)
                        {
                            if ((startp & 1023L) > 0L)
                            {
                                startp = startp + 1024L & ~1023L;
                            }
                        }

                        i2 = startp;
                        i0.Seek(i2, System.IO.SeekOrigin.Begin);
                        if (IsInsideFolder(outmainname, outmainname + outname))
                        {
                            System.IO.FileStream i4 = new System.IO.FileStream(outmainname + outname, System.IO.FileMode.Create);
                            {
                                for (l = 0; l <= bnum - 1; l++)
                                {
                                    if (l == bnum - 1)
                                    {
                                        count = (int)(filelenth & 1023L);
                                    }
                                    else
                                    {
                                        count = 1024;
                                    }
                                    i0.Read(b1, 0, count);
                                    i4.Write(b1, 0, count);
                                }
                            }
                            i4.Close();
                        }
                        startp = i2 + filelenth;
                    }
                    i0.Close();
                    LoadLicense(tex, SaveFileDialog1.FileName);
                }
            }

            SerialPort1.Close();

            var f2 = DateAndTime.TimeOfDay;
            Interaction.MsgBox(StringDecoder.StringTable.Get(24170) + Conversions.ToString(DateAndTime.DateDiff(DateInterval.Second, s, f2)) + StringDecoder.StringTable.Get(24214), MsgBoxStyle.Information, StringDecoder.StringTable.Get(24228));
        }
    }
}
