/*
 * Edits one action in a wizard step: the user picks a performer (the application, a page or a
 * control) from a lazily loaded tree, picks one of its methods from a list, and gives the action a
 * name and description. Start clones the given action, fills the tree, selects the node matching
 * the action's page and performer IDs, then shows the form through clsAppGlobals.ShowModule and
 * returns whether the action was saved. Selecting a node fills objMethods and lstMethod in
 * parallel, so a list index doubles as the method ID. The Next handler validates, may hand off to
 * a parameter form, and saves to the project, or to the library item when objLib is set.
 * Exceptions caught there are stored in excp and rethrown by Start once the form has closed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using EPControl;

namespace EP
{
	/// <summary>
	/// Wizard step that selects the performer and method of an action.
	/// </summary>
	public class frmActPerformer : System.Windows.Forms.Form, EPControl.IUIText, IImageListMan
	{
		/// <summary>
		/// Returned by SubsetID and added in TextID, so each tagged text gets an ID in this range:
		/// TextID(3) = 0 + 3 + 1030 = 1033.
		/// </summary>
		private const ushort nSubsetID = 1030; // Subset ID of UIMessages for this form
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Result returned by Start; set true only after a successful save in btOK_Click, false on
		/// cancel or a caught exception.
		/// </summary>
		private bool bRet = false;
		/// <summary>
		/// Working copy that the form edits; it is replaced by the parameter form's action when the
		/// method has parameters.
		/// </summary>
		public EPControl.clsAction objAct = null;
        /// <summary>
        /// The action passed to Start; it is not edited and is only read to carry existing
        /// parameter values over when performer and method are unchanged.
        /// </summary>
        private EPControl.clsAction objActExist = null;
		/// <summary>
		/// Rebuilt on each tree selection; element i matches lstMethod item i, which is why
		/// SelectedIndex is stored as nMethodID.
		/// </summary>
		private EPControl.clsMethod[] objMethods = null;
		private System.Windows.Forms.ListBox lstMethod;
		private System.Windows.Forms.Button btHelp;
        private Label label4;
        private TextBox txtName;
        private System.Windows.Forms.ImageList imageListTreeview;
        TextBox txtDesc;
        Label label5;
        /// <summary>
        /// Exception captured in btOK_Click and rethrown by Start after the form closes, when bRet
        /// is false.
        /// </summary>
        private Exception excp = null;
        /// <summary>
        /// Default UI texts indexed by control Tag, with index 0 holding the form caption; sized in
        /// the constructor.
        /// </summary>
        private string[] txtUI = null;

        /// <summary>
        /// Not used here except to be passed on to frmActData.
        /// </summary>
        private EPSTDEventArgs er = null;

        static frmActPerformer()
        {
        }

        public frmActPerformer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Lets GetImageIndex resolve performer icons against the tree's own image list.
            imgMan.ImgList = imageListTreeview;

            // Defaults for objMsg: index 0 is the message box caption, and 1 to 5 are the
            // validation messages shown by btOK_Click.
            objMsg.SetDefault((ushort)0,
                    "Action builder");
            objMsg.SetDefault((ushort)1,
                    "Please give a name to this action");
            objMsg.SetDefault((ushort)2,
                    "Please select a method for the action");
            objMsg.SetDefault((ushort)3,
                    "The name is already in use. Please choose a different name and try again");
            objMsg.SetDefault((ushort)4,
                    "Please select action performer");
			objMsg.SetDefault((ushort)5,
                    "Please select action method");

			// Get UI text from all controls with tags
			int i;
			// First pass finds the highest numeric Tag; a Tag that fails Convert.ToUInt16 is
			// skipped by the empty catch. With tags 1 to 5, n ends at 5.
			int n = 0;
			for (i = 0; i < Controls.Count; i++)
			{
				try 
				{
					if ((Controls[i].Tag) != null)
					{
						UInt16 index = Convert.ToUInt16(Controls[i].Tag);
						if (index > n)
						{
							n = index;
						}
					}
				}
				catch {};
			}
			// One more than the highest tag, so that tag is a valid index: tags 1 to 5 give an
			// array of 6.
			n = n + 1;
			txtUI = new String[n];
			txtUI[0] = this.Text;
			// Second pass stores each tagged control's design-time text at its tag index. Only
			// direct children of the form are scanned.
			for (i = 0; i < Controls.Count; i++)
			{
				try 
				{
					if ((Controls[i].Tag) != null)
					{
						UInt16 index = Convert.ToUInt16(Controls[i].Tag);
						txtUI[index] = Controls[i].Text;
					}
				}
				catch {};
			}

			// Set UI text
			SetUIText(null, null);
			// SetUIText checks IsDisposed, so a language change raised after this form is disposed
			// does nothing.
			frmMain.objUIText.OnUILanguageChange += new System.EventHandler(SetUIText);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmActPerformer));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.txtName = new System.Windows.Forms.TextBox();
			this.btHelp = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.lstMethod = new System.Windows.Forms.ListBox();
			this.imageListTreeview = new System.Windows.Forms.ImageList(this.components);
            this.txtDesc = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(8, 128);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(56, 136);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 16);
			this.label1.TabIndex = 1;
			this.label1.Tag = "3";
			this.label1.Text = "Action performer";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(0, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(592, 24);
			this.label2.TabIndex = 2;
			this.label2.Tag = "1";
			this.label2.Text = "Action builder - Choose performer and method";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(432, 376);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(72, 24);
			this.btOK.TabIndex = 7;
			this.btOK.Text = "Next";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(440, 128);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(32, 32);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 3;
			this.pictureBox2.TabStop = false;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(496, 144);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 16);
			this.label3.TabIndex = 4;
			this.label3.Tag = "4";
			this.label3.Text = "Action method";
			// 
			// treeView1
			// 
			this.treeView1.HideSelection = false;
			this.treeView1.ImageList = this.imageListTreeview;
			this.treeView1.Location = new System.Drawing.Point(8, 168);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(432, 200);
			this.treeView1.TabIndex = 5;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(192, 56);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(280, 20);
			this.txtName.TabIndex = 9;
			this.txtName.Text = "";
			this.txtName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtName_KeyPress);
			// 
			// btHelp
			// 
			this.btHelp.Location = new System.Drawing.Point(344, 376);
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(72, 24);
			this.btHelp.TabIndex = 7;
			this.btHelp.Text = "Help";
			this.btHelp.Visible = false;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(104, 56);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 16);
			this.label4.TabIndex = 8;
			this.label4.Tag = "2";
			this.label4.Text = "Action name:";
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(520, 376);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(72, 24);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// lstMethod
			// 
			this.lstMethod.IntegralHeight = false;
			this.lstMethod.Location = new System.Drawing.Point(440, 168);
			this.lstMethod.Name = "lstMethod";
			this.lstMethod.Size = new System.Drawing.Size(152, 200);
			this.lstMethod.TabIndex = 6;
			this.lstMethod.SelectedIndexChanged += new System.EventHandler(this.lstMethod_SelectedIndexChanged);
			// 
			// imageListTreeview
			// 
			this.imageListTreeview.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListTreeview.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeview.ImageStream")));
			this.imageListTreeview.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // txtDesc
            // 
            this.txtDesc.Location = new System.Drawing.Point(192, 80);
            this.txtDesc.Multiline = true;
            this.txtDesc.Name = "txtDesc";
            this.txtDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDesc.Size = new System.Drawing.Size(280, 40);
            this.txtDesc.TabIndex = 69;
            this.txtDesc.Text = "";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(104, 80);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 16);
            this.label5.TabIndex = 68;
            this.label5.Tag = "5";
            this.label5.Text = "Description:";
            // 
            // frmActPerformer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(600, 422);
            this.Controls.Add(this.txtDesc);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.lstMethod);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmActPerformer";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Action performer and method";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmActPerformer_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			// Start returns false after the form closes.
			bRet  = false;
			this.Close();
		}

		/// <summary>
		/// Depth-first search below ndParent for the first CONTROL node whose ControlID equals
		/// ctrlID, or null. It calls the BeforeExpand handler directly, so any unloaded children of
		/// ndParent are loaded before they are scanned.
		/// </summary>
		private TreeNode findPerformer(TreeNode ndParent, int ctrlID)
		{
			TreeNode ndRet = null;
			TreeViewCancelEventArgs e = new TreeViewCancelEventArgs(ndParent, 
									 false, TreeViewAction.Collapse);
			treeView1_BeforeExpand(treeView1, e);

			for (int i = 0; i < ndParent.Nodes.Count; i++)
			{
				clsObjNodeType objOt = (clsObjNodeType) ndParent.Nodes[i].Tag;
                // Every visited node's tag is switched to create children if needed before it is
                // read.
                objOt.creationType = enumChildCreation.createIfNeeded;
                if (objOt.type == enumObjNodeTypes.CONTROL)
				{
					clsControlHeader objCh = (clsControlHeader) objOt.data;
					if (objCh.ControlID == ctrlID)
					{
						ndRet = ndParent.Nodes[i];
						break;
					}
				}
				// Recurses into each child, controls included, so nested controls are found; each
				// recursive call also loads that child's children.
				ndRet = findPerformer(ndParent.Nodes[i], ctrlID);
				if (ndRet != null)
				{
                    break;
				}
			}
			return ndRet;
		}
		/// <summary>
		/// Searches a project node for the page whose pageID equals objAct.nPageID, under page
		/// template list, then page template, then page. Once the page is found, bContinue is set
		/// false so callers stop scanning other project nodes. The result is the matching control
		/// node, or the page node itself when nPerformerID is 0.
		/// </summary>
		private TreeNode findPerformer(TreeNode ndParent, ref bool bContinue)
		{
			clsPageHeader objPH = null;
			TreeNode ndRet = null;
			TreeNode ndPage = null;

			for (int i = 0; i < ndParent.Nodes.Count; i++)
			{
				clsObjNodeType objOt = (clsObjNodeType) ndParent.Nodes[i].Tag;
                objOt.creationType = enumChildCreation.createIfNeeded;
                // Only the first page template list is searched; the break after the inner loop
                // leaves the outer loop whether or not a page was found.
                if (objOt.type == enumObjNodeTypes.PAGETEMPLATELIST)
				{
					for (int j = 0; j < ndParent.Nodes[i].Nodes.Count; j++)
					{
						objOt = (clsObjNodeType) ndParent.Nodes[i].Nodes[j].Tag;
                        objOt.creationType = enumChildCreation.createIfNeeded;
                        if (objOt.type == enumObjNodeTypes.PAGETEMPLATE)
						{
							for (int k = 0; k < ndParent.Nodes[i].Nodes[j].Nodes.Count; k++)
							{
								objOt = (clsObjNodeType) ndParent.Nodes[i].Nodes[j].Nodes[k].Tag;
                                objOt.creationType = enumChildCreation.createIfNeeded;
                                if (objOt.type == enumObjNodeTypes.PAGE)
								{
									objPH = (clsPageHeader) objOt.data;
									if (objPH.pageID == objAct.nPageID)
									{
										ndPage = ndParent.Nodes[i].Nodes[j].Nodes[k];
										break;
									}
								}
							}
						}
						// Stops at the first page template that holds the page.
						if (ndPage != null) 
						{
							break;
						}
					}
					break;
				}
			}
			if (ndPage != null)
			{	// Load the whole page tree
				// A non-null result means the page's children were still the unloaded placeholder,
				// so its controls are loaded once here.
				TreeNode n = clsObjNodeType.RemoveNodeToBeLoaded(ndPage.Nodes);
				if (n != null)
				{
					// Hook up all forms and controls
					objPH.imgMan = this;
					clsObjNodeType.loadControls(ndPage.Nodes, objPH, false, false, null);
				}
				// Set once the page is found, even if no control on it matches, so the search does
				// not continue into other projects.
				bContinue = false;
				// A performer ID above 0 names a control on the page; 0 means the page itself,
				// matching how btOK_Click stores a PAGE selection.
				if (objAct.nPerformerID > 0)
				{
					for (int i = 0; i < ndPage.Nodes.Count; i++)
					{
						clsObjNodeType objOt = (clsObjNodeType) ndPage.Nodes[i].Tag;
                        objOt.creationType = enumChildCreation.createIfNeeded;
                        if (objOt.type == enumObjNodeTypes.CONTROL)
						{
							clsControlHeader objCh = (clsControlHeader) objOt.data;
							if (objCh.ControlID == objAct.nPerformerID)
							{
								ndRet = ndPage.Nodes[i];
								break;
							}
						}
						ndRet = findPerformer(ndPage.Nodes[i], objAct.nPerformerID);
						if (ndRet != null)
						{
							break;
						}
					}
				}
				else
				{
					ndRet = ndPage;
				}
			}
			else
			{
				// No page at this level: recurse into nested project nodes, stopping at the first
				// one that finds the page.
				for (int i = 0; i < ndParent.Nodes.Count; i++)
				{
					clsObjNodeType objOt = (clsObjNodeType) ndParent.Nodes[i].Tag;
                    objOt.creationType = enumChildCreation.createIfNeeded;
                    if (objOt.type == enumObjNodeTypes.PRJ)
					{
						ndRet = findPerformer(ndParent.Nodes[i], ref bContinue);
						if (!bContinue)
						{
							break;
						}
					}
				}
			}

			return ndRet;
		}

		/// <summary>
		/// Once true, choosing a method no longer overwrites txtName with a generated name; set by
		/// NameSet or by any key press in txtName.
		/// </summary>
		private bool bNameSet = false;
		public void NameSet()
		{
			bNameSet = true;
		}

        /// <summary>
        /// Returns true only if the action was saved. A null action shows a message and returns
        /// false before anything is loaded.
        /// </summary>
        public bool Start(clsAction act, EPSTDEventArgs er0, Form owner)
        {
            if (act == null)
            {
                clsAppGlobals.MsgBox("This action has been deleted.");
                return false;
            }
            objActExist = act;
            // Edits go to the clone, so the caller's action stays untouched unless the save path
            // runs.
            objAct = (EPControl.clsAction)act.Clone();
            er = er0;
            this.Cursor = Cursors.WaitCursor;
            clsObjNodeType.LoadPerformers(treeView1, true, false, false, null);
            this.Cursor = Cursors.Default;
            txtName.Text = objAct.sName;
            // objLib selects the store here and in every later lookup: null means the main
            // project, otherwise the library item.
            if (objLib == null)
            {
                txtDesc.Text = frmMain.objMainForm.objPrj.GetActDesc(objAct.nID);
            }
            else
            {
                txtDesc.Text = objLib.GetActDesc(objAct.nID);
            }

            bool bFound = false;
            // Page ID 0 means an application-level action: either the application itself
            // (performer 0) or a control on the application.
            if (objAct.nPageID == 0)
            {
                TreeNode ndApp = null;
                for (int j = 0; j < treeView1.Nodes.Count; j++)
                {
                    clsObjNodeType objOte = (clsObjNodeType)treeView1.Nodes[j].Tag;
                    objOte.creationType = enumChildCreation.createIfNeeded;
                    if (objOte.type == enumObjNodeTypes.APP)
                    {
                        clsApp objy = objOte.data as clsApp;
                        if (objy != null)
                        {
                            ndApp = treeView1.Nodes[j];
                            break;
                        }
                    }
                }
                if (ndApp == null)
                {
                    // Thrown out of Start before the form is shown.
                    throw new Exception("Application object not found");
                }
                if (objAct.nPerformerID == 0)
                {	// Select Application
                    treeView1.SelectedNode = ndApp;
                    bFound = true;
                }
                else
                {
                    // Loads the application's controls if they are still unloaded, using the same
                    // pseudo page header as BeforeExpand and AfterSelect.
                    TreeNode n = clsObjNodeType.RemoveNodeToBeLoaded(ndApp.Nodes);
                    if (n != null)
                    {
                        clsPageHeader objXpage = new clsPageHeader();
                        objXpage.pageID = 0;
                        objXpage.pageName = "Application";
                        objXpage.imgMan = this;
                        clsObjNodeType.loadControls(ndApp.Nodes, objXpage, false, false, null);
                    }
                    for (int i = 0; i < ndApp.Nodes.Count; i++)
                    {
                        clsObjNodeType objOt = (clsObjNodeType)ndApp.Nodes[i].Tag;
                        objOt.creationType = enumChildCreation.createIfNeeded;
                        if (objOt.type == enumObjNodeTypes.CONTROL)
                        {
                            clsControlHeader objCh = objOt.data as clsControlHeader;
                            // The page ID check keeps only controls that belong to the
                            // application's pseudo page 0.
                            if (objCh != null &&
                                objCh.ControlID == objAct.nPerformerID &&
                                objCh.objPageHeader.pageID == 0)
                            {
                                treeView1.SelectedNode = ndApp.Nodes[i];
                                bFound = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < treeView1.Nodes.Count; i++)
                {
                    clsObjNodeType obj = (clsObjNodeType)treeView1.Nodes[i].Tag;
                    obj.creationType = enumChildCreation.createIfNeeded;
                    if (obj.type == enumObjNodeTypes.PRJ)
                    {
                        bool bContinue = true;
                        // Setting SelectedNode raises AfterSelect, which fills lstMethod and
                        // objMethods; a null result from findPerformer leaves no selection.
                        treeView1.SelectedNode = findPerformer(treeView1.Nodes[i], ref bContinue);
                        bFound = treeView1.SelectedNode != null;
                        break;
                    }
                }
            }


            if (bFound)
            {
                // The list was filled by AfterSelect when SelectedNode was set; an out-of-range
                // method ID leaves that selection as it is.
                if (objAct.nMethodID >= 0 && objAct.nMethodID < lstMethod.Items.Count)
                {	// Select existing method
                    lstMethod.SelectedIndex = objAct.nMethodID;
                }
            }

            clsAppGlobals.ShowModule(this, owner);

			// A cancel leaves excp null and just returns false; only a failure caught in
			// btOK_Click is rethrown.
			if (!bRet && excp != null)
			{
				throw excp;
			}
			return bRet;
		}

		/// <summary>
		/// Resets the method list, disables Next and resolves the performer behind the selected
		/// node; Next is enabled again only if a performer was found. Node types other than APP,
		/// CONTROL and PAGE leave it null.
		/// </summary>
		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			this.btOK.Enabled = false;
			this.lstMethod.Items.Clear();
			this.Cursor = Cursors.WaitCursor;

			// Get performer
			objPerformer = null;

			clsObjNodeType obj = e.Node.Tag as clsObjNodeType;
            obj.creationType = enumChildCreation.createIfNeeded;
            switch (obj.type)
			{
				case enumObjNodeTypes.APP:
					objPerformer = frmMain.objApp;
					// Loads the application's controls only when the node has no children at all.
					if (e.Node.Nodes.Count == 0)
					{
						clsPageHeader objXpage = new clsPageHeader();
						objXpage.pageID = 0;
						objXpage.pageName = "Application";
						objXpage.imgMan = this;
						clsObjNodeType.loadControls(e.Node.Nodes, objXpage, false, false, null);
					}
					break;
				case enumObjNodeTypes.CONTROL:
					clsControlHeader objCh = (clsControlHeader) obj.data;
					// Page ID 0 marks a control on the application, looked up on the application
					// or in the library item.
					if (objCh.objPageHeader.pageID == 0)
					{
						if (objLib == null)
						{
							objPerformer = frmMain.objApp.GetChildByID(objCh.ControlID);
						}
						else
						{
							objPerformer = objLib.findPerformer(0, objCh.ControlID, false, false);
						}
					}
					else
					{
                        clsPageHeader obje = objCh.objPageHeader;
						// The page object comes from the template's loaded page, then the page
						// being designed, then the project file; the last two are tried only
						// without a library item.
						EPForm objPage = obje.objTemplate.page;
						if (objPage == null && objLib == null)
						{
                            objPage = frmMain.objMainForm.objPageRing.FindPageTemplateInDesign(obje.objTemplate.pageTemplateID);
						}
						if (objPage == null && objLib == null)
						{
							objPage = frmMain.objMainForm.objPrj.readPageObj(obje.pageID);
						}

						if (objPage != null)
						{
							objPerformer = objPage.FindComponentByID(objCh.ControlID);
						}
					}
					break;
				case enumObjNodeTypes.PAGE:
					bool bRetrieve = true;
					// For application library items pages are not retrieved, so a PAGE node gets
					// no performer and Next stays disabled.
					if (objLib != null && objLib.ItemType == enumLibItemType.ApplicationLibraryItem)
					{
						bRetrieve = false;
					}
					if (bRetrieve)
					{
						clsPageHeader objPh = (clsPageHeader)obj.data;
						EPForm objPage = objPh.objTemplate.page;
						if (objPage == null && objLib == null)
						{
							objPage = frmMain.objMainForm.objPageRing.FindPageTemplateInDesign(objPh.objTemplate.pageTemplateID);
						}
						if (objPage == null && objLib == null)
						{
							objPage = frmMain.objMainForm.objPrj.readPageObj(objPh.pageID);
						}
						if (objPage != null)
						{
							objPerformer = objPage;
							if (e.Node.Nodes.Count == 0)
							{
								objPh.imgMan = this;
								clsObjNodeType.loadControls(e.Node.Nodes, objPh, false, false, null);
							}
						}
					}
					break;
				default:
					break;
			}

			// Load methods into method list
			if (objPerformer != null)
			{
				// A performer with no methods leaves the list empty but still enables Next;
				// btOK_Click then shows message 2.
				if (objPerformer.getMethodCount() > 0)
				{	// Load exposed methods
					// First get all the valid methods
					objMethods = new clsMethod[objPerformer.getMethodCount()];
					for (int i = 0; i < objMethods.Length; i++)
					{
						objMethods[i] = objPerformer.getMethod(i);
						lstMethod.Items.Add(objMethods[i].MethodName);
					}
					if (lstMethod.Items.Count > 0)
					{
						// Keeps the action's method if its index fits this performer, otherwise
						// picks the first: nMethodID 4 with 3 methods selects 0. Setting
						// SelectedIndex raises lstMethod_SelectedIndexChanged, which may generate
						// a name.
						if (objAct.nMethodID >= 0 && objAct.nMethodID < lstMethod.Items.Count)
						{
							lstMethod.SelectedIndex = objAct.nMethodID;
						}
						else
						{
							lstMethod.SelectedIndex = 0;
						}
					}
				}
				this.btOK.Enabled = true;
			}
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Checks, in order, a non-empty name, a selected method, a unique name and a usable
		/// performer node; each failure shows a message and leaves the form open.
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
            try
            {
                string sMethodDetail = "";
                string sParameters = "";
                clsObjNodeType nodetype;
                string sName = txtName.Text.Trim();

                // Action name should not be empty
                if (sName.Length == 0)
                {
                    clsAppGlobals.MsgBox(
                            this,
                            frmMain.objUIText.GetText(
                                    this.objMsg,
                                    (ushort)1),
                            frmMain.objUIText.GetText(
                                    this.objMsg,
                                    (ushort)0));
                    return;
                }

                // A method must be selected
                if (lstMethod.Items.Count == 0 ||
                    lstMethod.SelectedIndex < 0)
                {
                    clsAppGlobals.MsgBox(
                            this,
                            frmMain.objUIText.GetText(
                                    this.objMsg,
                                    (ushort)2),
                            frmMain.objUIText.GetText(
                                    this.objMsg,
                                    (ushort)0));
                    return;
                }

                // Set action
                objAct.sName = sName;

                // Check whether the name is is used
                bool bValue;
                // The check receives objAct already carrying the new name; false means the name
                // conflicts.
                if (objLib == null)
                {
                    bValue = frmMain.objMainForm.objPrj.CheckNewActionName(objAct);
                }
                else
                {
                    bValue = objLib.CheckNewActionName(objAct);
                }

                // Display user message if conflict name exists
                if (bValue == false)
                {
                    clsAppGlobals.MsgBox(
                            this,
                            frmMain.objUIText.GetText(
                                    this.objMsg,
                                    (ushort)3),
                            frmMain.objUIText.GetText(
                                    this.objMsg,
                                    (ushort)0));
                    return;
                }

                if (this.treeView1.SelectedNode != null)
                {
                    bool bValid = true;
                    nodetype = this.treeView1.SelectedNode.Tag as clsObjNodeType;
                    // Turns the selected node into the page and performer IDs stored on the
                    // action; sMethodDetail is only display text for the parameter form.
                    switch (nodetype.type)
                    {
                        case enumObjNodeTypes.APP:
                            // Both IDs 0 is the form Start recognises as the application itself.
                            objAct.nPageID = 0;
                            objAct.nPerformerID = 0;
                            sMethodDetail = "Application";
                            break;

                        case enumObjNodeTypes.CONTROL:
                            clsControlHeader objCh = (clsControlHeader)nodetype.data;
                            objAct.nPageID = objCh.objPageHeader.pageID;
                            objAct.nPerformerID = objCh.ControlID;

                            sMethodDetail = objCh.sName;
                            sMethodDetail += " on page ";
                            sMethodDetail += objCh.objPageHeader.pageName;
                            break;

                        case enumObjNodeTypes.PAGE:
                            clsPageHeader objPh = (clsPageHeader)nodetype.data;
                            objAct.nPageID = objPh.pageID;
                            objAct.nPerformerID = 0;
                            sMethodDetail = "Page - ";
                            sMethodDetail += objPh.pageName;
                            break;

                        default:
                            bValid = false;
                            break;
                    }
                    if (bValid == false)
                    {
                        clsAppGlobals.MsgBox(
                                this,
                                frmMain.objUIText.GetText(
                                        this.objMsg,
                                        (ushort)4),
                                frmMain.objUIText.GetText(
                                        this.objMsg,
                                        (ushort)0));
                        return;
                    }

                    if (lstMethod.Items.Count > 0)
                    {
                        if (lstMethod.SelectedIndex >= 0)
                        {
                            // The stored method ID is the list index, which is also the objMethods
                            // index.
                            objAct.nMethodID = this.lstMethod.SelectedIndex;
                            sParameters = lstMethod.Items[lstMethod.SelectedIndex].ToString();
                        }
                        else
                        {
                            clsAppGlobals.MsgBox(
                                    this,
                                    frmMain.objUIText.GetText(
                                            this.objMsg,
                                            (ushort)5),
                                    frmMain.objUIText.GetText(
                                            this.objMsg,
                                            (ushort)0));
                            return;
                        }
                    }
                    else
                    {
                        // An empty method list was already rejected above.
                        return;
                    }

                    DialogResult ret = DialogResult.OK;
                    // Only methods with parameters go through frmActData; otherwise ret stays OK.
                    if (this.objMethods[objAct.nMethodID].ParamCount > 0)
                    {
                        // When page, performer and method are unchanged, existing parameter values
                        // are copied element by element into the working copy.
                        if (objActExist.nPageID == objAct.nPageID && objActExist.nPerformerID == objAct.nPerformerID
                            && objActExist.nMethodID == objAct.nMethodID && objActExist.methodParams != null)
                        {
                            for (int ij = 0; ij < objActExist.methodParams.Length; ij++)
                            {
                                objAct.methodParams[ij] = objActExist.methodParams[ij];
                            }
                        }
                        clsMethodParams methodParams = new clsMethodParams();
                        methodParams.setMethod(this.objMethods[objAct.nMethodID]);

                        methodParams.HookAction(objAct);
                        frmActData frm = new frmActData();
                        frm.objLib = this.objLib;
                        ret = frm.Start(methodParams, this.er, sMethodDetail, sParameters, this);
                        // The working copy is replaced, and the code below reads the returned
                        // action's method ID.
                        objAct = frm.objAct;
                    }
                    // Any result other than OK or Cancel leaves the form open without saving.
                    switch (ret)
                    {
                        case DialogResult.Cancel:
                            this.bRet = false;
                            this.Close();
                            break;
                        case DialogResult.OK:
                            // Only parameterless methods get the condition dialog here, before
                            // saving.
                            if (this.objMethods[objAct.nMethodID].ParamCount == 0)
                            {
                                dlgActCondition frmCond = new dlgActCondition();
                                frmCond.LoadData(objAct);
                                clsAppGlobals.ShowModule(frmCond, this);
                            }
                            if (objLib == null)
                            {
                                frmMain.objMainForm.objPrj.SaveAction(objAct);
                                frmMain.objMainForm.objPrj.SetActDesc(objAct.nID, txtDesc.Text);
                            }
                            else
                            {
                                objLib.SaveAction(this.objAct);
                                objLib.SetActDesc(objAct.nID, txtDesc.Text);
                            }
                            this.bRet = true;
                            this.Close();
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The message and stack trace are wrapped in a plain Exception; closing the form
                // lets Start rethrow it.
                string s = "\r\n***********************************\r\n";
                s += ex.Message + "\r\n" + ex.StackTrace;
                excp = new System.Exception(s);
                this.bRet = false;
                this.Close();
            }
        }

        /// <summary>
        /// The bounds check against objMethods keeps the index valid for the name lookup below.
        /// </summary>
        private void lstMethod_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lstMethod.SelectedIndex >= 0 && lstMethod.SelectedIndex < objMethods.Length)
            {
                if (!bNameSet && objPerformer != null)
                {
                    // Generate a default name
                    string s = objPerformer.InstanceName;
                    // With performer instance name "btnSave" and method "Click" the name becomes
                    // "btnSave.Click"; the application always gets the prefix "Application".
                    if (objPerformer is clsApp)
                    {
                        s = "Application";
                    }
                    txtName.Text = s + "." + objMethods[lstMethod.SelectedIndex].MethodName;
                }
                btOK.Enabled = true;
            }
            else
            {
                btOK.Enabled = false;
            }
        }

		/// <summary>
		/// Expand page on demand
		/// </summary>
		private void treeView1_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			clsPageHeader objPh;
			TreeNode nd = e.Node;

			if (nd != null)
			{
				TreeNode n;
				clsObjNodeType obj = nd.Tag as clsObjNodeType;
                obj.creationType = enumChildCreation.createIfNeeded;
                switch (obj.type)
				{
					case enumObjNodeTypes.APP:
						clsApp objApp = frmMain.objApp;
						n = clsObjNodeType.RemoveNodeToBeLoaded(nd.Nodes);
						if (n != null)
						{
							// Same pseudo header values as Start and AfterSelect build for the
							// application's controls.
							clsPageHeader objXpage = new clsPageHeader();
							objXpage.pageID = 0;
							objXpage.pageName = "Application";
							objXpage.imgMan = this;
							clsObjNodeType.loadControls(nd.Nodes, objXpage, false, false, null);
						}
						break;
					case enumObjNodeTypes.PAGE:
						objPh = (clsPageHeader)obj.data;
						n = clsObjNodeType.RemoveNodeToBeLoaded(nd.Nodes);
						if (n != null)
						{
							objPh.imgMan = this;
							clsObjNodeType.loadControls(nd.Nodes, objPh, false, false, null);
						}
						break;
					default:
						n = clsObjNodeType.RemoveNodeToBeLoaded(nd.Nodes);
						if (n != null)
						{
							// Other node types load their next level through the node's own tag.
							obj.LoadNextLevel(nd.Nodes, null);
						}
						break;
				}
			}
			this.Cursor = Cursors.Default;
		}


		#region IUIText
		/// <summary>
		/// The same pair the right-click menu passes to the UI text editor.
		/// </summary>
		public EPControl.IUIText[] GetAllUI()
		{
			EPControl.IUIText[] uiTxt = new EPControl.IUIText[2];
			uiTxt[0] = this;
			uiTxt[1] = objMsg;
			return uiTxt;
		}

		/// <summary>
		/// Reapplies translated text to each tagged control by its tag index; the three buttons
		/// take theirs from shared button and form text sets.
		/// </summary>
		public void SetUIText(object sender, System.EventArgs e)
		{
			if (IsDisposed == false)
			{
				this.Text = frmMain.objUIText.GetText(this, (UInt16)0);
				for (int i = 0; i < Controls.Count; i++)
				{
					try 
					{
						if ((Controls[i].Tag) != null)
						{
							UInt16 index = Convert.ToUInt16(Controls[i].Tag);
							Controls[i].Text = frmMain.objUIText.GetText(this, index);
						}
					}
					catch {};
				}
				this.btHelp.Text =	frmMain.objUIText.GetText(EPControl.ep.objButtons, (UInt16)5);
				this.btOK.Text =	frmMain.objUIText.GetText(EPControl.ep.objButtons, (UInt16)6);
				this.btCancel.Text =frmMain.objUIText.GetText(EPControl.ep.objUIForms, (UInt16)3);
				this.Refresh();
			}
		}
		public string SubsetName
		{
			// The form's default caption, stored at index 0.
			get {return txtUI[0];}
		}
		public string CategoryName
		{
			get {return "System";}
		}
		public UInt16 Count
		{
			// Highest control tag plus one.
			get	{return (UInt16)txtUI.Length;}
		}
		public UInt16 CategoryID
		{
			get {return 0;}
		}
		public UInt16 SubsetID
		{
			get {return nSubsetID;}
		}
		public string DefaultText(UInt16 index)
		{
			// Index must be below Count, or the array access throws.
			return txtUI[index];
		}

		public UInt16 TextID(UInt16 index)
		{
			// Offsets the index by the subset ID: index 2 gives 1032.
			return (UInt16)(CategoryID + index + SubsetID);
		}

		#endregion IUIText

		#region Form events
        private void frmActPerformer_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The text editing menu opens only outside run mode, on a right click, and when UI
            // text can be edited.
            if (!clsAppGlobals.RunMode && (e.Button == System.Windows.Forms.MouseButtons.Right) && (!frmMain.objUIText.ReadOnly))
            {
                EPControl.IUIText[] uiTxt = new EPControl.IUIText[2];
                uiTxt[0] = this;
                uiTxt[1] = objMsg;
                ContextMenu mnu = frmMain.objUIText.CreateUIMenu(uiTxt, this);
                mnu.Show(this, new Point(e.X, e.Y));
            }
        }

		#endregion Form events

        private void txtName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Any key press counts, even one that leaves the text unchanged.
            bNameSet = true;
        }

        #region IImageListMan Members
        /// <summary>
        /// Set in AfterSelect and read when generating a default name.
        /// </summary>
        EPControl.IPerformer objPerformer = null;
        /// <summary>
        /// Set by the caller before Start; null means the action belongs to the main project.
        /// </summary>
        public EPControl.LibItemData objLib = null;
        ImageListMan imgMan = new ImageListMan();

        public int GetImageIndex(IPerformer p)
        {
            // Delegates to imgMan, which holds the tree's image list assigned in the constructor.
            return imgMan.GetImageIndex(p);
        }

        public bool UseDefaultIcon
        {
            get { return true; }
        }

        public int StandardImage(enumProjectIcons ico)
        {
            // Returns 0 for every icon.
            return 0;
        }

        public LibItemData GetLibItem()
        {
            return objLib;
        }

        public enumChildCreation CreationType
        {
            get { return enumChildCreation.createIfNeeded; }
        }


        /// <summary>
        /// Message set for this form's dialogs, with its own subset ID and name; its default texts
        /// are filled in the constructor.
        /// </summary>
        public clsUIMessages objMsg = new clsUIMessages(
            (ushort)6,
            (ushort)0,
            "System",
            (ushort)1038,
            "Action Performer Messages");


        #endregion
    }
}
