/*
 * Checks which rows of the example key file reach the printed page under the two print options.
 * Print begins the menu click with Begin, since the print dialog is modal, and accepts the dialog.
 * It then polls the PDF folder for a file written since the click and reads it through pdftotext.
 * The one test prints twice, with the options as they start and then with both toggled, and
 * compares what each page holds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Keyfile_editor.Tests
{
    /// <summary>
    /// Prints through File > Print to the PDF printer that .ci/run sets up (see the README), and
    /// reads the printed page back as text.
    /// </summary>
    [Collection("UI")]
    public class PrintTests
    {
        /// <summary>
        /// HOME must be set, since Path.Combine throws on a null part.
        /// </summary>
        private static readonly string PdfFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
        private readonly Ui ui;

        public PrintTests(Ui ui)
        {
            this.ui = ui;
        }

        private string Print(Form1 form)
        {
            DateTime start = DateTime.Now;
            ui.Begin(() => form.printToolStripMenuItem.PerformClick());
            Form dialog = ui.Dialog<Form>();
            ui.Run(() => dialog.AcceptButton.PerformClick());
            // Up to 300 tries at 100 ms, about thirty seconds, before giving up with
            // TimeoutException.
            for (int i = 0; i < 300; i++)
            {
                // Only a file written at or after start counts, so PDFs from earlier prints are
                // ignored; the folder may not exist until the first print lands.
                string pdf = Directory.Exists(PdfFolder) ? Directory.GetFiles(PdfFolder).FirstOrDefault(f => File.GetLastWriteTime(f) >= start) : null;
                if (pdf != null)
                {
                    // A PDF still being written does not read yet.
                    Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-q \"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
                    string text = pdftotext.StandardOutput.ReadToEnd();
                    pdftotext.WaitForExit();
                    // A nonzero exit code sends the loop round to wait and try the same file
                    // again.
                    if (pdftotext.ExitCode == 0) return text;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("Nothing was printed to " + PdfFolder);
        }

        [Fact]
        public void PrintsTheRowsThatItsTwoChecksLetThrough()
        {
            Form1 form = ui.Open(Ui.Example);
            string page = Print(form);
            Assert.Contains(Ui.Example, page);
            Assert.Contains("SimToggleAutopilot", page);
            Assert.Contains("Trims the nose up one step while held.", page);
            Assert.Contains("Joy1 POV1 Right", page);
            Assert.Contains("Autopilot and trim", page);
            Assert.Contains("(Joystick button #41)", page);
            // At first the unassigned row stays off the page while the row with no matching
            // control is printed.
            Assert.DoesNotContain("SimTrimNoseDown", page);

            ui.Run(() =>
            {
                // Each click toggles one option; the second page is expected to reverse both,
                // dropping the row with no matching control and adding the unassigned row marked
                // Unassigned.
                form.printUnconnectedToolStripMenuItem.PerformClick();
                form.printUnassignedToolStripMenuItem.PerformClick();
            });
            page = Print(form);
            Assert.DoesNotContain("(Joystick button #41)", page);
            Assert.Contains("SimTrimNoseDown", page);
            Assert.Contains("Unassigned", page);
            ui.Close(form);
        }
    }
}
