// Stand-in for the board (a USB serial adapter in front of the board's controller), which
// no machine here has. It plays the board on one end of a pseudo-terminal and links the other end
// as /dev/ttyUSB<n> and under the fixed port names that the program opens. Its SPI flash and the
// console's flash chip live in files, made erased when missing; what its display shows is
// written to a PBM file. The program's Mono must preload libptyserial.so (ptyserial.c) to open
// the pseudo-terminal as a serial port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace BoardStandIn
{
    public class Board
    {
        public const int FlashSize = 0x100000;
        public const int ChipSize = 0x40000;
        /// <summary>Where the flash holds the key that the log requests must bring, and the logs.</summary>
        public const int KeyAddress = 0xE0800;
        public const int LogAddress = 0xE0000;
        private const byte Ack = 6, Nak = 0x15, Stx = 2;
        /// <summary>The fixed port names that the program opens: COM22 and StringTable markers.</summary>
        private static readonly string[] FixedPortNames = { "COM22", "\\18450|*", "\\20844|*", "\\21230|*", "\\21506|*" };

        private readonly string flashFile, chipFile, displayFile;
        private readonly byte[] flash, chip;
        private readonly bool[,] display = new bool[64, 128];
        private readonly List<KeyValuePair<int, byte[]>> sectorBuffer = new List<KeyValuePair<int, byte[]>>();
        private bool readOutPending;
        private byte lastResult = Ack;
        private int master = -1;
        private string slaveName;
        private bool connected;
        private readonly byte[] input = new byte[8192];
        private int inputAt, inputEnd;

        private class HangUp : Exception
        {
        }

        public Board(string flashFile, string chipFile, string displayFile)
        {
            this.flashFile = flashFile;
            this.chipFile = chipFile;
            this.displayFile = displayFile;
            flash = Load(flashFile, FlashSize);
            chip = Load(chipFile, ChipSize);
        }

        public static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "--make-images")
            {
                Images.MakeDemo(args[1], args[2]);
                return 0;
            }
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Board.exe FLASH-FILE CHIP-FILE DISPLAY-FILE | --make-images RUN-FOLDER EXE-FOLDER");
                return 2;
            }
            Board board = new Board(args[0], args[1], args[2]);
            Console.WriteLine("board stand-in on " + board.Open(Environment.CurrentDirectory));
            board.Serve();
            return 0;
        }

        /// <summary>
        /// Makes the pseudo-terminal and its links: /dev/ttyUSB&lt;n&gt;, which it returns, and the
        /// fixed port names in linkFolder.
        /// </summary>
        public string Open(string linkFolder)
        {
            master = posix_openpt(2 | 0x100);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                throw new IOException("no pseudo-terminal");
            }
            slaveName = Marshal.PtrToStringAnsi(ptsname(master));
            byte[] termios = new byte[256];
            tcgetattr(master, termios);
            cfmakeraw(termios);
            tcsetattr(master, 0, termios);
            // A link is one that an earlier stand-in left; a real adapter's port is a device.
            int n = 0;
            while (File.Exists("/dev/ttyUSB" + n) && (File.GetAttributes("/dev/ttyUSB" + n) & FileAttributes.ReparsePoint) == 0)
            {
                n++;
            }
            string port = "/dev/ttyUSB" + n;
            List<string> links = new List<string> { port };
            foreach (string name in FixedPortNames)
            {
                links.Add(Path.Combine(linkFolder, name));
            }
            foreach (string link in links)
            {
                unlink(link);
                if (symlink(slaveName, link) != 0)
                {
                    throw new IOException("cannot link " + link);
                }
            }
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => unlink(port);
            return port;
        }

        /// <summary>Serves the program until the process ends; Start does it on a thread of its own.</summary>
        public void Serve()
        {
            while (true)
            {
                try
                {
                    Session();
                }
                catch (HangUp)
                {
                    // A real adapter drops what it had not delivered when the port is closed.
                    int slave = open(slaveName, 2 | 0x100 | 0x800);
                    tcflush(slave, 0);
                    close(slave);
                    inputAt = inputEnd = 0;
                }
            }
        }

        public void Start()
        {
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>One connection: it ends when the program closes the port.</summary>
        private void Session()
        {
            byte command = 0;
            int address = 0, size = 0;
            while (true)
            {
                byte b = Read();
                if (b == 0x40)
                {
                    Read();
                    command = Read();
                    Read();
                    Command(command, ref address, ref size);
                }
                else if (b == 0x10 && command == 0x53)
                {
                    Command(command, ref address, ref size);
                }
                else if (b == Stx && (command == 0x51 || command == 0x52 || command == 0x53))
                {
                    address += command == 0x51 ? size * 1024 : size;
                    Continue(command, address, size);
                }
                else if (b == Stx && command == 0x30)
                {
                    Command(command, ref address, ref size);
                }
                else if (b == Stx)
                {
                    PageSession();
                }
            }
        }

        private void Command(byte command, ref int address, ref int size)
        {
            byte[] p;
            switch (command)
            {
                case 0x5A:
                    int log2 = 0;
                    while ((1 << log2) < flash.Length)
                    {
                        log2++;
                    }
                    Write(0xEF, (byte)log2, Ack);
                    return;
                case 0x50:
                    Write(Ack);
                    if (Read() == Ack)
                    {
                        Fill(flash, 0, flash.Length);
                        Store(flashFile, flash, 0, flash.Length);
                        Finish(Ack);
                    }
                    return;
                case 0x51:
                    Write(Ack);
                    if (Parameters(6, out p))
                    {
                        address = BitConverter.ToInt32(p, 0);
                        size = p[4];
                        Continue(command, address, size);
                    }
                    return;
                case 0x52:
                case 0x53:
                    Write(Ack);
                    if (Parameters(7, out p))
                    {
                        address = BitConverter.ToInt32(p, 0);
                        size = BitConverter.ToUInt16(p, 4);
                        Continue(command, address, size);
                    }
                    return;
                case 0x60:
                    Write(Ack);
                    if (Parameters(7, out p))
                    {
                        Write(Ack);
                        byte[] pixels = ReadBlock(BitConverter.ToUInt16(p, 4));
                        if (pixels != null)
                        {
                            Draw(p[0], p[1], p[2], p[3], pixels);
                        }
                        Finish(pixels != null ? Ack : Nak);
                    }
                    return;
                case 0x61:
                    Array.Clear(display, 0, display.Length);
                    SaveDisplay();
                    Finish(Ack);
                    return;
                case 0x04:
                case 0x05:
                    Finish(Ack);
                    return;
                case 0x71:
                    readOutPending = true;
                    Finish(Ack);
                    return;
                case 0x72:
                    foreach (KeyValuePair<int, byte[]> sector in sectorBuffer)
                    {
                        Array.Copy(sector.Value, 0, chip, sector.Key, sector.Value.Length);
                    }
                    sectorBuffer.Clear();
                    Store(chipFile, chip, 0, chip.Length);
                    Finish(Ack);
                    return;
                case 0x73:
                    Write(Ack);
                    if (Parameters(5, out p))
                    {
                        Write(Ack);
                        byte[] sector = ReadBlock(4096);
                        int at = BitConverter.ToInt32(p, 0);
                        bool good = sector != null && at >= 0 && at + 4096 <= chip.Length;
                        if (good)
                        {
                            sectorBuffer.Add(new KeyValuePair<int, byte[]>(at, sector));
                        }
                        Finish(good ? Ack : Nak);
                    }
                    return;
                case 0x30:
                    Write(Ack);
                    if (Parameters(18, out p))
                    {
                        int pc = p[0];
                        bool known = pc == 35 || pc == 36;
                        for (int i = 0; i < 16; i++)
                        {
                            known &= p[1 + i] == flash[KeyAddress + i];
                        }
                        if (!known)
                        {
                            Finish(Nak);
                            return;
                        }
                        Write(Ack);
                        SendBlock(flash, LogAddress + (pc - 35) * 1024, 1008);
                        lastResult = Ack;
                    }
                    return;
                case 0x31:
                    Write(Ack);
                    if (Parameters(17, out p))
                    {
                        Console.WriteLine("buzzer: period 0x" + p[0].ToString("X2") + ", time " + p[1]);
                        Finish(Ack);
                    }
                    return;
                case 0x32:
                    Write(Ack);
                    if (Parameters(1, out p))
                    {
                        Write(lastResult);
                    }
                    return;
            }
        }

        /// <summary>The data part of a page read, page write or block erase, fresh or continued.</summary>
        private void Continue(byte command, int address, int size)
        {
            if (command == 0x51)
            {
                Fill(flash, address, size * 1024);
                Store(flashFile, flash, address, size * 1024);
                Finish(Ack);
            }
            else if (command == 0x52)
            {
                Write(Ack);
                byte[] data = ReadBlock(size);
                if (data != null)
                {
                    Array.Copy(data, 0, flash, address, size);
                    Store(flashFile, flash, address, size);
                }
                Finish(data != null ? Ack : Nak);
            }
            else
            {
                Write(Ack);
                SendBlock(flash, address, size);
            }
        }

        /// <summary>
        /// A page session, opened by a bare STX: the chip's read-out when 0x71 announced one, else
        /// the SPI flash from address 0, a page of 1024 bytes each way as the program asks.
        /// </summary>
        private void PageSession()
        {
            if (readOutPending)
            {
                readOutPending = false;
                for (int at = 0; at < chip.Length; at += 1024)
                {
                    Write(Stx);
                    if (Read() != Ack)
                    {
                        return;
                    }
                    SendBlock(chip, at, 1024);
                }
                return;
            }
            for (int at = 0; at + 1024 <= flash.Length; at += 1024)
            {
                Write(Stx);
                byte first = Read();
                if (first == Ack && !DataWithin(10))
                {
                    SendBlock(flash, at, 1024);
                    continue;
                }
                byte[] page = new byte[1025];
                page[0] = first;
                for (int i = 1; i < page.Length; i++)
                {
                    page[i] = Read();
                }
                bool good = Checksum(page, 1024) == page[1024];
                if (good)
                {
                    Array.Copy(page, 0, flash, at, 1024);
                    Store(flashFile, flash, at, 1024);
                }
                Finish(good ? Ack : Nak);
            }
        }

        private bool Parameters(int count, out byte[] p)
        {
            p = new byte[count];
            for (int i = 0; i < count; i++)
            {
                p[i] = Read();
            }
            if (Checksum(p, count - 1) == p[count - 1])
            {
                return true;
            }
            Finish(Nak);
            return false;
        }

        /// <summary>count bytes and their checksum; null when the checksum is wrong.</summary>
        private byte[] ReadBlock(int count)
        {
            byte[] data = new byte[count];
            for (int i = 0; i < count; i++)
            {
                data[i] = Read();
            }
            return Checksum(data, count) == Read() ? data : null;
        }

        private void SendBlock(byte[] memory, int address, int count)
        {
            byte[] data = new byte[count + 1];
            Array.Copy(memory, address, data, 0, Math.Max(0, Math.Min(count, memory.Length - address)));
            data[count] = Checksum(data, count);
            Write(data);
        }

        private void Finish(byte result)
        {
            lastResult = result;
            Write(result);
        }

        private static byte Checksum(byte[] data, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += data[i];
            }
            return (byte)sum;
        }

        /// <summary>Bands of 8 rows, a byte a column with the top row in bit 0, as convertBMP makes them.</summary>
        private void Draw(int row, int column, int height, int width, byte[] pixels)
        {
            int bands = (height + 7) / 8;
            int stride = pixels.Length / Math.Max(bands, 1);
            for (int band = 0; band < bands; band++)
            {
                for (int x = 0; x < width && x < stride; x++)
                {
                    for (int bit = 0; bit < 8; bit++)
                    {
                        int y = row + band * 8 + bit, c = column + x;
                        if (y < 64 && c < 128)
                        {
                            display[y, c] = (pixels[band * stride + x] >> bit & 1) != 0;
                        }
                    }
                }
            }
            SaveDisplay();
        }

        private void SaveDisplay()
        {
            using (StreamWriter pbm = new StreamWriter(displayFile))
            {
                pbm.WriteLine("P1\n128 64");
                for (int y = 0; y < 64; y++)
                {
                    for (int x = 0; x < 128; x++)
                    {
                        pbm.Write(display[y, x] ? "1" : "0");
                    }
                    pbm.WriteLine();
                }
            }
        }

        private static byte[] Load(string file, int size)
        {
            byte[] memory = new byte[size];
            Fill(memory, 0, size);
            if (File.Exists(file))
            {
                byte[] stored = File.ReadAllBytes(file);
                Array.Copy(stored, memory, Math.Min(size, stored.Length));
            }
            Store(file, memory, 0, size);
            return memory;
        }

        private static void Fill(byte[] memory, int address, int count)
        {
            for (int i = address; i < address + count && i < memory.Length; i++)
            {
                memory[i] = 0xFF;
            }
        }

        private static void Store(string file, byte[] memory, int address, int count)
        {
            count = Math.Min(count, memory.Length - address);
            using (FileStream stream = new FileStream(file, FileMode.OpenOrCreate))
            {
                stream.Seek(address, SeekOrigin.Begin);
                stream.Write(memory, address, count);
            }
        }

        private byte Read()
        {
            while (inputAt == inputEnd)
            {
                int n = read(master, input, (IntPtr)input.Length);
                if (n > 0)
                {
                    connected = true;
                    inputAt = 0;
                    inputEnd = n;
                }
                else if (Marshal.GetLastWin32Error() == 5)
                {
                    // EIO: the program has the port closed.
                    if (connected)
                    {
                        connected = false;
                        throw new HangUp();
                    }
                    Thread.Sleep(10);
                }
            }
            return input[inputAt++];
        }

        private bool DataWithin(int milliseconds)
        {
            PollFd[] fds = { new PollFd { fd = master, events = 1 } };
            return inputAt < inputEnd || (poll(fds, 1, milliseconds) > 0 && (fds[0].revents & 1) != 0);
        }

        private void Write(params byte[] data)
        {
            int done = 0;
            while (done < data.Length)
            {
                byte[] rest = new byte[data.Length - done];
                Array.Copy(data, done, rest, 0, rest.Length);
                int n = write(master, rest, (IntPtr)rest.Length);
                if (n < 0)
                {
                    connected = false;
                    throw new HangUp();
                }
                done += n;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] private static extern int tcflush(int fd, int queue);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern int write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern int poll([In, Out] PollFd[] fds, uint count, int timeout);
        [DllImport("libc")] private static extern int symlink(string target, string link);
        [DllImport("libc")] private static extern int unlink(string path);
    }
}
