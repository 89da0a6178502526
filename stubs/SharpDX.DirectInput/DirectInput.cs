// Stand-in for the SharpDX.DirectInput package: DirectInput devices do not exist on the machines
// this project is built and tested on, and the package is not served here. It holds only the
// members JoystickWrapper calls. It enumerates one keyboard and one joystick with 32 buttons and
// one hat, and reports nothing pressed until a test sets HeldKeys or HeldState itself.
using System;
using System.Collections.Generic;

namespace SharpDX.DirectInput
{
    public enum DeviceClass { GameControl = 4 }

    public enum DeviceEnumerationFlags { AttachedOnly = 1 }

    /// <summary>Keyboard keys; each value is the key's DirectInput scan code.</summary>
    public enum Key
    {
        Escape = 0x01, D1 = 0x02, D2 = 0x03, D3 = 0x04, D4 = 0x05, D5 = 0x06, D6 = 0x07, D7 = 0x08,
        D8 = 0x09, D9 = 0x0A, D0 = 0x0B, Minus = 0x0C, Equals = 0x0D, Back = 0x0E, Tab = 0x0F,
        Q = 0x10, W = 0x11, E = 0x12, R = 0x13, T = 0x14, Y = 0x15, U = 0x16, I = 0x17, O = 0x18,
        P = 0x19, LeftBracket = 0x1A, RightBracket = 0x1B, Return = 0x1C, LeftControl = 0x1D,
        A = 0x1E, S = 0x1F, D = 0x20, F = 0x21, G = 0x22, H = 0x23, J = 0x24, K = 0x25, L = 0x26,
        Semicolon = 0x27, Apostrophe = 0x28, Grave = 0x29, LeftShift = 0x2A, Backslash = 0x2B,
        Z = 0x2C, X = 0x2D, C = 0x2E, V = 0x2F, B = 0x30, N = 0x31, M = 0x32, Comma = 0x33,
        Period = 0x34, Slash = 0x35, RightShift = 0x36, Multiply = 0x37, LeftAlt = 0x38,
        Space = 0x39, Capital = 0x3A, F1 = 0x3B, F2 = 0x3C, F3 = 0x3D, F4 = 0x3E, F5 = 0x3F,
        F6 = 0x40, F7 = 0x41, F8 = 0x42, F9 = 0x43, F10 = 0x44, NumberLock = 0x45,
        ScrollLock = 0x46, NumberPad7 = 0x47, NumberPad8 = 0x48, NumberPad9 = 0x49,
        Subtract = 0x4A, NumberPad4 = 0x4B, NumberPad5 = 0x4C, NumberPad6 = 0x4D, Add = 0x4E,
        NumberPad1 = 0x4F, NumberPad2 = 0x50, NumberPad3 = 0x51, NumberPad0 = 0x52,
        Decimal = 0x53, F11 = 0x57, F12 = 0x58, NumberPadEnter = 0x9C, RightControl = 0x9D,
        Divide = 0xB5, PrintScreen = 0xB7, RightAlt = 0xB8, Pause = 0xC5, Home = 0xC7, Up = 0xC8,
        PageUp = 0xC9, Left = 0xCB, Right = 0xCD, End = 0xCF, Down = 0xD0, PageDown = 0xD1,
        Insert = 0xD2, Delete = 0xD3
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid;
        public string InstanceName;
    }

    public class Capabilities
    {
        public int ButtonCount;
        public int PovCount;
    }

    public class KeyboardState
    {
        public List<Key> PressedKeys = new List<Key>();

        public bool IsPressed(Key key)
        {
            return PressedKeys.Contains(key);
        }
    }

    public class JoystickState
    {
        public bool[] Buttons = new bool[128];
        /// <summary>Each hat in hundredths of degrees clockwise from up, or -1 when centred.</summary>
        public int[] PointOfViewControllers = { -1, -1, -1, -1 };
    }

    public class DirectInput : IDisposable
    {
        public IList<DeviceInstance> GetDevices(DeviceClass deviceClass, DeviceEnumerationFlags flags)
        {
            return new List<DeviceInstance> { new DeviceInstance { InstanceGuid = Guid.Empty, InstanceName = "Stand-in joystick" } };
        }

        public void Dispose() { }
    }

    public abstract class Device : IDisposable
    {
        public void Acquire() { }

        public void Dispose() { }
    }

    public class Keyboard : Device
    {
        /// <summary>The keys the stand-in reports as held; only a test sets them.</summary>
        public static readonly List<Key> HeldKeys = new List<Key>();

        public Keyboard(DirectInput directInput) { }

        public KeyboardState GetCurrentState()
        {
            lock (HeldKeys)
                return new KeyboardState { PressedKeys = new List<Key>(HeldKeys) };
        }
    }

    public class Joystick : Device
    {
        /// <summary>The state the stand-in joystick reports; only a test changes it.</summary>
        public static readonly JoystickState HeldState = new JoystickState();

        public Joystick(DirectInput directInput, Guid instanceGuid)
        {
            Capabilities = new Capabilities { ButtonCount = 32, PovCount = 1 };
        }

        public Capabilities Capabilities { get; private set; }

        public JoystickState GetCurrentState()
        {
            lock (HeldState)
                return new JoystickState { Buttons = (bool[])HeldState.Buttons.Clone(), PointOfViewControllers = (int[])HeldState.PointOfViewControllers.Clone() };
        }
    }
}
