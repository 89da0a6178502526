using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Keyfile_editor
{
    /// <summary>
    /// One binding line of a key file. A keyboard line has eight fields and a quoted description:
    /// function, cockpit id, an unused 0, key (scan code in hex), modifier mask, combination key,
    /// its modifier mask and visibility. A DX line has seven fields: function, button or hat
    /// number, invoke value, -2 (button) or -3 (hat), press/release value or hat direction, 0x0 and
    /// the last value. The line is kept as read, so saving writes it back unchanged.
    /// </summary>
    [Serializable]
    public class KeyfileBinding : KeyfileRow
    {
        public enum BindingType { Unassigned, Keyboard, JoystickButton, JoystickPOV }

        public enum ButtonActivateOrDeactivate { Default = -1, Activate = -2, Deactivate = -4 }

        [Flags]
        public enum KeyboardModifier { None = 0, Shift = 1, Ctrl = 2, Alt = 4 }

        public enum POVDirectionType { Up, UpRight, Right, DownRight, Down, DownLeft, Left, UpLeft }

        /// <summary>The line does not have the shape of a binding line.</summary>
        public class SyntaxException : Exception
        {
            public SyntaxException(string message) : base(message) { }
        }

        /// <summary>A number of the line lies outside the values its field allows.</summary>
        public class IllegalValueException : Exception
        {
            public IllegalValueException(string message) : base(message) { }
        }

        public string SIMFunction;
        public string ShortDescription = "";
        public BindingType TypeOfBinding;
        public int CockpitID = -1;
        public int DoNotUseKeyboardBinding;
        public int KeyboardKey;
        public string KeyboardKeyAsHex;
        public KeyboardModifier KeyModifier;
        public int ComboKeyboardKey;
        public string ComboKeyboardKeyAsHex;
        public KeyboardModifier ComboModifier;
        public int VisibilityOfBinding;
        public int DirectXButton;
        public ButtonActivateOrDeactivate PushOrRelease;
        public int IsButtonOrPOV;
        public POVDirectionType POVDirection;
        public string DXHexadecimalValue1;
        public string DXHexadecimalValue2;

        // Set at run time, when the row is shown and matched to the devices.
        [XmlIgnore] public JoystickWrapper.DXDevice.AbsDeviceBinding DeviceBinding;
        [XmlIgnore] public JoystickWrapper.DXDevice.AbsDeviceBinding ComboDeviceBinding;
        [XmlIgnore] public KeyfileBinding ComboKeyfileBinding;
        [XmlIgnore] public string BindingName;
        [XmlIgnore] public ListViewItem ListViewItem;
        [XmlIgnore] public List<KeyfileBinding> InConflictWith;

        public KeyfileBinding() { }

        public KeyfileBinding(string line)
        {
            _RawText = line;
            string fields = line;
            int quote = line.IndexOf('"');
            if (quote >= 0)
            {
                int closing = line.IndexOf('"', quote + 1);
                if (closing < 0) throw new SyntaxException("The description has no closing quote.");
                ShortDescription = line.Substring(quote + 1, closing - quote - 1);
                fields = line.Substring(0, quote);
            }
            string[] f = fields.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (f.Length != 7 && f.Length != 8)
                throw new SyntaxException(string.Format("{0} fields found: a keyboard line has 8, a DX line 7.", f.Length));
            SIMFunction = f[0];
            if (f.Length == 8)
            {
                CockpitID = Number(f[1]);
                DoNotUseKeyboardBinding = Number(f[2]);
                KeyboardKey = Hex(f[3]);
                KeyModifier = (KeyboardModifier)InRange(Number(f[4]), 0, 7, "Modifier");
                ComboKeyboardKey = Hex(f[5]);
                ComboModifier = (KeyboardModifier)InRange(Number(f[6]), 0, 7, "Combination modifier");
                VisibilityOfBinding = InRange(Number(f[7]), -2, 1, "Visibility");
                KeyboardKeyAsHex = KeyboardKey.ToString("X");
                ComboKeyboardKeyAsHex = ComboKeyboardKey.ToString("X");
                // Key 0XFFFFFFFF reads as -1: no key.
                TypeOfBinding = KeyboardKey == -1 ? BindingType.Unassigned : BindingType.Keyboard;
                return;
            }
            DirectXButton = Number(f[1]);
            PushOrRelease = (ButtonActivateOrDeactivate)Number(f[2]);
            if (!Enum.IsDefined(typeof(ButtonActivateOrDeactivate), PushOrRelease))
                throw new IllegalValueException("Invoke value " + f[2] + " is not -1, -2 or -4.");
            IsButtonOrPOV = Number(f[3]);
            DXHexadecimalValue1 = f[4];
            DXHexadecimalValue2 = f[5];
            VisibilityOfBinding = Number(f[6]);
            if (IsButtonOrPOV == -2)
            {
                TypeOfBinding = BindingType.JoystickButton;
                int value = Hex(f[4]);
                if (value != 0 && value != 0x42) throw new IllegalValueException("Press/release value " + f[4] + " is not 0 or 0x42.");
            }
            else if (IsButtonOrPOV == -3)
            {
                TypeOfBinding = BindingType.JoystickPOV;
                POVDirection = (POVDirectionType)InRange(Number(f[4]), 0, 7, "POV direction");
            }
            else throw new IllegalValueException("Binding type " + f[3] + " is not -2 (button) or -3 (POV).");
        }

        public override string RawText
        {
            get { return _RawText; }
        }

        private static int Number(string field)
        {
            int value;
            if (!int.TryParse(field, out value)) throw new SyntaxException("\"" + field + "\" is not a number.");
            return value;
        }

        private static int Hex(string field)
        {
            try
            {
                // Accepts the 0X or 0x prefix; FFFFFFFF reads as -1.
                return Convert.ToInt32(field, 16);
            }
            catch (Exception)
            {
                throw new SyntaxException("\"" + field + "\" is not a hexadecimal number.");
            }
        }

        private static int InRange(int value, int min, int max, string name)
        {
            if (value < min || value > max)
                throw new IllegalValueException(string.Format("{0} {1} is outside {2} to {3}.", name, value, min, max));
            return value;
        }
    }
}
