/*
 * Checks how KeyfileBinding parses one key file line: which binding type each shape of line yields
 * and how keys, modifiers, buttons and POV directions are read. A line with a broken structure
 * must throw SyntaxException, and KeyfileRow.Create must instead turn it into a SyntaxErrorRow
 * that keeps the text. A well-formed line with a number out of range must throw
 * IllegalValueException. One test builds a line from each kind of device control and expects the
 * control to match the parsed binding fully.
 */
using Xunit;

namespace Keyfile_editor.Tests
{
    public class KeyfileBindingTests
    {
        [Fact]
        public void LinesParseIntoTheirFields()
        {
            // Hex is accepted with either 0x or 0X and in either case, and -0 reads as visibility
            // 0; the key 0x1e comes back as 0x1E and as the text "1E", and modifier 2 as Ctrl.
            KeyfileBinding key = new KeyfileBinding("SimTrimNoseUp -1 0 0x1e 2 0X2C 2 -0 \"Trim-Nose Up\"");
            Assert.Equal(KeyfileBinding.BindingType.Keyboard, key.TypeOfBinding);
            Assert.Equal(0x1E, key.KeyboardKey);
            Assert.Equal("1E", key.KeyboardKeyAsHex);
            Assert.Equal(KeyfileBinding.KeyboardModifier.Ctrl, key.KeyModifier);
            Assert.Equal("2C", key.ComboKeyboardKeyAsHex);
            Assert.Equal("Trim-Nose Up", key.ShortDescription);
            Assert.Equal(0, key.VisibilityOfBinding);
            // A keyboard line whose key is 0XFFFFFFFF is expected to parse as Unassigned rather
            // than Keyboard.
            Assert.Equal(KeyfileBinding.BindingType.Unassigned, new KeyfileBinding("SimEject -1 0 0XFFFFFFFF 0 0 0 1 \"Eject\"").TypeOfBinding);

            // A button line has seven fields and no description; DXHexadecimalValue1 keeps 0X42
            // exactly as written, and RawText keeps the whole line.
            KeyfileBinding button = new KeyfileBinding("SimDropChaff 257 -2 -2 0X42 0x0 0");
            Assert.Equal(KeyfileBinding.BindingType.JoystickButton, button.TypeOfBinding);
            Assert.Equal(257, button.DirectXButton);
            Assert.Equal(KeyfileBinding.ButtonActivateOrDeactivate.Activate, button.PushOrRelease);
            Assert.Equal("0X42", button.DXHexadecimalValue1);
            Assert.Equal("SimDropChaff 257 -2 -2 0X42 0x0 0", button.RawText);

            // -3 in the fourth field marks a POV line, and the fifth field, 2, is expected to read
            // as Right.
            KeyfileBinding pov = new KeyfileBinding("OTWViewRight 2 -4 -3 2 0x0 0");
            Assert.Equal(KeyfileBinding.BindingType.JoystickPOV, pov.TypeOfBinding);
            Assert.Equal(KeyfileBinding.POVDirectionType.Right, pov.POVDirection);
        }

        [Fact]
        public void TheBindingDialogsPlaceholderLineParsesForEveryKindOfControl()
        {
            // Covers a key with a modifier, a shifted button and a POV direction; each control's
            // text from GetFalconBindingNameAndCkpitID must parse back into a binding that fully
            // matches that control.
            JoystickWrapper.DXDevice device = new JoystickWrapper.DXDevice("Test", false);
            JoystickWrapper.DXDevice.AbsDeviceBinding[] controls =
            {
                new JoystickWrapper.DXDevice.Key(device, "Ctrl+Z", 0x2C, KeyfileBinding.KeyboardModifier.Ctrl),
                new JoystickWrapper.DXDevice.DXButton(device, "Joy1 Shifted Button 6", 261),
                new JoystickWrapper.DXDevice.DXPOV(device, "Joy1 POV1 Left", 0, KeyfileBinding.POVDirectionType.Left),
            };
            foreach (JoystickWrapper.DXDevice.AbsDeviceBinding control in controls)
            {
                // The function name goes in front, and " 1 \"\"" adds a visibility and an empty
                // quoted description to complete the line.
                KeyfileBinding kb = new KeyfileBinding("SimDoNothing " + control.GetFalconBindingNameAndCkpitID("-1") + " 1 \"\"");
                Assert.Equal(JoystickWrapper.DXDevice.AbsDeviceBinding.MatchingResult.FullMatch, control.Matches(kb));
            }
        }

        /// <summary>
        /// Each line breaks the structure differently: a missing last field, a word where a number
        /// belongs, non-hex digits after 0X, and a description with no closing quote.
        /// </summary>
        [Theory]
        [InlineData("SimPickle 1 -1 -2 0 0x0")]
        [InlineData("SimPickle one -1 -2 0 0x0 0")]
        [InlineData("SimEject -1 0 0XZZ 0 0 0 1 \"Eject\"")]
        [InlineData("SimEject -1 0 0X12 0 0 0 1 \"Eject")]
        public void MalformedLinesAreSyntaxErrors(string line)
        {
            Assert.Throws<KeyfileBinding.SyntaxException>(() => new KeyfileBinding(line));
            // Create must not throw on the same text but wrap it, keeping RawText, so a loaded
            // file keeps lines it cannot parse.
            Assert.IsType<KeyfileRow.SyntaxErrorRow>(KeyfileRow.Create(line));
            Assert.Equal(line, KeyfileRow.Create(line).RawText);
        }

        /// <summary>
        /// Each line is well formed but one number is out of range: keyboard modifier 8, visibility
        /// 2, -3 in the third field, binding type -5, 0x41 in a button line's fifth field, and POV
        /// direction 8.
        /// </summary>
        [Theory]
        [InlineData("SimEject -1 0 0X12 8 0 0 1 \"Eject\"")]
        [InlineData("SimEject -1 0 0X12 0 0 0 2 \"Eject\"")]
        [InlineData("SimPickle 1 -3 -2 0 0x0 0")]
        [InlineData("SimPickle 1 -1 -5 0 0x0 0")]
        [InlineData("SimPickle 1 -1 -2 0x41 0x0 0")]
        [InlineData("OTWViewUp 0 -1 -3 8 0x0 0")]
        public void NumbersOutsideTheirFieldsRangeAreIllegal(string line)
        {
            Assert.Throws<KeyfileBinding.IllegalValueException>(() => new KeyfileBinding(line));
        }
    }
}
