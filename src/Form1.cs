using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Keyfile_editor
{
    /// <summary>
    /// The main window: the rows of the loaded key file on the left, every control of the
    /// DirectInput devices on the right, with the load report below them.
    /// </summary>
    public partial class Form1 : Form
    {
        public FunctionDialog fd;
        public ThreadPoolManager tpm;
        public JoystickWrapper jw;
        public UndoHandler undoh;
        public string[] CommandLineArguments;
        internal FunctionWrapper fw;
        private Logger logger;

        public Form1(Logger log)
        {
            logger = log;
            tpm = new ThreadPoolManager(log);
            InitializeComponent();
        }

        /// <summary>
        /// Starts the work once the form is shown: only then do other threads see that they must
        /// invoke on it (under Mono), and find it open when they report a crash.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            fd = new FunctionDialog(logger);
            fd.BeginInit(this);
            fw = new FunctionWrapper(FunctionList, logger);
            jw = new JoystickWrapper(DeviceList, fw);
            fw.jw = jw;
            logger.LogLine(string.Format("{0} DirectInput devices listed.", jw.DXDevices.Count));
            if (CommandLineArguments != null && CommandLineArguments.Length > 0) OpenKeyFile(CommandLineArguments[0]);
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            jw.Destroy();
        }

        internal void OpenKeyFile(string filename)
        {
            LoadInfoBox.Clear();
            tpm.BeginWork("LoadKeyfileThread", delegate
            {
                fw.LoadKeyFile(File.OpenRead(filename), filename, FunctionList, LoadInfoBox);
                return null;
            }, null);
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Key files (*.key)|*.key|All files (*.*)|*.*";
            if (ofd.ShowDialog(this) == DialogResult.OK) OpenKeyFile(ofd.FileName);
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (fw.KeyfileRowList != null) fw.SaveKeyfile(fw.LoadedFileName, fw.KeyfileRowList);
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (fw.KeyfileRowList == null) return;
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Key files (*.key)|*.key|All files (*.*)|*.*";
            sfd.FileName = fw.LoadedFileName;
            if (sfd.ShowDialog(this) == DialogResult.OK && fw.SaveKeyfile(sfd.FileName, fw.KeyfileRowList))
                fw.LoadedFileName = sfd.FileName;
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (fw.KeyfileRowList == null) return;
            PrintHandler ph = new PrintHandler();
            ph.printDocument1 = new PrintDocument();
            ph.printDocument1.BeginPrint += ph.OnBeginPrint;
            // Under Mono a printer's graphics scale shapes but not text from hundredths of an inch,
            // and clip away text laid out in a rectangle; points scaled to hundredths keep both.
            if (Type.GetType("Mono.Runtime") != null)
                ph.printDocument1.PrintPage += delegate(object s, PrintPageEventArgs pe)
                {
                    pe.Graphics.PageUnit = GraphicsUnit.Point;
                    pe.Graphics.ResetTransform();
                    pe.Graphics.ScaleTransform(0.72f, 0.72f);
                };
            ph.printDocument1.PrintPage += ph.OnPrintPage;
            ph.printDialog1 = new PrintDialog();
            ph.printDialog1.Document = ph.printDocument1;
            ph.listtoprint = fw.KeyfileRowList;
            ph.Filename = fw.LoadedFileName;
            ph.fd = fd;
            ph.mainform = this;
            ph.ShowUnconnected = printUnconnectedToolStripMenuItem.Checked;
            ph.ShowUnassigned = printUnassignedToolStripMenuItem.Checked;
            ph.miPrint_Click(sender, e);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            undoh.Undo();
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            undoh.Redo();
        }

        /// <summary>
        /// The row selected in the function list, when it is a binding that parsed.
        /// </summary>
        private KeyfileBinding SelectedRow()
        {
            if (FunctionList.SelectedItems.Count == 0) return null;
            KeyfileBinding kb = FunctionList.SelectedItems[0].Tag as KeyfileBinding;
            return kb != null && kb.GetType() == typeof(KeyfileBinding) ? kb : null;
        }

        private void changeBindingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            KeyfileBinding kb = SelectedRow();
            if (kb == null) return;
            AddBindingDialog abd = new AddBindingDialog();
            abd.jw = jw;
            abd.fw = fw;
            abd.OriginalKB = kb;
            abd.init();
            if (abd.ShowDialog(this) == DialogResult.OK && abd.SelectedBinding != null)
                Bind(kb, abd.SelectedBinding, abd.SelectedCombo, abd.PressOrRelease, abd.DXHex1);
            abd.Dispose();
        }

        private void changeFunctionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            KeyfileBinding kb = SelectedRow();
            if (kb == null) return;
            fd.KeyfileRows = fw.KeyfileRowList;
            if (fd.ShowDialog(this) == DialogResult.OK && fd.SelectedFunction != null)
                ReplaceRow(kb, fd.SelectedFunction.Name + kb.RawText.Substring(kb.RawText.IndexOf(kb.SIMFunction) + kb.SIMFunction.Length));
        }

        private void functionReferenceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fd.KeyfileRows = fw.KeyfileRowList ?? new List<KeyfileRow>();
            fd.ShowDialog(this);
            FunctionList.Focus();
        }

        /// <summary>
        /// Rewrites a row's line for a new control. A key keeps the row's cockpit id, third
        /// field, visibility and description and takes the key, modifier and combination key; a
        /// button or hat keeps the last field and takes the invoke and press/release values.
        /// </summary>
        private void Bind(KeyfileBinding kb, JoystickWrapper.DXDevice.AbsDeviceBinding binding, JoystickWrapper.DXDevice.Key combo, KeyfileBinding.ButtonActivateOrDeactivate mode, string DXHex1)
        {
            bool key = binding is JoystickWrapper.DXDevice.Key;
            string[] f = binding.GetFalconBindingNameAndCkpitID(key ? kb.CockpitID.ToString() : ((int)mode).ToString()).Split(' ');
            string tail = " " + kb.VisibilityOfBinding;
            if (key)
            {
                f[1] = kb.DoNotUseKeyboardBinding.ToString();
                if (combo != null)
                {
                    string[] c = combo.GetFalconBindingNameAndCkpitID("-1").Split(' ');
                    f[4] = c[2];
                    f[5] = c[3];
                }
                tail += " \"" + kb.ShortDescription + "\"";
            }
            else if (binding is JoystickWrapper.DXDevice.DXButton) f[3] = DXHex1;
            ReplaceRow(kb, kb.SIMFunction + " " + string.Join(" ", f) + tail);
        }

        /// <summary>
        /// Puts the parsed new line in the row's place, records the edit and shows the rows again.
        /// </summary>
        private void ReplaceRow(KeyfileBinding kb, string line)
        {
            fw.KeyfileRowList[fw.KeyfileRowList.IndexOf(kb)] = new KeyfileBinding(line);
            undoh.SaveState();
            Rebuild();
        }

        /// <summary>
        /// Shows the rows again after an edit, an undo or a redo: the combination keys and shift
        /// controls are taken from the rows as they are now.
        /// </summary>
        private void Rebuild()
        {
            fw.UnmarkedKBwithCombo.Clear();
            jw.UpdateShiftButtonsAndCombos();
            fw.RebuildFunctionList();
            jw.UpdateShiftButtonsAndCombos();
            declutterToolStripMenuItem_CheckStateChanged(declutterToolStripMenuItem, EventArgs.Empty);
        }

        /// <summary>
        /// While Declutter is checked the function list leaves out the unassigned rows; unchecking
        /// it shows them again.
        /// </summary>
        public void declutterToolStripMenuItem_CheckStateChanged(object sender, EventArgs e)
        {
            if (fw.KeyfileRowList == null) return;
            if (declutterToolStripMenuItem.Checked)
            {
                foreach (ListViewItem lvi in FunctionList.Items.Cast<ListViewItem>().ToList())
                    if (lvi.Tag.GetType() == typeof(KeyfileBinding) && ((KeyfileBinding)lvi.Tag).TypeOfBinding == KeyfileBinding.BindingType.Unassigned)
                        FunctionList.Items.Remove(lvi);
            }
            else if (fw.KeyfileRowList.OfType<KeyfileBinding>().Any(kb => kb.ListViewItem != null && kb.ListViewItem.ListView == null))
                Rebuild();
        }

        private void FunctionList_SelectedIndexChanged(object sender, EventArgs e)
        {
            KeyfileBinding kb = SelectedRow();
            if (kb == null) return;
            FunctionReference fref = fd.FunctionReferenceList.Find(f => f.Name.ToUpper() == kb.SIMFunction.ToUpper());
            FuncDescrTB.Text = fref != null ? fref.Long_Description : "";
        }

        internal void DeviceList_DoubleClick(object sender, EventArgs e)
        {
            if (DeviceList.SelectedItems.Count == 0) return;
            ListViewItem row = DeviceList.SelectedItems[0].SubItems[4].Tag as ListViewItem;
            if (row == null || row.ListView == null) return;
            row.Selected = true;
            row.EnsureVisible();
            FunctionList.Focus();
        }

        private void DeviceList_ItemDrag(object sender, ItemDragEventArgs e)
        {
            fw.isDraggingBinding = true;
            fw.DraggedBinding = (JoystickWrapper.DXDevice.AbsDeviceBinding)((ListViewItem)e.Item).Tag;
            DoDragDrop(fw.DraggedBinding.GetBindingName(), DragDropEffects.Link);
            fw.isDraggingBinding = false;
        }

        private void FunctionList_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = fw.isDraggingBinding ? DragDropEffects.Link : DragDropEffects.None;
        }

        internal void FunctionList_DragDrop(object sender, DragEventArgs e)
        {
            if (!fw.isDraggingBinding) return;
            Point drop = FunctionList.PointToClient(new Point(e.X, e.Y));
            ListViewItem target = FunctionList.GetItemAt(drop.X, drop.Y);
            if (target != null && target.Tag.GetType() == typeof(KeyfileBinding))
                Bind((KeyfileBinding)target.Tag, fw.DraggedBinding, null, KeyfileBinding.ButtonActivateOrDeactivate.Default, "0");
        }

        /// <summary>
        /// Collects the log of this run and writes it to a log file in the program's folder.
        /// Thread-safe.
        /// </summary>
        public class Logger
        {
            private StringBuilder text = new StringBuilder();
            private StreamWriter file;

            public Logger()
            {
                file = new StreamWriter(new FileStream(Path.Combine(Application.StartupPath, "Keyfile_editor.log"), FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
                file.AutoFlush = true;
            }

            public void Log(string LogText)
            {
                lock (text)
                {
                    text.Append(LogText);
                    file.Write(LogText);
                }
            }

            public void LogLine(string LogText)
            {
                Log(LogText + "\r\n");
            }

            public string LogText
            {
                get { lock (text) return text.ToString(); }
            }
        }

        /// <summary>
        /// The undo history of the loaded key file: a saved state for the loaded rows and for each
        /// edit after them.
        /// </summary>
        public class UndoHandler
        {
            private Form1 form;
            private List<SavedState> states = new List<SavedState>();
            private int current = -1;

            /// <param name="SaveLoadedRows">Whether the rows now in the key file are the first state.</param>
            public UndoHandler(Form1 mainform, string filename, bool SaveLoadedRows)
            {
                form = mainform;
                form.logger.LogLine("Undo history starts for " + filename);
                if (SaveLoadedRows && form.fw.KeyfileRowList != null) SaveState();
                else UpdateMenu();
            }

            /// <summary>
            /// Records the rows as they are now; the states that could be redone are dropped.
            /// </summary>
            public void SaveState()
            {
                states.RemoveRange(current + 1, states.Count - current - 1);
                SavedState state = new SavedState();
                state.Timestamp = DateTime.Now.ToString();
                state.KeyfileRowList = new List<KeyfileRow>(form.fw.KeyfileRowList.Clone());
                states.Add(state);
                current++;
                UpdateMenu();
            }

            public void Undo()
            {
                if (current > 0) Restore(--current);
            }

            public void Redo()
            {
                if (current < states.Count - 1) Restore(++current);
            }

            private void Restore(int index)
            {
                form.fw.KeyfileRowList = new List<KeyfileRow>(states[index].KeyfileRowList.Clone());
                form.Invoke((MethodInvoker)form.Rebuild);
                UpdateMenu();
            }

            private void UpdateMenu()
            {
                form.BeginInvoke((MethodInvoker)delegate
                {
                    form.undoToolStripMenuItem.Enabled = current > 0;
                    form.redoToolStripMenuItem.Enabled = current < states.Count - 1;
                });
            }
        }
    }
}
