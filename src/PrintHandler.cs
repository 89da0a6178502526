/*
 * Prints a list of keyfile rows as a paged table through System.Drawing.Printing. OnBeginPrint
 * resets a row cursor that OnPrintPage keeps between pages, so each page resumes at the first row
 * not yet printed. Every page starts with a centred filename header. Runs of comment rows become a
 * single grey text block, and each binding row becomes a three-column line holding the function,
 * its description and its binding. Descriptions come from the FunctionDialog reference list when a
 * name matches, otherwise from the binding itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Keyfile_editor
{
    class PrintHandler
    {
        public PrintDialog printDialog1;
        public PrintDocument printDocument1;

        /// <summary>
        /// Rows in print order; OnPrintPage reads it by index through linesPrinted.
        /// </summary>
        public List<KeyfileRow> listtoprint;
        public string Filename;
        /// <summary>
        /// When true, bindings with no device show a raw key, button or POV label; when false those
        /// rows are skipped.
        /// </summary>
        public bool ShowUnconnected = true;
        /// <summary>
        /// Index of the next row to print; it is kept between OnPrintPage calls so a new page
        /// continues the list instead of restarting.
        /// </summary>
        private int linesPrinted = 0;
        public FunctionDialog fd;
        public Form1 mainform;

        /// <summary>
        /// Defaults to false, so unassigned bindings are left out unless this is set.
        /// </summary>
        public bool ShowUnassigned;

        public void miPrint_Click(object sender, EventArgs e)
        {
            if (printDialog1.ShowDialog() == DialogResult.OK)
            {
                printDocument1.Print();
            }
        }

        /// <summary>
        /// Without this reset, a second print job would start where the previous one ended and
        /// print nothing.
        /// </summary>
        public void OnBeginPrint(Object sender, PrintEventArgs e)
        {
            linesPrinted = 0;
        }

        public void OnPrintPage(Object sender, PrintPageEventArgs e)
        {
            int xPos = e.MarginBounds.Left;
            int yPos = e.MarginBounds.Top;
            int commentcont = 0;

            Font myFont = new Font("Arial", 16);
            SolidBrush blackB = new SolidBrush(Color.Black);
            Pen blackPen = new Pen(Color.Black);
            SolidBrush whiteB = new SolidBrush(Color.White);

            Font CommentFont = new Font("Times New Roman", 10);
            SolidBrush whiteTextB = new SolidBrush(Color.White);
            Pen blackPen2 = new Pen(Color.Black);
            SolidBrush commenthead = new SolidBrush(Color.Gray);

            Font RowFont = new Font("Verdana", 8);
            SolidBrush Rowblack3 = new SolidBrush(Color.Black);
            Pen blackpen3 = new Pen(Color.Black);
            SolidBrush BWhite3 = new SolidBrush(Color.White);
            SolidBrush BGrey3 = new SolidBrush(Color.LightGray);

            float width = e.MarginBounds.Width;
            float lineheight2 = myFont.Height;

            RectangleF txtBox = new RectangleF(xPos, yPos, width, lineheight2);
            e.Graphics.DrawRectangle(blackPen, xPos, yPos, width, lineheight2);
            e.Graphics.FillRectangle(whiteB, xPos, yPos, width, lineheight2);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            e.Graphics.DrawString(string.Format("{0}",Filename), myFont, blackB,
                txtBox, format);
            yPos += ((int)lineheight2);
            List<string> comments = new List<string>();
            bool alternate = false;
            // linesPrinted is advanced before the row is drawn, so a page break resumes after the
            // last drawn row rather than repeating it.
            while (linesPrinted < listtoprint.Count)
            {
                KeyfileRow rowToPrint = listtoprint[linesPrinted++];
                // A null row returns before HasMorePages is set, which ends the page at that
                // point.
                if (rowToPrint == null)
                {
                    return;
                }
                switch (rowToPrint.GetType().Name)
                {
                    case "KeyfileBinding":
                        //only print the comments as one block in a grey box, ok
                        if (commentcont > 0)
                        {

                            int lineHeight = CommentFont.Height * commentcont;
                            // The block covers the reserved space. For example, a font height of
                            // 15 and 3 comments give lineHeight 45, so the block starts at yPos -
                            // 45.
                            int startYCommentBlock = yPos - lineHeight;
                            e.Graphics.FillRectangle(commenthead, xPos, startYCommentBlock, e.MarginBounds.Width, lineHeight);

                            e.Graphics.DrawRectangle(blackPen2, xPos, startYCommentBlock, e.MarginBounds.Width, lineHeight);
                            int si = -1;
                            foreach (string Row in comments)
                            {
                                // lineHeight / comments.Count equals one font height and si starts
                                // at -1, so the first line lands on the block top. With height 15
                                // the three lines fall at start, start+15 and start+30.
                                int yComment = startYCommentBlock + (lineHeight / comments.Count) + si++ * CommentFont.Height;
                                e.Graphics.DrawString(string.Format("{0}", Row), CommentFont, whiteTextB, xPos + 2, yComment);
                            }

                            commentcont = 0;
                            comments = new List<string>();

                        }
                        KeyfileBinding kb = (KeyfileBinding)rowToPrint;
                        string bindstring = "";
                        string functionName = kb.SIMFunction;
                         string fncdescription = "";
                         // search in all the functionsion the reference 
                            FunctionReference fref = fd.FunctionReferenceList.Find(fr => fr.Name.ToUpper() == kb.SIMFunction.ToUpper());
                            if (fref != null)
                            {
                                fncdescription = string.Format("{0}", fref.Long_Description );
                            } else {
                                fncdescription = kb.ShortDescription;
                            }
                        if (kb.DeviceBinding != null)
                        {
                            // A binding attached to a device uses its binding name and ignores the
                            // show flags.
                            bindstring += kb.BindingName;
                        }
                        else{
                        switch(kb.TypeOfBinding){
                                case KeyfileBinding.BindingType.Keyboard:
                                    if (ShowUnconnected) bindstring = string.Format("(Key #{0})", kb.KeyboardKey);
                                        break;
                                case KeyfileBinding.BindingType.JoystickButton :
                                        // DirectXButton is shown plus one, so index 0 prints as
                                        // button #1.
                                        if (ShowUnconnected) bindstring = string.Format("(Joystick button #{0})", kb.DirectXButton + 1);
                                        break;
                                case KeyfileBinding.BindingType.JoystickPOV :
                                        if (ShowUnconnected) bindstring = string.Format("(POV #{0} {1})", kb.DirectXButton + 1, kb.POVDirection);
                                        break;
                                case KeyfileBinding.BindingType.Unassigned:
                                        if (ShowUnassigned) bindstring = "Unassigned";
                                        break;
                                default:
                                        bindstring = "Error";
                                        break;
                            }
                        }
                        // An empty string means the show flags hid this binding. Leaving the
                        // switch here draws nothing and does not move yPos, but the page-break
                        // check below still runs.
                        if (bindstring == "") break;
                        // Columns are one quarter for the function, half for the description and
                        // one quarter for the binding. A 600-unit margin gives 150, 300 and 150
                        // units.
                        int oneQuarter = e.MarginBounds.Width/4;

                        // Each text is measured with wrapping at its column width, and the row
                        // takes the tallest of the three, so no column is cut off.
                        SizeF sizeRow1 = e.Graphics.MeasureString(functionName, RowFont, oneQuarter);
                        int onerowSize = (int)sizeRow1.Height; // default size


                        SizeF sizeRow2 = e.Graphics.MeasureString(fncdescription, RowFont, oneQuarter*2);
                        int tworowsize = (int)sizeRow2.Height;

                        int threerowsize = (int)e.Graphics.MeasureString(bindstring, RowFont, oneQuarter).Height;

                        if (tworowsize > onerowSize) onerowSize = tworowsize;
                        if (threerowsize > onerowSize) onerowSize = threerowsize;



                        Size proposedSize = new Size(oneQuarter, Int32.MaxValue);
                        Graphics windowGraphics = mainform.CreateGraphics();
                        var FullSize = TextRenderer.MeasureText(windowGraphics, fncdescription, RowFont, proposedSize, TextFormatFlags.WordBreak);
                        windowGraphics.Dispose();
                        TextRenderer.MeasureText(fncdescription, RowFont, proposedSize);
                        // Row fills alternate between white and light grey, starting with white
                        // because alternate begins false.
                        if (alternate) {
                            e.Graphics.FillRectangle(BGrey3, xPos, yPos, e.MarginBounds.Width - blackpen3.Width, onerowSize);
                            alternate = false;
                        } else {
                            e.Graphics.FillRectangle(BWhite3, xPos, yPos, e.MarginBounds.Width, onerowSize);
                            alternate = true;
                        }

                        Rectangle functionplace = new Rectangle(xPos, yPos, oneQuarter, onerowSize);
                        Rectangle fulldescr = new Rectangle(xPos+ oneQuarter, yPos, oneQuarter * 2, onerowSize);
                        // The binding column is widened by two pen widths so its right border
                        // reaches the page edge.
                        Rectangle bindstr = new Rectangle(xPos + oneQuarter*3, yPos, oneQuarter + ((int)blackpen3.Width * 2), onerowSize);
                        e.Graphics.DrawRectangle(blackpen3, functionplace);
                        e.Graphics.DrawRectangle(blackpen3, fulldescr);
                        e.Graphics.DrawRectangle(blackpen3, bindstr);
                        e.Graphics.DrawString(string.Format("{0}", functionName), RowFont, Rowblack3, functionplace			);
                        e.Graphics.DrawString(string.Format("{0}", fncdescription), RowFont, Rowblack3, fulldescr );
                        e.Graphics.DrawString(string.Format("{0}", bindstring), RowFont, Rowblack3, bindstr );
                        yPos = yPos + onerowSize;
                        break;
                    // A comment row has '/' and '#' characters stripped and is trimmed. It is only
                    // queued here and printed as part of a block before the next binding.
                    case "CommentRow":
                        commentcont++;
                        KeyfileRow.CommentRow comment = (KeyfileRow.CommentRow)rowToPrint;
                        comments.Add(comment.RawText.Replace("/", "").Replace("#", "").Trim());
                        yPos = yPos + CommentFont.Height;
                        break;
                }
                // The check runs after a row is drawn, so the last row on a page can extend past
                // the bottom margin. Setting HasMorePages makes the print system call OnPrintPage
                // again, and that call continues from linesPrinted.
                if (yPos >= e.MarginBounds.Bottom)
                {
                    e.HasMorePages = true;
                    return;
                }
                // This is reset after every row that fits, so the value left when the list runs
                // out is false and the job ends.
                e.HasMorePages = false;
            }

        }
    }
}
