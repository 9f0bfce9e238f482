using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Lzard_TBX_NET40
{
	public partial class Form1 : Form
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool get_pc23log(byte pc, ref byte[] bPCLog) {
			if (Operators.CompareString(this.txbEV_SrcKey.Text, "", false) == 0) {
				Interaction.MsgBox("No Assy ID. Enter and push[OTP LOAD] button first",
					MsgBoxStyle.Exclamation, "OTP ");
				return false;
			}
			this.BaudRate = 115200;
			this.PortClose();
			this.SerialPort1.PortName = this.ComPortLabel.Text;
			this.SerialPort1.BaudRate = this.BaudRate;
			this.SerialPort1.WriteTimeout = 1000;
			this.SerialPort1.ReadTimeout = 5000;
			this.AutoRetry = false;
			if (!this.OpenPort()) {
				Interaction.MsgBox("It's failed to connect Lightzard",
					MsgBoxStyle.Exclamation, "Get Log ");
				return false;
			}
			byte[] array3 = new byte[16];
			bool flag2 = false;
			array3 = Protocol.BufferHelper.HexToBytes(this.txbEV_SrcKey.Text);
			bool flag3 = flag2;
			byte b = this.LIZ_PageCodeLog(pc, ref array3, ref bPCLog, ref flag3, false);
			flag2 = flag3;
			byte b2 = b;
			bool result;
			if (b2 != 0) {
				Interaction.MsgBox("operation error: return code= " + Conversions.ToString(b2),
					MsgBoxStyle.Exclamation, "Get Log ");
				result = false;
			} else {
				if (flag2) {
					result = true;
				} else {
					Interaction.MsgBox("It's fail to receive any vaild response", MsgBoxStyle.Exclamation, "Get Log ");
					result = false;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveLogPc35(object sender, EventArgs e) {
			byte[] bPCLog = new byte[1008];
			if (this.get_pc23log(35, ref bPCLog)) {
				this.SaveFileDialog1.CreatePrompt = true;
				this.SaveFileDialog1.OverwritePrompt = true;
				this.SaveFileDialog1.FileName = "mylog_bootup.bin";
				this.SaveFileDialog1.DefaultExt = "bin";
				this.SaveFileDialog1.Filter = "BIN files (*.bin)|*.bin|All files (*.*)|*.*";
				DialogResult dialogResult = this.SaveFileDialog1.ShowDialog();
				if (dialogResult != DialogResult.OK) {
					return;
				}
				FileStream fileStream = new FileStream(this.SaveFileDialog1.FileName, FileMode.Create);
				fileStream.Write(bPCLog, 0, 1008);
				fileStream.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveLogPc36(object sender, EventArgs e) {
			byte[] bPCLog = new byte[1008];
			if (this.get_pc23log(36, ref bPCLog)) {
				this.SaveFileDialog1.CreatePrompt = true;
				this.SaveFileDialog1.OverwritePrompt = true;
				this.SaveFileDialog1.FileName = "mylog_LogSENS.bin";
				this.SaveFileDialog1.DefaultExt = "bin";
				this.SaveFileDialog1.Filter = "BIN files (*.bin)|*.bin|All files (*.*)|*.*";
				DialogResult dialogResult = this.SaveFileDialog1.ShowDialog();
				if (dialogResult != DialogResult.OK) {
					return;
				}
				FileStream fileStream = new FileStream(this.SaveFileDialog1.FileName, FileMode.Create);
				fileStream.Write(bPCLog, 0, 1008);
				fileStream.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CompareFileWithLogPc35(object sender, EventArgs e) {
			byte[] array = new byte[1008];
			byte[] array2 = new byte[1008];
			this.txbCompareLog.Text = "";
			this.OpenFileDialog1.Filter = "BIN files(*.bin)|*.bin|All files (*.*)|*.*";
			this.OpenFileDialog1.FileName = "";
			DialogResult dialogResult = this.OpenFileDialog1.ShowDialog();
			if (dialogResult != DialogResult.OK) {
				return;
			}
			if (FileSystem.FileLen(this.OpenFileDialog1.FileName) != 1008L) {
				Interaction.MsgBox(
					"This file is NOT normal BIN file for Ligtzrd ASIC. It must be 1008 bytes.",
					MsgBoxStyle.Information, "Compare " );
				return;
			}
			array = FileValidation.FileBytesReader.GetByteArrayFromFile(this.OpenFileDialog1.FileName, 0L, 1008);
			if (this.get_pc23log(35, ref array2)) {
				compare_logs(ref array, ref array2, "Stored Power_up", "Read_Back Power up");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void compare_logs(ref byte[] buf1, ref byte[] buf2, string sLabel1, string sLabel2) {
			byte[] array = new byte[16];
			byte[] array2 = new byte[16];
			string str = Strings.Mid(sLabel1 + Strings.StrDup(32, " "), 1, 32) + " || " +
			             Strings.Mid(sLabel2 + Strings.StrDup(32, " "), 1, 32) + "\r\n";
			this.txbCompareLog.Text = str;
			this.txbCompareLog.Text += Strings.StrDup(67, "-");
			int num = 0;
			do {
				Protocol.BufferHelper.CopyBytes(ref buf1, 16 + num * 16, 16, ref array, 0);
				Protocol.BufferHelper.CopyBytes(ref buf2, 16 + num * 16, 16, ref array2, 0);
				bool same = Protocol.BufferHelper.BlocksEqual(ref array, 0, 16, ref array2, 0);
				str = Conversions.ToString(Operators.AddObject(Operators.AddObject(
					Protocol.BufferHelper.ToText(ref array, 16) + " : " +
					Protocol.BufferHelper.ToText(ref array2, 16) + " ",
					Interaction.IIf(same, "Same", "Diff")), "\r\n"));
				this.txbCompareLog.Text += str;
				num++;
			} while (num <= 61);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CompareFileWithLogPc36(object sender, EventArgs e) {
			byte[] array = new byte[1008];
			byte[] array2 = new byte[1008];
			this.txbCompareLog.Text = "";
			this.OpenFileDialog1.Filter = "BIN files(*.bin)|*.bin|All files (*.*)|*.*";
			this.OpenFileDialog1.FileName = "";
			DialogResult dialogResult = this.OpenFileDialog1.ShowDialog();
			if (dialogResult != DialogResult.OK) {
				return;
			}
			if (FileSystem.FileLen(this.OpenFileDialog1.FileName) != 1008L) {
				Interaction.MsgBox(
					"This file is NOT normal BIN file for Ligtzrd ASIC. It must be 1008 bytes.",
					MsgBoxStyle.Information, "Compare");
				return;
			}
			array = FileValidation.FileBytesReader.GetByteArrayFromFile(this.OpenFileDialog1.FileName, 0L, 1008);
			if (this.get_pc23log(36, ref array2)) {
				compare_logs(ref array, ref array2, "Stored LogSENS", "Read_Back LogSens");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CompareTwoLogFiles(object sender, EventArgs e) {
			byte[] array = new byte[1008];
			byte[] array2 = new byte[1008];
			this.txbCompareLog.Text = "";
			this.OpenFileDialog1.Filter = "BIN files(*.bin)|*.bin|All files (*.*)|*.*";
			this.OpenFileDialog1.FileName = "";
			DialogResult dialogResult = this.OpenFileDialog1.ShowDialog();
			if (dialogResult != DialogResult.OK) {
				return;
			}
			if (FileSystem.FileLen(this.OpenFileDialog1.FileName) != 1008L) {
				Interaction.MsgBox(
					"This file is NOT normal BIN file for Ligtzrd ASIC. It must be 1008 bytes.",
					MsgBoxStyle.Information, "Compare");
				return;
			}
			array = FileValidation.FileBytesReader.GetByteArrayFromFile(this.OpenFileDialog1.FileName, 0L, 1008);
			this.OpenFileDialog1.Filter = "BIN files(*.bin)|*.bin|All files (*.*)|*.*";
			this.OpenFileDialog1.FileName = "";
			DialogResult dialogResult2 = this.OpenFileDialog1.ShowDialog();
			if (dialogResult2 != DialogResult.OK) {
				return;
			}
			if (FileSystem.FileLen(this.OpenFileDialog1.FileName) != 1008L) {
				Interaction.MsgBox(
					"This file is NOT normal BIN file for Ligtzrd ASIC. It must be 1008 bytes.",
					MsgBoxStyle.Information, "Compare");
				return;
			}
			array2 = FileValidation.FileBytesReader.GetByteArrayFromFile(this.OpenFileDialog1.FileName, 0L, 1008);
			compare_logs(ref array, ref array2, "Picked file1", "Picked file2");
		}

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		private void StartMonitor(object sender, EventArgs e) {
			if (Operators.CompareString(FileSystem.Dir(Application.StartupPath + "\\noisy2.wav", FileAttribute.Normal), "", false) == 0) {
				Interaction.MsgBox("noisy2.wav could not found in \r\n" + Application.StartupPath + "\r\n" +
				                   " Buzz may not work",
					MsgBoxStyle.Exclamation, "Buzz ");
				return;
			}
			this.MonitorActive = true;
			this.Timer1.Enabled = false;
			this.PortClose();
			this.SerialPort1.PortName = this.ComPortLabel.Text;
			this.SerialPort1.BaudRate = 115200;
			this.SerialPort1.WriteTimeout = 1000;
			this.SerialPort1.ReadTimeout = 5000;
			this.SerialPort1.ReceivedBytesThreshold = 1;
			if (!this.OpenPort()) {
				Interaction.MsgBox("It's fail to connect Lightzard",
					MsgBoxStyle.Exclamation, "Buzz Tester ");
				return;
			}
			this.Timer1.Enabled = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PlayAlarmSound(object sender, EventArgs e) {
			try {
				AudioHost.Audio.Play(Application.StartupPath + "\\noisy2.wav",
					AudioPlayMode.BackgroundLoop);
			} catch (Exception ex) {
				ProjectData.SetProjectError(ex);
				Interaction.MsgBox(
					"could not open wav file: \r\n" + Application.StartupPath + "\\noisy2.wav\r\n" +
					"Buzz test coiuld not work",
					MsgBoxStyle.Exclamation, "Buzz test");
				ProjectData.ClearProjectError();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StopMonitor(object sender, EventArgs e) {
			this.Timer1.Enabled = false;
			this.PortClose();
			this.MonitorActive = false;
			AudioHost.Audio.Stop();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFormLoadEmpty(object sender, EventArgs e) {
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFormClosingEmpty(object sender, EventArgs e) {
		}

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		private void ListFolderEntries(object sender, EventArgs e) {
			string text = "C:\\LogArea\\";
			string text2 = FileSystem.Dir(text, FileAttribute.Directory);
			int num = 0;
			this.TxbUARTLog.Text = "";
			string[] array = null;
			StreamWriter streamWriter = new StreamWriter(text + "AllLog.dat", false);
			while (Operators.CompareString(text2, "", false) != 0) {
				if ((FileSystem.GetAttr(text + text2) & FileAttribute.Directory) ==
				    FileAttribute.Directory) {
					array = (string[]) Utils.CopyArray(array, new string[num + 1]);
					array[num] = text + text2 + "\\log.bin";
					byte[] header = FileValidation.FileBytesReader.GetByteArrayFromFile(array[num], 258048L, 16);
					string text3 = Protocol.BufferHelper.ToText(ref header, -1);
					string text4 = Conversions.ToString(Operators.AddObject(Operators.AddObject(
						Strings.Mid(Conversions.ToString(num) + Strings.Space(4), 1, 4) +
						Strings.Mid(array[num] + Strings.Space(80), 1, 80) + text3,
						Interaction.IIf(Strings.Mid(text3, 1, 6) == "IMGSTS", " <<", " , ")),
						StringDecoder.StringTable.Get(104468)));
					this.TxbUARTLog.Text += text4;
					streamWriter.Write(text4);
					num++;
				}
				text2 = FileSystem.Dir();
			}
			streamWriter.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RunBuzzerTest(object sender, EventArgs e) {
			byte[] array2;
			this.BaudRate = 115200;
			this.PortClose();
			this.SerialPort1.PortName = this.ComPortLabel.Text;
			this.SerialPort1.BaudRate = this.BaudRate;
			this.SerialPort1.WriteTimeout = 1000;
			this.SerialPort1.ReadTimeout = 5000;
			this.AutoRetry = false;
			if (!this.OpenPort()) {
				Interaction.MsgBox("It's fail to connect Lightzard",
					MsgBoxStyle.Exclamation, "Buzz Test");
				return;
			}
			array2 = new byte[16];
			array2[0] = Convert.ToByte(this.txbPeriod.Text, 16);
			array2[1] = Convert.ToByte(this.txbTime.Text);
			byte b2 = LIZ_BUZZTEST(array2);
			if (b2 != 0) {
				Interaction.MsgBox("operation error: return code= " + Conversions.ToString(b2),
					MsgBoxStyle.Exclamation, "Get Log");
			}
			this.PortClose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InvokeDeviceCommand(object sender, EventArgs e) {
			BatOperResult();
		}
	}
}
