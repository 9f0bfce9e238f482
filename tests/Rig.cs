using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BoardStandIn;
using Microsoft.VisualBasic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lzard_TBX_NET40.Tests
{
    /// <summary>
    /// The program's window, shown as a user starts it, against a board stand-in of its own, in a
    /// folder of its own that is the current folder. Its dialogs are answered from a queue: a
    /// message box takes "Yes", "No", "OK" or "Cancel" from its head (else OK, or No), a file or
    /// folder dialog takes a path (else it is cancelled); a save dialog then asks OK or Cancel itself. Every message box's text is kept.
    /// </summary>
    public sealed class Rig : IDisposable
    {
        public static readonly string ExeFolder = Application.StartupPath;
        private static readonly string[] Buttons = { "Yes", "No", "OK", "Cancel" };
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        public readonly string Folder;
        public readonly Board Board;
        public readonly string Port;
        public readonly List<string> Messages = new List<string>();
        public readonly Queue<string> Answers = new Queue<string>();
        public Form1 Form;
        private readonly Timer timer = new Timer { Interval = 30 };
        private readonly HashSet<Form> answered = new HashSet<Form>();
        private readonly List<string> besideExe = new List<string>();

        public Rig(byte[] flash = null, byte[] chip = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "rig" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            // Mono's file dialogs open in the folder that the last one left (~/.mono/mwf_config);
            // from one that is gone, none closes.
            typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("SetValue").Invoke(null, new object[] { "FileDialog", "LastFolder", Folder });
            if (flash != null)
            {
                File.WriteAllBytes(In("flash.bin"), flash);
            }
            if (chip != null)
            {
                File.WriteAllBytes(In("chip.bin"), chip);
            }
            try
            {
                Interaction.DeleteSetting("Lzard_TBX_NET40");
            }
            catch (ArgumentException)
            {
            }
            Board = new Board(In("flash.bin"), In("chip.bin"), In("display.pbm"));
            Port = Board.Open(Folder);
            Board.Start();
            timer.Tick += (sender, e) => AnswerDialogs();
            timer.Start();
            Restart();
        }

        public string In(string name)
        {
            return Path.Combine(Folder, name);
        }

        /// <summary>Starts the window anew, with the board's port chosen as a user does.</summary>
        public void Restart()
        {
            Form?.Close();
            Form = new Form1();
            Form.Show();
            Application.DoEvents();
            Get<ToolStripStatusLabel>("ComPortLabel").Text = Port;
        }

        /// <summary>Writes a file that a job finds beside the exe; Dispose removes it.</summary>
        public void WriteBesideExe(string name, byte[] data)
        {
            File.WriteAllBytes(Path.Combine(ExeFolder, name), data);
            besideExe.Add(Path.Combine(ExeFolder, name));
        }

        public byte[] Flash => File.ReadAllBytes(In("flash.bin"));
        public byte[] Chip => File.ReadAllBytes(In("chip.bin"));

        public T Get<T>(string name)
        {
            FieldInfo field = typeof(Form1).GetField(name, Any);
            return (T)(field != null ? field.GetValue(Form) : typeof(Form1).GetProperty(name, Any).GetValue(Form));
        }

        /// <summary>Clicks a control or menu item of the window, queuing the answers its dialogs get.</summary>
        public void Click(string name, params string[] answers)
        {
            foreach (string answer in answers)
            {
                Answers.Enqueue(answer);
            }
            object control = Get<object>(name);
            MethodInfo onClick = control.GetType().GetMethod("OnClick", Any, null, new[] { typeof(EventArgs) }, null);
            onClick.Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        public object Call(string method, params object[] args)
        {
            return typeof(Form1).GetMethod(method, Any).Invoke(Form, args);
        }

        private void AnswerDialogs()
        {
            // A dialog is answered once each time it shows; the file dialogs show the same form again.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && answered.Add(f)).ToList())
            {
                dialog.VisibleChanged += Forget;
                Type type = dialog.GetType();
                if (type.Name == "MessageBoxForm")
                {
                    Messages.Add((string)type.GetField("msgbox_text", Any).GetValue(dialog));
                    MessageBoxButtons buttons = (MessageBoxButtons)type.GetField("msgbox_buttons", Any).GetValue(dialog);
                    string answer = Answers.Count > 0 && Buttons.Contains(Answers.Peek()) ? Answers.Dequeue() : buttons == MessageBoxButtons.YesNo ? "No" : "OK";
                    dialog.DialogResult = (DialogResult)Enum.Parse(typeof(DialogResult), answer);
                }
                else if (type.Name == "DialogForm")
                {
                    object owner = type.GetField("owner", Any).GetValue(dialog);
                    string path = Answers.Count > 0 && !Buttons.Contains(Answers.Peek()) ? Answers.Dequeue() : null;
                    if (path == null)
                    {
                        dialog.DialogResult = DialogResult.Cancel;
                    }
                    else if (owner is FileDialog)
                    {
                        // Clicked after this tick, so that the save dialog's own question is answered too.
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(owner)).Text = path;
                        dialog.BeginInvoke((Action)((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(owner)).PerformClick);
                    }
                    else
                    {
                        ((FolderBrowserDialog)owner).SelectedPath = path;
                        ((Button)dialog.AcceptButton).PerformClick();
                    }
                }
            }
        }

        private void Forget(object sender, EventArgs e)
        {
            Form dialog = (Form)sender;
            if (!dialog.Visible)
            {
                answered.Remove(dialog);
                dialog.VisibleChanged -= Forget;
            }
        }

        public void Dispose()
        {
            Form.Close();
            timer.Stop();
            Environment.CurrentDirectory = ExeFolder;
            // Past MONO_IOMAP, as some names hold backslashes.
            System.Diagnostics.Process.Start("rm", "-rf \"" + Folder + "\"").WaitForExit();
            besideExe.ForEach(File.Delete);
        }
    }
}
