/*
 * Two tool windows let the user pick a performer. frmToolBox hosts a tabbed ToolBox control filled
 * with three tab kinds. It forwards performer lookups to the control of its first tab, which it
 * casts to FRMToolbox0. FRMToolbox0 pairs a category tree with a list of control types. Picking a
 * tree node reloads the list, filtered by the node's text, and picking a list item sets
 * clsAppGlobals.CurrentObject and raises the shared select-change handlers. Both forms pass the
 * key "SToolbox" to clsAppGlobals.OnSetFormBounds when they are built and "EToolbox" when they
 * close; FRMToolbox0 can also run as a modal picker through SetDialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EPControl;
using EPToolBox;

namespace EP
{
    /// <summary>
    /// Plain holder of an id, a task-or-action flag and a name, starting at 0, true and an empty
    /// string.
    /// </summary>
    public class TaskActSelect
    {
        public int ActID=0;
        public bool IsTask=true;
        public string Name="";
        public TaskActSelect()
        {
        }
    }

    /// <summary>
    /// Tabbed toolbox window; its first tab must stay the performer tab for SelectPerformer to
    /// work.
    /// </summary>
    public class frmToolBox : System.Windows.Forms.Form
    {
        private EPToolBox.ToolBox toolBox1;

        private System.ComponentModel.Container components = null;
        public frmToolBox()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Tab order matters: SelectPerformer reads tab 0 and casts it to ToolBoxPerformerCab,
            // so the performer tab has to be added first.
            toolBox1.AddTab(new ToolBoxPerformerCab());
            toolBox1.AddTab(new ToolboxTabOCX());
            toolBox1.AddTab(new ToolBoxGac());

            // Items load only after all three tabs exist, so each tab gets its items.
            this.toolBox1.LoadItems();
            if (clsAppGlobals.OnSetFormBounds != null)
            {
                // The key is passed by reference to the bounds callback; Closing sends the paired
                // key "EToolbox" through the same callback.
                object o = "SToolbox";
                clsAppGlobals.OnSetFormBounds(this as Form, ref o);
            }
        }
        /// <summary>
        /// Asks each tab in tab order and returns the first non-null file list, so an earlier tab
        /// wins when several answer; returns null when no tab knows the type or there are no tabs.
        /// </summary>
        public string [] GetFiles(Type t)
        {
            for (int i=0;i<this.toolBox1.TabCount; i++)
            {
                string [] s = this.toolBox1[i].GetDistributionFiles(t);
                if (s != null)
                    return s;
            }
            return null;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.toolBox1 = new EPToolBox.ToolBox();
            this.SuspendLayout();
            // 
            // toolBox1
            // 
            this.toolBox1.AllowDrop = true;
            this.toolBox1.AllowSwappingByDragDrop = true;
            this.toolBox1.InitialScrollDelay = 500;
            this.toolBox1.ItemBackgroundColor = System.Drawing.Color.Empty;
            this.toolBox1.ItemBorderColor = System.Drawing.Color.Empty;
            this.toolBox1.ItemHeight = 20;
            this.toolBox1.ItemHoverColor = System.Drawing.SystemColors.Control;
            this.toolBox1.ItemHoverTextColor = System.Drawing.SystemColors.ControlText;
            this.toolBox1.ItemNormalColor = System.Drawing.SystemColors.Control;
            this.toolBox1.ItemNormalTextColor = System.Drawing.SystemColors.ControlText;
            this.toolBox1.ItemSelectedColor = System.Drawing.Color.White;
            this.toolBox1.ItemSelectedTextColor = System.Drawing.SystemColors.ControlText;
            this.toolBox1.ItemSpacing = 2;
            this.toolBox1.LargeItemSize = new System.Drawing.Size(64, 64);
            this.toolBox1.LayoutDelay = 10;
            this.toolBox1.Location = new System.Drawing.Point(0, 0);
            this.toolBox1.Name = "toolBox1";
            this.toolBox1.ScrollDelay = 60;
            this.toolBox1.SelectAllTextWhileRenaming = true;
            this.toolBox1.SelectedTabIndex = -1;
            this.toolBox1.ShowOnlyOneItemPerRow = false;
            this.toolBox1.Size = new System.Drawing.Size(288, 264);
            this.toolBox1.SmallItemSize = new System.Drawing.Size(32, 32);
            this.toolBox1.TabHeight = 18;
            this.toolBox1.TabHoverTextColor = System.Drawing.SystemColors.ControlText;
            this.toolBox1.TabIndex = 0;
            this.toolBox1.TabNormalTextColor = System.Drawing.SystemColors.ControlText;
            this.toolBox1.TabSelectedTextColor = System.Drawing.SystemColors.ControlText;
            this.toolBox1.TabSpacing = 1;
            this.toolBox1.UseItemColorInRename = false;
            // 
            // frmToolBox
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.toolBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "frmToolBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Performers";
            this.Resize += new System.EventHandler(this.frmToolBox_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmToolBox_Closing);
            this.ResumeLayout(false);
        }
        #endregion
        private void frmToolBox_Resize(object sender, System.EventArgs e)
        {
            // The toolbox sits at 0,0, so matching the client size keeps it filling the whole
            // window.
            this.toolBox1.Size = this.ClientSize;
        }
        /// <summary>
        /// Switches to tab 0 and delegates the search; the tab's Control must be an FRMToolbox0,
        /// otherwise the cast throws.
        /// </summary>
        public bool SelectPerformer(string sName)
        {
            ToolBoxPerformerCab t = this.toolBox1[0] as ToolBoxPerformerCab;
            this.toolBox1.SelectedTabIndex = 0;
            return ((FRMToolbox0)t.Control).SelectPerformer(sName);
        }

        private void frmToolBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (clsAppGlobals.OnSetFormBounds != null)
            {
                // Second half of the bounds pair started in the constructor with "SToolbox".
                object o = "EToolbox";
                clsAppGlobals.OnSetFormBounds(this as Form, ref o);
            }

        }
    }

	public class FRMToolbox0 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shares the private delegate selectChangeHandlers with setOwner, so both kinds of subscriber receive the
		/// same notifications.
		/// </summary>
		public event ToolSelectChangeEvent OnSelectChange
        {
            add
            {
                this.selectChangeHandlers += value;
            }
            remove
            {
                this.selectChangeHandlers -= value;
            }
        }
        private System.Windows.Forms.TreeView treeView1;
        /// <summary>
        /// The single handler installed through setOwner, kept so it can be removed when a new
        /// owner replaces it.
        /// </summary>
        private ToolSelectChangeEvent curHandler = null;
		private System.Windows.Forms.PictureBox picSep;
        public clsControlType objRet = null;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        /// <summary>
        /// Set only by SetDialog; makes the resize logic reserve a row at the bottom for the OK and
        /// Cancel buttons.
        /// </summary>
        protected bool bDialog = false;
        /// <summary>
        /// Mouse X inside the separator when a drag starts; MouseMove measures the drag from it.
        /// </summary>
        private int x0 = 0;
        private EPControl.clsToolList lstToolbox;
        /// <summary>
        /// Backing delegate shared by OnSelectChange subscribers and the setOwner handler.
        /// </summary>
        private ToolSelectChangeEvent selectChangeHandlers = null;

        private System.ComponentModel.Container components = null;
        public FRMToolbox0()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.ShowInTaskbar = false;// set false for version 3.1
            this.Closing+=new System.ComponentModel.CancelEventHandler(this.FormClosing);
            //
            if (clsAppGlobals.OnSetFormBounds != null)
            {
                object o = "SToolbox";
                clsAppGlobals.OnSetFormBounds(this as Form, ref o);
            }
            // Lays the controls out once before the list and tree are filled.
            this.FRMToolbox_Resize(null, null);
            this.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms,(ushort)EP.FORMS.TOOLBOX);
            // An empty filter loads every type; AfterSelect uses the same empty filter when the
            // root node is chosen.
            this.lstToolbox.LoadTypes("");
            System.Windows.Forms.TreeNode n = this.treeView1.Nodes.Add(clsAppGlobals.objUIText.GetText(ep.objMenus,(ushort)EP.MENUS.PERFORMERS));
            // Item 0 is skipped both here and in SelectPerformer.
            int k=1;
            for (;k<this.lstToolbox.Items.Count;k++)
            {
                clsControlType cl = this.lstToolbox.Items[k]  as clsControlType;
                bool bAdd = false;
                // Linear search so each StaticCategory gets one child node; matching is exact and
                // case-sensitive, so the categories A, B, A give two nodes, A and B.
                for (int j=0;j<n.Nodes.Count;j++)
                {
                    if (cl.obj.StaticCategory == n.Nodes[j].Text)
                    {
                        bAdd = true;
                        break;
                    }
                }
                if (!bAdd)
                    n.Nodes.Add(cl.obj.StaticCategory);
            }
            n.ExpandAll();
            // Changing Width raises Resize, so the layout runs again after the tree has been
            // filled.
            this.Width = this.Width + 1;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstToolbox = new EPControl.clsToolList();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.picSep = new System.Windows.Forms.PictureBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstToolbox
            // 
            this.lstToolbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(212)), ((System.Byte)(208)), ((System.Byte)(200)));
            this.lstToolbox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstToolbox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lstToolbox.IntegralHeight = false;
            this.lstToolbox.ItemHeight = 18;
            this.lstToolbox.Location = new System.Drawing.Point(144, 0);
            this.lstToolbox.Name = "lstToolbox";
            this.lstToolbox.Size = new System.Drawing.Size(200, 216);
            this.lstToolbox.TabIndex = 0;
            this.lstToolbox.SelectedIndexChanged += new System.EventHandler(this.toolboxSelectedIndexChanged);
            // 
            // treeView1
            // 
            this.treeView1.FullRowSelect = true;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageIndex = -1;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = -1;
            this.treeView1.Size = new System.Drawing.Size(112, 240);
            this.treeView1.TabIndex = 1;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // picSep
            // 
            this.picSep.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.picSep.Cursor = System.Windows.Forms.Cursors.VSplit;
            this.picSep.Location = new System.Drawing.Point(112, 0);
            this.picSep.Name = "picSep";
            this.picSep.Size = new System.Drawing.Size(3, 248);
            this.picSep.TabIndex = 2;
            this.picSep.TabStop = false;
            this.picSep.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picSep_MouseUp);
            this.picSep.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picSep_MouseMove);
            this.picSep.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picSep_MouseDown);
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(8, 248);
            this.btOK.Name = "btOK";
            this.btOK.TabIndex = 3;
            this.btOK.Text = "OK";
            this.btOK.Visible = false;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(88, 248);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 4;
            this.btCancel.Text = "Cancel";
            this.btCancel.Visible = false;
            // 
            // FRMToolbox0
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(352, 276);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.picSep);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.lstToolbox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FRMToolbox0";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Performers";
            this.TopMost = true;
            this.Resize += new System.EventHandler(this.FRMToolbox_Resize);
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// In dialog mode n is the top of the button row. For example, a client height of 276 with
        /// a default button height of 23 gives n = 250, and the tree, list and separator become 247
        /// high; if n is 10 or less, the heights are left alone.
        /// </summary>
        private void FRMToolbox_Resize(object sender, System.EventArgs e)
        {
            if (this.bDialog)
            {
                int n = this.ClientSize.Height - this.btCancel.Height - 3;
                if (n > 10)
                {
                    this.btOK.Top = n;
                    this.btCancel.Top = n;
                    this.picSep.Height = n - 3;
                    this.lstToolbox.Height = n - 3;
                    this.treeView1.Height = n - 3;
                }
            }
            else
            {
                this.picSep.Height = this.ClientSize.Height;
                this.lstToolbox.Height = this.ClientSize.Height;
                this.treeView1.Height = this.ClientSize.Height;
            }
            // The tree always ends at the separator, but the list only moves when the separator is
            // more than 30 pixels from the right edge.
            this.treeView1.Width = this.picSep.Left;
            if (this.picSep.Left < this.ClientSize.Width - 30)
            {
                this.lstToolbox.Left = this.picSep.Left + this.picSep.Width;
                this.lstToolbox.Width = this.ClientSize.Width - this.lstToolbox.Left ;
            }
        }
        /// <summary>
        /// Replaces the previous owner's handler instead of stacking them, so there is at most one
        /// setOwner handler; OnSelectChange subscribers stay untouched.
        /// </summary>
        public void setOwner(ToolSelectChangeEvent eh)
        {
            if (this.curHandler != null)
            {
                this.selectChangeHandlers -= this.curHandler; // 3.0
                this.curHandler = null;
            }
            this.curHandler = eh;
            this.selectChangeHandlers += this.curHandler;// 3.0
        }
        private void toolboxSelectedIndexChanged(object sender, System.EventArgs e)
        {
            clsControlType cl = null;
            // SelectedIndex is -1 when nothing is selected; then no event is raised and
            // CurrentObject keeps its old value.
            if ( this.lstToolbox.SelectedIndex >=0)
            {
                cl = (clsControlType) this.lstToolbox.Items[this.lstToolbox.SelectedIndex];
                clsAppGlobals.CurrentObject = cl.obj;// set this here so showEditor method can call stripTabWindow method in frmMain to set lastTabWindow for drag & drop
                if (this.selectChangeHandlers != null) // 3.0
                {
                    this.selectChangeHandlers(sender, new ToolSelectChangeEventArgs(cl));
                }
            }
        }

        /// <summary>
        /// Raising the event with null args tells every subscriber that no tool is selected any
        /// more; FormClosing calls it after saving bounds.
        /// </summary>
        public void notifyClose()
        {
            if (this.selectChangeHandlers != null) // 3.0
            {
                this.selectChangeHandlers(this, new ToolSelectChangeEventArgs(null));
            }
        }

        private void FormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (clsAppGlobals.OnSetFormBounds != null)
            {
                object o = "EToolbox";
                clsAppGlobals.OnSetFormBounds(this as Form, ref o);
            }

            notifyClose();
        }

        private void picSep_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                x0=e.X;
                // Capturing the mouse keeps MouseMove events coming while the pointer leaves the
                // thin separator.
                this.picSep.Capture = true;
            }
        }

        private void picSep_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.picSep.Capture)
            {
                // The new left edge is the old one plus the drag distance. For example, left 112,
                // x0 1 and e.X 21 give 132; the move is applied only if the result lies between 10
                // and the client width minus 30.
                int l = this.picSep.Left +  e.X - x0;
                if (l > 10 && l < this.ClientSize.Width - 30)
                {
                    this.picSep.Left = l;
                    FRMToolbox_Resize(null, null);
                }
            }
        }

        private void picSep_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.picSep.Capture = false;
        }

        private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (this.treeView1.SelectedNode != null)
            {
                // The root node shows every type, and a child node filters the list by its
                // category text.
                if (this.treeView1.SelectedNode.Parent == null)
                {
                    this.lstToolbox.LoadTypes("");
                }
                else
                {
                    this.lstToolbox.LoadTypes(this.treeView1.SelectedNode.Text);
                }
            }
        }

        private void lstToolbox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }

        protected override void OnActivated(System.EventArgs e)
        {
            base.OnActivated(e);
        }

        private void btOK_Click(object sender, System.EventArgs e)
        {
            int i = this.lstToolbox.SelectedIndex;
            if (i >= 0) 
            {
                // objRet is set and the form closes only when an item is selected; with no
                // selection, OK does nothing. Cancel closes the form through its DialogResult.
                this.objRet = this.lstToolbox.Items[i] as clsControlType;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
        /// <summary>
        /// Call before showing the form modally: it shows the buttons, reserves room for them, and
        /// turns off dropping onto the list.
        /// </summary>
        public void SetDialog()
        {
            this.bDialog = true;
            this.btOK.Visible = true;
            this.btCancel.Visible = true;
            this.lstToolbox.bCanDrop = false;
            this.FRMToolbox_Resize(null,null);
        }
        /// <summary>
        /// Case-insensitive match on StaticTypeName. Selecting the root node first reloads all
        /// types through AfterSelect, so the search covers the whole list. A match sets
        /// SelectedIndex, which raises the select-change handlers. sName must not be null; the
        /// method returns false when nothing matches.
        /// </summary>
        public bool SelectPerformer(string sName)
        {
            int i=1;
            bool Ret = false;
            string s = sName.ToUpper();
            this.treeView1.SelectedNode = this.treeView1.Nodes[0]; // performers
            for (;i<this.lstToolbox.Items.Count;i++)
            {
                clsControlType cl = this.lstToolbox.Items[i]  as clsControlType;
                if (cl != null)
                {
                    if (cl.obj.StaticTypeName.ToUpper() == s)
                    {
                        this.lstToolbox.SelectedIndex = i;
                        Ret = true;
                        break;
                    }
                }
            }
            return Ret;
        }
    }
}
