using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace Lzard_TBX_NET40
{
    public partial class Form1 : Form
    {
        private IContainer components;
        private SerialPort SerialPort1;
        private OpenFileDialog OpenFileDialog1;
        private SaveFileDialog SaveFileDialog1;
        private Timer Timer1;
        private MenuStrip MenuStrip1;
        private ToolStripMenuItem PortMenu;
        private ToolStripMenuItem BoardMenu;
        private ToolStripMenuItem QueryMenuItem;
        private StatusStrip StatusStrip1;
        private ToolStripStatusLabel ComPortLabel;
        private ToolStripStatusLabel lblAction;
        private ToolStripProgressBar ProgressBar1;
        private TabControl TabControl1;
        private TabPage tabSpiFlash;
        private TabPage tabDisplay;
        private TabPage tabFirmware;
        private TabPage tabRecords;
        private TabPage tabLogs;
        private Label Label1;
        private Button btnChipErase;
        private Button btnBlockErase;
        private Button btnReadPage;
        private Button btnWriteFlash;
        private Button btnLastResult;
        private Button btnOledClear;
        private Button btnShowBmp;
        private Button btnLargeBmp;
        private Button btnSmallBmp;
        private Button btnSmallBmpFolder;
        private Button btnLargeBmpFolder;
        private Button btnUpload;
        private Button btnDownload;
        private Button btnExtract;
        private ComboBox cmbEV_DstCFWTemplate;
        private ComboBox cmbxkeylang;
        private ComboBox cmbxkeydash;
        private RadioButton RadioButton2;
        private TextBox txbFile2Flash;
        private Button LoadHitCFW;
        private ListBox lstSectors;
        private TextBox TxbLog;
        private ComboBox cmbAV_DstLogDrive;
        private TextBox txbEV_SrcKey;
        private Button btnCompareLog35;
        private Button btnCompareLog36;
        private Button btnCompareLogFiles;
        private TextBox txbCompareLog;
        private TextBox txbPeriod;
        private TextBox txbTime;
        private TextBox TxbUARTLog;

        private static T Put<T>(T control, Control parent, string text, int x, int y, int width, int height) where T : Control
        {
            control.Text = text;
            control.SetBounds(x, y, width, height);
            parent.Controls.Add(control);
            return control;
        }

        private static TextBox PutTextBox(Control parent, int x, int y, int width, int height)
        {
            TextBox box = Put(new TextBox(), parent, "", x, y, width, height);
            box.Multiline = height > 30;
            box.ScrollBars = box.Multiline ? ScrollBars.Both : ScrollBars.None;
            box.Font = box.Multiline ? new Font(FontFamily.GenericMonospace, 8f) : box.Font;
            return box;
        }

        private void InitializeComponent()
        {
            components = new Container();
            SerialPort1 = new SerialPort(components);
            OpenFileDialog1 = new OpenFileDialog();
            SaveFileDialog1 = new SaveFileDialog();
            FolderBrowserDialog1 = new FolderBrowserDialog();
            Timer1 = new Timer(components);
            ImageList1 = new ImageList(components);
            SerialPort1.DataReceived += PlayAlarmSound;

            SuspendLayout();
            Text = "Lzard_TBX_NET40";
            ClientSize = new Size(820, 560);
            Load += OnFormLoad;
            Load += OnFormLoadEmpty;
            FormClosing += OnFormClosingEmpty;

            MenuStrip1 = new MenuStrip();
            PortMenu = new ToolStripMenuItem("Port");
            PortMenu.DropDownOpening += (sender, e) => RefreshPortMenu();
            BoardMenu = new ToolStripMenuItem("Board");
            QueryMenuItem = new ToolStripMenuItem("Query board id");
            QueryMenuItem.Click += OnQueryItemClick;
            BoardMenu.DropDownItems.Add(QueryMenuItem);
            MenuStrip1.Items.AddRange(new ToolStripItem[] { PortMenu, BoardMenu });

            StatusStrip1 = new StatusStrip();
            ComPortLabel = new ToolStripStatusLabel();
            lblSpeedMode = new ToolStripStatusLabel("Normal USB");
            lblAction = new ToolStripStatusLabel();
            ProgressBar1 = new ToolStripProgressBar();
            ProgressBar1.Visible = false;
            StatusStrip1.Items.AddRange(new ToolStripItem[] { ComPortLabel, lblSpeedMode, lblAction, ProgressBar1 });

            TabControl1 = new TabControl();
            TabControl1.Dock = DockStyle.Fill;
            tabSpiFlash = new TabPage("SPI flash");
            tabDisplay = new TabPage("Display");
            tabFirmware = new TabPage("Board firmware");
            TabPage7 = new TabPage("Console flash");
            tabRecords = new TabPage("Sector records");
            tabLogs = new TabPage("Logs and buzzer");
            TabPage8 = new TabPage("Settings");
            TabControl1.TabPages.AddRange(new[] { tabSpiFlash, tabDisplay, tabFirmware, TabPage7, tabRecords, tabLogs, TabPage8 });

            // SPI flash
            Label40 = Put(new Label(), tabSpiFlash, "Query board id", 10, 14, 110, 20);
            Label40.BorderStyle = BorderStyle.FixedSingle;
            Label40.Cursor = Cursors.Hand;
            Label1 = Put(new Label(), tabSpiFlash, "", 130, 14, 100, 20);
            btnChipErase = Put(new Button(), tabSpiFlash, "Erase whole chip", 10, 50, 200, 26);
            btnChipErase.Click += ChipEraseClick;
            btnBlockErase = Put(new Button(), tabSpiFlash, "Erase two 4 KB blocks", 10, 82, 200, 26);
            btnBlockErase.Click += BlockEraseClick;
            btnReadPage = Put(new Button(), tabSpiFlash, "Read and check a page", 10, 114, 200, 26);
            btnReadPage.Click += SpifReadPageClicked;
            Button6 = Put(new Button(), tabSpiFlash, "Dump 256 KB to file", 10, 146, 200, 26);
            btnWriteFlash = Put(new Button(), tabSpiFlash, "Write file into flash", 10, 178, 200, 26);
            btnWriteFlash.Click += WriteFlashFromFile;
            btnLastResult = Put(new Button(), tabSpiFlash, "Last operation result", 10, 210, 200, 26);
            btnLastResult.Click += InvokeDeviceCommand;

            // Display
            btnOledClear = Put(new Button(), tabDisplay, "Clear display", 10, 14, 200, 26);
            btnOledClear.Click += OledClearClick;
            btnShowBmp = Put(new Button(), tabDisplay, "Show bitmap file", 10, 46, 200, 26);
            btnShowBmp.Click += BrowseBmpClicked;
            btnLargeBmp = Put(new Button(), tabDisplay, "Show large bitmap", 10, 78, 200, 26);
            btnLargeBmp.Click += ShowLargeBmpFromFile;
            btnSmallBmp = Put(new Button(), tabDisplay, "Show small bitmap", 10, 110, 200, 26);
            btnSmallBmp.Click += ShowSmallBmpFromFile;
            btnLargeBmpFolder = Put(new Button(), tabDisplay, "Show large bitmaps in turn", 10, 142, 200, 26);
            btnLargeBmpFolder.Click += ShowLargeBmpFolder;
            btnSmallBmpFolder = Put(new Button(), tabDisplay, "Show small bitmaps in turn", 10, 174, 200, 26);
            btnSmallBmpFolder.Click += ShowSmallBmpFolder;

            // Board firmware
            btnUpload = Put(new Button(), tabFirmware, "Upload firmware file", 10, 14, 200, 26);
            btnUpload.Click += UploadFirmwareFile;
            btnDownload = Put(new Button(), tabFirmware, "Download pages to file", 10, 46, 200, 26);
            btnDownload.Click += DownloadPagesToFile;
            btnExtract = Put(new Button(), tabFirmware, "Read image and split it", 10, 78, 200, 26);
            btnExtract.Click += ExtractFilesFromFlash;
            Button20 = Put(new Button(), tabFirmware, "Split image file", 10, 110, 200, 26);
            Put(new Label(), tabFirmware, "Template", 240, 18, 80, 20);
            cmbEV_DstCFWTemplate = Put(new ComboBox(), tabFirmware, "", 330, 14, 220, 24);
            Put(new Label(), tabFirmware, "Language key", 240, 50, 80, 20);
            cmbxkeylang = Put(new ComboBox(), tabFirmware, "", 330, 46, 220, 24);
            cmbxkeylang.Items.Add("Default");
            Put(new Label(), tabFirmware, "Dash key", 240, 82, 80, 20);
            cmbxkeydash = Put(new ComboBox(), tabFirmware, "", 330, 78, 220, 24);
            cmbxkeydash.Items.Add("Default");
            foreach (ComboBox combo in new[] { cmbEV_DstCFWTemplate, cmbxkeylang, cmbxkeydash })
            {
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
            }

            // Console flash
            GroupBox6 = Put(new GroupBox(), TabPage7, "Backup", 8, 8, 390, 90);
            BtnHitRead = Put(new Button(), GroupBox6, "Back up chip", 10, 20, 120, 26);
            Label25 = Put(new Label(), GroupBox6, "Backup file", 140, 25, 80, 20);
            txbhitread = PutTextBox(GroupBox6, 10, 54, 370, 22);
            RadioButton1 = Put(new RadioButton(), TabPage7, "Compare with the stored copy", 8, 108, 220, 22);
            RadioButton2 = Put(new RadioButton(), TabPage7, "Compare with a file", 8, 132, 220, 22);
            RadioButton2.Checked = true;
            txbFile2Flash = PutTextBox(TabPage7, 8, 158, 300, 22);
            LoadHitCFW = Put(new Button(), TabPage7, "Browse...", 314, 156, 84, 26);
            LoadHitCFW.Click += BrowseFirmware;
            Button19 = Put(new Button(), TabPage7, "Read chip, compare and send", 8, 190, 220, 26);
            Button14 = Put(new Button(), TabPage7, "Write sent sectors", 234, 190, 164, 26);
            lstSectors = Put(new ListBox(), TabPage7, "", 410, 14, 140, 200);
            TxbLog = PutTextBox(TabPage7, 8, 226, 790, 250);

            // Sector records
            Button21 = Put(new Button(), tabRecords, "Read sector records", 8, 8, 200, 26);
            TreeView1 = Put(new TreeView(), tabRecords, "", 8, 40, 200, 440);
            TreeView1.ImageList = ImageList1;
            TreeView1.HideSelection = false;
            GroupBox7 = Put(new GroupBox(), tabRecords, "Record", 220, 40, 570, 220);
            Label26 = Put(new Label(), GroupBox7, "Job", 10, 26, 80, 20);
            mslbl_jobname = Put(new Label(), GroupBox7, "", 100, 26, 450, 20);
            Label27 = Put(new Label(), GroupBox7, "Status", 10, 52, 80, 20);
            mslbl_status = Put(new Label(), GroupBox7, "", 100, 52, 450, 20);
            Label28 = Put(new Label(), GroupBox7, "Log drive", 10, 78, 80, 20);
            mslbl_logdrive = Put(new Label(), GroupBox7, "", 100, 78, 200, 20);
            cmbAV_DstLogDrive = Put(new ComboBox(), GroupBox7, "", 310, 74, 240, 24);
            cmbAV_DstLogDrive.DropDownStyle = ComboBoxStyle.DropDownList;
            Label29 = Put(new Label(), GroupBox7, "Key", 10, 108, 80, 20);
            mstxb_key = PutTextBox(GroupBox7, 100, 104, 450, 22);
            Label30 = Put(new Label(), GroupBox7, "Erase the record on the board, or save it into the jobs folder", 10, 140, 540, 20);
            btn_mserase = Put(new Button(), GroupBox7, "Erase", 10, 170, 120, 26);
            btn_mssave = Put(new Button(), GroupBox7, "Save", 140, 170, 120, 26);

            // Logs and buzzer
            TabControl3 = Put(new TabControl(), tabLogs, "", 4, 4, 800, 480);
            TabPage9 = new TabPage("Logs");
            TabPage10 = new TabPage("Buzzer");
            TabPage11 = new TabPage("Log folders");
            TabControl3.TabPages.AddRange(new[] { TabPage9, TabPage10, TabPage11 });
            Put(new Label(), TabPage9, "Assy ID (hex)", 8, 12, 90, 20);
            txbEV_SrcKey = PutTextBox(TabPage9, 100, 8, 300, 22);
            Button23 = Put(new Button(), TabPage9, "Save power-up log", 8, 40, 190, 26);
            Button24 = Put(new Button(), TabPage9, "Save LogSENS log", 204, 40, 190, 26);
            btnCompareLog35 = Put(new Button(), TabPage9, "Compare file with power-up log", 8, 72, 250, 26);
            btnCompareLog35.Click += CompareFileWithLogPc35;
            btnCompareLog36 = Put(new Button(), TabPage9, "Compare file with LogSENS log", 264, 72, 250, 26);
            btnCompareLog36.Click += CompareFileWithLogPc36;
            btnCompareLogFiles = Put(new Button(), TabPage9, "Compare two log files", 520, 72, 200, 26);
            btnCompareLogFiles.Click += CompareTwoLogFiles;
            txbCompareLog = PutTextBox(TabPage9, 8, 104, 770, 340);
            Put(new Label(), TabPage10, "Period (hex)", 8, 12, 90, 20);
            txbPeriod = PutTextBox(TabPage10, 100, 8, 60, 22);
            txbPeriod.Text = "10";
            Put(new Label(), TabPage10, "Time", 180, 12, 50, 20);
            txbTime = PutTextBox(TabPage10, 230, 8, 60, 22);
            txbTime.Text = "5";
            Button26 = Put(new Button(), TabPage10, "Buzzer test", 8, 40, 190, 26);
            Button27 = Put(new Button(), TabPage10, "Start buzz monitor", 8, 72, 190, 26);
            Button28 = Put(new Button(), TabPage10, "Stop buzz monitor", 204, 72, 190, 26);
            Button25 = Put(new Button(), TabPage11, "List log folders", 8, 8, 190, 26);
            TxbUARTLog = PutTextBox(TabPage11, 8, 40, 770, 250);
            GroupBox10 = Put(new GroupBox(), TabPage11, "Sync", 8, 296, 770, 150);
            txbsync_ser = PutTextBox(GroupBox10, 10, 22, 200, 22);
            txbsync_ide = PutTextBox(GroupBox10, 10, 50, 200, 22);
            txbsync_inq = PutTextBox(GroupBox10, 10, 78, 200, 22);
            chksync_freeafterbackup = Put(new CheckBox(), GroupBox10, "Free after backup", 10, 108, 200, 22);
            LoggerList = Put(new ListBox(), GroupBox10, "", 230, 22, 530, 120);

            // Settings
            GroupBox8 = Put(new GroupBox(), TabPage8, "USB", 8, 8, 390, 110);
            chkTurbo = Put(new CheckBox(), GroupBox8, "Turbo (high speed) mode", 10, 22, 300, 22);
            sett_rb_usbpowdef = Put(new RadioButton(), GroupBox8, "Default USB power", 10, 50, 300, 22);
            sett_rb_usbpowins = Put(new RadioButton(), GroupBox8, "Insert USB power", 10, 76, 300, 22);
            GroupBox9 = Put(new GroupBox(), TabPage8, "Jobs", 8, 126, 560, 70);
            Label31 = Put(new Label(), GroupBox9, "Jobs folder", 10, 30, 80, 20);
            sett_tbxjobspath = PutTextBox(GroupBox9, 100, 26, 340, 22);
            Button22 = Put(new Button(), GroupBox9, "Browse...", 450, 24, 100, 26);

            Controls.Add(TabControl1);
            Controls.Add(StatusStrip1);
            Controls.Add(MenuStrip1);
            MainMenuStrip = MenuStrip1;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
