/*
 * Lets the user pick a function from a reference list read from an XML file, and shows its details
 * and existing bindings. BeginInit runs either from Load or from the main form. It prepares the
 * images and tooltips, disables the tree and queues InitTreeView on a thread pool. InitTreeView
 * walks the XML recursively through AddNode, which fills the tree, FunctionReferenceList,
 * FunctionGroups and the category box; every control change from that thread goes through an
 * Invoke helper. FinishInitTreeViewInvoke re-enables the tree and signals WaitHandle. After that,
 * tree selection, search-list picks and category picks all end in treeView1_AfterSelect, which
 * fills the detail fields and calls FindBinding over KeyfileRows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Threading;

namespace Keyfile_editor
{
    public partial class FunctionDialog : Form
    {
        /// <summary>
        /// Pairs a category name with its tree node so that choosing the name in FunctionGroupCB
        /// can select the node. Being a struct, a failed Find returns a default value whose Node is
        /// null.
        /// </summary>
        struct FunctionGroup
        {
            public string Name; 
            public TreeNode Node; 

            public FunctionGroup(string name, TreeNode node)
            {
                Name = name;
                Node = node;
            }
        }

        /// <summary>
        /// The three media fields below hold the current selection's image path, video and link.
        /// They are reset to "" whenever the selected node lacks the matching attribute, so their
        /// buttons only act on the current selection.
        /// </summary>
        private string imagefile = "";
        private string videofile = "";
        private string url = "";
        Form1.Logger logger;

        public List<FunctionReference> FunctionReferenceList;
        /// <summary>
        /// Stays null until BeginInit runs, and FunctionDialog_Load uses that to decide whether to
        /// start loading. It is set once the tree is complete.
        /// </summary>
        public EventWaitHandle WaitHandle = null;
        /// <summary>
        /// FindBinding enumerates this list on every function selection, so it must be assigned
        /// before the user can select a function.
        /// </summary>
        public List<KeyfileRow> KeyfileRows;
        /// <summary>
        /// Set by treeView1_AfterSelect from FunctionReferenceList by exact name. It is null for
        /// groups and for names not in the list, and OKBTN_Click only closes while it is non-null.
        /// </summary>
        public FunctionReference SelectedFunction;

        /// <summary>
        /// The main form whose thread pool manager runs the load, or null when the dialog started
        /// loading itself from Load.
        /// </summary>
        private Form1 parent;

        /// <summary>
        /// Only stores the logger and builds the controls; the tree stays empty until BeginInit.
        /// </summary>
        public FunctionDialog(Form1.Logger log)
        {
            logger = log;
            InitializeComponent();
        }

        private void FunctionDialog_Load(object sender, EventArgs e)
        {
            // When the main form has not already started initialization, it starts here with no
            // parent, so BeginInit creates its own ThreadPoolManager.
            if (WaitHandle == null) BeginInit(null);
        }

        /// <summary>
        /// Creates the wait handle and the empty reference list, then hands the XML load to
        /// parent.tpm, or to a thread pool manager of its own when there is no main form. The tree
        /// stays disabled and in BeginUpdate until FinishInitTreeViewInvoke runs.
        /// </summary>
        public void BeginInit(Form1 mainfrm)
        {
            
            logger.LogLine("FunctionDialog.BeginInit on thread:" + Thread.CurrentThread.Name);
            
            // A manual-reset event stays signalled after Set, so any wait that begins after
            // loading has finished returns at once.
            this.WaitHandle = new ManualResetEvent(false);

            // initialize list...
            FunctionReferenceList = new List<FunctionReference>();

            // The order of these adds fixes the indices used later: 0 open folder, 1 closed
            // folder, 2 cross, 3 tick. Groups get image 1 with state 0 and functions get 2 and 2.
            treeView1.ImageList = new ImageList();
            treeView1.ImageList.Images.Add(Images.Folder_Open_icon);
            treeView1.ImageList.Images.Add(Images.Folder_Closed_icon);
            treeView1.ImageList.Images.Add(Images.cross);
            treeView1.ImageList.Images.Add(Images.tick);
            
            // DropDownList keeps the binding list from taking typed text, so its SelectedIndex
            // always refers to an entry that GoToBTN_Click can map into lvs.
            AssignedToCB.DropDownStyle = ComboBoxStyle.DropDownList;

            toolTip1.SetToolTip(ShortDescTB, "Here is a short description of the function\nwhich will be displayed in the Setup-Controllers menu.");
            toolTip1.SetToolTip(LongDescTB, "Here is a longer description of the function.");
            toolTip1.SetToolTip(PictureBox, "A picture describing the function.");
            toolTip1.SetToolTip(ViewImageBTN, "Click here to view the image in fullscreen.");
            toolTip1.SetToolTip(VideoBTN, "Click here to view the associated video-file.");
            toolTip1.SetToolTip(URLBTN, "Click here to go to an associated webpage.");
            toolTip1.SetToolTip(CockpitIDTB, "This is a associated cockpit-switch.");
            toolTip1.SetToolTip(StatusTB, "Shows extra info about the status of the function.");
            toolTip1.SetToolTip(OKBTN, "Click here to choose this function.");
            toolTip1.SetToolTip(CancelBTN, "Click here to cancel your selection.");
            toolTip1.SetToolTip(treeView1, "A list of all functions in the reference-list.\nClick on the folders to see more functions\nor select a function that you wish to use.");
            toolTip1.SetToolTip(AddCustomBTN, "Click here to add a custom function.");
            toolTip1.SetToolTip(FunctionNameTB, "Name of function. Type to search for a function\nor name a custom one.");
            toolTip1.SetToolTip(WikiBTN, "Click to go to the selected functions Wiki-page.");
            toolTip1.SetToolTip(AssignedToCB, "List of bindings this function has been assigned to.");

            this.treeView1.UseWaitCursor = true;
            this.treeView1.Enabled = false;
            this.treeView1.BeginUpdate();

            // BeginWork returns before the tree is filled, so this method ends while loading is
            // still in progress. Callers must use WaitHandle or Finished before relying on the
            // tree or the lists.
            parent = mainfrm;
            (parent != null ? parent.tpm : new ThreadPoolManager(logger)).BeginWork("InitTreeViewThread", new ThreadPoolManager.WorkDelegate(InitTreeView), null);

            logger.LogLine("Finished FD begininit on thread:" + Thread.CurrentThread.Name);
        }

        delegate void FinishInitTreeView();

        /// <summary>
        /// Runs on a pool thread; state is ignored and the result is always null. FunctionGroups is
        /// recreated here, while FunctionReferenceList was already created by BeginInit. The XML is
        /// loaded from a relative file name.
        /// </summary>
        private object InitTreeView(object state)
        {
            FunctionGroups = new List<FunctionGroup>();

            //  Populate the TreeView
            logger.LogLine("Populating TreeView...");
            XmlDocument oDocument = new XmlDocument();
            oDocument.Load("CallbackReference.xml");
            // Nodes.Clear is passed as a MethodInvoker so that the clear runs on the UI thread
            // when this is called from the worker.
            if (this.treeView1.InvokeRequired) this.treeView1.Invoke((MethodInvoker)this.treeView1.Nodes.Clear);
            else this.treeView1.Nodes.Clear();
            AsyncAddTreeNode(new TreeNode(oDocument.DocumentElement.Name), this.treeView1.Nodes);
            // Index 0 is the root just added, because the collection was cleared immediately
            // before.
            TreeNode Selectednode = this.treeView1.Nodes[0]; // We're going to populate the simfunctions node.
            AddNode(oDocument.DocumentElement, Selectednode);

            // Expands the root so that its top-level groups are visible once the tree is enabled.
            AsyncSetExpansion(Selectednode, true);

            // The finish step touches controls and must balance BeginUpdate on the UI thread, so
            // it is invoked synchronously from the worker.
            if (this.treeView1.InvokeRequired)
            {
                this.treeView1.Invoke(new FinishInitTreeView(FinishInitTreeViewInvoke));
            }
            else
            { 
                FinishInitTreeViewInvoke(); 
            }

            logger.LogLine("Finished populating treeview on thread:" + Thread.CurrentThread.Name);
            
            return null;
        }

        private void FinishInitTreeViewInvoke()
        {
            // Sorting is switched on after loading, which reorders the category names that AddNode
            // appended in XML order.
            FunctionGroupCB.Sorted = true;
            FunctionGroupCB.Text = "Select category.";
            this.treeView1.UseWaitCursor = false;
            this.treeView1.Enabled = true;
            this.treeView1.EndUpdate();
            // _Finished is set before WaitHandle.Set, so a thread released by the handle already
            // sees Finished as true.
            _Finished = true;
            WaitHandle.Set();
        }

        bool _Finished = false;
        public bool Finished { get { return _Finished; } }

        delegate void AsyncSetExpansionDel(TreeNode tn, bool Expanded);
        private void AsyncSetExpansionInvoke(TreeNode tn, bool Expanded)
        {
            if (Expanded) tn.Expand();
            else tn.Collapse();
        }
        /// <summary>
        /// The thread check uses the node's own TreeView, so the node must already be added to a
        /// tree when this is called.
        /// </summary>
        private void AsyncSetExpansion(TreeNode tn, bool Expanded)
        {
            if (tn.TreeView.InvokeRequired)
            {
                tn.TreeView.Invoke(new AsyncSetExpansionDel(AsyncSetExpansionInvoke), new object[] { tn, Expanded });
            }
            else
            {
                AsyncSetExpansionInvoke(tn, Expanded);
            }
        }

        delegate int AsyncAddTreeNodeDel(TreeNode tn, TreeNodeCollection col);
        private int AsyncAddTreeNodeInvoke(TreeNode tn, TreeNodeCollection col)
        {
            return col.Add(tn);
        }
        /// <summary>
        /// The index returned from the Invoke is discarded and -1 is returned. Callers that need
        /// the new node therefore look it up by position, as AddNode does.
        /// </summary>
        private int AsyncAddTreeNode(TreeNode node, TreeNodeCollection col)
        {
            if (treeView1.InvokeRequired)
            {
                this.treeView1.Invoke(new AsyncAddTreeNodeDel(AsyncAddTreeNodeInvoke), new object[] { node, col });
                return -1;
            }
            else return col.Add(node);

        }

        delegate int AsyncAddToCBDel(ComboBox CB, string Item);
        /// <summary>
        /// Re-invokes itself on the UI thread. There InvokeRequired is false, so the second call
        /// does the add, and the worker-side caller gets -1.
        /// </summary>
        private int AsyncAddToCB(ComboBox CB, string Item)
        {
            if (CB.InvokeRequired)
            {
                CB.Invoke(new AsyncAddToCBDel(AsyncAddToCB), new object[] { CB, Item });
                return -1;
            }
            else
            { 
                return CB.Items.Add(Item);
            }
        }

        /// <summary>
        /// One entry per XML Group element, plus the "Custom" group once AddCustomBTN_Click has
        /// created it.
        /// </summary>
        List<FunctionGroup> FunctionGroups;
        /// <summary>
        /// For an element with children, makes one tree node per child and then recurses into it.
        /// Leaves are finished through SetTreeNode, and only leaf Function elements become
        /// FunctionReference entries. Any child named other than Group or Function throws,
        /// including text or comment nodes, which also count as children.
        /// </summary>
        private void AddNode(XmlNode inXmlNode, TreeNode inTreeNode)
        {
            if (inXmlNode.HasChildNodes)
            {
                XmlNode xmlChild;

                TreeNode NewTreeNode;
                XmlNodeList nodeList;
                nodeList = inXmlNode.ChildNodes;
                for (int i = 0; i <= nodeList.Count - 1; i++)
                {
                    xmlChild = inXmlNode.ChildNodes[i];
                    if (xmlChild.Name == "Group")
                    {
                        // Group nodes start with the closed-folder image. A group that turns out
                        // to be empty is restyled by the leaf branch; a non-empty one keeps this
                        // image and untrimmed text.
                        TreeNode node = new TreeNode(xmlChild.Attributes["Name"].Value, 1, 1);
                        node.StateImageIndex = 0;
                        // Repeated for every child with the same value. It gives each parent tree
                        // node its XML element as Tag, which is what treeView1_AfterSelect reads.
                        inTreeNode.Tag = inXmlNode;
                        AsyncAddTreeNode(node, inTreeNode.Nodes);
                        AsyncAddToCB(FunctionGroupCB, xmlChild.Attributes["Name"].Value);
                        // The same name goes into the combo box and into FunctionGroups, which is
                        // how FunctionGroupCB_SelectedIndexChanged finds the node again.
                        FunctionGroups.Add(new FunctionGroup(xmlChild.Attributes["Name"].Value, node));
                    }
                    else if (xmlChild.Name == "Function")
                    {
                        // Function nodes start with the folder image; the leaf branch in the
                        // recursive call replaces it with the cross.
                        TreeNode node = new TreeNode(xmlChild.Attributes["Name"].Value, 1, 1);
                        node.SelectedImageIndex = 1;
                        inTreeNode.Tag = inXmlNode;
                        AsyncAddTreeNode(node, inTreeNode.Nodes);
                    }
                    else throw new Exception("Impossible!");
                    // AddNode has added exactly one child to inTreeNode for each XML child so far,
                    // so the tree child at index i is the node just created for xmlChild. When
                    // AsyncAddTreeNode marshals to the UI thread, Invoke blocks until the add is
                    // done, so the node exists by the time it is read here.
                    NewTreeNode = inTreeNode.Nodes[i];

                    AddNode(xmlChild, NewTreeNode);
                }
            }
            else
            {
                if (inXmlNode.Name == "Group")
                {
                    // An empty group keeps image 1, but its state image becomes 0, and it gets its
                    // own element as Tag.
                    SetTreeNode(inTreeNode, inXmlNode.Attributes["Name"].Value.Trim(), 1, 0, inXmlNode);                    
                }
                else if (inXmlNode.Name == "Function")
                {
                    // Image and state are both set to 2. The FunctionReference keeps the tree node
                    // so that search and selection can jump back to it, and any missing attribute
                    // is stored as "" through GetAttribute.
                    SetTreeNode(inTreeNode, inXmlNode.Attributes["Name"].Value.Trim(), 2, 2, inXmlNode);

                    FunctionReferenceList.Add(new FunctionReference(
                        GetAttribute("Name", inXmlNode.Attributes),
                        GetAttribute("Short_Description", inXmlNode.Attributes),
                        GetAttribute("Description_en", inXmlNode.Attributes),
                        GetAttribute("Image", inXmlNode.Attributes),
                        GetAttribute("Video", inXmlNode.Attributes),
                        GetAttribute("URL", inXmlNode.Attributes),
                        GetAttribute("CockpitID", inXmlNode.Attributes),
                        GetAttribute("Status", inXmlNode.Attributes),
                        inTreeNode
                        ));
                }
                else throw new Exception("Impossible!");
            }
        }
        delegate void SetTreeNodeDel(TreeNode TreeNode, string Text, int ImageIndex, int StateImageIndex, object Tag);
        /// <summary>
        /// SelectedImageIndex follows ImageIndex so the icon does not change when the node is
        /// selected.
        /// </summary>
        void SetTreeNodeInvoke(TreeNode TreeNode, string Text, int ImageIndex, int StateImageIndex, object Tag)
        {
            TreeNode.Text = Text;
            TreeNode.ImageIndex = ImageIndex;
            TreeNode.SelectedImageIndex = ImageIndex;
            TreeNode.StateImageIndex = StateImageIndex;
            TreeNode.Tag = Tag;
        }
        /// <summary>
        /// Overload that uses the image index as the state image index too.
        /// </summary>
        void SetTreeNode(TreeNode TreeNode, string Text, int ImageIndex, object Tag)
        {
            SetTreeNode(TreeNode, Text, ImageIndex, ImageIndex, Tag);
        }
        void SetTreeNode(TreeNode TreeNode, string Text, int ImageIndex, int StateImageIndex, object Tag)
        {
            if (TreeNode.TreeView.InvokeRequired)
            {
                TreeNode.TreeView.Invoke(new SetTreeNodeDel(SetTreeNodeInvoke), new object[] { TreeNode, Text, ImageIndex, StateImageIndex, Tag });
            }
            else
            {
                SetTreeNodeInvoke(TreeNode, Text, ImageIndex, StateImageIndex, Tag);
            }
        }

        /// <summary>
        /// Nodes with a Tag come from the XML. Untagged nodes are the Custom group and the
        /// functions added by AddCustomBTN_Click, handled in the else branch.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag != null)
            {
                XmlElement selnode = (XmlElement)e.Node.Tag;
                XmlAttributeCollection attColl = selnode.Attributes;
                // Clearing the name here runs FunctionNameTB_TextChanged with empty text, which
                // hides the search list.
                FunctionNameTB.Text = ""; // so we know if we're selecting a function manually.
                if (AttributeExist("Short_Description", attColl))
                {
                    ShortDescTB.Text = attColl["Short_Description"].Value;
                }
                else { ShortDescTB.Text = ""; }
                if (AttributeExist("Description_en", attColl))
                {
                    LongDescTB.Text = attColl["Description_en"].Value;
                }
                else { LongDescTB.Text = ""; }
                if (AttributeExist("Image", attColl))
                {
                    imagefile = attColl["Image"].Value;
                    // Tries the path as written first, then relative to the application folder.
                    // Only a missing file is caught; in that case the user is told and the view
                    // button is disabled.
                    try
                    {
                        this.PictureBox.Load(attColl["Image"].Value);
                        this.ViewImageBTN.Enabled = true;
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        try
                        {
                            this.PictureBox.Load(Application.StartupPath + "\\" + attColl["Image"].Value);
                            imagefile = Application.StartupPath + "\\" + attColl["Image"].Value;
                            this.ViewImageBTN.Enabled = true;
                        }
                        catch (System.IO.FileNotFoundException)
                        {
                            MessageBox.Show("Could not find file: " + attColl["Image"].Value);
                            imagefile = "";
                            this.ViewImageBTN.Enabled = false;
                        }
                    }
                }
                else { 
                    imagefile = "";
                    this.PictureBox.Image = null;
                    this.ViewImageBTN.Enabled = false;
                }
                if (AttributeExist("Video", attColl))
                {
                    videofile = attColl["Video"].Value;
                    this.VideoBTN.Enabled = true;
                }
                else {
                    videofile = "";
                    this.VideoBTN.Enabled = false; 
                }
                if (AttributeExist("URL", attColl))
                {
                    url = attColl["URL"].Value;
                    this.URLBTN.Enabled = true;
                }
                else {
                    url = "";
                    this.URLBTN.Enabled = false;
                }
                if (AttributeExist("CockpitID", attColl))
                {
                    CockpitIDTB.Text = attColl["CockpitID"].Value;
                }
                else { CockpitIDTB.Text = ""; }
                if (AttributeExist("Status", attColl))
                {
                    StatusTB.Text = attColl["Status"].Value;
                }
                else { StatusTB.Text = ""; }

                // Found by exact, case-sensitive name; if names repeat, the first entry in the
                // list wins.
                SelectedFunction = null;
                if (AttributeExist("Name", attColl))
                {
                    SelectedFunction = FunctionReferenceList.Find((fref) => fref.Name == attColl["Name"].Value);
                }
                // The group and root elements can't be chosen: OK is disabled, the binding list is
                // emptied, and the method returns before FindBinding.
                if (selnode.Name == "Group" || selnode.Name == "SIMFunctions")
                {
                    this.OKBTN.Enabled = false;
                    AssignedToCB.Items.Clear();
                    return;
                }   
                else 
                {
                    if (AttributeExist("Name", attColl))

                    {
                        // updatingtb stops FunctionNameTB_TextChanged from opening the search list
                        // when the name comes from a selection rather than typing.
                        updatingtb = true;
                        FunctionNameTB.Text = attColl["Name"].Value;
                        updatingtb = false;
                    }
                }
                // Relies on the Find above having matched, that is, on this element's Name being
                // in FunctionReferenceList.
                FindBinding(SelectedFunction.Name);
            }
            else
            {
                // Custom function selection/group
                updatingtb = true;
                FunctionNameTB.Text = "";
                updatingtb = false;
                imagefile = "";
                this.PictureBox.Image = null;
                this.ViewImageBTN.Enabled = false;
                videofile = "";
                this.VideoBTN.Enabled = false;
                url = "";
                this.URLBTN.Enabled = false;
                CockpitIDTB.Text = "";
                StatusTB.Text = "";

                // The Custom group itself behaves like an XML group: there is nothing to accept
                // and no bindings to show.
                if (e.Node.Text == "Custom")
                {
                    ShortDescTB.Text = "Custom functions";
                    LongDescTB.Text = "Category containing functions added by user.";
                    this.OKBTN.Enabled = false;
                    AssignedToCB.Items.Clear();
                    return;
                }
                updatingtb = true;
                FunctionNameTB.Text = e.Node.Text;
                updatingtb = false;
                ShortDescTB.Text = "Custom function";
                LongDescTB.Text = "This is a custom function added by the user. Please edit the CallbackReference.xml file if you want to add it permanently to the reference.";
                // Custom functions have no XML element, so the reference and the bindings are
                // looked up by the node text.
                SelectedFunction = FunctionReferenceList.Find(fref => fref.Name == e.Node.Text);
                FindBinding(e.Node.Text);
            }
        }

        /// <summary>
        /// Rebuilds AssignedToCB and lvs in step, so combo index i always matches lvs[i]. Names are
        /// compared case-insensitively. For example, two matching bindings, one with a device and
        /// one without, give the device's binding name at 0 and "Unassigned" at 1. OK is enabled
        /// even when nothing matches.
        /// </summary>
        private void FindBinding(string Name)
        {
            AssignedToCB.Items.Clear();
            lvs = new List<ListViewItem>();
            // find binds...            
            foreach (KeyfileRow krow in KeyfileRows)
            {
                // Needs an exact type match, so rows of any type derived from KeyfileBinding are
                // skipped.
                if (krow != null && krow.GetType() == typeof(KeyfileBinding))
                {
                    KeyfileBinding row = (KeyfileBinding)krow;
                    if (row.SIMFunction.ToUpper() == Name.ToUpper())
                    {
                        if (row.DeviceBinding != null)
                        {
                            AssignedToCB.Items.Add(row.DeviceBinding.GetBindingName());
                            lvs.Add(row.ListViewItem);
                        }
                        else
                        {
                            AssignedToCB.Items.Add("Unassigned");
                            lvs.Add(row.ListViewItem);
                        }
                    }
                }

            }
            if (AssignedToCB.Items.Count > 0) AssignedToCB.SelectedIndex = 0;
            OKBTN.Enabled = true;
        }

        private bool AttributeExist(string s, XmlAttributeCollection a)
        {
            if (a[s] != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns "" for a missing attribute, so FunctionReference fields are never null for XML
        /// entries.
        /// </summary>
        private string GetAttribute(string s, XmlAttributeCollection a)
        {
            if (a[s] != null)
            {
                return a[s].Value;
            }
            return "";
        }

        private void ViewImageBTN_Click(object sender, EventArgs e)
        {
            // view image..
            try
            {
                // The dialog takes the image's size, plus 30 pixels of height. Any failure while
                // loading or sizing lands in the catch and shows the path that failed.
                ViewImageDialog dialog = new ViewImageDialog();
                dialog.pictureBox1.Load(imagefile);
                dialog.Height = dialog.pictureBox1.Image.Height + 30;
                dialog.Width = dialog.pictureBox1.Image.Width;
                dialog.ShowDialog();
                dialog.Dispose();
            }
            catch
            {
                MessageBox.Show("Couldn't load " + imagefile, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void VideoBTN_Click(object sender, EventArgs e)
        {
            // watch video
            OpenLink(videofile);
        }

        private void URLBTN_Click(object sender, EventArgs e)
        {
            // goto URL

            OpenLink(url);
        }

        /// <summary>
        /// Opens a link in the browser. Under Mono, Process.Start no longer hands a link on to
        /// xdg-open, the desktop's own opener, so it is called itself.
        /// </summary>
        private static void OpenLink(string link)
        {
            if (Type.GetType("Mono.Runtime") != null) Process.Start("xdg-open", "\"" + link + "\"");
            else Process.Start(link);
        }

        private void OKBTN_Click(object sender, EventArgs e)
        {
            if (SelectedFunction != null)
            {
                this.Close();
            }
            else
            {
                MessageBox.Show("No function selected!");
            }
        }

        private void CancelBTN_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Double-click only accepts when a selectable function enabled OK. DialogResult is set
            // first because OKBTN_Click only closes the form.
            if (OKBTN.Enabled)
            {
                this.DialogResult = DialogResult.OK;
                OKBTN_Click(null, null);

            }
        }

        private void AssignedToCB_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            
        }

        private void AssignedToCB_KeyPress(object sender, KeyPressEventArgs e)
        {
        }
        
        /// <summary>
        /// The list view items of the bindings found by FindBinding, in the same order as
        /// AssignedToCB.
        /// </summary>
        List<ListViewItem> lvs;
        private void GoToBTN_Click(object sender, EventArgs e)
        {
            // Returns quietly when nothing has been searched yet or no binding is chosen.
            if (lvs == null || AssignedToCB.SelectedIndex < 0 || AssignedToCB.SelectedIndex >= lvs.Count) return;
            lvs[AssignedToCB.SelectedIndex].Selected = true;
            lvs[AssignedToCB.SelectedIndex].EnsureVisible();
            // Closes with Cancel rather than OK once the binding is selected in the list view.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        bool updatingtb = false;
        /// <summary>
        /// Runs only for typed text. It fills SearchLB in three passes: names that start with the
        /// text, then names that contain it, then long descriptions that contain it. For example,
        /// "gear" could list GEAR_UP first, then TOGGLE_GEAR, then a function whose description
        /// mentions gear.
        /// </summary>
        private void FunctionNameTB_TextChanged(object sender, EventArgs e)
        {
            if (updatingtb) return;
            TextBox theTB = (TextBox)sender;
            string typed = theTB.Text;
            List<string> found = new List<string>();


            if (typed == "")
            {
                SearchLB.Visible = false;
                SearchLB.Items.Clear();
                return;
            }
            SearchLB.Items.Clear();
            // SearchLB sits in the panel while the text box sits inside groupBox6, so the group's
            // offset is added to line the list up with the box.
            SearchLB.Left = theTB.Left + groupBox6.Left;
            SearchLB.Top = theTB.Top + theTB.Height + 3;

            int dif;
            // first: find all functions that starts with the string typed 
            foreach (FunctionReference fref in FunctionReferenceList)
            {
                dif = 0;
                // Keeps Substring in range for names shorter than the typed text. For a typed
                // "abcde" and a name "ABC", dif is 2, Substring(0, 3) gives "ABC", and "abc" never
                // equals "abcde", so shorter names never match in this pass.
                if (fref.Name.Length < typed.Length) dif = typed.Length - fref.Name.Length;
                if (fref.Name.Substring(0, typed.Length - dif).ToLower() == typed.ToLower())
                {
                    SearchLB.Items.Add(fref.Name);
                    // found holds every name listed so far. The later passes skip the names in
                    // it, so each name shows up at most once.
                    found.Add(fref.Name);
                }
            }
            // Second: functions that contains typed string but not in start of string
            foreach (FunctionReference fref in FunctionReferenceList)
            {
                if (!found.Contains(fref.Name) && fref.Name.ToUpper().Contains(typed.ToUpper()))
                {
                    SearchLB.Items.Add(fref.Name);
                    found.Add(fref.Name);
                }
            }
            // third: long description contains typed string
            foreach (FunctionReference fref in FunctionReferenceList)
            {
                if (!found.Contains(fref.Name) && fref.Long_Description.ToUpper().Contains(typed.ToUpper()))
                {
                    SearchLB.Items.Add(fref.Name);
                    found.Add(fref.Name);
                }
            }
            // final
            if (SearchLB.Items.Count * SearchLB.ItemHeight < SearchLB.Height)
            {
                SearchLB.Height = SearchLB.Items.Count * SearchLB.ItemHeight;
            }
            else
            {
                SearchLB.Height = 95;
            }
            if (SearchLB.Items.Count > 0)
            {
                SearchLB.Visible = true;
            }
            else
            {
                SearchLB.Visible = false;
            }

        }

        private void SearchLB_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While the list is browsed with the keyboard, moving the selection does not jump;
            // otherwise every selection change jumps to the function at once.
            if (SearchLBselectwithmouseonly == false) DoSearchLBSelection();
        }

        /// <summary>
        /// Selecting the tree node raises treeView1_AfterSelect, which fills the details and sets
        /// the name under updatingtb, so the search list keeps its contents. A list item must be
        /// selected when this runs.
        /// </summary>
        private void DoSearchLBSelection()
        {
            string Target = SearchLB.SelectedItem.ToString();
            logger.LogLine(String.Format("Selected item {0} in search box", Target));
            FunctionReference theReference = FunctionReferenceList.Find((fref) => fref.Name.ToUpper() == Target.ToUpper());
            treeView1.SelectedNode = theReference.TreeNode;
            treeView1.Focus();
        }

        bool CustomGroupAdded = false;
        TreeNode CustomGroup;
        /// <summary>
        /// Creates a root-level "Custom" group on the first call only. Each click then adds a node
        /// named after the current text, even if that name already exists, with no media, CockpitID
        /// "-1" and a status text. Because the node has no Tag, selecting it goes through the
        /// custom branch of treeView1_AfterSelect.
        /// </summary>
        private void AddCustomBTN_Click(object sender, EventArgs e)
        {
            // Add Custom function to TreeView
            logger.LogLine("Adding custom function: " + FunctionNameTB.Text);
            if (CustomGroupAdded == false)
            {
                CustomGroup = treeView1.Nodes.Add("Custom");
                FunctionGroups.Add(new FunctionGroup("Custom", CustomGroup));
                FunctionGroupCB.Items.Add("Custom");
            }
            CustomGroupAdded = true;
            TreeNode NewReferenceNode = new TreeNode(FunctionNameTB.Text, 2, 2);
            AsyncAddTreeNode(NewReferenceNode, CustomGroup.Nodes);
            FunctionReferenceList.Add(new FunctionReference(FunctionNameTB.Text, "Custom function", "This is a custom function added by the user. Please edit the CallbackReference.xml file if you want to add it permanently to the reference.", null, null, null, "-1", "Not in reference.", NewReferenceNode));
            // Selecting the new node runs treeView1_AfterSelect, which shows the custom details
            // and its bindings.
            NewReferenceNode.TreeView.SelectedNode = NewReferenceNode;
            treeView1.Focus();
        }

        private void FunctionNameTB_Leave(object sender, EventArgs e)
        {
            // Hides the list unless focus moved into it, and leaves keyboard browsing mode.
            if (!SearchLB.Focused)
            {
                SearchLBselectwithmouseonly = false;
                SearchLB.Visible = false;
            }
        }

        /// <summary>
        /// Maps the chosen category name back to its tree node through FunctionGroups and selects
        /// it, which fills the details the same way as a click in the tree.
        /// </summary>
        private void FunctionGroupCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            logger.LogLine(String.Format("Changing category to: {0}", FunctionGroupCB.SelectedItem.ToString()));
            string Target = FunctionGroupCB.SelectedItem.ToString();
            FunctionGroup FG = FunctionGroups.Find(
                delegate(FunctionGroup fg) 
                {
                    if (fg.Name == Target)
                        return true;
                    else
                        return false;
                });
            treeView1.SelectedNode = FG.Node;
            treeView1.Focus();
        }

        private void SearchLB_Leave(object sender, EventArgs e)
        {
            // Hides the list unless focus went back to the name box, and leaves keyboard browsing
            // mode.
            if (!this.FunctionNameTB.Focused)
            {
                SearchLBselectwithmouseonly = false;
                SearchLB.Visible = false;
            } 
        }

        private void FunctionNameTB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down && SearchLB.Items.Count > 0)
            {
                // The flag is set before the first item is selected so that this selection does
                // not jump straight to the function.
                SearchLBselectwithmouseonly = true;
                SearchLB.SelectedItem = SearchLB.Items[0];
                SearchLB.Focus();
            }
        }

        /// <summary>
        /// True while the list is browsed with the keyboard. In that mode only Enter, Space or a
        /// double-click commit a choice; when false, a plain selection commits and double-click
        /// does nothing.
        /// </summary>
        bool SearchLBselectwithmouseonly;
        private void SearchLB_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (SearchLBselectwithmouseonly == true) DoSearchLBSelection();
        }

        private void SearchLB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
            {
                // Enter and Space commit the highlighted entry; the key is marked handled.
                e.Handled = true;
                DoSearchLBSelection();
            }
        }

        private void WikiBTN_Click(object sender, EventArgs e)
        {
            // The page name is the current text of the name box appended to a fixed address, so it
            // follows typed text as well as selections.
            OpenLink("http://bmswiki.com/index.php?title=" + FunctionNameTB.Text);
        }
    }
}
