using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Lzard_TBX_NET40;

namespace Lzard_TBX_NET40
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Full chip erase. The board must answer 6 to the command frame, then 6 again after the
        /// host confirms with its own 6. The port name and timing are fixed here and in the other
        /// cmd_ methods.
        /// </summary>
        public void cmd_SPIF_CERASE()
        {
            this.SerialPort1.PortName = "COM22";
            this.SerialPort1.BaudRate = 115200;
            this.SerialPort1.WriteTimeout = 1000;
            this.SerialPort1.ReadTimeout = 2000;
            byte[] array = new byte[4];
            byte[] array2 = new byte[11];
            if (!this.OpenPort())
            {
                Interaction.MsgBox("Unable to open port", MsgBoxStyle.Exclamation, "Error!");
            }
            else
            {
                array[0] = 64;
                array[1] = 85;
                array[2] = 80;
                array[3] = 64;
                try
                {
                    this.SerialPort1.Write(array, 0, 4);
                }
                catch (TimeoutException ex)
                {
                    Interaction.MsgBox("Write to FT232 time out!", MsgBoxStyle.Information, "Error!");
                }
                // If the write above timed out, the code still goes on to wait for a reply, so the
                // user can see two error boxes in a row.
                if (this.ReadUSARTw_to(ref array2, 1, false))
                {
                    if (array2[0] == 6)
                    {
                        array[0] = 6;
                        try
                        {
                            this.SerialPort1.Write(array, 0, 1);
                        }
                        catch (TimeoutException ex2)
                        {
                            Interaction.MsgBox("Write to FT232 time out!", MsgBoxStyle.Information, "Error!");
                        }
                        if (this.ReadUSARTw_to(ref array2, 1, false))
                        {
                            if (array2[0] == 6)
                            {
                                Interaction.MsgBox("Chip Erase OK!", MsgBoxStyle.Information, "Information");
                            }
                        }
                        else
                        {
                            Interaction.MsgBox("Read from FT232 time out!", MsgBoxStyle.Information, "Error!");
                        }
                    }
                    else
                    {
                        Interaction.MsgBox("Chip is not ready for Erase!", MsgBoxStyle.Information, "Error!");
                    }
                }
                else
                {
                    Interaction.MsgBox("Read from FT232 time out!", MsgBoxStyle.Information, "Error!");
                }
                this.SerialPort1.Close();
            }
        }

        /// <summary>
        /// Display clear uses a single acknowledgement. Only a wrong reply or a timeout is
        /// reported; success shows no message.
        /// </summary>
        public void cmd_OLED_Clear()
        {
            this.SerialPort1.PortName = "COM22";
            this.SerialPort1.BaudRate = 115200;
            this.SerialPort1.WriteTimeout = 1000;
            this.SerialPort1.ReadTimeout = 2000;
            byte[] array = new byte[4];
            byte[] array2 = new byte[11];
            if (!this.OpenPort())
            {
                Interaction.MsgBox("Unable to open port", MsgBoxStyle.Exclamation, "Error!");
            }
            else
            {
                array[0] = 64;
                array[1] = 85;
                array[2] = 97;
                array[3] = 64;
                try
                {
                    this.SerialPort1.Write(array, 0, 4);
                }
                catch (TimeoutException ex)
                {
                    Interaction.MsgBox("Write to FT232 time out!", MsgBoxStyle.Information, "Error!");
                }
                if (this.ReadUSARTw_to(ref array2, 1, false))
                {
                    if (array2[0] != 6)
                    {
                        Interaction.MsgBox("Chip is not ready for Clear!", MsgBoxStyle.Information, "Error!");
                    }
                }
                else
                {
                    Interaction.MsgBox("Read from FT232 time out!", MsgBoxStyle.Information, "Error!");
                }
                this.SerialPort1.Close();
            }
        }

        /// <summary>
        /// Reads exactly bqty bytes into buf, then, when VerifyChk is set, one more byte that is
        /// read but not compared with anything. Returns false as soon as any single byte read times
        /// out, leaving buf partly filled; buf must hold at least bqty bytes.
        /// </summary>
        public bool ReadUSARTw_to(ref byte[] buf, int bqty, bool VerifyChk = false)
        {
            bool result;
            try
            {
                byte b = 0;
                int num = bqty - 1;
                for (int i = 0; i <= num; i++)
                {
                    buf[i] = (byte)this.SerialPort1.ReadByte();
                }
                if (VerifyChk)
                {
                    // The trailing checksum byte is consumed here so it does not stay in the port
                    // buffer and get taken as the next handshake reply.
                    b = (byte)this.SerialPort1.ReadByte();
                }
                result = true;
            }
            catch (TimeoutException ex)
            {
                result = false;
            }
            return result;
        }

        private void SpifReadPageClicked(object e, EventArgs o)
        {
            this.cmd_SPIF_READPAGE(256, 512);
        }

        /// <summary>
        /// Interactive page read. The reply is 512 data bytes followed by a checksum, so array2 has
        /// room for 514 bytes. The check below compares against byte 512 regardless of isize, so a
        /// size other than 512 will not line up with the reply.
        /// </summary>
        public void cmd_SPIF_READPAGE(int iaddress, int isize)
        {
            this.SerialPort1.PortName = "COM22";
            this.SerialPort1.BaudRate = 115200;
            this.SerialPort1.WriteTimeout = 1000;
            this.SerialPort1.ReadTimeout = 2000;
            byte[] array = new byte[11];
            byte[] array2 = new byte[514];
            if (!this.OpenPort())
            {
                Interaction.MsgBox("Unable to open port", MsgBoxStyle.Exclamation, "Error!");
            }
            else
            {
                array[0] = 64;
                array[1] = 85;
                array[2] = 83;
                array[3] = 64;
                try
                {
                    this.SerialPort1.Write(array, 0, 4);
                }
                catch (TimeoutException ex)
                {
                    Interaction.MsgBox("Write to FT232 time out!", MsgBoxStyle.Information, "Error!");
                }
                if (this.ReadUSARTw_to(ref array2, 1, false))
                {
                    if (array2[0] == 6)
                    {
                        array[0] = (byte)(iaddress & 255);
                        array[1] = (byte)(iaddress / 256 & 255);
                        array[2] = (byte)(iaddress / 256 / 256 & 255);
                        array[3] = (byte)(iaddress / 256 / 256 / 256 & 255);
                        array[4] = (byte)(isize & 255);
                        array[5] = (byte)(isize / 256 & 255);
                        array[6] = Protocol.BufferHelper.ComputeChecksum(array, 6);
                        try
                        {
                            this.SerialPort1.Write(array, 0, 7);
                        }
                        catch (TimeoutException ex2)
                        {
                            Interaction.MsgBox("Write to FT232 time out!", MsgBoxStyle.Information, "Error!");
                        }
                        if (this.ReadUSARTw_to(ref array2, 1, false))
                        {
                            if (array2[0] == 6)
                            {
                                // Unlike SPIF_READPAGE, this reads the checksum byte into the
                                // buffer so it can be compared.
                                if (this.ReadUSARTw_to(ref array2, 513, false))
                                {
                                    if (Protocol.BufferHelper.ComputeChecksum(array2, 512) == array2[512])
                                    {
                                        Interaction.MsgBox("Read Data OK!", MsgBoxStyle.Information, "Information");
                                    }
                                    else
                                    {
                                        Interaction.MsgBox("Read Data Checksum invalid!", MsgBoxStyle.Information, "Error!");
                                    }
                                }
                                else
                                {
                                    Interaction.MsgBox("Chip is not ready for Read Data OK!", MsgBoxStyle.Information, "Error!");
                                }
                            }
                            else
                            {
                                Interaction.MsgBox("Chip is not ready for Verify Data!", MsgBoxStyle.Information, "Error!");
                            }
                        }
                        else
                        {
                            Interaction.MsgBox("Read from FT232 time out!", MsgBoxStyle.Information, "Error!");
                        }
                    }
                    else
                    {
                        Interaction.MsgBox("Chip is not ready for ReadPage!", MsgBoxStyle.Information, "Error!");
                    }
                }
                else
                {
                    Interaction.MsgBox("Read from FT232 time out!", MsgBoxStyle.Information, "Error!");
                }
                this.SerialPort1.Close();
            }
        }

        /// <summary>
        /// Reads isize bytes of flash into buf. Return codes shared by the SPIF_ and liz_ helpers:
        /// 0 success, 129 write timeout, 132 read timeout, 136 the board answered with something
        /// other than 6. These helpers neither open nor close the port, so the caller must have it
        /// open.
        /// </summary>
        public byte SPIF_READPAGE(int iaddress, int isize, ref byte[] buf, bool bContinuedRead = false, bool bSendAddress = false)
        {
            byte[] array = new byte[11];
            int num;
            // A fresh read sends the four-byte command frame, which starts and ends with 64; a
            // continued read sends a single byte instead, 16 when a new address follows and 2
            // otherwise.
            if (bContinuedRead == false)
            {
                array[0] = 64;
                array[1] = 85;
                array[2] = 83;
                array[3] = 64;
                num = 4;
            }
            else
            {
                if (bSendAddress)
                {
                    array[0] = 16;
                }
                else
                {
                    array[0] = 2;
                }
                num = 1;
            }
            byte result;
            try
            {
                this.SerialPort1.Write(array, 0, num);
            }
            catch (TimeoutException ex)
            {
                result = 129;
                return result;
            }
            // The board acknowledges and expects the address/size block only after a full command
            // frame or a 16; with a plain 2 it goes straight to the data acknowledgement.
            if (!bContinuedRead || bSendAddress)
            {
                if (!this.ReadUSARTw_to(ref buf, 1, false))
                {
                    result = 132;
                    return result;
                }
                if (buf[0] != 6)
                {
                    result = 136;
                    return result;
                }
                // The address goes out little-endian in four bytes, then the size in two, then a
                // checksum over those six bytes. For example, 256 becomes 00 01 00 00, and a size
                // of 512 becomes 00 02. Sizes above 65535 lose their high bits.
                array[0] = (byte)(iaddress & 255);
                array[1] = (byte)(iaddress / 256 & 255);
                array[2] = (byte)(iaddress / 256 / 256 & 255);
                array[3] = (byte)(iaddress / 256 / 256 / 256 & 255);
                array[4] = (byte)(isize & 255);
                array[5] = (byte)(isize / 256 & 255);
                array[6] = Protocol.BufferHelper.ComputeChecksum(array, 6);
                try
                {
                    this.SerialPort1.Write(array, 0, 7);
                }
                catch (TimeoutException ex2)
                {
                    result = 129;
                    return result;
                }
            }
            if (this.ReadUSARTw_to(ref buf, 1, false))
            {
                if (buf[0] == 6)
                {
                    // buf receives the isize data bytes, and the checksum byte after them is read
                    // off the port but not stored or checked.
                    if (this.ReadUSARTw_to(ref buf, isize, true))
                    {
                        result = 0;
                    }
                    else
                    {
                        result = 132;
                    }
                }
                else
                {
                    result = 136;
                }
            }
            else
            {
                result = 132;
            }
            return result;
        }

        /// <summary>
        /// Erases flash starting at iaddress. Unlike the page commands, the size here is a single
        /// byte, so the parameter block is five bytes plus a checksum instead of six plus one.
        /// </summary>
        public byte SPIF_BSERASE(int iaddress, byte isize, bool bContinuedRead = false)
        {
            byte[] array = new byte[11];
            int num;
            if (bContinuedRead == false)
            {
                array[0] = 64;
                array[1] = 85;
                array[2] = 81;
                array[3] = 64;
                num = 4;
            }
            else
            {
                array[0] = 2;
                num = 1;
            }
            byte result;
            try
            {
                this.SerialPort1.Write(array, 0, num);
            }
            catch (TimeoutException ex)
            {
                result = 129;
                return result;
            }
            if (!bContinuedRead)
            {
                // array is reused as the receive buffer, so its command bytes are overwritten
                // before the parameter block is built.
                if (!this.ReadUSARTw_to(ref array, 1, false))
                {
                    result = 132;
                    return result;
                }
                if (array[0] != 6)
                {
                    result = 136;
                    return result;
                }
                array[0] = (byte)(iaddress & 255);
                array[1] = (byte)(iaddress / 256 & 255);
                array[2] = (byte)(iaddress / 256 / 256 & 255);
                array[3] = (byte)(iaddress / 256 / 256 / 256 & 255);
                array[4] = isize;
                array[5] = Protocol.BufferHelper.ComputeChecksum(array, 5);
                try
                {
                    this.SerialPort1.Write(array, 0, 6);
                }
                catch (TimeoutException ex2)
                {
                    result = 129;
                    return result;
                }
            }
            if (this.ReadUSARTw_to(ref array, 1, false))
            {
                if (array[0] == 6)
                {
                    result = 0;
                }
                else
                {
                    result = 136;
                }
            }
            else
            {
                result = 132;
            }
            return result;
        }

        /// <summary>
        /// Writes isize bytes from buf to flash. buf must have room for isize + 1 bytes, because
        /// the checksum is stored at buf[isize] and sent along with the data.
        /// </summary>
        public byte SPIF_WRITEPAGE(int iaddress, int isize, ref byte[] buf, bool bContinuedRead = false)
        {
            byte[] array = new byte[11];
            // The checksum is computed before any I/O, so buf is modified even when the command
            // later fails.
            buf[isize] = Protocol.BufferHelper.ComputeChecksum(buf, isize);
            int num;
            if (bContinuedRead == false)
            {
                array[0] = 64;
                array[1] = 85;
                array[2] = 82;
                array[3] = 64;
                num = 4;
            }
            else
            {
                array[0] = 2;
                num = 1;
            }
            byte result;
            try
            {
                this.SerialPort1.Write(array, 0, num);
            }
            catch (TimeoutException ex)
            {
                result = 129;
                return result;
            }
            if (!bContinuedRead)
            {
                if (!this.ReadUSARTw_to(ref array, 1, false))
                {
                    result = 132;
                    return result;
                }
                if (array[0] != 6)
                {
                    result = 136;
                    return result;
                }
                array[0] = (byte)(iaddress & 255);
                array[1] = (byte)(iaddress / 256 & 255);
                array[2] = (byte)(iaddress / 256 / 256 & 255);
                array[3] = (byte)(iaddress / 256 / 256 / 256 & 255);
                array[4] = (byte)(isize & 255);
                array[5] = (byte)(isize / 256 & 255);
                array[6] = Protocol.BufferHelper.ComputeChecksum(array, 6);
                try
                {
                    this.SerialPort1.Write(array, 0, 7);
                }
                catch (TimeoutException ex2)
                {
                    result = 129;
                    return result;
                }
            }
            // The data block is sent only after the board acknowledges the parameters (or the
            // continuation byte), and a second 6 confirms that the write was accepted.
            if (this.ReadUSARTw_to(ref array, 1, false))
            {
                if (array[0] == 6)
                {
                    try
                    {
                        this.SerialPort1.Write(buf, 0, isize + 1);
                    }
                    catch (TimeoutException ex3)
                    {
                        result = 129;
                        return result;
                    }
                    if (this.ReadUSARTw_to(ref array, 1, false))
                    {
                        if (array[0] == 6)
                        {
                            result = 0;
                        }
                        else
                        {
                            result = 136;
                        }
                    }
                    else
                    {
                        result = 132;
                    }
                }
                else
                {
                    result = 136;
                }
            }
            else
            {
                result = 132;
            }
            return result;
        }

        /// <summary>
        /// Sends a single STX byte (2). This is the same byte the continued SPIF_ commands and the
        /// liz_ routines use as their start marker.
        /// </summary>
        public byte send_STX()
        {
            byte[] array = new byte[2];
            array[0] = 2;
            byte result;
            try
            {
                this.SerialPort1.Write(array, 0, 1);
            }
            catch (TimeoutException ex)
            {
                result = 129;
                return result;
            }
            return 0;
        }

        public byte send_ETX()
        {
            byte[] array = new byte[2];
            array[0] = 3;
            byte result;
            try
            {
                this.SerialPort1.Write(array, 0, 1);
            }
            catch (TimeoutException ex)
            {
                result = 129;
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Board-initiated transfer: waits for the board to send STX (2), then answers with isize
        /// data bytes and a checksum, and expects a 6 back. buf needs isize + 1 bytes of room.
        /// </summary>
        public byte liz_SERVEPAGE(int isize, ref byte[] buf)
        {
            byte[] array = new byte[11];
            buf[isize] = Protocol.BufferHelper.ComputeChecksum(buf, isize);
            byte result;
            if (this.ReadUSARTw_to(ref array, 1, false))
            {
                if (array[0] == 2)
                {
                    try
                    {
                        this.SerialPort1.Write(buf, 0, isize + 1);
                    }
                    catch (TimeoutException ex)
                    {
                        result = 129;
                        return result;
                    }
                    if (this.ReadUSARTw_to(ref array, 1, false))
                    {
                        if (array[0] == 6)
                        {
                            result = 0;
                        }
                        else
                        {
                            result = 136;
                        }
                    }
                    else
                    {
                        result = 132;
                    }
                }
                else
                {
                    result = 136;
                }
            }
            else
            {
                result = 132;
            }
            return result;
        }

        /// <summary>
        /// Board-initiated transfer in the other direction: on STX from the board it sends an
        /// acknowledgement (6), then takes isize bytes plus a checksum byte that is read but not
        /// checked.
        /// </summary>
        public byte liz_GETPAGE(int isize, ref byte[] buf)
        {
            byte[] array = new byte[11];
            byte result;
            if (this.ReadUSARTw_to(ref array, 1, false))
            {
                if (array[0] == 2)
                {
                    array[0] = 6;
                    try
                    {
                        this.SerialPort1.Write(array, 0, 1);
                    }
                    catch (TimeoutException ex)
                    {
                        result = 129;
                        return result;
                    }
                    if (this.ReadUSARTw_to(ref buf, isize, true))
                    {
                        result = 0;
                    }
                    else
                    {
                        result = 132;
                    }
                }
                else
                {
                    result = 136;
                }
            }
            else
            {
                result = 132;
            }
            return result;
        }

        private void BrowseBmpClicked(object e, EventArgs o)
        {
            this.OpenFileDialog1.Filter = "Bitmap files (*.bmp)|*.bmp|(*.*)|*.*";
            this.OpenFileDialog1.FileName = "";
            DialogResult dialogResult = this.OpenFileDialog1.ShowDialog();
            if (dialogResult != DialogResult.OK)
            {
                return;
            }
            this.OpenFileDialog1.InitialDirectory = "";
            this.cmd_OLED_SHOWBMP(this.OpenFileDialog1.FileName, 0, 0, true);
        }

        /// <summary>
        /// Sends a bitmap to the display at row brow and column bcol. convertBMP supplies the pixel
        /// bytes together with the two values sent as b and b2, and isize is the number of bytes.
        /// </summary>
        public void cmd_OLED_SHOWBMP(string sfile, byte brow, byte bcol, bool Invertbits = true)
        {
            byte[] array2 = new byte[11];
            SerialPort1.PortName = "COM22";
            SerialPort1.BaudRate = 115200;
            SerialPort1.WriteTimeout = 1000;
            SerialPort1.ReadTimeout = 2000;
            byte[] array = new byte[11];
            byte[] array3 = new byte[1];
            byte b = 0;
            byte b2 = 0;
            int isize = 0;
            if (convertBMP(ref array3, ref b, ref b2, ref isize, sfile, Invertbits))
            {
                // The buffer is grown by one byte so the checksum can follow the pixel data.
                // Utils.CopyArray keeps the existing contents.
                array3 = (byte[])Utils.CopyArray(array3, new byte[isize + 1]);
                array3[isize] = Protocol.BufferHelper.ComputeChecksum(array3, isize);
            }
            else
            {
                Interaction.MsgBox("Bitmap file invalid!" , MsgBoxStyle.Information, "Information");
                // The port has not been opened yet at this point, so this Close has nothing to
                // release.
                SerialPort1.Close();
                return;
            }
            if (OpenPort() == false)
            {
                Interaction.MsgBox("Unable to open port", MsgBoxStyle.Exclamation, "Error!");
                return;
            }
            else
            {
                array[0] = 64;
                array[1] = 85;
                array[2] = 96;
                array[3] = 64;
                try
                {
                    SerialPort1.Write(array, 0, 4);
                }
                catch (TimeoutException ex)
                {
                    ProjectData.SetProjectError(ex);
                    Interaction.MsgBox("Write to FT232 time out!", MsgBoxStyle.Information, "Error!");
                    ProjectData.ClearProjectError();
                }
                if (ReadUSARTw_to(ref array2, 1, false))
                {
                    if (array2[0] == 6)
                    {
                        // Parameter block: row, column, the two values from convertBMP, then the
                        // size as two little-endian bytes, followed by a checksum over those six
                        // bytes.
                        array[0] = brow;
                        array[1] = bcol;
                        array[2] = b;
                        array[3] = b2;
                        array[4] = (byte)(isize & 255);
                        array[5] = (byte)(isize / 256 & 255);
                        array[6] = Protocol.BufferHelper.ComputeChecksum(array, 6);
                        try
                        {
                            SerialPort1.Write(array, 0, 7);
                        }
                        catch (TimeoutException ex2)
                        {
                            ProjectData.SetProjectError(ex2);
                            Interaction.MsgBox("Write to FT232 time out!", MsgBoxStyle.Information, "Error!");
                            ProjectData.ClearProjectError();
                        }
                        if (ReadUSARTw_to(ref array2, 1, false))
                        {
                            if (array2[0] == 6)
                            {
                                try
                                {
                                    // isize + 1 bytes are sent so the checksum added above goes
                                    // out with the pixel data.
                                    SerialPort1.Write(array3, 0, isize + 1);
                                }
                                catch (TimeoutException ex3)
                                {
                                    ProjectData.SetProjectError(ex3);
                                    Interaction.MsgBox("Write to FT232 time out!", MsgBoxStyle.Information, "Error!");
                                    ProjectData.ClearProjectError();
                                }
                                if (ReadUSARTw_to(ref array2, 1, false))
                                {
                                    if (array2[0] != 6)
                                    {
                                        Interaction.MsgBox("Data writting error!", MsgBoxStyle.Information, "Error!");
                                    }
                                }
                                else
                                {
                                    Interaction.MsgBox("Read from FT232 time out!", MsgBoxStyle.Information, "Error!");
                                }
                            }
                            else
                            {
                                Interaction.MsgBox("Chip is not ready for write!", MsgBoxStyle.Information, "Error!");
                            }
                        }
                        else
                        {
                            Interaction.MsgBox("Read from FT232 time out!", MsgBoxStyle.Information, "Error!");
                        }
                    }
                    else
                    {
                        Interaction.MsgBox("Chip is not ready for send!", MsgBoxStyle.Information, "Error!");
                    }
                }
                else
                {
                    Interaction.MsgBox("Read from FT232 time out!", MsgBoxStyle.Information, "Error!");
                }
            }
            SerialPort1.Close();
        }
    }
}
