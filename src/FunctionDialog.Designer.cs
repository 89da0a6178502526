namespace Keyfile_editor
{
    partial class FunctionDialog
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
            this.components = new System.ComponentModel.Container();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.LongDescTB = new System.Windows.Forms.TextBox();
            this.CockpitIDTB = new System.Windows.Forms.TextBox();
            this.StatusTB = new System.Windows.Forms.TextBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.FunctionGroupCB = new System.Windows.Forms.ComboBox();
            this.SearchLB = new System.Windows.Forms.ListBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.GoToBTN = new System.Windows.Forms.Button();
            this.AssignedToCB = new System.Windows.Forms.ComboBox();
            this.CancelBTN = new System.Windows.Forms.Button();
            this.OKBTN = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.WikiBTN = new System.Windows.Forms.Button();
            this.URLBTN = new System.Windows.Forms.Button();
            this.ViewImageBTN = new System.Windows.Forms.Button();
            this.VideoBTN = new System.Windows.Forms.Button();
            this.PictureBox = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ShortDescTB = new System.Windows.Forms.TextBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.FunctionNameTB = new System.Windows.Forms.TextBox();
            this.AddCustomBTN = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView1.Location = new System.Drawing.Point(3, 43);
            this.treeView1.Name = "treeView1";
            this.treeView1.ShowNodeToolTips = true;
            this.treeView1.Size = new System.Drawing.Size(228, 363);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseDoubleClick);
            // 
            // LongDescTB
            // 
            this.LongDescTB.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LongDescTB.Location = new System.Drawing.Point(6, 42);
            this.LongDescTB.Multiline = true;
            this.LongDescTB.Name = "LongDescTB";
            this.LongDescTB.ReadOnly = true;
            this.LongDescTB.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.LongDescTB.Size = new System.Drawing.Size(443, 47);
            this.LongDescTB.TabIndex = 1;
            // 
            // CockpitIDTB
            // 
            this.CockpitIDTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CockpitIDTB.Location = new System.Drawing.Point(71, 19);
            this.CockpitIDTB.Name = "CockpitIDTB";
            this.CockpitIDTB.ReadOnly = true;
            this.CockpitIDTB.Size = new System.Drawing.Size(378, 20);
            this.CockpitIDTB.TabIndex = 2;
            // 
            // StatusTB
            // 
            this.StatusTB.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.StatusTB.Location = new System.Drawing.Point(71, 45);
            this.StatusTB.Multiline = true;
            this.StatusTB.Name = "StatusTB";
            this.StatusTB.ReadOnly = true;
            this.StatusTB.Size = new System.Drawing.Size(378, 19);
            this.StatusTB.TabIndex = 3;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBox4);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.SearchLB);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox5);
            this.splitContainer1.Panel2.Controls.Add(this.CancelBTN);
            this.splitContainer1.Panel2.Controls.Add(this.OKBTN);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox3);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox2);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox6);
            this.splitContainer1.Size = new System.Drawing.Size(712, 421);
            this.splitContainer1.SplitterDistance = 237;
            this.splitContainer1.TabIndex = 4;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.FunctionGroupCB);
            this.groupBox4.Controls.Add(this.treeView1);
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox4.Location = new System.Drawing.Point(0, 0);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(237, 421);
            this.groupBox4.TabIndex = 9;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Functions";
            // 
            // FunctionGroupCB
            // 
            this.FunctionGroupCB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FunctionGroupCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FunctionGroupCB.FormattingEnabled = true;
            this.FunctionGroupCB.Location = new System.Drawing.Point(3, 16);
            this.FunctionGroupCB.Name = "FunctionGroupCB";
            this.FunctionGroupCB.Size = new System.Drawing.Size(228, 21);
            this.FunctionGroupCB.TabIndex = 1;
            this.FunctionGroupCB.SelectedIndexChanged += new System.EventHandler(this.FunctionGroupCB_SelectedIndexChanged);
            // 
            // SearchLB
            // 
            this.SearchLB.FormattingEnabled = true;
            this.SearchLB.Location = new System.Drawing.Point(346, 3);
            this.SearchLB.Name = "SearchLB";
            this.SearchLB.Size = new System.Drawing.Size(327, 95);
            this.SearchLB.TabIndex = 1;
            this.SearchLB.Visible = false;
            this.SearchLB.SelectedIndexChanged += new System.EventHandler(this.SearchLB_SelectedIndexChanged);
            this.SearchLB.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SearchLB_KeyDown);
            this.SearchLB.Leave += new System.EventHandler(this.SearchLB_Leave);
            this.SearchLB.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.SearchLB_MouseDoubleClick);
            // 
            // groupBox5
            // 
            this.groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox5.Controls.Add(this.GoToBTN);
            this.groupBox5.Controls.Add(this.AssignedToCB);
            this.groupBox5.Location = new System.Drawing.Point(4, 373);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(293, 45);
            this.groupBox5.TabIndex = 9;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Assigned to";
            // 
            // GoToBTN
            // 
            this.GoToBTN.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.GoToBTN.Location = new System.Drawing.Point(208, 18);
            this.GoToBTN.Name = "GoToBTN";
            this.GoToBTN.Size = new System.Drawing.Size(75, 23);
            this.GoToBTN.TabIndex = 1;
            this.GoToBTN.Text = "Go to";
            this.toolTip1.SetToolTip(this.GoToBTN, "Click here to select the assigned binding.");
            this.GoToBTN.UseVisualStyleBackColor = true;
            this.GoToBTN.Click += new System.EventHandler(this.GoToBTN_Click);
            // 
            // AssignedToCB
            // 
            this.AssignedToCB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.AssignedToCB.FormattingEnabled = true;
            this.AssignedToCB.Location = new System.Drawing.Point(7, 20);
            this.AssignedToCB.Name = "AssignedToCB";
            this.AssignedToCB.Size = new System.Drawing.Size(195, 21);
            this.AssignedToCB.TabIndex = 0;
            this.toolTip1.SetToolTip(this.AssignedToCB, "The bindings that is assigned to the selected function.");
            // 
            // CancelBTN
            // 
            this.CancelBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBTN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBTN.Location = new System.Drawing.Point(384, 391);
            this.CancelBTN.Name = "CancelBTN";
            this.CancelBTN.Size = new System.Drawing.Size(75, 23);
            this.CancelBTN.TabIndex = 8;
            this.CancelBTN.Text = "Cancel";
            this.CancelBTN.UseVisualStyleBackColor = true;
            this.CancelBTN.Click += new System.EventHandler(this.CancelBTN_Click);
            // 
            // OKBTN
            // 
            this.OKBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKBTN.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKBTN.Location = new System.Drawing.Point(303, 391);
            this.OKBTN.Name = "OKBTN";
            this.OKBTN.Size = new System.Drawing.Size(75, 23);
            this.OKBTN.TabIndex = 7;
            this.OKBTN.Text = "OK";
            this.OKBTN.UseVisualStyleBackColor = true;
            this.OKBTN.Click += new System.EventHandler(this.OKBTN_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.CockpitIDTB);
            this.groupBox3.Controls.Add(this.StatusTB);
            this.groupBox3.Location = new System.Drawing.Point(4, 297);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(455, 70);
            this.groupBox3.TabIndex = 6;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Advanced";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Status:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Cockpit ID:";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.WikiBTN);
            this.groupBox2.Controls.Add(this.URLBTN);
            this.groupBox2.Controls.Add(this.ViewImageBTN);
            this.groupBox2.Controls.Add(this.VideoBTN);
            this.groupBox2.Controls.Add(this.PictureBox);
            this.groupBox2.Location = new System.Drawing.Point(4, 151);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(455, 140);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Media";
            // 
            // WikiBTN
            // 
            this.WikiBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.WikiBTN.Location = new System.Drawing.Point(355, 107);
            this.WikiBTN.Name = "WikiBTN";
            this.WikiBTN.Size = new System.Drawing.Size(94, 23);
            this.WikiBTN.TabIndex = 3;
            this.WikiBTN.Text = "Wiki";
            this.WikiBTN.UseVisualStyleBackColor = true;
            this.WikiBTN.Click += new System.EventHandler(this.WikiBTN_Click);
            // 
            // URLBTN
            // 
            this.URLBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.URLBTN.Location = new System.Drawing.Point(355, 78);
            this.URLBTN.Name = "URLBTN";
            this.URLBTN.Size = new System.Drawing.Size(94, 23);
            this.URLBTN.TabIndex = 3;
            this.URLBTN.Text = "Webpage";
            this.URLBTN.UseVisualStyleBackColor = true;
            this.URLBTN.Click += new System.EventHandler(this.URLBTN_Click);
            // 
            // ViewImageBTN
            // 
            this.ViewImageBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ViewImageBTN.Location = new System.Drawing.Point(355, 19);
            this.ViewImageBTN.Name = "ViewImageBTN";
            this.ViewImageBTN.Size = new System.Drawing.Size(94, 23);
            this.ViewImageBTN.TabIndex = 2;
            this.ViewImageBTN.Text = "View Image";
            this.ViewImageBTN.UseVisualStyleBackColor = true;
            this.ViewImageBTN.Click += new System.EventHandler(this.ViewImageBTN_Click);
            // 
            // VideoBTN
            // 
            this.VideoBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.VideoBTN.Location = new System.Drawing.Point(355, 48);
            this.VideoBTN.Name = "VideoBTN";
            this.VideoBTN.Size = new System.Drawing.Size(94, 23);
            this.VideoBTN.TabIndex = 1;
            this.VideoBTN.Text = "Watch video";
            this.VideoBTN.UseVisualStyleBackColor = true;
            this.VideoBTN.Click += new System.EventHandler(this.VideoBTN_Click);
            // 
            // PictureBox
            // 
            this.PictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PictureBox.Location = new System.Drawing.Point(7, 20);
            this.PictureBox.Name = "PictureBox";
            this.PictureBox.Size = new System.Drawing.Size(329, 114);
            this.PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBox.TabIndex = 0;
            this.PictureBox.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.ShortDescTB);
            this.groupBox1.Controls.Add(this.LongDescTB);
            this.groupBox1.Location = new System.Drawing.Point(4, 50);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(455, 95);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Description";
            // 
            // ShortDescTB
            // 
            this.ShortDescTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ShortDescTB.Location = new System.Drawing.Point(7, 16);
            this.ShortDescTB.Name = "ShortDescTB";
            this.ShortDescTB.ReadOnly = true;
            this.ShortDescTB.Size = new System.Drawing.Size(442, 20);
            this.ShortDescTB.TabIndex = 2;
            // 
            // groupBox6
            // 
            this.groupBox6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox6.Controls.Add(this.FunctionNameTB);
            this.groupBox6.Controls.Add(this.AddCustomBTN);
            this.groupBox6.Location = new System.Drawing.Point(4, 0);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(455, 44);
            this.groupBox6.TabIndex = 10;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Function name (type to search)";
            // 
            // FunctionNameTB
            // 
            this.FunctionNameTB.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FunctionNameTB.Location = new System.Drawing.Point(6, 16);
            this.FunctionNameTB.Name = "FunctionNameTB";
            this.FunctionNameTB.Size = new System.Drawing.Size(330, 20);
            this.FunctionNameTB.TabIndex = 0;
            this.FunctionNameTB.TextChanged += new System.EventHandler(this.FunctionNameTB_TextChanged);
            this.FunctionNameTB.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FunctionNameTB_KeyDown);
            this.FunctionNameTB.Leave += new System.EventHandler(this.FunctionNameTB_Leave);
            // 
            // AddCustomBTN
            // 
            this.AddCustomBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AddCustomBTN.Location = new System.Drawing.Point(355, 14);
            this.AddCustomBTN.Name = "AddCustomBTN";
            this.AddCustomBTN.Size = new System.Drawing.Size(94, 23);
            this.AddCustomBTN.TabIndex = 2;
            this.AddCustomBTN.Text = "Add Custom";
            this.AddCustomBTN.UseVisualStyleBackColor = true;
            this.AddCustomBTN.Click += new System.EventHandler(this.AddCustomBTN_Click);
            // 
            // FunctionDialog
            // 
            this.AcceptButton = this.OKBTN;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBTN;
            this.ClientSize = new System.Drawing.Size(712, 421);
            this.Controls.Add(this.splitContainer1);
            this.MinimizeBox = false;
            this.Name = "FunctionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Function";
            this.Load += new System.EventHandler(this.FunctionDialog_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.TextBox LongDescTB;
        private System.Windows.Forms.TextBox CockpitIDTB;
        private System.Windows.Forms.TextBox StatusTB;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox ShortDescTB;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button VideoBTN;
        private System.Windows.Forms.PictureBox PictureBox;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button CancelBTN;
        private System.Windows.Forms.Button OKBTN;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button URLBTN;
        private System.Windows.Forms.Button ViewImageBTN;
        private System.Windows.Forms.ToolTip toolTip1;
        public System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.ComboBox AssignedToCB;
        private System.Windows.Forms.Button GoToBTN;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.ListBox SearchLB;
        private System.Windows.Forms.Button AddCustomBTN;
        private System.Windows.Forms.ComboBox FunctionGroupCB;
        private System.Windows.Forms.Button WikiBTN;
        public System.Windows.Forms.TextBox FunctionNameTB;
    }
}
