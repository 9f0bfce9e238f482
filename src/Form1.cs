using Lzard_TBX_NET40.My;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Lzard_TBX_NET40
{
    public partial class Form1 : Form
    {
        private RadioButton _RadioButton1;
        private Button _Button14;
        private GroupBox _GroupBox6;
        private Label _Label25;
        private Button _BtnHitRead;
        private TextBox _txbhitread;
        private ToolStripStatusLabel _lblSpeedMode;
        private Button _Button20;
        private TabPage _TabPage7;
        private TreeView _TreeView1;
        private FolderBrowserDialog _FolderBrowserDialog1;
        private Button _Button21;
        private GroupBox _GroupBox7;
        private TextBox _mstxb_key;
        private Label _Label30;
        private Label _mslbl_jobname;
        private Label _Label28;
        private Label _mslbl_status;
        private Label _Label26;
        private Button _btn_mserase;
        private Button _btn_mssave;
        private Label _mslbl_logdrive;
        private Label _Label27;
        private Label _Label29;
        private TabPage _TabPage8;
        private Button _Button19;
        private Button _Button6;
        private CheckBox _chkTurbo;
        private TextBox _sett_tbxjobspath;
        private Button _Button22;
        private Button _Button23;
        private GroupBox _GroupBox9;
        private GroupBox _GroupBox8;
        private Label _Label31;
        private Button _Button24;
        private ImageList _ImageList1;
        private TextBox _txbsync_ser;
        private TabControl _TabControl3;
        private TabPage _TabPage9;
        private TabPage _TabPage10;
        private TabPage _TabPage11;
        private TextBox _txbsync_ide;
        private TextBox _txbsync_inq;
        private CheckBox _chksync_freeafterbackup;
        private Button _Button25;
        private GroupBox _GroupBox10;
        private ListBox _LoggerList;
        private RadioButton _sett_rb_usbpowdef;
        private RadioButton _sett_rb_usbpowins;
        private Button _Button26;
        private Button _Button27;
        private Button _Button28;

        /// <summary>
        /// CheckedChanged fires both when this button becomes checked and when it becomes
        /// unchecked. UpdateFileControls therefore runs on either transition and must read Checked
        /// rather than assume it is true.
        /// </summary>
        internal virtual RadioButton RadioButton1
        {
            // NoInlining keeps each accessor a real call. Because the property is virtual, a
            // derived form can override it and hook or unhook its own handlers.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _RadioButton1;
            }
            // Synchronized takes a lock on this Form1 instance for the whole setter, so two
            // setters of this form never interleave their detach and attach steps. The getter
            // takes no lock.
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                // A fresh delegate is built on every set, yet the removal below still works
                // because delegates compare equal by target and method, so it detaches the
                // instance added on an earlier set.
                EventHandler handler = new EventHandler(UpdateFileControls);
                if (_RadioButton1 != null)
                {
                    // The old control is detached before the field is overwritten. If this ran
                    // after the assignment, the replaced control would keep calling
                    // UpdateFileControls after it had been swapped out.
                    _RadioButton1.CheckedChanged -= handler;
                }
                // Assigning null is allowed. It only detaches the previous control and leaves the
                // field null, so callers of the getter must handle null.
                _RadioButton1 = value;
                if (_RadioButton1 != null)
                {
                    // Assigning the same control again removes and then re-adds the handler, so
                    // the subscription never doubles and the handler runs once per event.
                    _RadioButton1.CheckedChanged += handler;
                }
            }
        }

        /// <summary>
        /// A click on this button runs FlashFirmware. Replacing or nulling the button through this
        /// setter is the only way the link is removed.
        /// </summary>
        internal virtual Button Button14
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button14;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(FlashFirmware);
                if (_Button14 != null)
                {
                    _Button14.Click -= handler;
                }
                _Button14 = value;
                if (_Button14 != null)
                {
                    _Button14.Click += handler;
                }
            }
        }

        /// <summary>
        /// Plain containers and labels get a setter with no event wiring, but the setter is still
        /// synchronized and virtual like the rest.
        /// </summary>
        internal virtual GroupBox GroupBox6
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _GroupBox6;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _GroupBox6 = value;
            }
        }

        internal virtual Label Label25
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Label25;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _Label25 = value;
            }
        }

        /// <summary>
        /// A click on this button runs DumpFlash. The matching text box txbhitread has no events of
        /// its own, and its contents are read when needed.
        /// </summary>
        internal virtual Button BtnHitRead
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _BtnHitRead;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(DumpFlash);
                if (_BtnHitRead != null)
                {
                    _BtnHitRead.Click -= handler;
                }
                _BtnHitRead = value;
                if (_BtnHitRead != null)
                {
                    _BtnHitRead.Click += handler;
                }
            }
        }

        internal virtual TextBox txbhitread
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _txbhitread;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _txbhitread = value;
            }
        }

        /// <summary>
        /// A ToolStripStatusLabel is a ToolStripItem, not a Control, so it sits in a status strip
        /// and has no handler wired here. It is only written to.
        /// </summary>
        internal virtual ToolStripStatusLabel lblSpeedMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _lblSpeedMode;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _lblSpeedMode = value;
            }
        }

        /// <summary>
        /// A click here runs SplitAndVerifyImage. Each Click raises the handler once, because the
        /// setter never leaves two subscriptions.
        /// </summary>
        internal virtual Button Button20
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button20;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(SplitAndVerifyImage);
                if (_Button20 != null)
                {
                    _Button20.Click -= handler;
                }
                _Button20 = value;
                if (_Button20 != null)
                {
                    _Button20.Click += handler;
                }
            }
        }

        internal virtual TabPage TabPage7
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _TabPage7;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _TabPage7 = value;
            }
        }

        /// <summary>
        /// AfterSelect runs after the selection has changed. It also fires when code sets
        /// SelectedNode, so filling or reselecting the sector tree from code calls
        /// OnSectorSelected.
        /// </summary>
        internal virtual TreeView TreeView1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _TreeView1;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                // The TreeView event needs a TreeViewEventHandler, not a plain EventHandler, so
                // OnSectorSelected must take TreeViewEventArgs.
                TreeViewEventHandler handler = new TreeViewEventHandler(OnSectorSelected);
                if (_TreeView1 != null)
                {
                    _TreeView1.AfterSelect -= handler;
                }
                _TreeView1 = value;
                if (_TreeView1 != null)
                {
                    _TreeView1.AfterSelect += handler;
                }
            }
        }

        /// <summary>
        /// The folder dialog is a component that is shown on demand and raises no events, so only
        /// the field is stored.
        /// </summary>
        internal virtual FolderBrowserDialog FolderBrowserDialog1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _FolderBrowserDialog1;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _FolderBrowserDialog1 = value;
            }
        }

        /// <summary>
        /// A click here runs ReadSectorTable, which fills the tree whose selection is handled by
        /// OnSectorSelected.
        /// </summary>
        internal virtual Button Button21
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button21;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(ReadSectorTable);
                if (_Button21 != null)
                {
                    _Button21.Click -= handler;
                }
                _Button21 = value;
                if (_Button21 != null)
                {
                    _Button21.Click += handler;
                }
            }
        }

        /// <summary>
        /// Enter on a GroupBox fires when focus moves into one of its child controls, not on mouse
        /// hover, so GroupBox7_Enter runs when the user tabs or clicks into the log drive fields.
        /// </summary>
        internal virtual GroupBox GroupBox7
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _GroupBox7;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(GroupBox7_Enter);
                if (_GroupBox7 != null)
                {
                    _GroupBox7.Enter -= handler;
                }
                _GroupBox7 = value;
                if (_GroupBox7 != null)
                {
                    _GroupBox7.Enter += handler;
                }
            }
        }

        /// <summary>
        /// This text box has no events, so changes to its text raise nothing here and are only seen
        /// when code reads Text.
        /// </summary>
        internal virtual TextBox mstxb_key
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _mstxb_key;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _mstxb_key = value;
            }
        }

        internal virtual Label Label30
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Label30;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _Label30 = value;
            }
        }

        internal virtual Label mslbl_jobname
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _mslbl_jobname;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _mslbl_jobname = value;
            }
        }

        internal virtual Label Label28
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Label28;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _Label28 = value;
            }
        }

        internal virtual Label mslbl_status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _mslbl_status;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _mslbl_status = value;
            }
        }

        internal virtual Label Label26
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Label26;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _Label26 = value;
            }
        }

        /// <summary>
        /// A click here runs btn_mserase_Click. The erase and save buttons have separate handlers,
        /// so each keeps its own subscription.
        /// </summary>
        internal virtual Button btn_mserase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _btn_mserase;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btn_mserase_Click);
                if (_btn_mserase != null)
                {
                    _btn_mserase.Click -= handler;
                }
                _btn_mserase = value;
                if (_btn_mserase != null)
                {
                    _btn_mserase.Click += handler;
                }
            }
        }

        /// <summary>
        /// A click here runs btn_mssave_Click, next to the erase button in the log drive group.
        /// </summary>
        internal virtual Button btn_mssave
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _btn_mssave;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btn_mssave_Click);
                if (_btn_mssave != null)
                {
                    _btn_mssave.Click -= handler;
                }
                _btn_mssave = value;
                if (_btn_mssave != null)
                {
                    _btn_mssave.Click += handler;
                }
            }
        }

        internal virtual Label mslbl_logdrive
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _mslbl_logdrive;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _mslbl_logdrive = value;
            }
        }

        internal virtual Label Label27
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Label27;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _Label27 = value;
            }
        }

        internal virtual Label Label29
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Label29;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _Label29 = value;
            }
        }

        /// <summary>
        /// A TabPage's Click fires only for clicks on the page's own empty area. Clicks on child
        /// controls go to those controls and do not reach TabPage8_Click.
        /// </summary>
        internal virtual TabPage TabPage8
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _TabPage8;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(TabPage8_Click);
                if (_TabPage8 != null)
                {
                    _TabPage8.Click -= handler;
                }
                _TabPage8 = value;
                if (_TabPage8 != null)
                {
                    _TabPage8.Click += handler;
                }
            }
        }

        internal virtual Button Button19
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button19;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(AnalyzeChangesClick);
                if (_Button19 != null)
                {
                    _Button19.Click -= handler;
                }
                _Button19 = value;
                if (_Button19 != null)
                {
                    _Button19.Click += handler;
                }
            }
        }

        internal virtual Button Button6
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button6;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(DumpFlashToBinFile);
                if (_Button6 != null)
                {
                    _Button6.Click -= handler;
                }
                _Button6 = value;
                if (_Button6 != null)
                {
                    _Button6.Click += handler;
                }
            }
        }

        /// <summary>
        /// CheckedChanged fires on user clicks and also when code sets Checked. Setting
        /// chkTurbo.Checked while loading settings runs chkTurbo_CheckedChanged just as a click
        /// would.
        /// </summary>
        internal virtual CheckBox chkTurbo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _chkTurbo;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(chkTurbo_CheckedChanged);
                if (_chkTurbo != null)
                {
                    _chkTurbo.CheckedChanged -= handler;
                }
                _chkTurbo = value;
                if (_chkTurbo != null)
                {
                    _chkTurbo.CheckedChanged += handler;
                }
            }
        }

        /// <summary>
        /// The jobs path box has no TextChanged handler, so a typed path is used only when code
        /// reads it.
        /// </summary>
        internal virtual TextBox sett_tbxjobspath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _sett_tbxjobspath;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _sett_tbxjobspath = value;
            }
        }

        internal virtual Button Button22
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button22;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(BrowseJobsFolder);
                if (_Button22 != null)
                {
                    _Button22.Click -= handler;
                }
                _Button22 = value;
                if (_Button22 != null)
                {
                    _Button22.Click += handler;
                }
            }
        }

        internal virtual Button Button23
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button23;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(SaveLogPc35);
                if (_Button23 != null)
                {
                    _Button23.Click -= handler;
                }
                _Button23 = value;
                if (_Button23 != null)
                {
                    _Button23.Click += handler;
                }
            }
        }

        internal virtual GroupBox GroupBox9
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _GroupBox9;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _GroupBox9 = value;
            }
        }

        /// <summary>
        /// As with GroupBox7, Enter fires when focus first moves into a child of this box. Moving
        /// focus between children inside the box does not raise it again.
        /// </summary>
        internal virtual GroupBox GroupBox8
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _GroupBox8;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(GroupBox8_Enter);
                if (_GroupBox8 != null)
                {
                    _GroupBox8.Enter -= handler;
                }
                _GroupBox8 = value;
                if (_GroupBox8 != null)
                {
                    _GroupBox8.Enter += handler;
                }
            }
        }

        internal virtual Label Label31
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Label31;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _Label31 = value;
            }
        }

        internal virtual Button Button24
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button24;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(SaveLogPc36);
                if (_Button24 != null)
                {
                    _Button24.Click -= handler;
                }
                _Button24 = value;
                if (_Button24 != null)
                {
                    _Button24.Click += handler;
                }
            }
        }

        /// <summary>
        /// An image list is a component, not a control, and raises no events, so only the field is
        /// stored.
        /// </summary>
        internal virtual ImageList ImageList1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _ImageList1;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _ImageList1 = value;
            }
        }

        internal virtual TextBox txbsync_ser
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _txbsync_ser;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _txbsync_ser = value;
            }
        }

        internal virtual TabControl TabControl3
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _TabControl3;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _TabControl3 = value;
            }
        }

        internal virtual TabPage TabPage9
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _TabPage9;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _TabPage9 = value;
            }
        }

        internal virtual TabPage TabPage10
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _TabPage10;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _TabPage10 = value;
            }
        }

        internal virtual TabPage TabPage11
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _TabPage11;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _TabPage11 = value;
            }
        }

        internal virtual TextBox txbsync_ide
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _txbsync_ide;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _txbsync_ide = value;
            }
        }

        internal virtual TextBox txbsync_inq
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _txbsync_inq;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _txbsync_inq = value;
            }
        }

        /// <summary>
        /// This option has no handler. Its state counts only when code reads Checked.
        /// </summary>
        internal virtual CheckBox chksync_freeafterbackup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _chksync_freeafterbackup;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _chksync_freeafterbackup = value;
            }
        }

        internal virtual Button Button25
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button25;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(ListFolderEntries);
                if (_Button25 != null)
                {
                    _Button25.Click -= handler;
                }
                _Button25 = value;
                if (_Button25 != null)
                {
                    _Button25.Click += handler;
                }
            }
        }

        internal virtual GroupBox GroupBox10
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _GroupBox10;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _GroupBox10 = value;
            }
        }

        /// <summary>
        /// The log list has no events and is only filled from code.
        /// </summary>
        internal virtual ListBox LoggerList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _LoggerList;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _LoggerList = value;
            }
        }

        /// <summary>
        /// Only the default power option carries a handler. When this button and sett_rb_usbpowins
        /// share a container, selecting the other one unchecks this one, which raises
        /// CheckedChanged here, so the single handler sees both choices through this button's
        /// Checked value.
        /// </summary>
        internal virtual RadioButton sett_rb_usbpowdef
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _sett_rb_usbpowdef;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(sett_rb_usbpowdef_CheckedChanged);
                if (_sett_rb_usbpowdef != null)
                {
                    _sett_rb_usbpowdef.CheckedChanged -= handler;
                }
                _sett_rb_usbpowdef = value;
                if (_sett_rb_usbpowdef != null)
                {
                    _sett_rb_usbpowdef.CheckedChanged += handler;
                }
            }
        }

        /// <summary>
        /// No event is wired for this option. Its changes reach code only through
        /// sett_rb_usbpowdef's CheckedChanged or by reading Checked directly.
        /// </summary>
        internal virtual RadioButton sett_rb_usbpowins
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _sett_rb_usbpowins;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                _sett_rb_usbpowins = value;
            }
        }

        internal virtual Button Button26
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button26;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(RunBuzzerTest);
                if (_Button26 != null)
                {
                    _Button26.Click -= handler;
                }
                _Button26 = value;
                if (_Button26 != null)
                {
                    _Button26.Click += handler;
                }
            }
        }

        internal virtual Button Button27
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button27;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(StartMonitor);
                if (_Button27 != null)
                {
                    _Button27.Click -= handler;
                }
                _Button27 = value;
                if (_Button27 != null)
                {
                    _Button27.Click += handler;
                }
            }
        }

        internal virtual Button Button28
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Button28;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(StopMonitor);
                if (_Button28 != null)
                {
                    _Button28.Click -= handler;
                }
                _Button28 = value;
                if (_Button28 != null)
                {
                    _Button28.Click += handler;
                }
            }
        }
    }
}
