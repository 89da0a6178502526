namespace Keyfile_editor
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printUnconnectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printUnassignedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeBindingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeFunctionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.declutterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.functionReferenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.FunctionList = new System.Windows.Forms.ListView();
            this.FunctionColumn = new System.Windows.Forms.ColumnHeader();
            this.DescriptionColumn = new System.Windows.Forms.ColumnHeader();
            this.BindingColumn = new System.Windows.Forms.ColumnHeader();
            this.LineColumn = new System.Windows.Forms.ColumnHeader();
            this.FuncDescrTB = new System.Windows.Forms.TextBox();
            this.DeviceList = new System.Windows.Forms.ListView();
            this.ControlColumn = new System.Windows.Forms.ColumnHeader();
            this.DeviceColumn = new System.Windows.Forms.ColumnHeader();
            this.TypeColumn = new System.Windows.Forms.ColumnHeader();
            this.ValueColumn = new System.Windows.Forms.ColumnHeader();
            this.AssignedColumn = new System.Windows.Forms.ColumnHeader();
            this.LoadInfoBox = new System.Windows.Forms.RichTextBox();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1000, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.printToolStripMenuItem,
            this.printUnconnectedToolStripMenuItem,
            this.printUnassignedToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O;
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S;
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Text = "Save &as...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P;
            this.printToolStripMenuItem.Text = "&Print...";
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            this.printUnconnectedToolStripMenuItem.Checked = true;
            this.printUnconnectedToolStripMenuItem.CheckOnClick = true;
            this.printUnconnectedToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.printUnconnectedToolStripMenuItem.Name = "printUnconnectedToolStripMenuItem";
            this.printUnconnectedToolStripMenuItem.Text = "Print unconnected bindings";
            this.printUnassignedToolStripMenuItem.CheckOnClick = true;
            this.printUnassignedToolStripMenuItem.Name = "printUnassignedToolStripMenuItem";
            this.printUnassignedToolStripMenuItem.Text = "Print unassigned functions";
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.changeBindingToolStripMenuItem,
            this.changeFunctionToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Text = "&Edit";
            this.undoToolStripMenuItem.Enabled = false;
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z;
            this.undoToolStripMenuItem.Text = "&Undo";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            this.redoToolStripMenuItem.Enabled = false;
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y;
            this.redoToolStripMenuItem.Text = "&Redo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            this.changeBindingToolStripMenuItem.Name = "changeBindingToolStripMenuItem";
            this.changeBindingToolStripMenuItem.Text = "Change &binding...";
            this.changeBindingToolStripMenuItem.Click += new System.EventHandler(this.changeBindingToolStripMenuItem_Click);
            this.changeFunctionToolStripMenuItem.Name = "changeFunctionToolStripMenuItem";
            this.changeFunctionToolStripMenuItem.Text = "Change &function...";
            this.changeFunctionToolStripMenuItem.Click += new System.EventHandler(this.changeFunctionToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.declutterToolStripMenuItem,
            this.functionReferenceToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Text = "&View";
            this.declutterToolStripMenuItem.CheckOnClick = true;
            this.declutterToolStripMenuItem.Name = "declutterToolStripMenuItem";
            this.declutterToolStripMenuItem.Text = "&Declutter";
            this.declutterToolStripMenuItem.CheckStateChanged += new System.EventHandler(this.declutterToolStripMenuItem_CheckStateChanged);
            this.functionReferenceToolStripMenuItem.Name = "functionReferenceToolStripMenuItem";
            this.functionReferenceToolStripMenuItem.Text = "&Function reference...";
            this.functionReferenceToolStripMenuItem.Click += new System.EventHandler(this.functionReferenceToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 24);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.FunctionList);
            this.splitContainer1.Panel1.Controls.Add(this.FuncDescrTB);
            this.splitContainer1.Panel2.Controls.Add(this.DeviceList);
            this.splitContainer1.Panel2.Controls.Add(this.LoadInfoBox);
            this.splitContainer1.Size = new System.Drawing.Size(1000, 576);
            this.splitContainer1.SplitterDistance = 620;
            this.splitContainer1.TabIndex = 1;
            // 
            // FunctionList
            // 
            this.FunctionList.AllowDrop = true;
            this.FunctionList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.FunctionColumn,
            this.DescriptionColumn,
            this.BindingColumn,
            this.LineColumn});
            this.FunctionList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FunctionList.FullRowSelect = true;
            this.FunctionList.HideSelection = false;
            this.FunctionList.MultiSelect = false;
            this.FunctionList.Name = "FunctionList";
            this.FunctionList.Size = new System.Drawing.Size(620, 516);
            this.FunctionList.TabIndex = 0;
            this.FunctionList.UseCompatibleStateImageBehavior = false;
            this.FunctionList.View = System.Windows.Forms.View.Details;
            this.FunctionList.SelectedIndexChanged += new System.EventHandler(this.FunctionList_SelectedIndexChanged);
            this.FunctionList.DoubleClick += new System.EventHandler(this.changeBindingToolStripMenuItem_Click);
            this.FunctionList.DragOver += new System.Windows.Forms.DragEventHandler(this.FunctionList_DragOver);
            this.FunctionList.DragDrop += new System.Windows.Forms.DragEventHandler(this.FunctionList_DragDrop);
            this.FunctionColumn.Text = "Function";
            this.DescriptionColumn.Text = "Description";
            this.BindingColumn.Text = "Binding";
            this.LineColumn.Text = "Key file line";
            // 
            // FuncDescrTB
            // 
            this.FuncDescrTB.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.FuncDescrTB.Multiline = true;
            this.FuncDescrTB.Name = "FuncDescrTB";
            this.FuncDescrTB.ReadOnly = true;
            this.FuncDescrTB.Size = new System.Drawing.Size(620, 60);
            this.FuncDescrTB.TabIndex = 1;
            // 
            // DeviceList
            // 
            this.DeviceList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ControlColumn,
            this.DeviceColumn,
            this.TypeColumn,
            this.ValueColumn,
            this.AssignedColumn});
            this.DeviceList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DeviceList.FullRowSelect = true;
            this.DeviceList.HideSelection = false;
            this.DeviceList.MultiSelect = false;
            this.DeviceList.Name = "DeviceList";
            this.DeviceList.Size = new System.Drawing.Size(376, 376);
            this.DeviceList.TabIndex = 0;
            this.DeviceList.UseCompatibleStateImageBehavior = false;
            this.DeviceList.View = System.Windows.Forms.View.Details;
            this.DeviceList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.DeviceList_ItemDrag);
            this.DeviceList.DoubleClick += new System.EventHandler(this.DeviceList_DoubleClick);
            this.ControlColumn.Text = "Control";
            this.ControlColumn.Width = 110;
            this.DeviceColumn.Text = "Device";
            this.TypeColumn.Text = "Type";
            this.TypeColumn.Width = 45;
            this.ValueColumn.Text = "Key file value";
            this.AssignedColumn.Text = "Function";
            this.AssignedColumn.Width = 110;
            // 
            // LoadInfoBox
            // 
            this.LoadInfoBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.LoadInfoBox.Name = "LoadInfoBox";
            this.LoadInfoBox.ReadOnly = true;
            this.LoadInfoBox.Size = new System.Drawing.Size(376, 200);
            this.LoadInfoBox.TabIndex = 1;
            this.LoadInfoBox.Text = "";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "Keyfile editor";
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem printUnconnectedToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem printUnassignedToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem changeBindingToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem changeFunctionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem declutterToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem functionReferenceToolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainer1;
        internal System.Windows.Forms.ListView FunctionList;
        private System.Windows.Forms.ColumnHeader FunctionColumn;
        private System.Windows.Forms.ColumnHeader DescriptionColumn;
        private System.Windows.Forms.ColumnHeader BindingColumn;
        private System.Windows.Forms.ColumnHeader LineColumn;
        public System.Windows.Forms.TextBox FuncDescrTB;
        internal System.Windows.Forms.ListView DeviceList;
        private System.Windows.Forms.ColumnHeader ControlColumn;
        private System.Windows.Forms.ColumnHeader DeviceColumn;
        private System.Windows.Forms.ColumnHeader TypeColumn;
        private System.Windows.Forms.ColumnHeader ValueColumn;
        private System.Windows.Forms.ColumnHeader AssignedColumn;
        internal System.Windows.Forms.RichTextBox LoadInfoBox;
    }
}
