/*
 * Lets the user pick a device binding for a keyfile entry, either by choosing it from a list or by
 * pressing the button or key itself. init fills the lists from the joystick wrapper and subscribes
 * to every device's press event. Presses are moved onto the UI thread and select the matching list
 * item. Each selection or radio change updates the public result fields and reprints the conflict
 * text through the function wrapper. Closing the form unsubscribes from the devices again.
 */
namespace Keyfile_editor
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class AddBindingDialog : Form
    {
        /// <summary>
        /// Set from the main list's selection through jw.FindBinding, and null while nothing is
        /// selected; conflict checking is skipped while it is null.
        /// </summary>
        public JoystickWrapper.DXDevice.AbsDeviceBinding SelectedBinding;
        /// <summary>
        /// Set from the combination list. Keys are the only binding type this field accepts.
        /// </summary>
        public JoystickWrapper.DXDevice.Key SelectedCombo;
        /// <summary>
        /// Starts at Default with DXHex1 "0", matching DefaultRadio, which InitializeComponent
        /// checks at startup.
        /// </summary>
        public KeyfileBinding.ButtonActivateOrDeactivate PressOrRelease = KeyfileBinding.ButtonActivateOrDeactivate.Default;
        /// <summary>
        /// When set, init preselects its binding and combination key. LookForConflicts then writes
        /// the dialog's choices directly into this same object.
        /// </summary>
        public KeyfileBinding defaultkb;
        /// <summary>
        /// Must be assigned before init, because init and FormClosing both read its device list.
        /// </summary>
        public JoystickWrapper jw;
        /// <summary>
        /// "0" for Default, Activate-when-pressed and Deactivate-when-pressed; "0X42" for the two
        /// when-released options.
        /// </summary>
        public string DXHex1 = "0";
        public FunctionWrapper fw;
        public KeyfileBinding OriginalKB;
        private IContainer components;
        private GroupBox groupBox5;
        private ComboBox bindingcombo;
        public GroupBox groupBox3;
        public RadioButton pressedKeyUpRadio;
        public RadioButton ReleasedKeyUpRadio;
        public RadioButton PressRadio;
        public RadioButton ReleaseRadio;
        public RadioButton DefaultRadio;
        public GroupBox groupBox4;
        private ComboBox bindingcombinationcombo;
        private Button okbutton;
        private Button cancelbutton;
        private ToolTip tt;
        private GroupBox groupBox1;
        private RichTextBox ConflictsTB;

        public AddBindingDialog()
        {
            this.InitializeComponent();
        }

        private void AddBindingDialog_Load(object sender, EventArgs e)
        {
            this.tt.SetToolTip(this.DefaultRadio, "Activates the function when button is pressed\r\nand deactivates when button is released.");
            this.tt.SetToolTip(this.PressRadio, "Activates the function when button is pressed down.");
            this.tt.SetToolTip(this.ReleaseRadio, "Activates the function when button is released.");
            this.tt.SetToolTip(this.pressedKeyUpRadio, "Deactivates the function when button is pressed down.");
            this.tt.SetToolTip(this.ReleasedKeyUpRadio, "Deactivates the function when button is released.");
            this.tt.SetToolTip(this.bindingcombo, "Either press the desired button or key, or\r\nselect it from this list.");
            this.tt.SetToolTip(this.bindingcombinationcombo, "Select the desired combination key from the list.\r\nOnly valid for key-bindings.");
            this.tt.SetToolTip(this.okbutton, "Press when you are finished with you selection.");
            this.tt.SetToolTip(this.cancelbutton, "Press if you dont want to change the binding.");
        }

        /// <summary>
        /// Call once, after jw, fw and defaultkb are assigned and before the dialog is shown. If a
        /// device has a non-empty Keys list, only its keys are listed. Otherwise its POV hats and
        /// its buttons are listed instead. Null entries are skipped in all three collections.
        /// </summary>
        public void init()
        {
            foreach (JoystickWrapper.DXDevice device in this.jw.DXDevices)
            {
                if ((device.Keys != null) && (device.Keys.Count() > 0))
                {
                    foreach (JoystickWrapper.DXDevice.Key key in device.Keys)
                    {
                        if (key != null)
                        {
                            this.bindingcombo.Items.Add(key.GetBindingName());
                        }
                    }
                }
                else
                {
                    foreach (JoystickWrapper.DXDevice.DXPOV dxpov in device.POVButtons)
                    {
                        if (dxpov != null)
                        {
                            this.bindingcombo.Items.Add(dxpov.GetBindingName());
                        }
                    }
                    foreach (JoystickWrapper.DXDevice.DXButton button in device.Buttons)
                    {
                        if (button != null)
                        {
                            this.bindingcombo.Items.Add(button.GetBindingName());
                        }
                    }
                }
                // Each subscription is removed in AddBindingDialog_FormClosing. Without that,
                // presses made after the dialog closes would still reach it.
                device.ButtonPressEvent += new JoystickWrapper.DXDevice.ButtonStateChangedEventHandler(this.device_ButtonPressEvent);
            }
            if (this.jw.CombinationKeys != null)
            {
                foreach (KeyfileBinding binding in this.jw.CombinationKeys)
                {
                    this.bindingcombinationcombo.Items.Add(binding.DeviceBinding.GetBindingName());
                }
            }
            if ((this.defaultkb != null) && (this.defaultkb.DeviceBinding != null))
            {
                // Setting SelectedIndex raises bindingcombo_SelectedIndexChanged, which fills
                // SelectedBinding and prints conflicts. If the name is not in the list, IndexOf
                // gives -1 and the selection is cleared.
                this.bindingcombo.SelectedIndex = this.bindingcombo.Items.IndexOf(this.defaultkb.DeviceBinding.GetBindingName());
                if (this.defaultkb.ComboDeviceBinding != null)
                {
                    this.bindingcombinationcombo.SelectedIndex = this.bindingcombinationcombo.Items.IndexOf(this.defaultkb.ComboDeviceBinding.GetBindingName());
                }
            }
            // Focus goes to the main list so that the first press fills it.
            // CmbBoxSelectIndexInvoke only routes a press to the combination list while that list
            // has focus.
            this.bindingcombo.Focus();
            this.bindingcombo.Select();
        }

        /// <summary>
        /// Device press events can arrive off the UI thread, so they are passed on to
        /// CmbBoxSelectIndex.
        /// </summary>
        private void device_ButtonPressEvent(object sender, JoystickWrapper.DXDevice.ButtonStateChangeEventArgs e)
        {
            this.CmbBoxSelectIndex(e.Binding);
        }

        private void CmbBoxSelectIndexInvoke(JoystickWrapper.DXDevice.AbsDeviceBinding binding)
        {
            // The type test is an exact match, so a binding of any type derived from Key still
            // goes to the main list. Example: with the combination list focused, a keyboard Key
            // fills that list, while a joystick button fills the main list.
            if (this.bindingcombinationcombo.Focused && (binding.GetType() == typeof(JoystickWrapper.DXDevice.Key)))
            {
                this.bindingcombinationcombo.SelectedIndex = this.bindingcombinationcombo.Items.IndexOf(binding.GetBindingName());
            }
            else
            {
                this.bindingcombo.SelectedIndex = this.bindingcombo.Items.IndexOf(binding.GetBindingName());
            }
        }
        private delegate void CmbBoxSelectIndexDel(JoystickWrapper.DXDevice.AbsDeviceBinding binding);

        /// <summary>
        /// Invoke blocks the device's thread until the UI thread has changed the selection.
        /// Changing the selection raises the SelectedIndexChanged handlers on the UI thread.
        /// </summary>
        private void CmbBoxSelectIndex(JoystickWrapper.DXDevice.AbsDeviceBinding binding)
        {
            if (this.bindingcombo.InvokeRequired)
            {
                this.bindingcombo.Invoke(new CmbBoxSelectIndexDel(this.CmbBoxSelectIndexInvoke), new object[] { binding });
            }
            else
            {
                this.CmbBoxSelectIndexInvoke(binding);
            }
        }

        private void bindingcombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Items whose text starts with "Joy" are joystick buttons or hats: they get the
            // press/release options and lose the combination key. Every other item is treated as a
            // key, which is the reverse. A cleared selection selects no binding.
            if (this.bindingcombo.SelectedIndex < 0)
            {
                this.okbutton.Enabled = false;
                this.SelectedBinding = null;
                return;
            }
            // The length check comes before Substring(0, 3), which would throw on item text
            // shorter than three characters.
            if ((this.bindingcombo.Items[this.bindingcombo.SelectedIndex].ToString().Length > 2) && (this.bindingcombo.Items[this.bindingcombo.SelectedIndex].ToString().Substring(0, 3) == "Joy"))
            {
                this.groupBox4.Enabled = false;
                this.groupBox3.Enabled = true;
            }
            else
            {
                this.groupBox4.Enabled = true;
                this.groupBox3.Enabled = false;
            }
            this.okbutton.Enabled = true;
            // An index is selected but the visible text is empty, so OK stays disabled.
            if (this.bindingcombo.Text == "")
            {
                this.okbutton.Enabled = false;
            }
            // The list text is turned back into the binding object. Conflicts are recomputed for
            // the new choice.
            this.SelectedBinding = this.jw.FindBinding(this.bindingcombo.Items[this.bindingcombo.SelectedIndex].ToString());
            this.LookForConflicts();
        }

        private void AddBindingDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Presses after the dialog has closed must not reach it.
            foreach (JoystickWrapper.DXDevice device in this.jw.DXDevices)
            {
                device.ButtonPressEvent -= new JoystickWrapper.DXDevice.ButtonStateChangedEventHandler(this.device_ButtonPressEvent);
            }
        }

        private void bindingcombinationcombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast assumes every combination entry resolves to a Key. Any other binding type
            // throws InvalidCastException. A cleared selection selects no combination key.
            this.SelectedCombo = this.bindingcombinationcombo.SelectedIndex < 0 ? null : (JoystickWrapper.DXDevice.Key) this.jw.FindBinding(this.bindingcombinationcombo.Items[this.bindingcombinationcombo.SelectedIndex].ToString());
        }

        /// <summary>
        /// All five radios share this handler. It reads whichever radio is checked, not the sender.
        /// PressOrRelease separates activate from deactivate, and DXHex1 separates pressed from
        /// released. If no radio is checked, both fields keep their previous values.
        /// </summary>
        public void PressRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (this.DefaultRadio.Checked)
            {
                this.PressOrRelease = KeyfileBinding.ButtonActivateOrDeactivate.Default;
                this.DXHex1 = "0";
            }
            else
            {
                if (this.PressRadio.Checked)
                {
                    this.PressOrRelease = KeyfileBinding.ButtonActivateOrDeactivate.Activate;
                    this.DXHex1 = "0";
                }
                else
                {
                    if (this.ReleaseRadio.Checked)
                    {
                        this.PressOrRelease = KeyfileBinding.ButtonActivateOrDeactivate.Activate;
                        this.DXHex1 = "0X42";
                    }
                    else
                    {
                        if (this.pressedKeyUpRadio.Checked)
                        {
                            this.PressOrRelease = KeyfileBinding.ButtonActivateOrDeactivate.Deactivate;
                            this.DXHex1 = "0";
                        }
                        else
                        {
                            if (this.ReleasedKeyUpRadio.Checked)
                            {
                                this.PressOrRelease = KeyfileBinding.ButtonActivateOrDeactivate.Deactivate;
                                this.DXHex1 = "0X42";
                            }
                        }
                    }
                }
            }
            this.LookForConflicts();
        }

        /// <summary>
        /// Does nothing until a binding is selected. Without defaultkb, it builds a throwaway
        /// SimDoNothing entry from the selected binding with cockpit ID "-1". Either way, the
        /// current press/release choice, DXHex1 and binding are written into that entry. The text
        /// that fw.PrintConflicts returns for it, with OriginalKB as the array argument, is shown
        /// in red.
        /// </summary>
        private void LookForConflicts()
        {
            if (this.SelectedBinding != null)
            {
                try
                {
                    // When called off the UI thread, the method re-runs itself on the UI thread
                    // through Invoke, then continues on the calling thread.
                    if (this.ConflictsTB.InvokeRequired)
                    {
                        this.ConflictsTB.Invoke(new MethodInvoker(this.LookForConflicts));
                    }
                    this.ConflictsTB.Clear();
                    this.ConflictsTB.ForeColor = Color.Red;
                    KeyfileBinding CurrentKeyfileBinding = new KeyfileBinding("SimDoNothing " + this.SelectedBinding.GetFalconBindingNameAndCkpitID("-1") + " 1 \"\"");
                    if (this.defaultkb != null)
                    {
                        CurrentKeyfileBinding = this.defaultkb;
                    }
                    CurrentKeyfileBinding.PushOrRelease = this.PressOrRelease;
                    CurrentKeyfileBinding.DXHexadecimalValue1 = this.DXHex1;
                    CurrentKeyfileBinding.DeviceBinding = this.SelectedBinding;
                    this.ConflictsTB.AppendText(this.fw.PrintConflicts(CurrentKeyfileBinding, false, new KeyfileBinding[] {
                        this.OriginalKB
                    }));
                }
                catch (InvalidAsynchronousStateException)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// components owns the tooltip created in InitializeComponent, so disposing it releases the
        /// tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK starts disabled until a binding is chosen, and Enter and Esc map to OK and Cancel
        /// through AcceptButton and CancelButton. The tooltip is created inside components so that
        /// Dispose frees it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.bindingcombo = new ComboBox();
            this.groupBox3 = new GroupBox();
            this.pressedKeyUpRadio = new RadioButton();
            this.ReleasedKeyUpRadio = new RadioButton();
            this.PressRadio = new RadioButton();
            this.ReleaseRadio = new RadioButton();
            this.DefaultRadio = new RadioButton();
            this.groupBox4 = new GroupBox();
            this.bindingcombinationcombo = new ComboBox();
            this.groupBox5 = new GroupBox();
            this.okbutton = new Button();
            this.cancelbutton = new Button();
            this.tt = new ToolTip(this.components);
            this.groupBox1 = new GroupBox();
            this.ConflictsTB = new RichTextBox();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.bindingcombo.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.bindingcombo.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.bindingcombo.FormattingEnabled = true;
            this.bindingcombo.Location = new Point(6, 19);
            this.bindingcombo.Name = "bindingcombo";
            this.bindingcombo.Size = new Size(198, 21);
            this.bindingcombo.TabIndex = 0;
            this.bindingcombo.SelectedIndexChanged += new EventHandler(this.bindingcombo_SelectedIndexChanged);
            this.groupBox3.Controls.Add(this.pressedKeyUpRadio);
            this.groupBox3.Controls.Add(this.ReleasedKeyUpRadio);
            this.groupBox3.Controls.Add(this.PressRadio);
            this.groupBox3.Controls.Add(this.ReleaseRadio);
            this.groupBox3.Controls.Add(this.DefaultRadio);
            this.groupBox3.Location = new Point(234, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(188, 137);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "DX binding options";
            this.pressedKeyUpRadio.AutoSize = true;
            this.pressedKeyUpRadio.Location = new Point(6, 88);
            this.pressedKeyUpRadio.Name = "pressedKeyUpRadio";
            this.pressedKeyUpRadio.Size = new Size(146, 17);
            this.pressedKeyUpRadio.TabIndex = 0;
            this.pressedKeyUpRadio.Text = "Deactivate when pressed";
            this.pressedKeyUpRadio.UseVisualStyleBackColor = true;
            this.pressedKeyUpRadio.CheckedChanged += new EventHandler(this.PressRadio_CheckedChanged);
            this.ReleasedKeyUpRadio.AutoSize = true;
            this.ReleasedKeyUpRadio.Location = new Point(6, 111);
            this.ReleasedKeyUpRadio.Name = "ReleasedKeyUpRadio";
            this.ReleasedKeyUpRadio.Size = new Size(149, 17);
            this.ReleasedKeyUpRadio.TabIndex = 0;
            this.ReleasedKeyUpRadio.Text = "Deactivate when released";
            this.ReleasedKeyUpRadio.UseVisualStyleBackColor = true;
            this.ReleasedKeyUpRadio.CheckedChanged += new EventHandler(this.PressRadio_CheckedChanged);
            this.PressRadio.AutoSize = true;
            this.PressRadio.Location = new Point(6, 42);
            this.PressRadio.Name = "PressRadio";
            this.PressRadio.Size = new Size(133, 17);
            this.PressRadio.TabIndex = 0;
            this.PressRadio.Text = "Activate when pressed";
            this.PressRadio.UseVisualStyleBackColor = true;
            this.PressRadio.CheckedChanged += new EventHandler(this.PressRadio_CheckedChanged);
            this.ReleaseRadio.AutoSize = true;
            this.ReleaseRadio.Location = new Point(7, 65);
            this.ReleaseRadio.Name = "ReleaseRadio";
            this.ReleaseRadio.Size = new Size(136, 17);
            this.ReleaseRadio.TabIndex = 0;
            this.ReleaseRadio.Text = "Activate when released";
            this.ReleaseRadio.UseVisualStyleBackColor = true;
            this.ReleaseRadio.CheckedChanged += new EventHandler(this.PressRadio_CheckedChanged);
            this.DefaultRadio.AutoSize = true;
            this.DefaultRadio.Checked = true;
            this.DefaultRadio.Location = new Point(6, 19);
            this.DefaultRadio.Name = "DefaultRadio";
            this.DefaultRadio.Size = new Size(109, 17);
            this.DefaultRadio.TabIndex = 0;
            this.DefaultRadio.TabStop = true;
            this.DefaultRadio.Text = "Default behaviour";
            this.DefaultRadio.UseVisualStyleBackColor = true;
            this.DefaultRadio.CheckedChanged += new EventHandler(this.PressRadio_CheckedChanged);
            this.groupBox4.Controls.Add(this.bindingcombinationcombo);
            this.groupBox4.Location = new Point(12, 72);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new Size(216, 58);
            this.groupBox4.TabIndex = 4;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Combination key";
            this.bindingcombinationcombo.FormattingEnabled = true;
            this.bindingcombinationcombo.Location = new Point(7, 20);
            this.bindingcombinationcombo.Name = "bindingcombinationcombo";
            this.bindingcombinationcombo.Size = new Size(197, 21);
            this.bindingcombinationcombo.TabIndex = 0;
            this.bindingcombinationcombo.SelectedIndexChanged += new EventHandler(this.bindingcombinationcombo_SelectedIndexChanged);
            this.groupBox5.Controls.Add(this.bindingcombo);
            this.groupBox5.Location = new Point(12, 12);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new Size(216, 54);
            this.groupBox5.TabIndex = 5;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Selected binding";
            this.okbutton.DialogResult = DialogResult.OK;
            this.okbutton.Enabled = false;
            this.okbutton.Location = new Point(234, 179);
            this.okbutton.Name = "okbutton";
            this.okbutton.Size = new Size(75, 23);
            this.okbutton.TabIndex = 6;
            this.okbutton.Text = "OK";
            this.okbutton.UseVisualStyleBackColor = true;
            this.cancelbutton.DialogResult = DialogResult.Cancel;
            this.cancelbutton.Location = new Point(347, 179);
            this.cancelbutton.Name = "cancelbutton";
            this.cancelbutton.Size = new Size(75, 23);
            this.cancelbutton.TabIndex = 7;
            this.cancelbutton.Text = "Cancel";
            this.cancelbutton.UseVisualStyleBackColor = true;
            this.tt.ShowAlways = true;
            this.groupBox1.Controls.Add(this.ConflictsTB);
            this.groupBox1.Location = new Point(12, 137);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(216, 68);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Conflicts";
            this.ConflictsTB.BorderStyle = BorderStyle.None;
            this.ConflictsTB.Dock = DockStyle.Fill;
            this.ConflictsTB.Location = new Point(3, 16);
            this.ConflictsTB.Name = "ConflictsTB";
            this.ConflictsTB.ReadOnly = true;
            this.ConflictsTB.Size = new Size(210, 49);
            this.ConflictsTB.TabIndex = 0;
            this.ConflictsTB.Text = "";
            base.AcceptButton = this.okbutton;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.cancelbutton;
            base.ClientSize = new Size(434, 217);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.cancelbutton);
            base.Controls.Add(this.okbutton);
            base.Controls.Add(this.groupBox5);
            base.Controls.Add(this.groupBox4);
            base.Controls.Add(this.groupBox3);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "AddBindingDialog";
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select binding";
            base.FormClosing += new FormClosingEventHandler(this.AddBindingDialog_FormClosing);
            base.Load += new EventHandler(this.AddBindingDialog_Load);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
