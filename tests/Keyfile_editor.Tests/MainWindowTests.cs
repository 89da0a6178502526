/*
 * Tests the main window end to end on the shared UI thread. The tests cover loading a key file
 * from the command line or File menu, the counters the load writes to LoadInfoBox, matching rows
 * to device controls, the device list's double-click, declutter and the crash report. Row and
 * Counter read the loaded state: Row finds a parsed binding by function name, and Counter pulls a
 * number out of the load report text. Loads run on ThreadPoolManager workers, so each test goes
 * through Ui.Open or Ui.Wait before asserting. One test runs the program as its own process and
 * clicks its crash report with xdotool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Keyfile_editor.Tests
{
    [Collection("UI")]
    public class MainWindowTests
    {
        private readonly Ui ui;

        public MainWindowTests(Ui ui)
        {
            this.ui = ui;
        }

        /// <summary>
        /// OfType skips rows that are not bindings; First throws when no binding has that function,
        /// so a missing row fails the test right there.
        /// </summary>
        internal static KeyfileBinding Row(Form1 form, string function)
        {
            return form.fw.KeyfileRowList.OfType<KeyfileBinding>().First(kb => kb.SIMFunction == function);
        }

        private int Counter(Form1 form, string name)
        {
            // Matches the name, then one or more dots, then the digits; a report line "Syntax
            // error count.....1" gives 1. Regex.Escape keeps any dot in the name literal, and a
            // counter that is absent leaves the group empty, so int.Parse throws.
            return int.Parse(Regex.Match(ui.Run(() => form.LoadInfoBox.Text), Regex.Escape(name) + @"\.+(\d+)").Groups[1].Value);
        }

        [Fact]
        public void StartsWithTheKeyFileOnItsCommandLine()
        {
            Form1 form = ui.Open(Ui.Example);
            // Ui.Open has already waited for every worker, so the reference load is complete and
            // its count can be asserted without polling.
            Assert.True(form.fd.Finished);
            Assert.Equal(26, form.fd.FunctionReferenceList.Count);
            Assert.Equal(3, form.jw.DXDevices.Count);
            // Every binding of every device is expected to get one row in DeviceList.
            Assert.Equal(form.jw.DXDevices.Sum(d => d.AllDeviceBindings.Count), ui.Run(() => form.DeviceList.Items.Count));
            Assert.Equal(12, ui.Run(() => form.FunctionList.Items.Count));
            ui.Close(form);
            // The log is read after the form is closed; the key file worker's return is expected
            // to be recorded there.
            string log = File.ReadAllText(Path.Combine(Application.StartupPath, "Keyfile_editor.log"));
            Assert.Contains("LoadKeyfileThread worker have returned.", log);
        }

        [Fact]
        public void OpeningAFileReportsWhatItFound()
        {
            string file = Path.GetTempFileName();
            // Thirteen lines joined with CRLF, comments and the lone "#" included, give the 13
            // rows. Autopilot and nose-up are the 2 keyboard rows, the four -2/-3 lines are the DX
            // rows, the three-field roll line is the syntax error, modifier 9 is the illegal value
            // and SimNotInReference is the missing function.
            File.WriteAllText(file, string.Join("\r\n",
                "// Trim",
                "// and autopilot",
                "SimToggleAutopilot 1076 0 0X1E 0 0 0 1 \"Ckpit-Autopilot\"",
                "SimTrimNoseUp -1 0 0X1E 2 0X2C 2 1 \"Trim-Nose Up\"",
                "SimTrimNoseDown -1 0 0XFFFFFFFF 0 0 0 1 \"Trim-Nose Down\"",
                "# HOTAS",
                "SimPickle 1 -1 -2 0 0x0 0",
                "SimDropChaff 1 -1 -2 0 0x0 0",
                "OTWViewUp 0 -1 -3 0 0x0 0",
                "SimNotInReference 2 -1 -2 0 0x0 0",
                "SimTrimRollLeft 1 2 3",
                "SimTrimRollRight -1 0 0X1F 9 0 0 1 \"x\"",
                "#"));
            Form1 form = ui.Open(null);
            // OpenKeyFile is called on the UI thread, and the Wait that follows lets the load's
            // workers finish and their results reach the controls.
            ui.Run(() => form.OpenKeyFile(file));
            ui.Wait(form);

            Assert.Equal(13, Counter(form, "Key file row"));
            Assert.Equal(2, Counter(form, "Functions assigned to keyboard"));
            Assert.Equal(4, Counter(form, "Functions assigned to DX device"));
            Assert.Equal(1, Counter(form, "Syntax error count"));
            Assert.Equal(1, Counter(form, "Illegal values count"));
            Assert.Equal(1, Counter(form, "Missing functions count"));
            Assert.Equal(1, Counter(form, "Conflicting bindings count"));
            Assert.Equal(1, Counter(form, "Missing combo count"));
            // Comment lines become group headers: the two "//" lines join into one header, "#
            // HOTAS" starts another, and the lone "#" adds none; the first group names the loaded
            // file.
            Assert.Equal(new[] { "From keyfile \n" + file, "Trim and autopilot", "HOTAS" }, ui.Run(() => form.FunctionList.Groups.Cast<ListViewGroup>().Select(g => g.Header).ToArray()));
            // Two rows end up as SyntaxErrorRow, one more than the syntax counter shows.
            Assert.Equal(2, form.fw.KeyfileRowList.OfType<KeyfileRow.SyntaxErrorRow>().Count());

            // A stream that hands the file over in several reads loads whole too.
            form.tpm.BeginWork("LoadKeyfileThread", state =>
            {
                // Runs under the same worker name the load uses; ChunkedStream returns at most 64
                // bytes a read, so the loader has to keep reading until the stream ends rather
                // than stop at a short read.
                form.fw.LoadKeyFile(new ChunkedStream(File.ReadAllBytes(file)), file, form.FunctionList, form.LoadInfoBox);
                return null;
            }, null);
            ui.Wait(form);
            // 13 again, not 26: the reload is expected to replace the rows of the first load.
            Assert.Equal(13, form.fw.KeyfileRowList.Count);
            ui.Close(form);
        }

        /// <summary>A stream that gives at most 64 bytes a read.</summary>
        private class ChunkedStream : MemoryStream
        {
            public ChunkedStream(byte[] content) : base(content) { }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Only the requested count is capped; base.Read still returns fewer bytes near the
                // end and 0 once the content is used up.
                return base.Read(buffer, offset, Math.Min(count, 64));
            }
        }

        [Fact]
        public void AKeyFileLoadsWholeAfterTheReferenceWasShown()
        {
            // The reference is shown and cancelled before any key file is loaded; the example,
            // opened afterwards through OpenKeyFile, must still load whole and mark the reference
            // tree.
            Form1 form = ui.Open(null);
            ui.Begin(() => form.functionReferenceToolStripMenuItem.PerformClick());
            FunctionDialog dialog = ui.Dialog<FunctionDialog>();
            ui.Run(() => dialog.CancelButton.PerformClick());
            ui.Wait(form);
            ui.Run(() => form.OpenKeyFile(Ui.Example));
            ui.Wait(form);
            Assert.Equal("Ctrl+Z -> Ctrl+A", Row(form, "SimTrimNoseUp").BindingName);
            Assert.Equal(Ui.Example, form.fw.LoadedFileName);
            // After the load, the tree nodes of SimPickle and SimHotasShift are expected to carry
            // image indexes 3 and 2.
            Assert.Equal(3, ui.Run(() => form.fd.FunctionReferenceList.Find(f => f.Name == "SimPickle").TreeNode.ImageIndex));
            Assert.Equal(2, ui.Run(() => form.fd.FunctionReferenceList.Find(f => f.Name == "SimHotasShift").TreeNode.ImageIndex));
            ui.Close(form);
        }

        [Fact]
        public void RowsMatchTheDevicesControls()
        {
            Form1 form = ui.Open(Ui.Example);
            Assert.Equal("A", Row(form, "SimToggleAutopilot").BindingName);
            Assert.Equal("Ctrl+Z -> Ctrl+A", Row(form, "SimTrimNoseUp").BindingName);
            Assert.Equal("Alt+E", Row(form, "SimEject").BindingName);
            Assert.Equal("Joy1 Button 2", Row(form, "SimPickle").BindingName);
            // A binding that activates on release carries that note in its name.
            Assert.Equal("Joy1 Shifted Button 2 (Release to activate)", Row(form, "SimDropChaff").BindingName);
            Assert.Equal("Joy1 POV1 Right", Row(form, "OTWViewRight").BindingName);
            // SimDropFlare matches no device control, so DeviceBinding stays null and the third
            // column shows the button from the line instead.
            Assert.Null(Row(form, "SimDropFlare").DeviceBinding);
            Assert.Equal("(Joystick button #41)", ui.Run(() => Row(form, "SimDropFlare").ListViewItem.SubItems[2].Text));
            Assert.Equal(0, Counter(form, "Missing combo count"));
            Assert.Equal(0, Counter(form, "Conflicting bindings count"));
            ui.Close(form);
        }

        [Fact]
        public void TheDeviceListShowsAndFindsTheRowBoundToAControl()
        {
            Form1 form = ui.Open(Ui.Example);
            // FindBinding looks the control up by its display name; column 4 of its device list
            // row shows the function bound to it.
            ListViewItem control = form.jw.FindBinding("Joy1 POV1 Up").GetListViewItem();
            Assert.Equal("OTWViewUp", ui.Run(() => control.SubItems[4].Text));
            ui.Run(() =>
            {
                control.Selected = true;
                // With the control's item selected, the double-click handler is expected to select
                // the bound row in FunctionList and show the function's description.
                form.DeviceList_DoubleClick(form.DeviceList, EventArgs.Empty);
            });
            Assert.Equal("OTWViewUp", ui.Run(() => ((KeyfileBinding)form.FunctionList.SelectedItems[0].Tag).SIMFunction));
            Assert.Equal("Turns the view up while held.", ui.Run(() => form.FuncDescrTB.Text));
            ui.Close(form);
        }

        [Fact]
        public void DeclutterHidesTheUnassignedRowsUntilUnchecked()
        {
            Form1 form = ui.Open(Ui.Example);
            ListViewItem unassigned = Row(form, "SimTrimNoseDown").ListViewItem;
            // Declutter is expected to take the one unassigned row out of the list, 12 down to 11,
            // leaving its ListViewItem with no ListView; a second click puts it back.
            ui.Run(() => form.declutterToolStripMenuItem.PerformClick());
            Assert.Equal(11, ui.Run(() => form.FunctionList.Items.Count));
            Assert.Null(ui.Run(() => unassigned.ListView));
            ui.Run(() => form.declutterToolStripMenuItem.PerformClick());
            Assert.Equal(12, ui.Run(() => form.FunctionList.Items.Count));
            ui.Close(form);
        }

        [Fact]
        public void AWorkersExceptionOpensTheCrashReport()
        {
            Form1 form = ui.Open(null);
            // The report lists every worker, also one whose pool thread has ended. Twelve workers
            // held together make the pool start threads that it ends again once they idle.
            Barrier together = new Barrier(12);
            // ThreadInstance is the pool thread each worker ran on.
            List<Thread> threads = Enumerable.Range(0, 12).Select(i => form.tpm.BeginWork("Worker" + i, state => { together.SignalAndWait(); return null; }, null).ThreadInstance).ToList();
            // Polls up to 1200 times at 100 ms, about two minutes, until at least one of those
            // threads has ended.
            for (int i = 0; i < 1200 && threads.All(t => t.IsAlive); i++) Thread.Sleep(100);
            Assert.Contains(threads, t => !t.IsAlive);
            // Begun on the UI thread; the thrown exception is expected to open the crash report,
            // naming the worker and the logged start of its work.
            ThreadPoolManager.Worker worker = ui.Run(() => form.tpm.BeginWork("FailingThread", state => { throw new InvalidOperationException("Broken on purpose"); }, null));
            CrashReport report = ui.Dialog<CrashReport>();
            string details = ui.Run(() => report.Controls.Find("textBox1", true)[0].Text);
            Assert.Contains("Broken on purpose", details);
            Assert.Contains("Worker: FailingThread", details);
            Assert.Contains("Begin work: FailingThread", details);
            ui.Run(() => ((Button)report.Controls.Find("Ignorebutton", true)[0]).PerformClick());
            // The work threw before returning anything, so after Ignore its ReturnObject is
            // expected to be null.
            Assert.Null(worker.ReturnObject);
            ui.Close(form);
        }

        [Fact]
        public void ACrashWithNoMainWindowIsReported()
        {
            // Begin, since the report is modal; with null for the last two arguments the report
            // must still open without a main window.
            ui.Begin(() => CrashReport.ReportCrash(new InvalidOperationException("Broken before the window"), "Start", null, null));
            CrashReport report = ui.Dialog<CrashReport>();
            Assert.Contains("Broken before the window", ui.Run(() => report.Controls.Find("textBox1", true)[0].Text));
            ui.Run(() => ((Button)report.Controls.Find("Ignorebutton", true)[0]).PerformClick());
            // An empty Run returns only after the UI thread has handled the click.
            ui.Run(() => { });
        }

        [Fact]
        public void EveryReaderOfAWorkersResultGetsIt()
        {
            ManualResetEvent go = new ManualResetEvent(false);
            // A ThreadPoolManager of its own, outside any form; the work blocks on go so that both
            // readers ask for ReturnObject before any result exists.
            ThreadPoolManager.Worker worker = new ThreadPoolManager(Program.AppLogger).BeginWork("Slow", state => { go.WaitOne(); return "done"; }, null);
            object[] results = new object[2];
            // Each reader writes only its own slot; i is a fresh lambda parameter per reader, so
            // the slots do not collide.
            Thread[] readers = Enumerable.Range(0, 2).Select(i => new Thread(() => results[i] = worker.ReturnObject) { IsBackground = true }).ToArray();
            foreach (Thread reader in readers) reader.Start();
            // The sleep gives both readers time to block in ReturnObject; go then releases the
            // work, and each reader must get "done" within ten seconds.
            Thread.Sleep(200);
            go.Set();
            Assert.All(readers, reader => Assert.True(reader.Join(10000)));
            Assert.Equal(new object[] { "done", "done" }, results);
        }

        [Fact]
        public void ExitInTheCrashReportEndsTheProgram()
        {
            // Started without the function reference, the program opens the crash report at once.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // Copies only the executable and its DirectInput library into an empty folder, so the
            // working directory holds no reference file.
            foreach (string file in new[] { "Keyfile_editor.exe", "SharpDX.DirectInput.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
            Process program = Process.Start(new ProcessStartInfo("mono", "Keyfile_editor.exe") { WorkingDirectory = folder, UseShellExecute = false });
            // xdotool waits for a visible window named exactly Exit, moves the pointer 5,5 into
            // the first one found and clicks it.
            Process click = Process.Start(new ProcessStartInfo("xdotool", "search --sync --onlyvisible --name ^Exit$ mousemove --window %1 5 5 click 1") { UseShellExecute = false });
            try
            {
                // Exit must end the program within 30 seconds; the finally kills either process
                // still running, so a failure leaves neither behind.
                Assert.True(program.WaitForExit(30000));
            }
            finally
            {
                if (!click.HasExited) click.Kill();
                if (!program.HasExited) program.Kill();
            }
        }
    }
}
