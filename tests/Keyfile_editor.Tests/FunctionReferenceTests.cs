/*
 * Drives the function reference dialog on the shared UI thread. The tests open it from the main
 * window's menu or on its own, search it by name and description, read a picked function's fields,
 * add a custom function and hand a function's webpage to a browser. Each test opens the main
 * window through Ui, starts the modal dialog with Begin so the test thread stays free, and fetches
 * the dialog with Dialog. It then touches controls only through Run, since they belong to the UI
 * thread, and cancels the dialog before closing the form.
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
    /// Shares the one Ui fixture with the other UI test classes; xUnit runs tests of one collection
    /// one after another, so only one test drives the UI thread at a time.
    /// </summary>
    [Collection("UI")]
    public class FunctionReferenceTests
    {
        private readonly Ui ui;

        public FunctionReferenceTests(Ui ui)
        {
            this.ui = ui;
        }

        [Fact]
        public void TheReferenceLoadsAndIsSearchedByNameAndDescription()
        {
            Form1 form = ui.Open(Ui.Example);
            // Begin, not Run: the menu click opens a modal dialog that blocks until closed, so a
            // synchronous Invoke would not return for the test to find the dialog.
            ui.Begin(() => form.functionReferenceToolStripMenuItem.PerformClick());
            FunctionDialog dialog = ui.Dialog<FunctionDialog>();
            // Find with searchAllChildren true reaches controls nested in containers; indexing [0]
            // fails the test with an exception if no control has that name.
            ListBox results = (ListBox)dialog.Controls.Find("SearchLB", true)[0];
            ComboBox categories = (ComboBox)dialog.Controls.Find("FunctionGroupCB", true)[0];

            // The combo box is expected to hold six categories, and choosing one is expected to
            // select the tree node of the same text.
            Assert.Equal(6, ui.Run(() => categories.Items.Count));
            ui.Run(() => categories.SelectedItem = "Views");
            Assert.Equal("Views", ui.Run(() => dialog.treeView1.SelectedNode.Text));

            ui.Run(() => dialog.FunctionNameTB.Text = "flare");
            // "flare" finds SimDropFlare by its name, while the next search, "ejection", is
            // expected to find SimEject, whose name does not contain that word.
            Assert.Equal(new[] { "SimDropFlare" }, ui.Run(() => results.Items.Cast<string>().ToArray()));
            ui.Run(() => dialog.FunctionNameTB.Text = "ejection");
            Assert.Equal(new[] { "SimEject" }, ui.Run(() => results.Items.Cast<string>().ToArray()));

            // Selecting the function's own TreeNode, taken from the main form's reference list, is
            // expected to fill the detail fields checked below.
            ui.Run(() => dialog.treeView1.SelectedNode = form.fd.FunctionReferenceList.Find(f => f.Name == "SimToggleAutopilot").TreeNode);
            Assert.Equal("Ckpit-Autopilot", ui.Run(() => dialog.Controls.Find("ShortDescTB", true)[0].Text));
            Assert.Equal("1076", ui.Run(() => dialog.Controls.Find("CockpitIDTB", true)[0].Text));
            Assert.Equal("A", ui.Run(() => ((ComboBox)dialog.Controls.Find("AssignedToCB", true)[0]).Text));

            // A name not in the reference plus AddCustomBTN is expected to become the dialog's
            // SelectedFunction.
            ui.Run(() =>
            {
                dialog.FunctionNameTB.Text = "SimMyOwnFunction";
                ((Button)dialog.Controls.Find("AddCustomBTN", true)[0]).PerformClick();
            });
            Assert.Equal("SimMyOwnFunction", ui.Run(() => dialog.SelectedFunction.Name));
            ui.Run(() => dialog.CancelButton.PerformClick());
            ui.Close(form);
        }

        [Fact]
        public void TheReferenceShownOnItsOwnLoadsItself()
        {
            // With no key file, Open still waits for the form's workers; the dialog is then built
            // directly rather than through the menu, and it is expected to load the reference by
            // itself.
            Form1 form = ui.Open(null);
            FunctionDialog dialog = ui.Run(() => new FunctionDialog(Program.AppLogger));
            ui.Begin(() => dialog.ShowDialog(form));
            ui.Dialog<FunctionDialog>();
            // Finished is polled from the test thread for up to ten seconds because the loading
            // runs in the background; 26 is the same count the main window reports for the
            // reference.
            Assert.True(SpinWait.SpinUntil(() => dialog.Finished, 10000));
            Assert.Equal(26, dialog.FunctionReferenceList.Count);
            Assert.Equal("SIMFunctions", ui.Run(() => dialog.treeView1.Nodes[0].Text));
            ui.Run(() => dialog.CancelButton.PerformClick());
            // Wait takes the end of the begun ShowDialog call before the form is closed.
            ui.Wait(form);
            ui.Close(form);
        }

        [Fact]
        public void WebpageHandsTheLinkToTheBrowser()
        {
            // Without a desktop, xdg-open hands the link to the program named in BROWSER.
            string arrived = Path.GetTempFileName();
            // The script writes its first argument into the arrived file, so the test can read
            // back exactly what the browser was handed.
            string browser = Path.GetTempFileName();
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > " + arrived + "\n");
            // WaitForExit ensures the script is executable before anything can try to run it.
            Process.Start("chmod", "+x " + browser).WaitForExit();
            Environment.SetEnvironmentVariable("BROWSER", browser);
            Form1 form = ui.Open(Ui.Example);
            ui.Begin(() => form.functionReferenceToolStripMenuItem.PerformClick());
            FunctionDialog dialog = ui.Dialog<FunctionDialog>();
            FunctionReference pickle = form.fd.FunctionReferenceList.Find(f => f.Name == "SimPickle");
            ui.Run(() =>
            {
                dialog.treeView1.SelectedNode = pickle.TreeNode;
                ((Button)dialog.Controls.Find("URLBTN", true)[0]).PerformClick();
            });
            // GetTempFileName created the file empty, so a length of zero means nothing has
            // arrived yet; up to 100 polls at 100 ms gives about ten seconds.
            for (int i = 0; i < 100 && new FileInfo(arrived).Length == 0; i++) Thread.Sleep(100);
            // Trim removes the newline that echo appends.
            Assert.Equal(pickle.Webpage, File.ReadAllText(arrived).Trim());
            ui.Run(() => dialog.CancelButton.PerformClick());
            ui.Close(form);
        }
    }
}
