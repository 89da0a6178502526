using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SharpDX.DirectInput;
using Xunit;

namespace Keyfile_editor.Tests
{
    /// <summary>
    /// xUnit runs the test classes of one collection one at a time, so two tests never share the
    /// static device state at once.
    /// </summary>
    [Collection("UI")]
    public class EditTests
    {
        private readonly Ui ui;

        public EditTests(Ui ui)
        {
            this.ui = ui;
        }

        /// <summary>Opens a copy of the example key file, so the test may save over it.</summary>
        private Form1 OpenCopy(out string file)
        {
            // Saving writes over the open file, so the test works on a temporary copy and leaves
            // the example file unchanged.
            file = Path.GetTempFileName();
            File.Copy(Ui.Example, file, true);
            return ui.Open(file);
        }

        private void Select(Form1 form, string function)
        {
            ui.Run(() =>
            {
                form.FunctionList.SelectedItems.Clear();
                MainWindowTests.Row(form, function).ListViewItem.Selected = true;
            });
        }

        private string Line(Form1 form, int index)
        {
            return form.fw.KeyfileRowList[index].RawText;
        }

        /// <summary>Drops a control of the device list onto a row of the function list.</summary>
        private void Drop(Form1 form, string function, string control)
        {
            ui.Run(() =>
            {
                // The drop handler is called directly with the dragged control already set, as if
                // a drag from the device list were in progress, and the flag is cleared
                // afterwards.
                form.fw.isDraggingBinding = true;
                form.fw.DraggedBinding = form.jw.FindBinding(control);
                Rectangle row = MainWindowTests.Row(form, function).ListViewItem.Bounds;
                // The coordinates of `DragEventArgs` are screen coordinates, so a point 5 px
                // inside the row at its vertical middle is converted with `PointToScreen`.
                Point target = form.FunctionList.PointToScreen(new Point(row.Left + 5, row.Top + row.Height / 2));
                form.FunctionList_DragDrop(form.FunctionList, new DragEventArgs(null, 0, target.X, target.Y, DragDropEffects.Link, DragDropEffects.Link));
                form.fw.isDraggingBinding = false;
            });
        }

        /// <summary>Opens the binding dialog for a row, holds controls down and waits until it selects one.</summary>
        private AddBindingDialog PressInBindingDialog(Form1 form, string function, Action press, string name)
        {
            Select(form, function);
            ui.Begin(() => form.changeBindingToolStripMenuItem.PerformClick());
            AddBindingDialog dialog = ui.Dialog<AddBindingDialog>();
            press();
            // Polls up to 100 times at 50 ms, about five seconds, because presses reach the dialog
            // from the polling thread and other held controls may be selected first.
            for (int i = 0; i < 100 && ui.Run(() => dialog.SelectedBinding == null || dialog.SelectedBinding.GetBindingName() != name); i++)
                Thread.Sleep(50);
            Assert.Equal(name, ui.Run(() => dialog.SelectedBinding.GetBindingName()));
            return dialog;
        }

        /// <summary>Holds these keys down, and no others, for a few polls.</summary>
        private static void Hold(params Key[] keys)
        {
            lock (Keyboard.HeldKeys)
            {
                Keyboard.HeldKeys.Clear();
                Keyboard.HeldKeys.AddRange(keys);
            }
            // 200 ms spans about ten 20 ms polls, so the poll loop sees the new set and reports
            // each newly held control once.
            Thread.Sleep(200);
        }

        [Fact]
        public void ChangeBindingTakesThePressedControl()
        {
            Form1 form = ui.Open(Ui.Example);

            AddBindingDialog dialog = PressInBindingDialog(form, "SimEject", () =>
            {
                // With `LeftControl` held the modifier mask is 2, so `Escape` is looked up as
                // "Ctrl+Escape".
                lock (Keyboard.HeldKeys) Keyboard.HeldKeys.AddRange(new[] { Key.LeftControl, Key.Escape });
            }, "Ctrl+Escape");
            lock (Keyboard.HeldKeys) Keyboard.HeldKeys.Clear();
            // A key pressed in the combination list picks it; one that is no combination key
            // clears it.
            ComboBox combos = (ComboBox)dialog.Controls.Find("bindingcombinationcombo", true)[0];
            ui.Run(() => combos.Focus());
            // Pressed while the combination list has focus, Ctrl+Z becomes the combination key.
            Hold(Key.LeftControl, Key.Z);
            Assert.True(SpinWait.SpinUntil(() => ui.Run(() => dialog.SelectedCombo) != null, 5000));
            // A is held with no modifier, and the test then expects the combination to be cleared.
            Hold(Key.A);
            Assert.True(SpinWait.SpinUntil(() => ui.Run(() => dialog.SelectedCombo) == null, 5000));
            Hold();
            ui.Run(() =>
            {
                dialog.SelectedCombo = (JoystickWrapper.DXDevice.Key)form.jw.FindBinding("Ctrl+Z");
                dialog.AcceptButton.PerformClick();
            });
            ui.Wait(form);
            // Traced: key 0X1 (`Escape`) with modifier 2 (Ctrl), combination key 0X2C (Z) with
            // modifier 2, and visibility 1. The quoted description is kept.
            Assert.Equal("SimEject -1 0 0X1 2 0X2C 2 1 \"Eject\"", Line(form, 4));
            Assert.Equal("Ctrl+Z -> Ctrl+Escape", MainWindowTests.Row(form, "SimEject").BindingName);

            // A button picked with "Default behaviour" left checked, as the dialog opens.
            dialog = PressInBindingDialog(form, "SimPickle", () =>
            {
                // Index 6 is the seventh button, so its name is "Joy1 Button 7" and its number is
                // 0*32+6 = 6.
                lock (Joystick.HeldState) Joystick.HeldState.Buttons[6] = true;
            }, "Joy1 Button 7");
            lock (Joystick.HeldState) Joystick.HeldState.Buttons[6] = false;
            ui.Run(() => dialog.AcceptButton.PerformClick());
            ui.Wait(form);
            // Button 6, invoke value -1 (the default), -2 for a button and press value 0.
            Assert.Equal("SimPickle 6 -1 -2 0 0x0 0", Line(form, 8));

            // The pinky shift (button 4) held sends the press of button 6 to the shifted layer.
            dialog = PressInBindingDialog(form, "SimPickle", () =>
            {
                lock (Joystick.HeldState)
                {
                    // Button index 3 ("Joy1 Button 4") is the pinky shift in the example file.
                    // While it is held, `Poll` maps the new press of index 5 to the same position
                    // on the shifted device.
                    Joystick.HeldState.Buttons[3] = true;
                    Joystick.HeldState.Buttons[5] = true;
                }
            }, "Joy1 Shifted Button 6");
            lock (Joystick.HeldState)
            {
                Joystick.HeldState.Buttons[3] = false;
                Joystick.HeldState.Buttons[5] = false;
            }
            ui.Run(() =>
            {
                dialog.ReleaseRadio.Checked = true;
                dialog.AcceptButton.PerformClick();
            });
            ui.Wait(form);
            // The shifted number is 5 + 256 = 261. With the release radio checked, the invoke
            // value is -2 and the press/release value is 0X42.
            Assert.Equal("SimPickle 261 -2 -2 0X42 0x0 0", Line(form, 8));
            // Sub-item 4 of a device list item is the function bound to that control.
            Assert.Equal("SimPickle", ui.Run(() => form.jw.FindBinding("Joy1 Shifted Button 6").GetListViewItem().SubItems[4].Text));
            Assert.Equal("", ui.Run(() => form.jw.FindBinding("Joy1 Button 2").GetListViewItem().SubItems[4].Text));
            ui.Close(form);
        }

        [Fact]
        public void ChangeFunctionReplacesTheRowsFunctionAndGoToSelectsARow()
        {
            Form1 form = ui.Open(Ui.Example);
            Select(form, "SimEject");
            ui.Begin(() => form.changeFunctionToolStripMenuItem.PerformClick());
            FunctionDialog dialog = ui.Dialog<FunctionDialog>();
            ui.Run(() =>
            {
                // Only the function name changes; the rest of the row, including its description,
                // stays as read.
                dialog.treeView1.SelectedNode = form.fd.FunctionReferenceList.Find(f => f.Name == "SimDropFlare").TreeNode;
                dialog.AcceptButton.PerformClick();
            });
            ui.Wait(form);
            Assert.Equal("SimDropFlare -1 0 0X12 4 0 0 1 \"Eject\"", Line(form, 4));

            ui.Begin(() => form.functionReferenceToolStripMenuItem.PerformClick());
            dialog = ui.Dialog<FunctionDialog>();
            ui.Run(() =>
            {
                dialog.treeView1.SelectedNode = form.fd.FunctionReferenceList.Find(f => f.Name == "OTWViewRight").TreeNode;
                ((Button)dialog.Controls.Find("GoToBTN", true)[0]).PerformClick();
            });
            ui.Wait(form);
            // "Go to" closes the reference dialog with Cancel and selects the row of the chosen
            // function in the main list.
            Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
            Assert.Equal("OTWViewRight", ui.Run(() => ((KeyfileBinding)form.FunctionList.SelectedItems[0].Tag).SIMFunction));
            ui.Close(form);
        }

        [Fact]
        public void DroppingAControlOnARowBindsIt()
        {
            Form1 form = ui.Open(Ui.Example);
            Drop(form, "SimTrimNoseDown", "Joy1 Button 8");
            Drop(form, "SimPickle", "Shift+F1");
            // "Joy1 Button 8" has button number 7. The row keeps its last value, 1.
            Assert.Equal("SimTrimNoseDown 7 -1 -2 0 0x0 1", Line(form, 3));
            // `F1` has scan code 0x3B and Shift is mask 1, with no combination key.
            Assert.Equal("SimPickle -1 0 0X3B 1 0 0 0 \"\"", Line(form, 8));
            Assert.Equal("SimTrimNoseDown", ui.Run(() => form.jw.FindBinding("Joy1 Button 8").GetListViewItem().SubItems[4].Text));
            ui.Close(form);
        }

        [Fact]
        public void SaveWritesTheRowsBack()
        {
            string file;
            Form1 form = OpenCopy(out file);
            // The file is emptied first, so a match proves that the save wrote every line.
            File.WriteAllText(file, "");
            ui.Run(() => form.saveToolStripMenuItem.PerformClick());
            Assert.Equal(File.ReadAllLines(Ui.Example), File.ReadAllLines(file));
            ui.Close(form);
        }

        [Fact]
        public void UndoAndRedoWalkTheEdits()
        {
            string file;
            Form1 form = OpenCopy(out file);
            string[] loaded = File.ReadAllLines(file);
            // Nothing has been edited just after loading, so there is nothing to undo.
            Assert.False(ui.Run(() => form.undoToolStripMenuItem.Enabled));
            Drop(form, "SimTrimNoseDown", "Joy1 Button 8");
            Drop(form, "SimEject", "Joy1 Button 9");
            ui.Run(() => form.undoToolStripMenuItem.PerformClick());
            ui.Run(() => form.undoToolStripMenuItem.PerformClick());
            // Two undos bring back the loaded rows and leave the undo history empty.
            Assert.False(ui.Run(() => form.undoToolStripMenuItem.Enabled));
            Assert.Equal(loaded[3], Line(form, 3));
            Assert.Equal(loaded[4], Line(form, 4));
            Assert.Equal("", ui.Run(() => form.jw.FindBinding("Joy1 Button 8").GetListViewItem().SubItems[4].Text));
            ui.Run(() => form.redoToolStripMenuItem.PerformClick());
            // One redo restores the first drop; the second drop is still there to redo.
            Assert.True(ui.Run(() => form.redoToolStripMenuItem.Enabled));
            ui.Run(() => form.saveToolStripMenuItem.PerformClick());

            string[] saved = File.ReadAllLines(file);
            Assert.Equal("SimTrimNoseDown 7 -1 -2 0 0x0 1", saved[3]);
            // Only row 3 differs from the loaded file, because row 4's drop is still undone.
            Assert.Equal(loaded.Where((line, i) => i != 3), saved.Where((line, i) => i != 3));
            Drop(form, "SimEject", "Joy1 Button 10");
            // A new edit after an undo removes the redo history.
            Assert.False(ui.Run(() => form.redoToolStripMenuItem.Enabled));
            ui.Close(form);
        }
    }
}
