using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SharpDX.DirectInput;

namespace Keyfile_editor
{
    /// <summary>
    /// Lists the DirectInput devices with every control a key file line can bind: the keyboard
    /// first, with one binding for each key and modifier mask, then each joystick followed by its
    /// shifted twin, with its buttons and hat directions. Matches key file rows to those controls
    /// and reports new presses from a polling thread.
    /// </summary>
    public class JoystickWrapper
    {
        public List<DXDevice> DXDevices = new List<DXDevice>();
        /// <summary>Rows bound to CommandsSetKeyCombo that are matched to a key.</summary>
        public List<KeyfileBinding> CombinationKeys;

        /// <summary>The controls bound to the shift functions; while one is held, joystick
        /// presses go to the shifted twin.</summary>
        private volatile List<DXDevice.AbsDeviceBinding> ShiftControls = new List<DXDevice.AbsDeviceBinding>();
        private Dictionary<string, DXDevice.AbsDeviceBinding> BindingsByName = new Dictionary<string, DXDevice.AbsDeviceBinding>();
        private FunctionWrapper fw;
        private DirectInput directInput = new DirectInput();
        private Keyboard keyboard;
        private List<Joystick> joysticks = new List<Joystick>();
        private Thread pollThread;
        private volatile bool polling = true;

        /// <param name="DeviceList">The list that shows every control; column 4 is the function bound to it.</param>
        /// <param name="fw">The key file whose rows are matched to the controls.</param>
        public JoystickWrapper(ListView DeviceList, FunctionWrapper fw)
        {
            this.fw = fw;
            keyboard = new Keyboard(directInput);
            keyboard.Acquire();
            DXDevice keys = new DXDevice("Keyboard", false);
            DXDevices.Add(keys);
            foreach (SharpDX.DirectInput.Key k in Enum.GetValues(typeof(SharpDX.DirectInput.Key)))
                for (int mask = 0; mask < 8; mask++)
                    Add(new DXDevice.Key(keys, KeyName(k, mask), (int)k, (KeyfileBinding.KeyboardModifier)mask));

            foreach (DeviceInstance instance in directInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly))
            {
                Joystick joystick = new Joystick(directInput, instance.InstanceGuid);
                joystick.Acquire();
                int j = joysticks.Count;
                joysticks.Add(joystick);
                // Joystick j owns buttons j*32 to j*32+31; the shifted layer adds 256. The sim
                // reads the hats of its first joystick only, and the shifted hat is hat + 2.
                for (int shifted = 0; shifted < 2; shifted++)
                {
                    DXDevice device = new DXDevice(instance.InstanceName + (shifted == 1 ? " (shifted)" : ""), shifted == 1);
                    DXDevices.Add(device);
                    string prefix = "Joy" + (j + 1) + (shifted == 1 ? " Shifted" : "");
                    for (int b = 0; b < Math.Min(32, joystick.Capabilities.ButtonCount); b++)
                        Add(new DXDevice.DXButton(device, prefix + " Button " + (b + 1), j * 32 + b + shifted * 256));
                    for (int h = 0; j == 0 && h < Math.Min(2, joystick.Capabilities.PovCount); h++)
                        foreach (KeyfileBinding.POVDirectionType d in Enum.GetValues(typeof(KeyfileBinding.POVDirectionType)))
                            Add(new DXDevice.DXPOV(device, prefix + " POV" + (h + 1) + " " + d, h + shifted * 2, d));
                }
            }
            DeviceList.Items.AddRange(DXDevices.SelectMany(d => d.AllDeviceBindings).Select(b => b.GetListViewItem()).ToArray());

            pollThread = new Thread(Poll);
            pollThread.Name = "DXPollThread";
            pollThread.IsBackground = true;
            pollThread.Start();
        }

        private static string KeyName(SharpDX.DirectInput.Key key, int mask)
        {
            return mask == 0 ? key.ToString() : ((KeyfileBinding.KeyboardModifier)mask).ToString().Replace(", ", "+") + "+" + key;
        }

        private void Add(DXDevice.AbsDeviceBinding binding)
        {
            BindingsByName.Add(binding.GetBindingName(), binding);
        }

        /// <summary>
        /// The control of this name, or null.
        /// </summary>
        public DXDevice.AbsDeviceBinding FindBinding(string name)
        {
            DXDevice.AbsDeviceBinding binding;
            BindingsByName.TryGetValue(name, out binding);
            return binding;
        }

        /// <summary>
        /// Runs after a load, once every row is matched: rebuilds the combination keys and the
        /// shift controls from the rows, then matches again the rows whose combination key was
        /// not found, and drops those whose key is found now.
        /// </summary>
        public void UpdateShiftButtonsAndCombos()
        {
            List<KeyfileBinding> bound = fw.KeyfileRowList.OfType<KeyfileBinding>().Where(kb => kb.DeviceBinding != null).ToList();
            CombinationKeys = bound.FindAll(kb => kb.SIMFunction == "CommandsSetKeyCombo");
            ShiftControls = bound.FindAll(kb => kb.SIMFunction == "SimHotasPinkyShift" || kb.SIMFunction == "SimHotasShift").ConvertAll(kb => kb.DeviceBinding);
            foreach (KeyfileBinding kb in fw.UnmarkedKBwithCombo.ToList())
            {
                KeyfileBinding row = kb;
                if (fw.MarkAllBindings(ref row, row.ListViewItem, false)) fw.UnmarkedKBwithCombo.Remove(kb);
            }
        }

        /// <summary>
        /// Stops polling and releases the devices.
        /// </summary>
        public void Destroy()
        {
            polling = false;
            pollThread.Join();
            keyboard.Dispose();
            joysticks.ForEach(j => j.Dispose());
            directInput.Dispose();
        }

        private void Poll()
        {
            List<DXDevice.AbsDeviceBinding> held = new List<DXDevice.AbsDeviceBinding>();
            while (polling)
            {
                List<DXDevice.AbsDeviceBinding> now = HeldControls();
                List<DXDevice.AbsDeviceBinding> shiftcontrols = ShiftControls;
                bool shift = now.Any(shiftcontrols.Contains);
                foreach (DXDevice.AbsDeviceBinding binding in now.Except(held))
                {
                    DXDevice.AbsDeviceBinding pressed = binding;
                    if (shift && binding.Device != DXDevices[0] && !shiftcontrols.Contains(binding))
                        pressed = DXDevices[DXDevices.IndexOf(binding.Device) + 1].AllDeviceBindings[binding.Device.AllDeviceBindings.IndexOf(binding)];
                    pressed.Device.RaiseButtonPress(pressed);
                }
                held = now;
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The controls held now: keys with the modifiers held, and the buttons and hat directions
        /// of the unshifted joysticks.
        /// </summary>
        private List<DXDevice.AbsDeviceBinding> HeldControls()
        {
            List<DXDevice.AbsDeviceBinding> held = new List<DXDevice.AbsDeviceBinding>();
            KeyboardState keys = keyboard.GetCurrentState();
            int mask = (keys.IsPressed(SharpDX.DirectInput.Key.LeftShift) || keys.IsPressed(SharpDX.DirectInput.Key.RightShift) ? 1 : 0)
                | (keys.IsPressed(SharpDX.DirectInput.Key.LeftControl) || keys.IsPressed(SharpDX.DirectInput.Key.RightControl) ? 2 : 0)
                | (keys.IsPressed(SharpDX.DirectInput.Key.LeftAlt) || keys.IsPressed(SharpDX.DirectInput.Key.RightAlt) ? 4 : 0);
            held.AddRange(keys.PressedKeys.Select(k => FindBinding(KeyName(k, mask))).Where(b => b != null));
            for (int j = 0; j < joysticks.Count; j++)
            {
                JoystickState state = joysticks[j].GetCurrentState();
                DXDevice device = DXDevices[1 + 2 * j];
                held.AddRange(device.Buttons.Where((b, i) => state.Buttons[i]));
                for (int h = 0; h < device.POVButtons.Count / 8; h++)
                    if (state.PointOfViewControllers[h] >= 0)
                        held.Add(device.POVButtons[h * 8 + (state.PointOfViewControllers[h] + 2250) / 4500 % 8]);
            }
            return held;
        }

        /// <summary>
        /// One input device: its keys, or its buttons and hat directions.
        /// </summary>
        public class DXDevice
        {
            public string Name;
            /// <summary>The shifted layer of the joystick listed before it.</summary>
            public bool IsShiftDevice;
            public List<Key> Keys = new List<Key>();
            public List<DXButton> Buttons = new List<DXButton>();
            public List<DXPOV> POVButtons = new List<DXPOV>();
            public List<AbsDeviceBinding> AllDeviceBindings = new List<AbsDeviceBinding>();

            public delegate void ButtonStateChangedEventHandler(object sender, ButtonStateChangeEventArgs e);
            /// <summary>Raised on the polling thread for each new press of a control of this device.</summary>
            public event ButtonStateChangedEventHandler ButtonPressEvent;

            public DXDevice(string name, bool isShiftDevice)
            {
                Name = name;
                IsShiftDevice = isShiftDevice;
            }

            internal void RaiseButtonPress(AbsDeviceBinding binding)
            {
                ButtonStateChangedEventHandler handler = ButtonPressEvent;
                if (handler != null) handler(this, new ButtonStateChangeEventArgs(binding));
            }

            public class ButtonStateChangeEventArgs : EventArgs
            {
                public AbsDeviceBinding Binding;

                public ButtonStateChangeEventArgs(AbsDeviceBinding binding)
                {
                    Binding = binding;
                }
            }

            /// <summary>
            /// One control a key file line can bind. Its name is unique; the names of joystick
            /// buttons and hats start with "Joy", those of keys never do.
            /// </summary>
            public abstract class AbsDeviceBinding
            {
                public enum MatchingResult { NoMatch, MatchKeyButnotCombo, FullMatch }

                public DXDevice Device;
                /// <summary>The row last matched to this control.</summary>
                public KeyfileBinding KeyfileBinding;
                private string Name;
                private ListViewItem Item;

                protected AbsDeviceBinding(DXDevice device, string name, string type, string value)
                {
                    Device = device;
                    Name = name;
                    Item = new ListViewItem(new[] { name, device.Name, type, value, "" });
                    Item.Tag = this;
                    device.AllDeviceBindings.Add(this);
                }

                public string GetBindingName()
                {
                    return Name;
                }

                /// <summary>This control's item in the device list.</summary>
                public ListViewItem GetListViewItem()
                {
                    return Item;
                }

                public abstract MatchingResult Matches(KeyfileBinding kb);

                /// <summary>
                /// The fields of a line binding this control, between the function name and the
                /// last field; id is the cockpit id of a key, the invoke value of a button or hat.
                /// </summary>
                public abstract string GetFalconBindingNameAndCkpitID(string id);
            }

            public class Key : AbsDeviceBinding
            {
                public int ScanCode;
                public KeyfileBinding.KeyboardModifier Modifier;

                public Key(DXDevice device, string name, int scancode, KeyfileBinding.KeyboardModifier modifier)
                    : base(device, name, "Key", "0X" + scancode.ToString("X") + " " + (int)modifier)
                {
                    ScanCode = scancode;
                    Modifier = modifier;
                    device.Keys.Add(this);
                }

                /// <summary>
                /// A keyboard row with this key and modifier matches fully without a combination
                /// key; with one, the combination key is still to be found.
                /// </summary>
                public override MatchingResult Matches(KeyfileBinding kb)
                {
                    if (kb.TypeOfBinding != KeyfileBinding.BindingType.Keyboard || kb.KeyboardKey != ScanCode || kb.KeyModifier != Modifier)
                        return MatchingResult.NoMatch;
                    return kb.ComboKeyboardKey == 0 ? MatchingResult.FullMatch : MatchingResult.MatchKeyButnotCombo;
                }

                public override string GetFalconBindingNameAndCkpitID(string id)
                {
                    return id + " 0 0X" + ScanCode.ToString("X") + " " + (int)Modifier + " 0 0";
                }
            }

            public class DXButton : AbsDeviceBinding
            {
                public int Number;

                public DXButton(DXDevice device, string name, int number)
                    : base(device, name, "Button", number.ToString())
                {
                    Number = number;
                    device.Buttons.Add(this);
                }

                public override MatchingResult Matches(KeyfileBinding kb)
                {
                    return kb.TypeOfBinding == KeyfileBinding.BindingType.JoystickButton && kb.DirectXButton == Number ? MatchingResult.FullMatch : MatchingResult.NoMatch;
                }

                public override string GetFalconBindingNameAndCkpitID(string id)
                {
                    return Number + " " + id + " -2 0 0x0";
                }
            }

            public class DXPOV : AbsDeviceBinding
            {
                public int Number;
                public KeyfileBinding.POVDirectionType Direction;

                public DXPOV(DXDevice device, string name, int number, KeyfileBinding.POVDirectionType direction)
                    : base(device, name, "POV", number + " " + (int)direction)
                {
                    Number = number;
                    Direction = direction;
                    device.POVButtons.Add(this);
                }

                public override MatchingResult Matches(KeyfileBinding kb)
                {
                    return kb.TypeOfBinding == KeyfileBinding.BindingType.JoystickPOV && kb.DirectXButton == Number && kb.POVDirection == Direction ? MatchingResult.FullMatch : MatchingResult.NoMatch;
                }

                public override string GetFalconBindingNameAndCkpitID(string id)
                {
                    return Number + " " + id + " -3 " + (int)Direction + " 0x0";
                }
            }
        }
    }
}
