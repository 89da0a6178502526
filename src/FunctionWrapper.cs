/*
 * Loads a keyfile stream as text and parses each line into a comment row, a binding or a
 * syntax-error row. It shows the rows in a grouped ListView and writes running load statistics and
 * messages into a RichTextBox. Each binding is then matched against the device bindings held by
 * jw, duplicate bound inputs are flagged as conflicts, and the function reference tree is marked
 * to show which functions are bound. KeyfileRowList holds the parsed rows in file order:
 * RebuildFunctionList redraws the list from it, and SaveKeyfile writes its raw text back to disk.
 * Loading can run off the UI thread, so control updates go through Invoke or BeginInvoke, and jw
 * must be assigned before a file is loaded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Linq;

namespace Keyfile_editor
{
    /// <summary>
    /// This class holds the complete keyfile of class <see cref="KeyfileRow"/>
    /// and provides some functionality to manipulate and display the
    /// lines contained in the keyfile.
    /// </summary>
    [Serializable]
    [XmlIncludeAttribute(typeof(KeyfileRow.CommentRow))]
    [XmlInclude(typeof(JoystickWrapper.DXDevice.DXPOV))]
    [XmlInclude(typeof(JoystickWrapper.DXDevice.DXButton))]
    [XmlInclude(typeof(KeyfileBinding))]
    [XmlInclude(typeof(JoystickWrapper.DXDevice.Key))]
    public class FunctionWrapper
    {
        /// <summary>
        /// Callback that receives text. MarkAllConflicts calls it once for each group of
        /// conflicting bindings, passing one line per member of that group.
        /// </summary>
        public delegate void OutputDelegate(string OutputString);

        #region Privates
        /// <summary>
        /// Receives trace lines. Only the two-argument constructor assigns it, so after the
        /// parameterless constructor, any method that logs needs this set first.
        /// </summary>
        private Form1.Logger logger;

        /// <summary>
        /// This delegate and the four below match the signatures of the private *Invoke methods, so
        /// those methods can be marshalled onto a control's thread with Invoke or BeginInvoke.
        /// </summary>
        private delegate void AddInfoDel(string s, Color col, Font fnt, bool scrollto);
        private delegate ListViewGroup AddFunctionGroupDel(string text, string name);
        private delegate ListViewItem AddFunctionRowDel(string[] text, ListViewGroup group, KeyfileBinding kb, int ImageIndex);
        private delegate ListViewItem AddCommentRowDel(string text, ListViewGroup group);
        private delegate void ListViewSubChangeDel(ListViewItem lvi, ListViewItem.ListViewSubItem lvsi, string text, Color color, object tag);


        /// <summary>
        /// Result of LoadFile. FileSize is the length of the byte buffer, which is the stream
        /// length, not the number of decoded characters.
        /// </summary>
        private struct ReadFile
        {
            /// <summary>
            /// The failure paths in LoadFile build this with an empty string and zero, and
            /// LoadKeyFile treats that like an empty file.
            /// </summary>
            public ReadFile(string content, long filesize)
            {
                Content = content;
                FileSize = filesize;

            }
            public string Content;
            public long FileSize;
        }

        /// <summary>
        /// Taken from the list view's top-level window in the constructor. It gives access to the
        /// reference list loader fd, the description box, the declutter menu item and the undo
        /// handler.
        /// </summary>
        private Form1 mainform;

        #endregion
        #region Public methods and Properties

        public bool isDraggingBinding;
        public JoystickWrapper.DXDevice.AbsDeviceBinding DraggedBinding;
        /// <summary>
        /// Every group and row is added here. Inside LoadKeyFile, a parameter with the same name
        /// hides this field, but AddFunctionGroup and AddFunctionRow still use the field.
        /// </summary>
        private ListView FunctionList;
        [XmlIgnore]
        public JoystickWrapper jw;
        
        /// <summary>
        /// Set by LoadKeyFile to the list view passed to it. Only AddCommentRow reads it.
        /// </summary>
        private ListView fl;
        /// <summary>
        /// Assigned at the start of LoadKeyFile. Every AddInfo overload and every CounterLine
        /// writes into it, so they cannot be used before a load has started.
        /// </summary>
        private RichTextBox LoadInfoBox;
        /// <summary>
        /// Every stored line of the current file in file order: comment rows, bindings and
        /// syntax-error rows. LoadKeyFile replaces the list on each non-empty load. Rebuilding,
        /// conflict search, reference marking and saving all walk it.
        /// </summary>
        public List<KeyfileRow> KeyfileRowList;
        /// <summary>
        /// Bindings whose key matched a device but whose combination key has no entry in
        /// jw.CombinationKeys. MarkAllBindings adds them when its flag is true, and LoadKeyFile
        /// reports each one at the end.
        /// </summary>
        public List<KeyfileBinding> UnmarkedKBwithCombo = new List<KeyfileBinding>();
        /// <summary>
        /// Set at the end of LoadKeyFile, including when the file turned out to be empty.
        /// </summary>
        public string LoadedFileName;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionWrapper"/> class.
        /// </summary>
        public FunctionWrapper() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionWrapper"/> class.
        /// </summary>
        /// <param name="FL">The FunctionList <see cref="ListView"/>-class.</param>
        /// <param name="log">The log <see cref="Form1.Logger"/></param>
        public FunctionWrapper(System.Windows.Forms.ListView FL, Form1.Logger log)
        {
            this.logger = log;
            FunctionList = FL;
            // The list view must be placed on a Form1, because the top-level control is cast to
            // that type.
            this.mainform = (Form1)FL.TopLevelControl;


            foreach (ColumnHeader ch in FunctionList.Columns)
            {
                // The available width is shared equally between the columns, using integer
                // division. For example, a width of 603 with 6 columns gives (603 - 3) / 6 = 100
                // pixels per column.
                ch.Width = (FunctionList.Width - 3) / FunctionList.Columns.Count;
            }
        }

        /// <summary>
        /// Alters a line in a <see cref="ListView"/> by setting one of its
        /// subitems to new values.
        /// </summary>
        /// <param name="lvi">The <see cref="ListViewItem"/> holding the
        /// <see cref="ListViewItem.ListViewSubItem"/></param>
        /// <param name="lvsi">The <see cref="ListViewItem.ListViewSubItem"/>
        /// to alter.</param>
        /// <param name="text">The new text string to set.</param>
        /// <param name="color">The new color to set.</param>
        /// <param name="tag">The new value to set for the tag.</param>
        private static void ListViewSubChangeInvoke(ListViewItem lvi, ListViewItem.ListViewSubItem lvsi, string text, Color color, object tag)
        {
            // Subitem colours only show when item-level styling is off. With it on, the ListView
            // draws every subitem in the item's colours.
            lvi.UseItemStyleForSubItems = false;
            lvsi.Text = text;
            lvsi.BackColor = color;
            lvsi.Tag = tag;

        }


        /// <summary>
        /// Alters a line in a <see cref="ListView"/> by setting one of its
        /// subitems to new values.
        /// </summary>
        /// <param name="lvi">The <see cref="ListViewItem"/> holding the
        /// <see cref="ListViewItem.ListViewSubItem"/></param>
        /// <param name="lvsi">The <see cref="ListViewItem.ListViewSubItem"/>
        /// to alter.</param>
        /// <param name="text">The new text string to set.</param>
        /// <param name="color">The new color to set.</param>
        public static void ListViewSubChange(ListViewItem lvi, ListViewItem.ListViewSubItem lvsi, string text, Color color)
        {
            // Passes a null tag, so any earlier tag on the subitem is cleared.
            ListViewSubChange(lvi, lvsi, text, color, null);
        }

        /// <summary>
        /// Alters a line in a <see cref="ListView"/> by setting one of its
        /// subitems to new values.
        /// </summary>
        /// <param name="lvi">The <see cref="ListViewItem"/> holding the
        /// <see cref="ListViewItem.ListViewSubItem"/></param>
        /// <param name="lvsi">The <see cref="ListViewItem.ListViewSubItem"/>
        /// to alter.</param>
        /// <param name="text">The new text string to set.</param>
        /// <param name="color">The new color to set.</param>
        public static void ListViewSubChange(ListViewItem lvi, ListViewItem.ListViewSubItem lvsi, string text, Color color, object tag)
        {
            // The item must already belong to a ListView, because its owner is the one asked about
            // the thread. From another thread, Invoke blocks until the change has been applied, so
            // the caller continues only after the UI has been updated.
            if (lvi.ListView.InvokeRequired)
            {
                lvi.ListView.Invoke(new ListViewSubChangeDel(ListViewSubChangeInvoke), new object[] { lvi, lvsi, text, color, tag });
            }
            else
            {
                ListViewSubChangeInvoke(lvi, lvsi, text, color, tag);
            }
        }

        /// <summary>
        /// Adds a new <see cref="ListViewGroup"/> to the <see cref="FunctionList"/>
        /// using thread-safe Invoke.
        /// </summary>
        /// <param name="text">The text to use for the Header and for the
        /// <see cref="ListViewGroup.Tag"/>.</param>
        /// <param name="name">The name of the group to create.</param>
        /// <returns>The <see cref="ListViewGroup"/>-object that was created.</returns>
        private ListViewGroup AddFunctionGroupInvoke(string text, string name)
        {
            // The new group is appended last, so the index Count - 1 is the group just created. It
            // is named there and then fetched back by name, so group names are expected to be
            // unique.
            FunctionList.Groups.Add(new ListViewGroup(text, HorizontalAlignment.Left));
            FunctionList.Groups[FunctionList.Groups.Count - 1].Name = name;
            // The Tag keeps the header text alongside the group's name.
            FunctionList.Groups[name].Tag = text;
            return FunctionList.Groups[name];
        }

        /// <summary>
        /// Adds a new <see cref="ListViewGroup"/> to the <see cref="FunctionList"/>.
        /// </summary>
        /// <param name="text">The text to use for the Header and for the
        /// <see cref="ListViewGroup.Tag"/>.</param>
        /// <param name="name">The name of the group to create.</param>
        /// <returns>The <see cref="ListViewGroup"/>-object that was created.</returns>
        public ListViewGroup AddFunctionGroup(string text, string name)
        {
            if (FunctionList.InvokeRequired)
            {
                // Invoke returns the method's result as object, so it is cast back to the group
                // type.
                return (ListViewGroup)FunctionList.Invoke(new AddFunctionGroupDel(AddFunctionGroupInvoke), text, name);
            }
            else
            {
                return AddFunctionGroupInvoke(text, name);
            }
        }

        /// <summary>
        /// Thread-safe: Adds a ListViewItem to the ListView FunctionList.
        /// </summary>
        /// <param name="text">The text to add</param>
        /// <param name="group">The group to add it to.</param>
        /// <param name="kb">The <see cref="KeyfileBinding"/> associated with this line.</param>
        /// <returns>A ListViewItem</returns>
        private ListViewItem AddFunctionRowInvoke(string[] text, ListViewGroup group, KeyfileBinding kb, int ImageIndex)
        {
            // The Tag holds the row object so later code can get from a list item back to its
            // binding. The image index set just below is 1 for keyboard rows, 2 for unassigned
            // rows, and 0 for DX rows and syntax errors.
            ListViewItem lvItem = FunctionList.Items.Add(new ListViewItem(text, group));
            lvItem.Tag = kb;
            lvItem.ImageIndex = ImageIndex;
            return lvItem;
        }

        /// <summary>
        /// Adds a row on the list view's thread, whichever thread this is called from, and returns
        /// the new item.
        /// </summary>
        public ListViewItem AddFunctionRow(string[] text, ListViewGroup group, KeyfileBinding kb, int ImageIndex)
        {
            if (FunctionList.InvokeRequired)
            {
                return (ListViewItem)FunctionList.Invoke(new AddFunctionRowDel(AddFunctionRowInvoke), text, @group, kb, ImageIndex);
            }
            else
            {
                return AddFunctionRowInvoke(text, group, kb, ImageIndex);
            }

        }


        /// <summary>
        /// Thread-safe: Adds ListViewItem to the ListView fl.
        /// </summary>
        /// <param name="text">The text to add</param>
        /// <param name="group">The group to add it to.</param>
        /// <returns>A ListViewItem</returns>
        private ListViewItem AddCommentRowInvoke(string text, ListViewGroup group)
        {
            // The italic font is derived from the item's current font, so only the style changes.
            ListViewItem temp = FunctionList.Items.Add(new ListViewItem(text, group));
            temp.Font = new Font(temp.Font, FontStyle.Italic);
            return temp;
        }

        /// <summary>
        /// Marshals through fl with Invoke. When it is called on fl's own thread, it throws instead
        /// of adding the row.
        /// </summary>
        private ListViewItem AddCommentRow(string text, ListViewGroup group)
        {
            if (fl.InvokeRequired)
            {
                return (ListViewItem)fl.Invoke(new AddCommentRowDel(AddCommentRowInvoke), text, group);
            }
            else
            {
                throw new Exception("This cannot happen");
            }
        }

        private void AddInfoInvoke(string s, Color col, Font fnt, bool scrollto)
        {
            // The text is inserted at the current selection. Every write in this class leaves the
            // selection collapsed at the end of the box, so this insertion appends.
            int pos = LoadInfoBox.TextLength;
            LoadInfoBox.SelectedText = s;
            // Selects just the inserted range so the colour and font apply only to it. For
            // example, with 40 characters already present and a 12-character message, characters
            // 40 to 51 are restyled.
            LoadInfoBox.Select(pos, s.Length);
            LoadInfoBox.SelectionColor = col;
            LoadInfoBox.SelectionFont = fnt;
            // Collapses the selection to the end and resets colour and font, so the next insertion
            // starts plain and lands at the end.
            LoadInfoBox.Select(LoadInfoBox.TextLength, 0);
            LoadInfoBox.SelectionColor = SystemColors.ControlText;
            LoadInfoBox.SelectionFont = new Font(SystemFonts.DefaultFont, FontStyle.Regular);
            if (scrollto) LoadInfoBox.ScrollToCaret();
        }

        private void AddInfo(string s)
        {
            // BeginInvoke queues the write without waiting. Messages therefore appear in the order
            // they are posted, while the loading thread continues.
            LoadInfoBox.BeginInvoke(new AddInfoDel(AddInfoInvoke), new object[] { s, SystemColors.ControlText, SystemFonts.DefaultFont, false });
        }

        private void AddInfo(string s, Color col, Font fnt)
        {
            LoadInfoBox.BeginInvoke(new AddInfoDel(AddInfoInvoke), new object[] { s, col, fnt, false });
        }

        private void AddInfo(string s, Color col, Font fnt, bool scroll)
        {
            LoadInfoBox.BeginInvoke(new AddInfoDel(AddInfoInvoke), new object[] { s, col, fnt, scroll });
        }

        /// <summary>
        /// Reads the contents of a stream representing a keyfile and imports it
        /// into the <see cref="ListView"/> with name FunctionList
        /// </summary>
        /// <param name="fs">The <see cref="Stream"/> representing the keyfile.</param>
        /// <param name="filename">The name of the file, from which the stream was opened.</param>
        /// <param name="InfoCtrl">A control on which to show info about the keyfile.</param>
        /// <param name="FunctionList">The <see cref="ListView"/> in which to import the file.</param>
        public void LoadKeyFile(Stream fs, string filename, System.Windows.Forms.ListView FunctionList, System.Windows.Forms.Control InfoCtrl)
        {
            // This is taken before loading starts, once the reference list has been filled, as
            // every row is looked up in it.
            if (!mainform.fd.Finished) mainform.fd.WaitHandle.WaitOne();
            // The reference list is used below to flag functions it does not contain, and at the
            // end to mark the reference tree.
            var functionlist = mainform.fd.FunctionReferenceList;

            // The info control must be a RichTextBox, because of this cast. It has to be assigned
            // before any AddInfo call.
            this.LoadInfoBox = (RichTextBox)InfoCtrl;
            AddInfo("Loading keyfile \"" + filename + "\"...", SystemColors.ControlText, new Font(SystemFonts.DefaultFont, FontStyle.Underline | FontStyle.Bold));
            // The calling thread waits here until the read has finished or the waits in LoadFile
            // have run out.
            ReadFile rf = LoadFile(fs); // Loads file in separate thread

            string content = rf.Content;
            // The reported size is the stream length in bytes.
            AddInfo(rf.FileSize + " bytes", SystemColors.ControlText, new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Underline));
            fl = FunctionList;

            // Empty content, from an empty file or a failed read, skips all parsing. The undo
            // handler and LoadedFileName are still set afterwards.
            if (content != "")
            {
                if (FunctionList.Items.Count > 0)
                {
                    // Runs before the items are cleared, because it reaches the device bindings
                    // through the Tags of the current rows.
                    FunctionList.Invoke((MethodInvoker)UnmarkDeviceBindings);

                }
                // Fresh lists, so no rows or missing-combo entries carry over from the previous
                // file.
                KeyfileRowList = new List<KeyfileRow>();
                 UnmarkedKBwithCombo = new List<KeyfileBinding>();
                mainform.FuncDescrTB.Invoke((Action)(mainform.FuncDescrTB.Clear));
                // Layout stays suspended until after conflicts are marked.
                FunctionList.SuspendLayout();
                // Items and groups are cleared synchronously on the UI thread before any new rows
                // are added.
                FunctionList.Invoke((Action) (FunctionList.Items.Clear));
                FunctionList.Invoke((Action)(FunctionList.Groups.Clear));

                var lines = content.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

                // The groups were cleared just above, so this creates the group on the list held
                // in the FunctionList field.
                if (FunctionList.Groups["FromKeyfile"] == null)
                {
                    AddFunctionGroup("From keyfile \n" + filename, "FromKeyfile");
                }

                // This lookup uses the FunctionList parameter while the group was added to the
                // field, so both must be the same list view or the next check throws.
                ListViewGroup curGroup = FunctionList.Groups["FromKeyfile"];
                if (curGroup == null) throw new Exception("Error #9 - LVGroup doesnt exist");
                // Each CounterLine synchronously writes its label followed by "..........0" into
                // the info box. They appear in the order they are created here.
                CounterLine FileRowCount = new CounterLine("Key file row", LoadInfoBox);
                CounterLine BoundKeysCount = new CounterLine("Functions assigned to keyboard", LoadInfoBox);
                CounterLine BoundDXCount = new CounterLine("Functions assigned to DX device", LoadInfoBox);
                CounterLine SyntaxErrorCount = new CounterLine("Syntax error count", LoadInfoBox);
                CounterLine IllegalValueCount = new CounterLine("Illegal values count", LoadInfoBox);
                CounterLine MissingFunctionCount = new CounterLine("Missing functions count", LoadInfoBox);
                CounterLine ConflictsCount = new CounterLine("Conflicting bindings count", LoadInfoBox);
                CounterLine MissingComboCount = new CounterLine("Missing combo count", LoadInfoBox);

                // Per-line messages follow the "Details" heading, and this one scrolls the box to
                // the caret.
                AddInfo("\n\nDetails:\n", SystemColors.ControlText, new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Underline), true);

                // Comment groups are numbered "Comment #1", "Comment #2", and so on. BufferComment
                // collects the text of consecutive comment lines until the next binding line.
                int commentGroupNum = 0;
                string BufferComment = "";
                // Counts only the entries that survived the split, and is used as the line number
                // in messages.
                int LineNum = 0;
                foreach (var line in lines)
                {
                    LineNum++;
                    // Removes the \r left over from CRLF line endings.
                    var fixedline = line.Replace("\n", "").Replace("\r", "");
                    // Splitting on both spaces and quotes gives the tokens used for display.
                    var parsedstring = fixedline.Split(new[] { " ", "\"" }, StringSplitOptions.RemoveEmptyEntries);

                    // Lines that are empty, a single space, or made only of spaces and quotes are
                    // not stored. They are still counted as file rows below.
                    if (fixedline != " " && fixedline != "" && parsedstring.Length > 0)
                    {


                        // Tokens are non-empty because of RemoveEmptyEntries, so indexing the
                        // first character is safe.
                        char firstChar = parsedstring[0][0];

                        // Comment detection looks at the first token, so a comment with leading
                        // spaces is still recognised. The full line, spaces included, is kept as
                        // the row's text.
                        if (parsedstring[0].StartsWith("//") || parsedstring[0].StartsWith("#"))
                        {
                            KeyfileRowList.Add(new KeyfileRow.CommentRow(fixedline));

                            
                            if (BufferComment == "")
                            {
                                // Two characters are dropped as the comment marker (a lone "#"
                                // leaves nothing). An empty comment becomes a single space, so it
                                // still counts as a buffered heading.
                                BufferComment = fixedline.Substring(Math.Min(2, fixedline.Length)).Trim();
                                if (BufferComment == "")
                                    BufferComment = " ";
                            }
                            else
                            {
                                // Consecutive comment lines join with a space. For example, "//
                                // Flight" followed by "// controls" gives the heading "Flight
                                // controls".
                                BufferComment = BufferComment + " " + fixedline.Substring(Math.Min(2, fixedline.Length)).Trim();
                            }


                        }
                        else if (firstChar != '#' && Convert.ToInt32(firstChar) != 13 && firstChar != '/')
                        {

                            // current Line is not a comment, (We assume) we are at the next block of comments.
                            if (BufferComment != "")
                            {
                                // A pending heading becomes a new group just before this binding.
                                // This line and the ones after it go into that group until the
                                // next comment block. Bindings before the first comment stay in
                                // the "FromKeyfile" group.
                                commentGroupNum++;
                                AddFunctionGroup(BufferComment.Replace("\n", ""), "Comment #" + commentGroupNum);
                                curGroup = FunctionList.Groups["Comment #" + commentGroupNum];
                                BufferComment = "";
                                if (curGroup == null || curGroup.Name != "Comment #" + commentGroupNum) throw new Exception("Error #9 - LVGroup doesnt exist");
                            }

                            // A line shorter than two characters shows a message box with the
                            // line, its first character and that character's numeric code, then
                            // parsing continues.
                            if (fixedline.Length < 2)
                            {
                                MessageBox.Show(string.Format("{0} - {1} - {2}", fixedline, firstChar,
                                                              Convert.ToInt32(firstChar)));
                            }

                            KeyfileBinding kfb = null;
                            // The KeyfileBinding constructor parses the line. The two exception
                            // types below are counted and reported in red. Any other exception
                            // leaves LoadKeyFile.
                            try {kfb = new KeyfileBinding(fixedline);} 
                            catch (KeyfileBinding.IllegalValueException ex)
                            {
                                // Counts the illegal value and reports the line with the
                                // exception's message.
                                IllegalValueCount.IncreaseCount();
                                AddInfo(string.Format("Illegal value detected on line {0}:\n{1}\n{2}\n\n", LineNum, fixedline, ex.Message), Color.Red, new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Italic));
                            }
                            catch (KeyfileBinding.SyntaxException ex)
                            {
                                // Counts the syntax error and reports the line with the
                                // exception's message.
                                SyntaxErrorCount.IncreaseCount();
                                AddInfo(string.Format("Syntax error detected on line {0}:\n{1}\n{2}\n\n", LineNum, fixedline, ex.Message), Color.Red, new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Italic));
                            }
                            // Initialize syntax error
                            if (kfb == null)
                            {
                                // A line that failed to parse is kept verbatim as a syntax-error
                                // row, so saving writes it back unchanged.
                                KeyfileRow.SyntaxErrorRow sxe = new KeyfileRow.SyntaxErrorRow(fixedline);
                                KeyfileRowList.Add(sxe);
                                // The row has 13 columns: the first token of the line, the word
                                // "Error" in column 2 and the full line in column 3.
                                ListViewItem lvi =
                                    AddFunctionRow(
                                        new[]
                                            {
                                                sxe.RawText.Split(' ')[0],
                                                "",
                                                "Error",
                                                fixedline,
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                               "",
                                                "",
                                                ""
                                            } ,curGroup,
                                         sxe,0);

                                // Paints the whole row red, and the next call paints the status
                                // cell red on its own as well.
                                lvi.BackColor = Color.Red;
                                sxe.ListViewItem = lvi;
                                ListViewSubChange(lvi, lvi.SubItems[2], "Error", Color.Red);
                            }
                            else
                            {
                                // Added to the row list before display, so KeyfileRowList keeps
                                // file order.
                                KeyfileRowList.Add(kfb);
                                ListViewItem lvi;

                                if (kfb.TypeOfBinding == KeyfileBinding.BindingType.Keyboard)
                                {
                                    // Keyboard rows use image 1. Column 2 is built by
                                    // ParseFalconBindings from the tokens, and columns 4 to 12
                                    // show the parsed keyboard fields.
                                    lvi = AddFunctionRow(new[] { kfb.SIMFunction,
                                        kfb.ShortDescription,
                                        ParseFalconBindings(parsedstring),
                                        kfb.RawText,
                                        kfb.CockpitID.ToString(),
                                        kfb.DoNotUseKeyboardBinding.ToString(),
                                        kfb.KeyboardKey.ToString(),
                                        kfb.KeyboardKeyAsHex,
                                        kfb.KeyModifier.ToString(),
                                        kfb.ComboKeyboardKey.ToString(),
                                        kfb.ComboKeyboardKeyAsHex,
                                        kfb.ComboModifier.ToString(),
                                        kfb.VisibilityOfBinding.ToString() }, curGroup,kfb,1);
                                        BoundKeysCount.IncreaseCount();

                                }
                                else if (kfb.TypeOfBinding == KeyfileBinding.BindingType.JoystickButton || kfb.TypeOfBinding == KeyfileBinding.BindingType.JoystickPOV)
                                {
                                    // DX rows use 18 columns. The keyboard columns 4 to 11 are
                                    // left blank, column 12 holds the visibility, and columns 13
                                    // to 17 hold the DX fields. They use image 0.
                                    lvi = AddFunctionRow(new[] { kfb.SIMFunction,
                                        kfb.ShortDescription,
                                        ParseFalconBindings(parsedstring),
                                        fixedline,
                                        "",
                                        "",
                                        "",
                                        "",
                                        "",
                                        "",
                                        "",
                                        "",
                                        kfb.VisibilityOfBinding.ToString(),
                                        kfb.DirectXButton.ToString(),
                                        kfb.PushOrRelease.ToString(),
                                        kfb.IsButtonOrPOV.ToString(),
                                        kfb.POVDirection.ToString(),
                                        kfb.DXHexadecimalValue2}, curGroup, kfb,0);

                                    // Counts the binding as assigned to a DX device.
                                    BoundDXCount.IncreaseCount();
                                }
                                else
                                {
                                    // Unassigned rows use image 2 and show "Unassigned" on a
                                    // light-blue status cell.
                                    lvi = AddFunctionRow(new[] { kfb.SIMFunction,
                                        kfb.ShortDescription,
                                        "Unassigned",
                                        fixedline,
                                        kfb.CockpitID.ToString(),
                                        kfb.DoNotUseKeyboardBinding.ToString(),
                                        kfb.KeyboardKey.ToString(),
                                        kfb.KeyboardKeyAsHex,
                                        kfb.KeyModifier.ToString(),
                                        kfb.ComboKeyboardKey.ToString(),
                                        kfb.ComboKeyboardKeyAsHex,
                                        kfb.ComboModifier.ToString(),
                                        kfb.VisibilityOfBinding.ToString()}, curGroup, kfb, 2);
                                    lvi.SubItems[2].BackColor = Color.LightBlue;

                                }

                                // The name lookup is case-insensitive because both sides are
                                // upper-cased. A function absent from the reference list is
                                // counted, reported in blue, and its name cell is coloured light
                                // blue.
                                if (functionlist.Find(fref => fref.Name.ToUpper().Equals(kfb.SIMFunction.ToUpper())) == null)
                                {
                                    MissingFunctionCount.IncreaseCount();
                                    AddInfo(string.Format("Warning: Function {0} is not found in the reference file.\n\n", kfb.SIMFunction), Color.Blue, new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Italic));
                                    ListViewSubChange(lvi, lvi.SubItems[0], kfb.SIMFunction, Color.LightBlue);
                                }

                                // The item link is stored before matching, because MarkAllBindings
                                // colours this item and MarkAllConflicts later reaches rows
                                // through this property.
                                kfb.ListViewItem = lvi;
                                lvi.UseItemStyleForSubItems = false;
                                // Links the binding to a matching device binding and colours the
                                // status cell. It can also add the binding to UnmarkedKBwithCombo.
                                MarkAllBindings( ref kfb, lvi);

                            }
                        }
                    }

                    // Counts every entry from the split, including the skipped blank and comment
                    // lines.
                    FileRowCount.IncreaseCount();

                }

                // Re-applies the declutter setting on the UI thread now that all rows exist.
                mainform.Invoke((MethodInvoker)(() =>mainform.declutterToolStripMenuItem_CheckStateChanged(mainform.declutterToolStripMenuItem, null)));
                // The delegate runs once per group of conflicting bindings. It reports the group
                // in red and counts one conflict per group, not per binding.
                MarkAllConflicts((s =>
                    {
                        AddInfo(string.Format("Found conflicts:\r\n{0}\r\n", s), Color.Red, new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Italic));
                        ConflictsCount.IncreaseCount();
                    }));

                // Matches the SuspendLayout call made before parsing started.
                FunctionList.ResumeLayout();

                // The reference list has already finished loading, so the wait inside does not
                // block here.
                MarkAllReferences(functionlist);
                {
                    jw.UpdateShiftButtonsAndCombos();
                }
                // Each binding collected because its combination key was not found gets its own
                // red message and a count.
                if (UnmarkedKBwithCombo.Count > 0)
                {
                    foreach(KeyfileBinding kb in UnmarkedKBwithCombo)
                    {
                        AddInfo(string.Format("Found line with missing combination key:\r\n{0}\r\nYou must add function \"CommandsSetKeyCombo\"\r\nwith correct binding for this line to work.\r\n\r\n",kb.RawText), Color.Red, new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Italic));
                        MissingComboCount.IncreaseCount();
                    }
                }

            }
            else
            {
                // Shown for an empty file and also after a failed read, which returns empty
                // content.
                MessageBox.Show("The file was empty, nothing was loaded.", "Empty file", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // A new undo handler is created for the file name, whether or not anything was loaded.
            mainform.undoh = new Form1.UndoHandler(this.mainform, filename, true);
            LoadedFileName = filename;
        }

        /// <summary>
        /// Clears the function-name column on every device binding linked to a row of the
        /// function list, so the device list shows no old assignment. Runs on the UI thread.
        /// </summary>
        private void UnmarkDeviceBindings()
        {
            // Every row Tag is treated as a KeyfileBinding. Column 4 of a device binding's row
            // holds the function name that MarkAllBindings wrote there on a full match, and its
            // Tag holds the function's list item.
            foreach (ListViewItem lvi in FunctionList.Items)
            {
                KeyfileBinding kb = (KeyfileBinding)lvi.Tag;
                if (kb.DeviceBinding != null)
                {
                    ListViewItem lvic = kb.DeviceBinding.GetListViewItem();
                    lvic.SubItems[4].Text = null;
                    lvic.SubItems[4].Tag = null;
                    lvic.SubItems[4].BackColor = SystemColors.Window;
                }
            }
        }

        /// <summary>
        /// Calls the menu handler directly, without Invoke, so it belongs on the UI thread.
        /// </summary>
        private void ReapplyDeclutter()
        {
            mainform.declutterToolStripMenuItem_CheckStateChanged(mainform.declutterToolStripMenuItem, null);
        } 

        /// <summary>
        /// Finds all conflicts with a specific <see cref="KeyfileBinding"/> in the
        /// keyfile contained in this <see cref="FunctionWrapper"/>.
        /// </summary>
        /// <param name="target">The <see cref="KeyfileBinding"/> to look for conflicts with.</param>
        /// <returns>A <see cref="List{T}"/> of <see cref="KeyfileRow"/>s that represent conflicts.</returns>
        public List<KeyfileRow> FindConflicts(KeyfileBinding target)
        {
            // Only rows whose exact type is KeyfileBinding are compared, and only those already
            // linked to a device binding. A bound target therefore matches itself, so a target
            // with no conflicts returns a list of one.
            return KeyfileRowList.FindAll(delegate (KeyfileRow row) {
                if (row != null && row.GetType() == typeof(KeyfileBinding))
                {
                    KeyfileBinding curItem = (KeyfileBinding)row;
                    switch (target.TypeOfBinding)
                    {
                        // Unassigned targets match nothing.
                        case KeyfileBinding.BindingType.Unassigned:
                            break;
                        case KeyfileBinding.BindingType.Keyboard:
                            // A keyboard conflict needs the key, modifier, combination key and
                            // combination modifier all to be equal.
                            if (curItem.TypeOfBinding == KeyfileBinding.BindingType.Keyboard &&
                                curItem.DeviceBinding != null &&
                            curItem.KeyboardKey == target.KeyboardKey &&
                            curItem.KeyModifier == target.KeyModifier &&
                            curItem.ComboKeyboardKey == target.ComboKeyboardKey &&
                            curItem.ComboModifier == target.ComboModifier)
                                return true;
                            break;
                        case KeyfileBinding.BindingType.JoystickButton:
                            // A button conflict compares the button number, push or release, the
                            // first hex value (case-insensitive) and whether both devices are
                            // shift devices. The target must have a DeviceBinding, because its
                            // device is read.
                            if (curItem.TypeOfBinding == KeyfileBinding.BindingType.JoystickButton &&
                                    curItem.DeviceBinding != null &&
                                    curItem.DirectXButton == target.DirectXButton &&
                                    curItem.PushOrRelease == target.PushOrRelease &&
                                    curItem.DXHexadecimalValue1.ToUpper() == target.DXHexadecimalValue1.ToUpper() &&
                                    curItem.DeviceBinding.Device.IsShiftDevice == target.DeviceBinding.Device.IsShiftDevice
                                )
                                return true;
                            break;
                        case KeyfileBinding.BindingType.JoystickPOV:
                            // A POV conflict compares the direction instead of the hex value. As
                            // with buttons, the target must have a DeviceBinding.
                            if (curItem.TypeOfBinding == KeyfileBinding.BindingType.JoystickPOV &&
                                curItem.DeviceBinding != null &&
                                curItem.DirectXButton == target.DirectXButton &&
                                curItem.PushOrRelease == target.PushOrRelease &&
                                curItem.POVDirection == target.POVDirection &&
                                curItem.DeviceBinding.Device.IsShiftDevice == target.DeviceBinding.Device.IsShiftDevice
                            )
                                return true;
                            break;
                        default:
                            break;

                    }
                }
                return false;
            });

        }

        /// <summary>
        /// Prints a <see cref="String"/> containing all the conflicts with a specific KeyfileBinding and returns this <see cref="String"/>
        /// </summary>
        /// <param name="target">The target to find conflicts with.</param>
        /// <param name="includetarget">If <value>true</value>, the target will be part of the list. Otherwise, it will not.</param>
        /// <returns>A string containing a newline seperated list of functions that are in conflict with the target.</returns>
        public string PrintConflicts(KeyfileBinding target, bool includetarget)
        {
            // Uses an empty ignore list.
            return PrintConflicts(target, includetarget, new KeyfileBinding[0]);
        }

        /// <summary>
        /// Prints a <see cref="String"/> containing all the conflicts with a specific KeyfileBinding 
        /// and returns this <see cref="String"/>
        /// </summary>
        /// <param name="target">The target to find conflicts with.</param>
        /// <param name="includetarget">If <value>true</value>, the target will be part of the list. Otherwise, it will not.</param>
        /// <param name="Ignorelist">A List of keyfilebindings to not include
        /// in the list, if found to be in conflict with the target.</param>
        /// <returns>A string containing a newline seperated list of functions that are in conflict with the target.</returns>
        public string PrintConflicts(KeyfileBinding target, bool includetarget,KeyfileBinding[] Ignorelist)
        {
            var ret = new StringBuilder();
            // FindConflicts returns only KeyfileBinding rows, so the cast below holds.
            foreach (var row in FindConflicts(target))
            {
                logger.LogLine("Found conflict: " + row.RawText);
                KeyfileBinding kb = (KeyfileBinding)row;
                // When the target is excluded, the target itself and every binding in the ignore
                // list are left out. When it is included, every conflicting function is listed,
                // the target among them, one name per line.
                if (!includetarget && kb != target && !Ignorelist.Contains(kb)) ret.AppendLine(kb.SIMFunction);
                if (includetarget) ret.AppendLine(kb.SIMFunction);
            }
            return ret.ToString();
        }
        /// <summary>
        /// Loops through all conflicting rows and marks them. NOT thread safe.
        /// </summary>
        public List<KeyfileBinding> MarkAllConflicts()
        {
            // Marks conflicts without reporting them.
            return MarkAllConflicts(null);
        }

        /// <summary>
        /// Loops through all conflicting rows and marks them. NOT thread safe.
        /// </summary>
        /// <param name="od"><see cref="OutputDelegate">Delegate</see> that
        /// accepts a <see cref="String"/>, containing a list of conflicts</param>
        public List<KeyfileBinding> MarkAllConflicts(OutputDelegate od)
        {
            logger.LogLine("MarkAllConflicts...");
            // A binding found as a member of one conflict group is skipped later, so each group is
            // marked and reported once.
            var alreadymarked = new List<KeyfileRow>();
            var conflicted = new List<KeyfileBinding>();    

            foreach (var row in KeyfileRowList)
            {
                if (row != null && row.GetType() == typeof(KeyfileBinding))
                {
                    KeyfileBinding temp = (KeyfileBinding)row;
                    if (!alreadymarked.Contains(temp))
                    {
                        var result = FindConflicts(temp);
                        // FindConflicts includes the binding itself, so only results with two or
                        // more entries are real conflicts.
                        if (result.Count > 1)
                        {

                            // For example, if A, B and C are bound to the same key, A's search
                            // returns all three. All three are coloured, each gets InConflictWith
                            // set to the three-element list, one report of three lines is sent,
                            // and B and C are then skipped.
                            alreadymarked.AddRange(result);
                            var ret = new StringBuilder();
                            foreach (var member in result)
                            {
                                KeyfileBinding conflicting = (KeyfileBinding)member;
                                // Keeps the cell text and turns its background tomato.
                                ListViewSubChange(conflicting.ListViewItem, conflicting.ListViewItem.SubItems[2], conflicting.ListViewItem.SubItems[2].Text, Color.Tomato);

                                conflicting.InConflictWith = result.ConvertAll(r => (KeyfileBinding)r);
                                // Every member of the group has a DeviceBinding, because
                                // FindConflicts requires one. The row number is the zero-based
                                // index in KeyfileRowList.
                                ret.AppendLine(conflicting.SIMFunction + " - " + conflicting.DeviceBinding.GetBindingName() + " (row " + KeyfileRowList.IndexOf(conflicting) + ")");
                               conflicted.Add(conflicting);
                                logger.LogLine("Conflicted added: " + conflicting.SIMFunction + " - " +  conflicting.DeviceBinding.GetBindingName() + " in list " + temp.SIMFunction + " - " + temp.DeviceBinding.GetBindingName());
                            }
                            // Marks the device list row of the binding that started this group.
                            temp.DeviceBinding.GetListViewItem().SubItems[4].BackColor = Color.Tomato;
                            // Sends the group's report once all its members have been processed.
                            if (od != null) od(ret.ToString());
                        }
                    }
                }
            }

            // Logs each binding that ended up in a conflict group.
            foreach (var row in alreadymarked)
            {
                KeyfileBinding kb = (KeyfileBinding)row;
                logger.LogLine(kb.SIMFunction + " - " + kb.DeviceBinding.GetBindingName());
            }

            logger.LogLine("MarkAllConflicts returning.");
            // Every binding that was placed in any conflict group.
            return conflicted;
        }

        /// <summary>
        /// Rebuilds the function list from the data in KeyfileRowList.
        /// </summary>
        public void RebuildFunctionList()
        {
            // Rebuilds groups and rows from KeyfileRowList with the same heading rules as loading,
            // but touches the list view directly, so it belongs on the UI thread.
            string BufferComment = "";
            int commentGroupNum = 0;
            ListViewGroup curGroup = null;
            var functionlist = mainform.fd.FunctionReferenceList;

            // Runs before the items are cleared, so the old rows' Tags can still reach their
            // device bindings.
            UnmarkDeviceBindings();
            FunctionList.Groups.Clear();
            FunctionList.Items.Clear();
            FunctionList.UseWaitCursor = true;
            FunctionList.SuspendLayout();
            FunctionList.BeginUpdate();
            // Suspends layout and begins an update for the whole rebuild, and shows a wait cursor
            // until it ends.
            foreach (KeyfileRow curline in KeyfileRowList)
            {
                if (curline == null) logger.LogLine("RebuildFunctionList: Warning, row null!");
                if (curline == null) continue;

                if (curline.GetType() == typeof(KeyfileRow.CommentRow))
                {
                    // As in loading, consecutive comment rows build one heading and an empty
                    // comment becomes a single space. Here the first two characters of the stored
                    // text are always removed.
                    if (BufferComment == "")
                    {
                        BufferComment = curline.RawText.Substring(2).Trim();
                        if (BufferComment == "")
                            BufferComment = " ";
                    }
                    else
                    {
                        BufferComment = BufferComment + " " + curline.RawText.Substring(2).Trim();
                    }


                }
                else if (curline.GetType() == typeof(KeyfileBinding))
                {
                    // A pending heading becomes a new group, as in loading. Syntax-error rows do
                    // not close a heading; it waits for the next binding.
                    if (BufferComment != "")
                    {
                        commentGroupNum++;
                        AddFunctionGroup(BufferComment.Replace("\n", ""), "Comment #" + commentGroupNum);
                        curGroup = FunctionList.Groups["Comment #" + commentGroupNum];
                        BufferComment = "";
                        if (curGroup == null || curGroup.Name != "Comment #" + commentGroupNum) throw new Exception("Error #9 - LVGroup doesnt exist");
                    }
                    else
                    {
                        // Bindings before the first comment go into a group created on demand with
                        // the header "Keyfile" and the name "Newfile".
                        if (curGroup == null)
                        {
                            curGroup = AddFunctionGroup("Keyfile","Newfile");
                        }
                    }

                    KeyfileBinding kb = (KeyfileBinding)curline;
                    ListViewItem lvi;
                    // Tokens for the status column are split on spaces only, whereas loading also
                    // split on quotes.
                    var parsedstring = kb.RawText.Split(' ');
                    if (kb.TypeOfBinding == KeyfileBinding.BindingType.Keyboard)
                    {
                        // The column layouts and image indexes match those used by LoadKeyFile.
                        lvi = AddFunctionRow(new[] { kb.SIMFunction,
                                        kb.ShortDescription,
                                        ParseFalconBindings(parsedstring),
                                        kb.RawText,
                                        kb.CockpitID.ToString(),
                                        kb.DoNotUseKeyboardBinding.ToString(),
                                        kb.KeyboardKey.ToString(),
                                        kb.KeyboardKeyAsHex,
                                        kb.KeyModifier.ToString(),
                                        kb.ComboKeyboardKey.ToString(),
                                        kb.ComboKeyboardKeyAsHex,
                                        kb.ComboModifier.ToString(),
                                        kb.VisibilityOfBinding.ToString() }, curGroup, kb, 1);

                    }
                    else if (kb.TypeOfBinding == KeyfileBinding.BindingType.JoystickButton || kb.TypeOfBinding == KeyfileBinding.BindingType.JoystickPOV)
                    {
                        lvi = AddFunctionRow(new[] { kb.SIMFunction,
                                        kb.ShortDescription,
                                        ParseFalconBindings(parsedstring),
                                        kb.RawText,
                                        "",
                                        "",
                                        "",
                                        "",
                                        "",
                                        "",
                                        "",
                                        "",
                                        kb.VisibilityOfBinding.ToString(),
                                        kb.DirectXButton.ToString(),
                                        kb.PushOrRelease.ToString(),
                                        kb.IsButtonOrPOV.ToString(),
                                        kb.POVDirection.ToString(),
                                        kb.DXHexadecimalValue2}, curGroup,kb,0);

                    }
                    else
                    {
                        lvi = AddFunctionRow(new[] { kb.SIMFunction,
                                        kb.ShortDescription,
                                        "Unassigned",
                                        kb.RawText,
                                        kb.CockpitID.ToString(),
                                        kb.DoNotUseKeyboardBinding.ToString(),
                                        kb.KeyboardKey.ToString(),
                                        kb.KeyboardKeyAsHex,
                                        kb.KeyModifier.ToString(),
                                        kb.ComboKeyboardKey.ToString(),
                                        kb.ComboKeyboardKeyAsHex,
                                        kb.ComboModifier.ToString(),
                                        kb.VisibilityOfBinding.ToString()}, curGroup, kb, 2);
                        lvi.SubItems[2].BackColor = Color.LightBlue;

                    }

                    // A function missing from the reference list only gets its name cell coloured.
                    // Nothing is counted or reported here.
                    if (functionlist.Find(fref => fref.Name.ToUpper().Equals(kb.SIMFunction.ToUpper())) == null)
                    {
                        ListViewSubChange(lvi, lvi.SubItems[0], kb.SIMFunction, Color.LightBlue);
                    }

                    kb.ListViewItem = lvi;
                    lvi.UseItemStyleForSubItems = false;

                    // Device links and status colours are recomputed for each binding.
                    MarkAllBindings( ref kb, lvi);
                }
                else if (curline.GetType() == typeof(KeyfileRow.SyntaxErrorRow))
                {
                    KeyfileRow.SyntaxErrorRow sxe = (KeyfileRow.SyntaxErrorRow)curline;
                    // A syntax-error row that comes before any group exists is added with a null
                    // group.
                    ListViewItem lvi =
                        AddFunctionRow(
                            new[]
                                    {
                                        sxe.RawText.Split(' ')[0],
                                        "",
                                        "Error",
                                        sxe.RawText,
                                        "",
                                        "",
                                        "",
                                        "",
                                        "",
                                        "",
                                       "",
                                        "",
                                        ""
                                    } ,curGroup, sxe,0);

                    lvi.BackColor = Color.Red;
                    sxe.ListViewItem = lvi;
                    ListViewSubChange(lvi, lvi.SubItems[2], "Error", Color.Red);
                }
            }

            // Conflicts are marked without a report, before layout resumes.
            MarkAllConflicts();
            FunctionList.ResumeLayout();
            FunctionList.EndUpdate();
            FunctionList.UseWaitCursor = false;
            // Marks the reference tree after the list is rebuilt.
            MarkAllReferences(functionlist);



        }

        /// <summary>
        /// Sets the image of every <see cref="FunctionReference"/> tree node in
        /// the argument list to image 2, then sets it to image 3 for each function
        /// whose name equals the 'SIMFunction' property of a <see cref="KeyfileBinding"/>
        /// stored in the <see cref="KeyfileRowList"/>. Waits until the function
        /// reference list has finished loading.
        /// </summary>
        /// <param name="Reference">The <see cref="List{T}"/> of <see cref="FunctionReference"/>s to mark.</param>
        public void MarkAllReferences(List<FunctionReference> Reference)
        {
            // Waiting here makes sure the Reference list is complete before it is walked.
            if (!mainform.fd.Finished) mainform.fd.WaitHandle.WaitOne(); // Wait until complete.

            // All nodes are first reset to image 2. Image 3 is then set for the ones that are
            // bound, and the queued BeginInvoke calls keep this order. They go through the main
            // window, on the tree's thread: under Mono a closed dialog's tree has no handle.
            foreach (FunctionReference fref in Reference)
            {
                if (fref.TreeNode.TreeView.InvokeRequired)
                {
                    mainform.BeginInvoke((MethodInvoker)(() =>
                        {
                        fref.TreeNode.ImageIndex = 2;
                    fref.TreeNode.SelectedImageIndex = 2;

                        }
                    ));
                }
                else
                {
                    fref.TreeNode.ImageIndex = 2;
                    fref.TreeNode.SelectedImageIndex = 2;
                }

            }

            // Every pair of binding and reference is compared, so the cost grows with their
            // product. Unlike the missing-function check, this name comparison is case-sensitive.
            foreach (KeyfileRow kr in KeyfileRowList)
            {
                if (kr != null && kr.GetType() == typeof(KeyfileBinding))
                {
                    KeyfileBinding temp = (KeyfileBinding)kr;
                    foreach (FunctionReference fref in Reference)
                    {
                        if (temp.SIMFunction == fref.Name)
                        {
                            // As in the reset loop, the image update is queued to the main window
                            // when the tree is on another thread, and applied directly otherwise.
                            if (fref.TreeNode.TreeView.InvokeRequired)
                            {
                                mainform.BeginInvoke((MethodInvoker)(() =>
                                    {
                                    fref.TreeNode.ImageIndex = 3;
                                    fref.TreeNode.SelectedImageIndex = 3;


                                    }
                                ));
                            }
                            else
                            {
                                fref.TreeNode.ImageIndex = 3;
                                fref.TreeNode.SelectedImageIndex = 3;

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if a particular <see cref="KeyfileBinding"/> 'kb' matches or
        /// has an ambiguous match with a binding of one of the devices in jw.
        /// If found, 'kb' is assigned that 'DeviceBinding',
        /// and the corresponding <see cref="ListViewItem"/> is colored appropriately
        /// using the <see cref="ListViewSubChange"/> method.
        /// </summary>
        /// <param name="kb">The <see cref="KeyfileBinding"/> to look up among the device bindings.</param>
        /// <param name="lvi">The <see cref="ListViewItem"/> containing the
        /// <see cref="ListViewItem.ListViewSubItem"/> to alter depending
        /// on the outcome of the check</param>
        public void MarkAllBindings(ref KeyfileBinding kb, ListViewItem lvi)
        {
            // Records bindings with a missing combination key in UnmarkedKBwithCombo.
            MarkAllBindings(ref kb, lvi, true);
        }


        /// <summary>
        /// Returns true when kb was linked to a device binding. It also returns false when an
        /// unresolved combination key was handled, even though a device binding was set. The list
        /// view update is opened here and closed on each way out.
        /// </summary>
        public bool MarkAllBindings(ref KeyfileBinding kb, ListViewItem lvi, bool AddNewMissingCombo)
        {
            if (lvi.ListView != null)
            {
                if (lvi.ListView.InvokeRequired) lvi.ListView.Invoke((MethodInvoker)(lvi.ListView.BeginUpdate));
                else lvi.ListView.BeginUpdate();
            }

            bool FoundThisItemAsAlreadySet = false;

            // Unassigned bindings are not matched, and their status cell keeps the text the caller
            // set.
            if (kb.TypeOfBinding != KeyfileBinding.BindingType.Unassigned)
            {
                // Every binding of every device is tried. When several match, the last one
                // processed ends up in kb.DeviceBinding.
                foreach (JoystickWrapper.DXDevice dxd in jw.DXDevices)
                {
                    foreach (JoystickWrapper.DXDevice.AbsDeviceBinding adb in dxd.AllDeviceBindings)
                    {

                        if (adb != null)
                        {
                            JoystickWrapper.DXDevice.AbsDeviceBinding.MatchingResult result = adb.Matches(kb);
                            switch (result)
                            {
                                case JoystickWrapper.DXDevice.AbsDeviceBinding.MatchingResult.NoMatch:

                                    break;

                                // The key matched but the combination key did not, so the
                                // combination key is looked up among jw.CombinationKeys by hex
                                // text and modifier.
                                case JoystickWrapper.DXDevice.AbsDeviceBinding.MatchingResult.MatchKeyButnotCombo:
                                    string targethex = kb.ComboKeyboardKeyAsHex;
                                    KeyfileBinding.KeyboardModifier targetmod = kb.ComboModifier;
                                    KeyfileBinding comboKey = null;
                                    if (jw.CombinationKeys != null)
                                        comboKey = jw.CombinationKeys.Find(item => (
                                     item.KeyboardKeyAsHex == targethex && item.KeyModifier == targetmod));
                                    if (comboKey != null)
                                    {
                                        // A combination key that was found must already have been
                                        // linked to a device, so combination key bindings have to
                                        // be marked before the bindings that use them.
                                        if (comboKey.DeviceBinding == null) throw new Exception("Combination key not marked!");
                                        // The status shows the combination key's binding name,
                                        // then " -> ", then the key's binding name.
                                        kb.BindingName = comboKey.DeviceBinding.GetBindingName() + " -> " + adb.GetBindingName();
                                        ListViewSubChange(lvi, lvi.SubItems[2], kb.BindingName, Color.LightGreen);
                                        kb.ComboDeviceBinding = comboKey.DeviceBinding;
                                        kb.ComboKeyfileBinding = comboKey;
                                        kb.DeviceBinding = adb;
                                        logger.LogLine("Combo marked: " + kb.SIMFunction + " - " + kb.DeviceBinding.GetBindingName());
                                        FoundThisItemAsAlreadySet = true;
                                    }
                                    else
                                    {
                                        // The modifier is written as its integer value. For
                                        // example, hex "2A" with modifier value 1 gives the line
                                        // "NOTHING -1 0 0X2A 1 0 0 -1 \"\"", which is parsed only
                                        // so GetKeyName can name the key.
                                        string targetmodifier = ((int)targetmod).ToString();

                                        KeyfileBinding NewMissingComboBinding
                                            = new KeyfileBinding("NOTHING -1 0 0X" + targethex + " " + targetmodifier + " 0 0 -1 \"\"");

                                        kb.BindingName = GetKeyName(NewMissingComboBinding) + " -> " + adb.GetBindingName();
                                        // The status cell is coloured OrangeRed to show that the
                                        // combination key has no binding.
                                        ListViewSubChange(lvi, lvi.SubItems[2], kb.BindingName, Color.OrangeRed);
                                        kb.DeviceBinding = adb;
                                        // Added only when the caller asks, so repeated checks can
                                        // avoid recording the same binding twice.
                                        if (AddNewMissingCombo)
                                            UnmarkedKBwithCombo.Add(kb);
                                        FoundThisItemAsAlreadySet = true;
                                        logger.LogLine("Combo not marked: " + kb.SIMFunction + " - " + kb.DeviceBinding.GetBindingName());

                                        // Leaves straight away, so the remaining device bindings
                                        // are not checked. EndUpdate runs on the list view's thread.
                                        if (lvi.ListView.InvokeRequired)
                                            lvi.ListView.Invoke((MethodInvoker)(lvi.ListView.EndUpdate));
                                        else lvi.ListView.EndUpdate();
                                        return false;
                                    }

                                    break;

                                case JoystickWrapper.DXDevice.AbsDeviceBinding.MatchingResult.FullMatch:
                                    string Comment = "";
                                    // Button and POV bindings get a suffix from PushOrRelease and
                                    // the first hex value. Only the values "0" and "0X42" produce
                                    // a suffix; any other value leaves it empty.
                                    if (kb.TypeOfBinding == KeyfileBinding.BindingType.JoystickButton || kb.TypeOfBinding == KeyfileBinding.BindingType.JoystickPOV)
                                    {
                                        switch (kb.PushOrRelease)
                                        {
                                            case KeyfileBinding.ButtonActivateOrDeactivate.Default:
                                                break;
                                            case KeyfileBinding.ButtonActivateOrDeactivate.Activate:
                                                if (kb.DXHexadecimalValue1 == "0")
                                    {
                                        Comment = " (Press to activate)";
                                    }
                                    else if (kb.DXHexadecimalValue1 == "0X42")
                                    {
                                        Comment = " (Release to activate)";
                                    }
                                      break;
                                            case KeyfileBinding.ButtonActivateOrDeactivate.Deactivate:
                                                if (kb.DXHexadecimalValue1 == "0")
                                    {
                                        Comment = " (Press to deactivate)";
                                    }
                                    else if (kb.DXHexadecimalValue1 == "0X42")
                                    {
                                        Comment = " (Release to deactivate)";
                                    }
                                            break;
                                    }   
                                    
                                    }
                                    // The status cell shows the device binding name followed by
                                    // any suffix.
                                    kb.BindingName = adb.GetBindingName() + Comment;
                                    ListViewSubChange(lvi, lvi.SubItems[2], kb.BindingName, Color.LightGreen);
                                    // The device list row shows the function name in column 4, and
                                    // its Tag is the function's list item. UnmarkDeviceBindings
                                    // later clears both.
                                    ListViewSubChange(adb.GetListViewItem(), adb.GetListViewItem().SubItems[4], kb.SIMFunction, Color.LightGreen, lvi);
                                    kb.DeviceBinding = adb;
                                    // The link is kept in both directions: from the keyfile
                                    // binding to the device binding and back.
                                    adb.KeyfileBinding = kb;
                                    logger.LogLine("Full match: " + kb.SIMFunction + " - " + kb.DeviceBinding.GetBindingName());
                                    FoundThisItemAsAlreadySet = true;
                                    break;

                            }
                        }


                    }
                }

                // No device binding matched, so the status cell describes the raw input in light
                // yellow. Button and POV numbers are shown one higher, so DirectXButton 0 appears
                // as "#1".
                if (!FoundThisItemAsAlreadySet)
                {
                    string txt;
                    switch (kb.TypeOfBinding)
                    {
                        case KeyfileBinding.BindingType.Keyboard:
                            txt = string.Format("(Key #{0})", kb.KeyboardKey);
                            break;
                        case KeyfileBinding.BindingType.JoystickButton:
                            txt = string.Format("(Joystick button #{0})", kb.DirectXButton + 1);
                            break;
                        case KeyfileBinding.BindingType.JoystickPOV:
                            txt = string.Format("(POV #{0} {1})", kb.DirectXButton + 1, kb.POVDirection.ToString());
                            break;
                        case KeyfileBinding.BindingType.Unassigned:
                            txt = "Unassigned";
                            break;
                        default:
                            txt = "Error";
                            break;
                    }
                    ListViewSubChange(lvi, lvi.SubItems[2], txt, Color.LightYellow);
                }
            }

            // Closes the update opened at the start, on the list view's thread.
            if (lvi.ListView.InvokeRequired)
                lvi.ListView.Invoke((MethodInvoker)(lvi.ListView.EndUpdate));
            else lvi.ListView.EndUpdate();



            return FoundThisItemAsAlreadySet;
        }

        /// <summary>
        /// Returns the name of a particular <see cref="KeyfileBinding"/>
        /// 'kb' based on the data in the first device present in the jw 
        /// <see cref="JoystickWrapper.DXDevices"/> property.
        /// </summary>
        /// <param name="kb">The <see cref="KeyfileBinding"/> to find the name for.</param>
        /// <returns>The name of the <see cref="KeyfileBinding"/> 'kb'.</returns>
        public string GetKeyName(KeyfileBinding kb)
        {
            // Only the first device's keys are searched, so DXDevices needs at least one entry.
            // The first full match supplies the name.
            foreach (JoystickWrapper.DXDevice.Key key in jw.DXDevices[0].Keys)
            {
                if (key != null && key.Matches(kb) == JoystickWrapper.DXDevice.AbsDeviceBinding.MatchingResult.FullMatch)
                    return key.GetBindingName();
            }

            // Returned when none of the first device's keys fully matches.
            return "Key not found!";
        }

        /// <summary>
        /// Builds the status text shown in column 2 from the split tokens of a line.
        /// </summary>
        private static string ParseFalconBindings(string[] parsedstring)
        {
            var ret = "Error";
            if (parsedstring.Length > 7)
            {
                // Convert.ToInt32 throws a FormatException when the second token is not an
                // integer, and that exception reaches the caller.
                Convert.ToInt32(parsedstring[1]);

                // Uses tokens 2 to 6 and lower-cases X in the two hex tokens. For example, the
                // tokens "F 0 -1 0X20 0 0X0 0 -1 x" give "[CkptID] -1 0x20 0 0x0 0".
                ret = string.Format("[CkptID] {0} {1} {2} {3} {4}", parsedstring[2],
                                    parsedstring[3].Replace("X", "x"), parsedstring[4], parsedstring[5].Replace("X", "x"), parsedstring[6], parsedstring[7]);
            }
            else
            {

                Convert.ToInt32(parsedstring[1]);
                // Shorter lines need at least five tokens. For example, "Fn 3 -1 -2 0" gives "3 -1
                // -2 0 0x0 0".
                ret = string.Format("{0} -1 {1} {2} 0x0 0", parsedstring[1], parsedstring[3], parsedstring[4]);
            }


            return ret;
        }

        #endregion
        #region Privatetests
        #endregion
        #region File loading
        /// <summary>
        /// State passed through BeginRead: the read buffer, the stream, and a manual-reset event
        /// that the callback sets once the final chunk has been appended. Because it is
        /// manual-reset, the event stays signalled for LoadFile.
        /// </summary>
        public class MyAsyncInfo
        {
            public MyAsyncInfo(byte[] array, Stream stream)
            {
                ByteArray = array;
                MyStream = stream;
                WaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            }

            public byte[] ByteArray { get; set; }
            public Stream MyStream { get; set; }
            public EventWaitHandle WaitHandle { get; set; }
        }

        private string[] ParseKeyFileCallback(string s)
        {

            return new[] { "" };
        }

        /// <summary>
        /// Reads the whole stream into TextBuffer through the async callback, then closes the
        /// stream and returns the text with the byte count.
        /// </summary>
        private ReadFile LoadFile(Stream fs)
        {
            if (fs.CanRead)
            {
                logger.LogLine("File size: " + fs.Length);
                // The buffer is sized to the full stream length, so the stream must report its
                // length. One read can fill the buffer, and the callback issues more reads if it
                // did not.
                var array = new byte[fs.Length];

                try
                {
                    // Cleared first, because the callback appends each chunk to it.
                    TextBuffer = "";
                    var info = new MyAsyncInfo(array, fs);
                    IAsyncResult result = fs.BeginRead(array, 0, array.Length, ASyncReadCallback, info);
                    // Waits up to 600000 ms (10 minutes) for the first read to complete, then up
                    // to 60000 ms (60 seconds) for the callback to signal the end. Whatever
                    // TextBuffer holds after the waits is returned.
                    result.AsyncWaitHandle.WaitOne(600000);
                    info.WaitHandle.WaitOne(60000);

            fs.Close();   
            return new ReadFile(TextBuffer, array.LongLength);        
                }
                catch (IOException)
                {
                    // An IOException when starting the read shows a message, closes the stream and
                    // ends in the empty result.
                    MessageBox.Show("Unable to start read.");
                    fs.Close();
                }
            }
            else
            {
                MessageBox.Show("Cannot read file stream.");

                fs.Close();
            }
            // The same empty result is returned when the stream cannot be read.
            return new ReadFile("", 0);
        }

        /// <summary>
        /// Written by the read callback, which may run on another thread, and read by LoadFile
        /// after the wait. The event set at the end orders the final append before that read.
        /// </summary>
        private string TextBuffer = "";

        public void ASyncReadCallback(IAsyncResult ar)
        {
            // Each callback appends its chunk to the buffer that LoadFile cleared, so a file that
            // needs more than one read is kept whole.
            logger.LogLine("AsyncReadCallback");
            MyAsyncInfo info = ar.AsyncState as MyAsyncInfo;
            int read = 0;
            try
            {
                // EndRead gives the number of bytes this read delivered. An IOException closes the
                // stream and returns without setting the event.
                read = info.MyStream.EndRead(ar);
                
                logger.LogLine(string.Format("Completed read. Amount read: {0}", read));
            }
            catch (IOException)
            {
                MessageBox.Show("Unable to complete read.");
                info.MyStream.Close();
                return;
            }

            // Only the bytes actually read are decoded, as UTF-8, and appended.
            string s = Encoding.UTF8.GetString(info.ByteArray, 0, read);


            TextBuffer += s;
            // Has everything been read in?
            if (info.MyStream.Position < info.MyStream.Length)
            {
                try
                {
         
                    logger.LogLine("Calling another asyncread");
                    // Loop until everything has been read in.
                    info.MyStream.BeginRead(info.ByteArray, 0, info.ByteArray.Length, ASyncReadCallback, info);
                }
                catch (IOException)
                {
                    MessageBox.Show("Unable to start next read.");
                    info.MyStream.Close();
                }
            }
            else
            {
                logger.LogLine("Finished reading.");
                logger.LogLine(info.MyStream.Length + " bytes read.");
                info.MyStream.Close();
                logger.LogLine("File closed.");
                logger.LogLine("Text buffer now: " + TextBuffer.Length + " characters long");
                logger.LogLine("Setting waithandle");
                // Releases LoadFile, which has been waiting on this event.
                info.WaitHandle.Set();
                
                
            }
        }

        #endregion
        /// <summary>
        /// Takes a <see cref="List{T}"/> of <see cref="KeyfileRow"/>s and
        /// saves the lines in the list to a specified file.
        /// </summary>
        /// <param name="filename">The file to save the lines to.</param>
        /// <param name="list">A <see cref="List{T}"/> containing the
        /// <see cref="KeyfileRow"/>s to save.</param>
        /// <returns>Returns <value>true</value> if file has been saved,
        /// <value>false</value> if the file could not be saved.</returns>
        internal bool SaveKeyfile(string filename, List<KeyfileRow> list)
        {
            // StreamWriter creates or overwrites the file. Each non-null row is written as its raw
            // text followed by a newline, so comment and syntax-error rows come back out
            // unchanged.
            try
            {
                using (var sw = new StreamWriter(filename))
                {
                    foreach (var row in list)
                    {
                        if (row == null) logger.LogLine("SaveKeyfile: Warning! Line is null!");
                        if (row != null) sw.WriteLine(row.RawText);
                    }
                    sw.Close();
                    // True once every row has been written.
                    return true;
                }
            }
            catch (IOException ex)
            {
                // Only IOException is caught and reported. Other exceptions from opening or
                // writing the file leave this method.
                MessageBox.Show("I/O error while writing to file:\n" + ex.Message);
                return false;
            }
        }

        #region Nested types
        /// <summary>
        /// One labelled counter line in the info box whose number is rewritten in place. It depends
        /// on later text only being appended after it, so that its character offset stays valid.
        /// </summary>
        private class CounterLine 
        {
            /// <summary>
            /// Delegates for marshalling the creation and update calls onto the box's thread.
            /// </summary>
            private delegate int CreateCounterDel(string text, RichTextBox rtb);
            private delegate void UpdateNumberDel(int nr);
            int endingchar;
            int beginningchar;
            RichTextBox RTB;
            int count;
            public CounterLine(string text, RichTextBox rtb)
            {
                
                this.RTB = rtb;
                // Invoke runs synchronously and returns the box length after the counter was
                // written, which is the offset just past the counter's last digit.
                endingchar = (int)RTB.Invoke(new CreateCounterDel(CreateCounterInvoke), text, RTB);
                beginningchar = endingchar - 10;
                
            }

            /// <summary>
            /// Sets the count and updates the box synchronously.
            /// </summary>
            public void UpdateNumber(int nr)
            {
                count = nr;
                RTB.Invoke(new UpdateNumberDel(UpdateNumberInvoke), nr);
            }

            /// <summary>
            /// Writes a newline and the label in bold, then "..........0" in regular style: ten
            /// dots and a zero. It returns the text length so the caller knows where the digits
            /// end.
            /// </summary>
            private int CreateCounterInvoke(string text, RichTextBox rtb)
            {
                rtb.Select(rtb.TextLength, 0);
                rtb.SelectionColor = SystemColors.ControlText;
                rtb.SelectionFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
                rtb.SelectedText = "\n" + text;
                rtb.Select(rtb.TextLength, 0);
                rtb.SelectionColor = SystemColors.ControlText;
                rtb.SelectionFont = new Font(SystemFonts.DefaultFont, FontStyle.Regular);
                rtb.SelectedText = "..........0";
                return rtb.TextLength;
            }

            private void UpdateNumberInvoke(int nr)
            {
                int length = nr.ToString().Length;


                // Replaces the characters just before the stored end with the new number, so
                // longer numbers take over dots from the right. For example, going from 9 to 10
                // replaces ".9" with "10", giving ".........10".
                RTB.Select(endingchar - length, length);
                RTB.SelectedText = nr.ToString();
                // Returns the selection to the end so the next AddInfo insertion appends.
                RTB.Select(RTB.TextLength, 0);
            }

            public void IncreaseCount()
            {
                // The count is incremented on the caller's thread and its current value travels
                // with the queued update, so each update shows the number it was queued with.
                this.count++;
                RTB.BeginInvoke(new UpdateNumberDel(UpdateNumberInvoke), count);
            }
        }
        #endregion
    }
}
