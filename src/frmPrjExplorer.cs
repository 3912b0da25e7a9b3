/*
 * Shows the application, databases, projects, page templates, pages, performers, methods, actions
 * and events as one tree, and lets the user edit, create, delete, drag and link them. Tree content
 * comes from clsObjNodeType loaders; nodes added with AddNodeToBeLoaded get their real children
 * only when treeView1_BeforeExpand runs. Toolbar clicks, double-clicks and right-clicks dispatch
 * on the selected node's enumObjNodeTypes value, and selection pushes the matching object into the
 * shared property window through clsEPDesignTools. Drag fields are set in MouseMove, used in
 * DragOver and cleared in DragDrop. Window geometry goes to and from the registry, and the
 * OnAddPerformer subscription made in the constructor is removed in Dispose.
 */
using System;
using WindowsUtility;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration;

namespace EP
{
	/// <summary>
	/// This class implements a dialog to maintain Projects, Pages and Templates.
	/// </summary>
	public class frmPrjExplorer : System.Windows.Forms.Form, IImageListMan
	{
		/// <summary>
		/// Registry key that holds the Prj_Left, Prj_Top, Prj_Width and Prj_Height values read in
		/// the constructor and written in frmPrjExplorer_Closing.
		/// </summary>
		public const string KEY_USER_USAGES = "DesignUsages";
		private System.Windows.Forms.TreeView	treeView1;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton BTopen;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton BTnew;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageListTreeview;
		private System.Windows.Forms.ToolBarButton btDel;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton btMap;
		/// <summary>
		/// Set to true as the first step of frmPrjExplorer_Closing.
		/// </summary>
		public bool bClosing = false;
		/// <summary>
		/// Context menu with Edit, New and Delete items, built once in the constructor by
		/// createEditMenu.
		/// </summary>
		private System.Windows.Forms.ContextMenu mnuPopup = null;
		/// <summary>
		/// Project being dragged; non-null only between treeView1_MouseMove starting a project drag
		/// and treeView1_DragDrop. At most one of dragPrj and dragPage is set at a time.
		/// </summary>
		private clsPrj		      dragPrj = null;
		/// <summary>
		/// Page template being dragged; set and cleared in the same places as dragPrj.
		/// treeView1_DragDrop moves its node once the database update is done.
		/// </summary>
		private clsPageTemplateHeader dragPage = null;
		/// <summary>
		/// Node currently highlighted in GreenYellow as the drop target. It is reset to White when
		/// the target changes, when the target becomes invalid, and after a drop.
		/// </summary>
		private System.Windows.Forms.TreeNode ndDrop = null;
		/// <summary>
		/// Tree node whose object is being dragged; treeView1_DragDrop moves this node itself when
		/// a page template is dropped.
		/// </summary>
		private System.Windows.Forms.TreeNode ndDrag = null;
		/// <summary>
		/// Pixels the cursor must move near the top or bottom edge before DragOver scrolls one more
		/// line. The larger of |dx| and |dy| from (x0, y0) is used: with 3, going from y0 = 5 to y
		/// = 9 (delta 4) scrolls, going to y = 7 does not.
		/// </summary>
		private int   nDeltaDragMove = 3;
		/// <summary>
		/// x0 and y0 hold the client point of the last auto-scroll step during a drag.
		/// </summary>
		private int   x0 = 0;
		private int   y0 = 0;
		/// <summary>
		/// Set on every MouseDown and cleared by the first left-button MouseMove, so one press
		/// starts at most one DoDragDrop.
		/// </summary>
		bool bMouseDown = false;
		/// <summary>
		/// Supplies performer icon indexes for GetImageIndex; its image list is bound in the
		/// constructor.
		/// </summary>
		private ImageListMan imgMan =  new ImageListMan();

		public frmPrjExplorer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// GetImageIndex delegates to imgMan, so it must index the same image list the tree
			// draws with.
			imgMan.ImgList = imageListTreeview;

			// Builds the whole initial tree, including the Databases node, before any text or
			// geometry is set.
			LoadPerformers();

			mnuPopup = createEditMenu();

			// The caption and button texts come from the UI text tables. The designer defaults are
			// replaced here.
			this.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 80);

			// Positions 0, 1 and 2 match toolbar order BTopen, BTnew, btDel. toolBar1_ButtonClick
			// also dispatches on these positions, so reordering the buttons changes both.
			this.toolBar1.Buttons[0].Text = frmMain.objUIText.GetText(EPControl.ep.objButtons, 1);
			this.toolBar1.Buttons[1].Text = frmMain.objUIText.GetText(EPControl.ep.objButtons, 0);
			this.toolBar1.Buttons[2].Text = frmMain.objUIText.GetText(EPControl.ep.objButtons, 2);

			// Restores the geometry saved by frmPrjExplorer_Closing under KEY_USER_USAGES.
			clsAppReg regKey = new clsAppReg(KEY_USER_USAGES);
			int Left = regKey.GetRegValueInt("Prj_Left");
			int Top  = regKey.GetRegValueInt("Prj_Top");
			int Width  = regKey.GetRegValueInt("Prj_Width");
			int Height = regKey.GetRegValueInt("Prj_Height");
			// A saved geometry is applied only when both dimensions exceed 10 pixels; otherwise
			// the designer size stays. For example, 400 x 300 is restored, but a width of 0 keeps
			// the default.
			if (Width > 10 && Height > 10)
			{
				Location = new Point(Left, Top);
				Size = new Size(Width, Height);
				AutoScale = false; // a saved size is not scaled again when shown
			}
			// Lays out the tree against the current client area once, since no Resize event may
			// follow the size set above; the handler ignores its arguments.
			frmPrjExplorer_Resize(null, null);

			// Keeps the tree in step with performers added in a page designer. Dispose removes
			// this same handler.
			clsEPDesigner.OnAddPerformer += new EPControl.fnNotify(clsEPDesigner_OnAddPerformer);
		}

		private void mnuEdit(object sender, System.EventArgs e)
		{
		}

		private void mnuNew(object sender, System.EventArgs e)
		{
		}

		private void mnuDelete(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Depth-first search for one performer node under nd. A node matches when it has a parent,
		/// is tagged CONTROL, its clsControlHeader's page header has pageID equal to parentID, and
		/// its ControlID equals id. The first match is removed from its parent's collection and
		/// true is returned at once, so no loop goes on over a changed collection. Root nodes are
		/// never removed because of the Parent check.
		/// </summary>
		public bool RemoveSubPerformerNode(System.Windows.Forms.TreeNode nd, int parentID, int id)
		{
			if (nd.Parent != null)
			{
				EP.clsObjNodeType objNode = nd.Tag as EP.clsObjNodeType;
				if (objNode != null
				&& objNode.type == enumObjNodeTypes.CONTROL)
				{
					EP.clsControlHeader ctrlH = objNode.data as EP.clsControlHeader;
					if (ctrlH != null
					&& ctrlH.objPageHeader != null
					&& ctrlH.objPageHeader.pageID == parentID
					&& ctrlH.ControlID == id)
					{
						nd.Parent.Nodes.Remove(nd);
						return true;
					}
				}
			}
			for (int i = 0; i < nd.Nodes.Count; ++i)
			{
				if (RemoveSubPerformerNode(nd.Nodes[i], parentID, id))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Begins at index 1, so the first top-level node and its subtree are never searched. The
		/// search stops at the first removal.
		/// </summary>
		public void RemoveSubPerformerNode(int parentID, int id)
		{
			for (int i = 1; i < treeView1.Nodes.Count; ++i)
			{
				if (RemoveSubPerformerNode(treeView1.Nodes[i], parentID, id))
				{
					return;
				}
			}
		}

		/// <summary>
		/// Create menu for the edit button when in edit mode.
		/// </summary>
		/// <returns></returns>
		public System.Windows.Forms.ContextMenu createEditMenu()
		{
			System.Windows.Forms.MenuItem mnu;
			// Each item is wired to its handler before being added, in the order Edit, New,
			// Delete.
			System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();

			mnu = new MenuItem("Edit");
			mnu.Click += new System.EventHandler(this.mnuEdit);
			menu.MenuItems.Add(mnu);
			mnu = new MenuItem("New");
			mnu.Click += new System.EventHandler(this.mnuNew);
			menu.MenuItems.Add(mnu);
			mnu = new MenuItem("Delete");
			mnu.Click += new System.EventHandler(this.mnuDelete);
			menu.MenuItems.Add(mnu);

			return menu;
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
				// Removing a new delegate works because delegate equality compares target and
				// method. Without this line the static event would keep the disposed form alive
				// and keep calling it.
				clsEPDesigner.OnAddPerformer -= new EPControl.fnNotify(clsEPDesigner_OnAddPerformer);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmPrjExplorer));
			System.Configuration.AppSettingsReader configurationAppSettings = new System.Configuration.AppSettingsReader();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.imageListTreeview = new System.Windows.Forms.ImageList(this.components);
			this.BTnew = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.BTopen = new System.Windows.Forms.ToolBarButton();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btDel = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.btMap = new System.Windows.Forms.ToolBarButton();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.AllowDrop = true;
			this.treeView1.HideSelection = false;
			this.treeView1.ImageList = this.imageListTreeview;
			this.treeView1.Location = new System.Drawing.Point(0, 40);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(528, 264);
			this.treeView1.TabIndex = 0;
			this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
			this.treeView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseUp);
			this.treeView1.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView1_DragOver);
			this.treeView1.DoubleClick += new System.EventHandler(this.treeView1_DoubleClick);
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
			this.treeView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseMove);
			this.treeView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView1_DragDrop);
			// 
			// imageListTreeview
			// 
			this.imageListTreeview.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageListTreeview.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListTreeview.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeview.ImageStream")));
			this.imageListTreeview.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// BTnew
			// 
			this.BTnew.ImageIndex = 1;
			this.BTnew.Text = "New";
			this.BTnew.ToolTipText = "Create new performer";
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// BTopen
			// 
			this.BTopen.ImageIndex = 0;
			this.BTopen.Text = "Edit";
			this.BTopen.ToolTipText = "Show the performer";
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.BTopen,
																						this.BTnew,
																						this.btDel,
																						this.toolBarButton1,
																						this.btMap});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = ((bool)(configurationAppSettings.GetValue("toolBar1.ShowToolTips", typeof(bool))));
			this.toolBar1.Size = new System.Drawing.Size(536, 42);
			this.toolBar1.TabIndex = 1;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// btDel
			// 
			this.btDel.ImageIndex = 2;
			this.btDel.Text = "Delete";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btMap
			// 
			this.btMap.ImageIndex = 4;
			this.btMap.Text = "Map";
			// 
			// frmPrjExplorer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(536, 318);
			this.Controls.Add(this.toolBar1);
			this.Controls.Add(this.treeView1);
			this.KeyPreview = true;
			this.Name = "frmPrjExplorer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Project browser";
			this.Resize += new System.EventHandler(this.frmPrjExplorer_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmPrjExplorer_Closing);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmPrjExplorer_KeyUp);
			this.Activated += new System.EventHandler(this.frmPrjExplorer_Activated);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Builds the tree in two steps. First clsObjNodeType.LoadPerformers builds the main nodes,
		/// then a Databases node is inserted at position 1, right after the first top-level node.
		/// </summary>
		private void LoadPerformers()
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			clsObjNodeType.LoadPerformers(treeView1, true, true, true, null);

			clsObjNodeType objType = new clsObjNodeType();
			objType.type = enumObjNodeTypes.DATABASES;
			objType.dlgUsage = enumPageDlgSelect.Databases;

			string s = frmMain.objUIText.GetText(frmMain.objUIMenu, 21);
			// Removes the '&' mnemonic markers that the menu text carries for keyboard access.
			s = s.Replace("&", "");
			TreeNode nd = new TreeNode(s);
			nd.Tag = objType;
			nd.ImageIndex = 23;
			nd.SelectedImageIndex = 23;
			treeView1.Nodes.Insert(1, nd);
			// Marks the Databases node for loading on demand. treeView1_BeforeExpand removes this
			// entry and loads the connections, and ReloadDBConnections reloads them.
			clsObjNodeType.AddNodeToBeLoaded(nd.Nodes, objType);

			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// Recursive search that descends only through PRJ nodes whose data is a clsPrj. A project
		/// under any other node type is not reached. It selects the first node whose nPrjID equals
		/// PrjID and returns true, and returns false when nothing matched.
		/// </summary>
		private bool locateProject(System.Windows.Forms.TreeNodeCollection nodes, int PrjID)
		{
			clsPrj		objPrj;
			clsObjNodeType objNode;

			for (int i = 0; i < nodes.Count; ++i)
			{
				objNode = nodes[i].Tag as clsObjNodeType;
				if (objNode != null
				&& objNode.type == enumObjNodeTypes.PRJ)
				{
					objPrj = objNode.data as clsPrj;
					if (objPrj != null)
					{
						if (objPrj.nPrjID == PrjID)
						{
							treeView1.SelectedNode = nodes[i];
							return true;
						}
						else if (locateProject(nodes[i].Nodes, PrjID))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public void LocateProject(int PrjID)
		{
			locateProject(treeView1.Nodes, PrjID);
		}

		/// <summary>
		/// Moves the selection from the current node to its PAGETEMPLATELIST child, if there is
		/// one. Every child's Tag is cast straight to clsObjNodeType.
		/// </summary>
		public void LocatePageTemplates()
		{
			TreeNode	nd = treeView1.SelectedNode;
			clsObjNodeType objNode;
			if (nd != null)
			{
				for (int i = 0; i < nd.Nodes.Count; ++i)
				{
					objNode = (clsObjNodeType)nd.Nodes[i].Tag;
					if (objNode.type == enumObjNodeTypes.PAGETEMPLATELIST)
					{
						treeView1.SelectedNode = nd.Nodes[i];
						return;
					}
				}
			}
		}

		public void ExpandCurrent()
		{
			TreeNode	nd = treeView1.SelectedNode;
			if (nd != null)
			{
				nd.Expand();
			}
		}

		/// <summary>
		/// Keeps the tree filling the form below the toolbar. Its top stays where the designer put
		/// it, at 40.
		/// </summary>
		private void frmPrjExplorer_Resize(object sender, System.EventArgs e)
		{
			treeView1.Left  = 0;
			treeView1.Width = ClientSize.Width;
			// Height is set only when it is positive. For example, a client height of 30 with Top
			// 40 would give -10, so the old height stays.
			if (ClientSize.Height - treeView1.Top > 0)
				treeView1.Height = ClientSize.Height - treeView1.Top;
		}

		public void MakeNameChange(EPControl.IPerformer p)
		{
			makeNameChange(p, treeView1.Nodes);
		}

		/// <summary>
		/// A ParentID of -1 marks a page; the same convention is used in
		/// clsEPDesigner_OnAddPerformer. For a page, the title of its template node is updated. For
		/// any other performer, FindPerformer treats ParentID as the page id and the node text
		/// becomes "InstanceName - StaticTypeName". Returns true only when a node was renamed.
		/// </summary>
		private bool makeNameChange(EPControl.IPerformer ctrl, TreeNodeCollection nodeParent)
		{
			int nParentID = ctrl.ParentID;
			int nID = ctrl.ID;
			if (nParentID == -1)
			{
				EPControl.EPForm page = ctrl as EPControl.EPForm;
				if (page != null)
				{
					return makePageNameChange(page, nodeParent);
				}
			}
			else
			{
				TreeNode nd = FindPerformer(nodeParent, nParentID, nID);
				if (nd != null)
				{
					nd.Text = ((EPControl.Iepid)ctrl).InstanceName
						+ " - " + ((EPControl.Iepid)ctrl).StaticTypeName;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// bChanged means "not yet found": it becomes false once a PAGETEMPLATE node with the
		/// page's PageTemplateID has been renamed, so the return value is false on success. Every
		/// node's Tag is cast straight to clsObjNodeType.
		/// </summary>
		private bool makePageNameChange(EPControl.EPForm page, TreeNodeCollection nodeParent)
		{
			bool        bChanged = true;
			clsObjNodeType objNode;

			for (int i = 0; i < nodeParent.Count; ++i)
			{
				objNode = (clsObjNodeType)nodeParent[i].Tag;
				if (objNode.type == enumObjNodeTypes.PAGETEMPLATE)
				{
					clsPageTemplateHeader th = objNode.data as clsPageTemplateHeader;
					if (th != null)
					{
						if (th.pageTemplateID == page.PageTemplateID)
						{
							bChanged = false;
							// Property 0 of the page is used as the template's display name.
							nodeParent[i].Text = "Page template - "
									+ (string)((EPControl.IProperties)page).getProperty(0, null);
							break;
						}
					}
				}
			}
			if (bChanged)
			{
				// Recurses into each sibling's children in turn and stops at the first subtree
				// that reports the rename done (false).
				for (int i = 0; i < nodeParent.Count; ++i)
				{
					bChanged = makePageNameChange(page, nodeParent[i].Nodes);
					if (bChanged == false)
					{
						break;
					}
				}
			}
			return bChanged;
		}

		/// <summary>
		/// Called for every node by ProcessAllNodes when the form closes. An APP node is saved when
		/// its IProperties.Changed is set. A PRJ node is saved when bDirty is set, and then bDirty
		/// is cleared. Nothing is saved when the main form has no loaded project. All other node
		/// types are ignored.
		/// </summary>
		private void SaveNode(System.Windows.Forms.TreeNode nd)
		{
			clsObjNodeType objNode = (EP.clsObjNodeType)nd.Tag;

			switch (objNode.type)
			{
				case enumObjNodeTypes.APP:
				{
					clsApp objApp = (clsApp)objNode.data;
					if (((EPControl.IProperties)objApp).Changed)
					{
						if ((frmMain.objMainForm.objPrj != null))
						{
							frmMain.objMainForm.objPrj.SaveAppData(objApp);
						}
					}
				}
				break;

				case enumObjNodeTypes.PRJ:
				{
					clsPrj objPrj = (clsPrj)objNode.data;
					if (objPrj.bDirty)
					{
						if ((frmMain.objMainForm != null)
						&& (frmMain.objMainForm.objPrj != null))
						{
							frmMain.objMainForm.objPrj.SavePrj(objPrj);
							objPrj.bDirty = false;
						}
					}
				}
				break;
			}
		}

		/// <summary>
		/// The close is never cancelled here. Geometry is written first, then dirty nodes are
		/// saved, then the main form's reference to this explorer is cleared.
		/// </summary>
		private void frmPrjExplorer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			bClosing = true;
			clsAppReg regKey = new clsAppReg(KEY_USER_USAGES);
			int Left = this.Location.X;
			regKey.SetRegValue("Prj_Left", Left);
			int Top = this.Location.Y;
			regKey.SetRegValue("Prj_Top",  Top);
			int Width = this.Size.Width;
			regKey.SetRegValue("Prj_Width", Width);
			int Height = this.Size.Height;
			regKey.SetRegValue("Prj_Height", Height);

			clsObjNodeType.ProcessAllNodes(treeView1.Nodes, new fnProcessNode(SaveNode));

			frmMain.objMainForm.prjExplorer = null;
			// The property window is closed only if this form owns it, meaning the last selection
			// was an APP, PRJ or PAGETEMPLATELIST node. Windows owned by a performer or page stay
			// open.
			if (clsEPDesignTools.objPropertyOwner == this)
			{
				clsEPDesignTools.closePropertyWindow();
			}
		}

		public void OnSelectNode()
		{
			if (treeView1.SelectedNode != null)
			{
				OnSelectNode(treeView1.SelectedNode);
			}
		}
		/// <summary>
		/// Shows the object behind nd in the shared property window, only while PropertyOnShow is
		/// set. objPropertyOwner is this form for app, project and template-list nodes. For control
		/// and page nodes it is the performer or page itself, which decides whether
		/// frmPrjExplorer_Closing closes the window. Every Tag is cast straight to clsObjNodeType.
		/// </summary>
		public void OnSelectNode(System.Windows.Forms.TreeNode nd)
		{
			EP.clsObjNodeType objNode = (EP.clsObjNodeType)nd.Tag;

			switch (objNode.type)
			{
				case enumObjNodeTypes.APP: // in case no object is loaded
					// The application object also needs HasAppPermission from the main form before
					// its properties are shown.
					if (clsEPDesignTools.PropertyOnShow
					&& frmMain.objMainForm.HasAppPermission())
					{
						clsEPDesignTools.setPropertyWindow((EPControl.IPerformer)objNode.data, true);
						clsEPDesignTools.objPropertyOwner = this;
					}
					break;

				case enumObjNodeTypes.CONTROL:
					if (clsEPDesignTools.PropertyOnShow)
					{
						clsControlHeader objC = (clsControlHeader)objNode.data;
						EPControl.IPerformer ctrl = objC.owner;
						if (ctrl != null)
						{
							clsEPDesignTools.setPropertyWindow(ctrl, true);
							clsEPDesignTools.objPropertyOwner = ctrl;
						}
					}
					break;

				case enumObjNodeTypes.PAGE:
					if (clsEPDesignTools.PropertyOnShow)
					{
						// A page node's template header lives on its parent node. The page is
						// taken from the design ring first, then from the header's cached page,
						// and only then loaded from the project with its event handlers and cached
						// on the header, so later selections reuse it.
						clsObjNodeType parentNode = nd.Parent.Tag as clsObjNodeType;
						clsPageTemplateHeader hd = (clsPageTemplateHeader)parentNode.data;
						EPControl.EPForm page = frmMain.objMainForm.objPageRing.FindPageTemplateInDesign(hd.pageTemplateID);
						// If we have not started the page in question, create it
						if (page == null)
						{
						    if ((hd.page != null))
						    {
    						    page = hd.page;
						    }
						    else
						    {
						        page = frmMain.objMainForm.objPrj.LoadPageTemplateObject(hd.pageTemplateID);
							    if (page != null)
							    {
								    frmMain.objMainForm.objPrj.LoadPageEventHandlers(page);
    						        hd.page = page;
							    }
						    }
						}
						if (page != null)
						{
							clsEPDesignTools.setPropertyWindow(page, true);
							clsEPDesignTools.objPropertyOwner = page;
						}
					}
					break;

				case enumObjNodeTypes.PAGETEMPLATE:
					if (clsEPDesignTools.PropertyOnShow)
					{
						// Same lookup order as the PAGE case, but the header is this node's own
						// data.
						clsPageTemplateHeader hd = (clsPageTemplateHeader)objNode.data;
						EPControl.EPForm page = frmMain.objMainForm.objPageRing.FindPageTemplateInDesign(hd.pageTemplateID);
						// If we have not started the page in question, create it
						if (page == null)
						{
						    if ((hd.page != null))
						    {
    						    page = hd.page;
						    }
						    else
						    {
						        page = frmMain.objMainForm.objPrj.LoadPageTemplateObject(hd.pageTemplateID);
							    if (page != null)
							    {
								    frmMain.objMainForm.objPrj.LoadPageEventHandlers(page);
    						        hd.page = page;
							    }
						    }
						}
						if (page != null)
						{
							clsEPDesignTools.setPropertyWindow(page, true);
							clsEPDesignTools.objPropertyOwner = page;
						}
					}
					break;

				case enumObjNodeTypes.PRJ:
					if (clsEPDesignTools.PropertyOnShow)
					{
						clsEPDesignTools.setPropertyWindow((EPControl.IPerformer)objNode.data, true);
						clsEPDesignTools.objPropertyOwner = this;
					}
					break;

				case enumObjNodeTypes.PAGETEMPLATELIST:
					if (clsEPDesignTools.PropertyOnShow)
					{
						clsEPDesignTools.setPropertyWindow((EPControl.IPerformer)objNode.data, true);
						clsEPDesignTools.objPropertyOwner = this;
					}
					break;

				case enumObjNodeTypes.EVENTLIST:
				case enumObjNodeTypes.EVENT:
				{
					if (clsEPDesignTools.PropertyOnShow)
					{
						// Walks up the ancestors to the first CONTROL, PAGETEMPLATE or APP node
						// and shows that owner's properties. If no such ancestor exists, nothing
						// is shown.
						TreeNode nd2 = nd.Parent;
						while (nd2 != null)
						{
							// search for enclosing performer node
							objNode = (EP.clsObjNodeType)nd2.Tag;
							if (objNode.type == enumObjNodeTypes.CONTROL)
							{
								EP.clsControlHeader objC = (EP.clsControlHeader)objNode.data;
								EPControl.IPerformer ctrl = objC.owner;
								if (ctrl != null)
								{
									clsEPDesignTools.setPropertyWindow(ctrl, true);
									clsEPDesignTools.objPropertyOwner = ctrl;
								}
								break;
							}
							else if (objNode.type == enumObjNodeTypes.PAGETEMPLATE)
							{
								clsPageTemplateHeader objP = (clsPageTemplateHeader)objNode.data;
								// Makes sure objP.page is filled before it is shown; it can stay
								// null if the template could not be loaded.
								loadPageTemplate(objP);
								if (objP.page != null)
								{
									clsEPDesignTools.setPropertyWindow(objP.page, true);
									clsEPDesignTools.objPropertyOwner = objP.page;
								}
								break;
							}
							else if (objNode.type == enumObjNodeTypes.APP)
							{
								clsEPDesignTools.setPropertyWindow((EPControl.IPerformer)objNode.data, true);
								clsEPDesignTools.objPropertyOwner = this;
								break;
							}
							nd2 = nd2.Parent;
						}
					}
					break;
				}
			} // switch
		}

		/// <summary>
		/// Fills ph.page. A page open in the design ring always replaces the cached one. Otherwise
		/// the template is loaded from the project, with its event handlers, only when ph.page is
		/// still null. A failed load leaves ph.page null.
		/// </summary>
		private void loadPageTemplate(clsPageTemplateHeader ph)
		{
			EPControl.EPForm page = frmMain.objMainForm.objPageRing.FindPageTemplateInDesign(ph.pageTemplateID);
			if (page == null)
			{
			    if ((ph.page == null))
			    {
					page = frmMain.objMainForm.objPrj.LoadPageTemplateObject(ph.pageTemplateID);
					if (page != null)
					{
						frmMain.objMainForm.objPrj.LoadPageEventHandlers(page);
						ph.page = page;
					}
			    }
			}
			else
			{
				ph.page = page;
			}
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			OnSelectNode(e.Node);
		}

		/// <summary>
		/// Runs the new-page dialog for template objPT. On OK the new page header is given this
		/// form as its icon provider, added under nd, and nd is expanded. Cancelling changes
		/// nothing.
		/// </summary>
		private void CreatePageInstance(clsPageTemplateHeader objPT, TreeNode nd)
		{
			frmNewPage objDlg = new frmNewPage();

			objDlg.SetTemplate(objPT);

			if (objDlg.Start(this))
			{
				objDlg.objPageHeader.imgMan = this;
				clsObjNodeType.AddNodePage(nd.Nodes, objDlg.objPageHeader, true, false, true);
				nd.Expand();
			}
		}

		/// <summary>
		/// Has an event-handler signature. EPForm is tried before the general IPerformer, so pages
		/// take the template-title path. A sender of any other type is ignored.
		/// </summary>
		private void makeNameChange(object sender, System.EventArgs e)
		{
			EPControl.EPForm page = sender as EPControl.EPForm;
			if (page != null)
			{
				makeNameChange(page, treeView1.Nodes);
			}
			else
			{
				EPControl.IPerformer p = sender as EPControl.IPerformer;
				if (p != null)
				{
					makeNameChange(p, treeView1.Nodes);
				}
			}
		}

		/// <summary>
		/// Position 0 is properties/edit, 1 is new, 2 is delete, 3 is the separator and 4 is the
		/// map. The map needs no selection. Every other action needs a selected node and then
		/// depends on its type.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			TreeNode	nd = treeView1.SelectedNode;
			int			pos = this.toolBar1.Buttons.IndexOf(e.Button);

			if (pos == 4) // map
			{
				this.Cursor = Cursors.WaitCursor;
				frmMain.objMainForm.showMap(null, null);
				this.Cursor = Cursors.Default;
				return;
			}
			if (nd == null)
				return;

			frmPrjEdit dlg;
			frmPageNameEdit dlgPage;
			frmDeletePage dlgDelPage;
			frmDelPageTemplate dlgDelPT;
			frmDelPrj dlgDelPrj;
			EPControl.EPForm page;

			clsObjNodeType objNT = (clsObjNodeType)nd.Tag;

			switch (objNT.type)
			{
				case enumObjNodeTypes.APP:
				{
					switch (pos)
					{
						case 0: // properties
							// frmActive is set before OpenProperties, which is given this form as
							// the sender.
							EPControl.clsAppGlobals.frmActive = this;
							frmMain.objMainForm.OpenProperties(this, null);
							break;

						case 1: // new
							addChildToApp(treeView1.SelectedNode, null);
							break;

						case 2: // delete
							// The application node itself cannot be deleted, so only a message box
							// is shown.
							EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(EPControl.ep.objMsg, 45), 
								frmMain.objUIText.GetText(EPControl.ep.objMsg, 44));
							break;
					}
				}
				break;

				case enumObjNodeTypes.CONTROL:
				{
					switch (pos)
					{
						case 0: // properties
							EPControl.clsAppGlobals.frmActive = this;
							frmMain.objMainForm.OpenProperties(this, null);
							break;

						case 1: // new
							// New on a performer adds a sibling only when the parent is the
							// application node. Performers under other parents get nothing.
							TreeNode parent = treeView1.SelectedNode.Parent;
							clsObjNodeType pObj = (clsObjNodeType)parent.Tag;
							if (pObj.type == enumObjNodeTypes.APP)
							{
								addChildToApp(parent, null);
							}
							break;

						case 2: // delete
							// Delete goes to the application or page path depending on the
							// parent's type. Both handlers work on treeView1.SelectedNode, which
							// here is nd.
							TreeNode nd2 = treeView1.SelectedNode.Parent;
							clsObjNodeType oNt = (clsObjNodeType)nd2.Tag;
							if (oNt.type == enumObjNodeTypes.APP)
							{
								deleteAppChild(null, null);
							}
							else if (oNt.type == enumObjNodeTypes.PAGE)
							{
								deletePageChild(null, null);
							}
							break;
					}
				}
				break;

				case enumObjNodeTypes.PAGE:
				{ 
					clsPageHeader ph = (clsPageHeader)objNT.data;
					switch (pos)
					{
						case 0: // properties
							dlgPage = new frmPageNameEdit();
							dlgPage.SetHeader(ph);
							if (dlgPage.Start(this))
							{
								// The node text is rebuilt only when the rename dialog returns
								// true.
								treeView1.SelectedNode.Text = "Page - " + ph.pageName;
							}
							break;

						case 1: // new
							// New on a page creates another instance of the same template under
							// the parent template node.
							clsObjNodeType objNtPT = (clsObjNodeType)treeView1.SelectedNode.Parent.Tag;
							clsPageTemplateHeader objPT =
								(clsPageTemplateHeader)objNtPT.data;
							CreatePageInstance(objPT, treeView1.SelectedNode.Parent);
							break;

						case 2: // delete
							dlgDelPage = new frmDeletePage();
							if (dlgDelPage.Start(ph, this))
							{
								clsObjNodeType.deleteNode(treeView1.SelectedNode);
							}
							break;
					}
				}
				break;

				case enumObjNodeTypes.PAGETEMPLATELIST:
					// A template list node carries the owning clsPrj. New creates a page in that
					// project and adds a node for its template.
					clsPrj objP = (clsPrj)objNT.data;
					switch (pos)
					{
						case 0: // properties
							break;

						case 1: // new
							clsPageHeader objPH = frmMain.objMainForm.objPrj.CreatePage(objP.nPrjID);
							if (objPH != null)
							{
								clsObjNodeType.AddNodePageTemplate(this, treeView1.SelectedNode.Nodes, objPH.objTemplate, true, true, false, true);
								treeView1.SelectedNode.Expand();
							}
							break;

						case 2: // delete
							break;
					}
					break;

				case enumObjNodeTypes.PAGETEMPLATE:
				{
					clsPageTemplateHeader objPT = (clsPageTemplateHeader)objNT.data;
					switch (pos)
					{
						case 0: // properties
							// Reuses an open page for this template when there is one. Otherwise
							// it opens the page instance stored for the template through
							// OpenShowPage.
							page = frmMain.objMainForm.objPageRing.FindPageTemplate(objPT.pageTemplateID);
							if (page == null)
							{
								int pageID = frmMain.objMainForm.objPrj.GetPageInstanceID(objPT.pageTemplateID);
								page = frmMain.objMainForm.OpenShowPage(pageID);
							}
							else
							{
								if (EPControl.clsAppGlobals.ShowNonModule(page))
								{
								}
							}
							if (page != null)
							{
								page.BringToFront();
								page.bLoaded = true;
								// A negative Left is clamped to 0 so the page is not left off the
								// left screen edge.
								if (page.Left < 0)
								{
									page.Left = 0;
								}
							}
							break;

						case 1: // new
							CreatePageInstance(objPT, treeView1.SelectedNode);
							break;

						case 2: // delete
							dlgDelPT = new frmDelPageTemplate();
							if (dlgDelPT.Start(objPT, this))
							{
								clsObjNodeType.deleteNode(treeView1.SelectedNode);
							}
							break;
					}
				}
				break;

				case enumObjNodeTypes.PRJ:
				{
					clsPrj prj = (clsPrj)objNT.data;
					clsObjNodeType objNode;
					clsPrj		   objParent;
					if (treeView1.SelectedNode.Parent != null)
					{
						objNode = (clsObjNodeType)treeView1.SelectedNode.Parent.Tag;
						objParent = (clsPrj)objNode.data;
					}
					switch (pos)
					{
						case 0: // properties
							EPControl.clsAppGlobals.frmActive = this;
							frmMain.objMainForm.OpenProperties(this, null);
							break;

						case 1: // new
							dlg = new frmPrjEdit();
							// The new project is created as a child of the selected one and loaded
							// under its node on OK.
							dlg.setParentPrj(prj);
							if (dlg.Start(this))
							{
								clsObjNodeType.loadPrj(this, treeView1.SelectedNode.Nodes, dlg.objPrj, true, true, true, false, true);
							}
							break;

						case 2: // delete
							dlgDelPrj = new frmDelPrj();
							if (dlgDelPrj.Start(prj.nPrjID, prj.sPrjName, this))
							{
								clsObjNodeType.deleteNode(treeView1.SelectedNode);
							}
							break;
					}
				}
				break;

				case enumObjNodeTypes.USER:
					switch (pos)
					{
						case 0: // properties
							break;

						case 1: // new
							break;

						case 2: // delete
							break;
					}
					break;

				case enumObjNodeTypes.DATABASES:
				{
					switch (pos)
					{
						case 0: // properties
							break;

						case 1: // new
							frmMain.objMainForm.databases(null, null);
							break;

						case 2: // delete
							break;
					}
				}
				break;

				case enumObjNodeTypes.DATABASE:
				{
					switch (pos)
					{
						case 0: // properties
						{
							// PrepareDBDesign and FinishDBDesign wrap the whole dialog, whatever
							// the result.
							frmMain.objMainForm.PrepareDBDesign();

							EPControl.EPConnectionString dbString = objNT.data as EPControl.EPConnectionString;
							if (dbString != null)
							{
								dlgDBConnection dlgData = new dlgDBConnection();
								dlgData.LoadData(dbString);

								if (EPControl.clsAppGlobals.ShowModule(dlgData, this) ==
									DialogResult.OK)
								{
									// The project copy is written only outside run mode. Both
									// registry copies and the tree node are updated in either
									// mode.
									if ((EPControl.clsAppGlobals.RunMode == false))
									{
										frmMain.objMainForm.objPrj.SaveConnectionStrings(dlgData.objRet);
									}
									// Save a registy copy of the stored procedures
									RegDataSource rds = new RegDataSource(dlgData.objRet);
									rds.SaveConnectionString();
									// Save a registry copy used by emergency start
									RegDataSourceBackup rdsb = new RegDataSourceBackup(dlgData.objRet);
									rdsb.SaveConnectionString();
									// Update the TreeView
									objNT.data = dlgData.objRet;
									treeView1.SelectedNode.Text = dlgData.objRet.Name;
								}
							}
							frmMain.objMainForm.FinishDBDesign();
						}
						break;

						case 1: // new
							frmMain.objMainForm.databases(null, null);
							break;

						case 2: // delete
						{
							TreeNode parent = treeView1.SelectedNode.Parent;
							EPControl.EPConnectionString dbString = objNT.data as EPControl.EPConnectionString;
							dlgDelConnect dlgData = new dlgDelConnect();
							dlgData.LoadData(dbString.ConnectionID);
							if (EPControl.clsAppGlobals.ShowModule(dlgData, this) ==
								DialogResult.OK)
							{
								frmMain.objMainForm.objPrj.DeleteDbConnection(dbString.ConnectionID);
								parent.Nodes.Remove(treeView1.SelectedNode);
							}
							// Checked whether or not the delete was confirmed. When the Databases
							// node has no children left, database use is switched off in the
							// configuration and the configuration is saved.
							if (parent.Nodes.Count == 0) // no more entries
							{
								frmMain.objConfig.bUseDatabase = false;
								frmMain.objConfig.bDirty = true;
								frmMain.objMainForm.objPrj.SaveConfig(frmMain.objConfig);
							}
						}
						break;
					}
				}
				break;

				case enumObjNodeTypes.METHODLIST:
				{
					clsControlHeader objCH = (clsControlHeader)objNT.data;
					switch (pos)
					{
						case 0: // properties
							break;

						case 1: // new
							break;

						case 2: // delete
							break;
					}
				}
				break;

				case enumObjNodeTypes.METHOD:
				{
					MethodHeader methodH = objNT.data as MethodHeader;
					if (methodH != null)
					{
						switch (pos)
						{
							case 0: // properties
								break;

							case 1: // new
								createAction(nd);
								break;

							case 2: // delete
								break;
						}
					}
				}
				break;

				case enumObjNodeTypes.METHODAction:
				{
					ActionHeader actH = objNT.data as ActionHeader;
					if (actH != null)
					{
						EPControl.clsAction objAct;
						switch (pos)
						{
							case 0: // properties
							{
								objAct = actH.objAct;
								string sOldName = objAct.sName;
								EPControl.EPSTDEventArgs args = null;
								frmActPerformer dlgAct = new frmActPerformer();
								// A non-zero nID marks an action that already exists, and NameSet
								// is called on the dialog before it opens.
								if (objAct.nID != 0)
								{
									dlgAct.NameSet();
								}
								if (dlgAct.Start(objAct, args, this))
								{
									objAct = dlgAct.objAct;
									actH.objAct = objAct;
									// The new name is pushed to the main form and the node only
									// when it differs, using culture-sensitive CompareTo.
									if (sOldName.CompareTo(objAct.sName) != 0)
									{
										frmMain.objMainForm.UpdateActionName(objAct.nID, objAct.sName, true);
										nd.Text = objAct.sName;
									}
								}
							}
							break;

							case 1: // new
							{
								// Creates another action for the same performer and method. It is
								// added under the method node (nd.Parent) by that node's
								// LoadAction, and only when the performer is loaded.
								EPControl.clsMethodMenuItem objM = new EPControl.clsMethodMenuItem("");
								if (actH.methodHeader.objControl.owner != null)
								{
									objM.p = actH.methodHeader.objControl.owner;
									objM.method = actH.methodHeader.method;
									objAct = frmMain.objMainForm.CreateAction(objM);
									if (objAct != null)
									{
										clsObjNodeType objPNode = (clsObjNodeType)nd.Parent.Tag;
										objPNode.LoadAction(nd.Parent.Nodes, actH.methodHeader, objAct);
									}
								}
							}
							break;

							case 2: // delete
							{
								if (EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(EPControl.ep.objMsg, 51),
									frmMain.objUIText.GetText(EPControl.ep.objUIForms, 81),
									MessageBoxButtons.YesNo) == DialogResult.Yes)
								{
									objAct = actH.objAct;
									// Order matters: the action is deleted in storage, then its
									// node is removed, then tasks are cleaned up.
									frmMain.objMainForm.objPrj.DelAction(objAct.nID);
									TreeNode ndMethod = nd.Parent;
									ndMethod.Nodes.Remove(nd);
									frmMain.objMainForm.objPrj.CleanUpTasks();
									// With no actions left the method node falls back to image 16;
									// createAction sets 18 when the first action is added.
									if (ndMethod.Nodes.Count == 0)
									{
										ndMethod.SelectedImageIndex = 16;
										ndMethod.ImageIndex = 16;
									}
								}
							}
							break;
						}
					}
				}
				break;

				case enumObjNodeTypes.EVENT:
				{
					EventHeader evHeader = (EventHeader)objNT.data;
					switch (pos)
					{
						case 0: // properties
						// Properties and new both open handler linking for the event.
						case 1: // new
							linkEvent(nd);
							break;

						case 2: // delete
						{
							// After the handler is removed the event may still report one, so the
							// icon is chosen from hasHandler: 14 with a handler, 13 without.
							EPControl.clsAppGlobals.OnDeleteHandler(evHeader.objControl.owner, evHeader.Event);
							nd.Text = evHeader.ToString();
							if (evHeader.Event.hasHandler())
							{
								nd.ImageIndex = 14;
								nd.SelectedImageIndex = 14;
							}
							else
							{
								nd.ImageIndex = 13;
								nd.SelectedImageIndex = 13;
							}

							// update the parent nodes as well
							TreeNode ndParent = nd.Parent;
							// Nested events sit under event nodes. Each ancestor is refreshed
							// until the first non-EVENT node.
							while (ndParent != null)
							{
								if (((EP.clsObjNodeType)ndParent.Tag).type != enumObjNodeTypes.EVENT)
									break;
								evHeader = ((EP.clsObjNodeType)ndParent.Tag).data as EventHeader;
								ndParent.Text = evHeader.ToString();
								if (evHeader.Event.hasHandler())
								{
									ndParent.ImageIndex = 14;
									ndParent.SelectedImageIndex = 14;
								}
								else
								{
									ndParent.ImageIndex = 13;
									ndParent.SelectedImageIndex = 13;
								}
								ndParent = ndParent.Parent;
							}
							clsEPDesignTools.RedrawEvents();
						}
						break;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Only the first top-level DATABASES node is rebuilt. Its children are cleared,
		/// nextLevelLoaded is reset so LoadNextLevel loads again, and the node is collapsed before
		/// the connections are loaded.
		/// </summary>
		public void ReloadDBConnections()
		{
			clsObjNodeType objData;
			for (int i = 0; i < treeView1.Nodes.Count; ++i)
			{
				objData = treeView1.Nodes[i].Tag as clsObjNodeType ;
				if (objData != null
				&& objData.type == enumObjNodeTypes.DATABASES)
				{
					treeView1.Nodes[i].Nodes.Clear();
					objData.nextLevelLoaded = false;
					treeView1.Nodes[i].Collapse();
					objData.LoadNextLevel(treeView1.Nodes[i].Nodes, null);
					break;
				}
			}
		}

		private void treeView1_DoubleClick(object sender, System.EventArgs e)
		{
			// if a project or page template is selected
			if ((treeView1.SelectedNode != null)
			&& treeView1.SelectedNode.Nodes.Count == 0)
			{
				// Only leaf nodes run the toolbar's position 0 action; nodes with children keep
				// the tree's own expand and collapse on double-click.
				System.Windows.Forms.ToolBarButtonClickEventArgs x = 
						new System.Windows.Forms.ToolBarButtonClickEventArgs(toolBar1.Buttons[0]);
				toolBar1_ButtonClick(sender, x);
			}
		}

		private void treeView1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A right-click first selects the node under the cursor. If no node is hit, the
			// previous selection is used for the menu.
			if (e.Button == MouseButtons.Right)
			{
				TreeNode ndHit = treeView1.GetNodeAt(e.X, e.Y);
				if (ndHit != null)
				{
					treeView1.SelectedNode = ndHit;
				}
				if (treeView1.SelectedNode != null)
				{
					System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
					clsObjNodeType objData = (EP.clsObjNodeType)treeView1.SelectedNode.Tag;
					if (objData.type == enumObjNodeTypes.PRJ)
					{
						EPControl.IUIText[] uiText = null;
						// A project node's menu is built from the main form's loaded project, not
						// from the clicked node's clsPrj.
						EPControl.IUIResource rs = frmMain.objMainForm.objPrj.objPrj;
						if ((rs != null))
						{
							uiText = rs.GetUITexts();
							ContextMenu contextMenu = EPControl.clsAppGlobals.CreateComponentMenu(null, uiText, frmMain.objMainForm.objPrj.objPrj, this, 0);
							contextMenu.Show(this, p);
						}
					}
					else if (objData.type == enumObjNodeTypes.APP)
					{
						EPControl.IUIText[] uiText = null;
						EPControl.IPerformer p2 = objData.data as EPControl.IPerformer;
						if (p2 != null)
						{
							EPControl.IUIResource rs = p2 as EPControl.IUIResource;
							if ((rs != null))
							{
								uiText = rs.GetUITexts();
							}
						}
						// The menu is built even when the node data is not a performer or has no
						// UI texts; both are then passed as null.
						ContextMenu contextMenu = EPControl.clsAppGlobals.CreateComponentMenu(null, uiText, p2, this, 0);
						contextMenu.Show(this, p);
					}
					else if (objData.type == enumObjNodeTypes.CONTROL)
					{
						clsControlHeader objH = objData.data as clsControlHeader;
						if (objH != null)
						{
							EPControl.IPerformer p2 = objH.owner;
							if (p2 == null)
							{
								// For an object that was loaded from the
								// database as a global only will the owner be null
								if (objH.objPageHeader.pageID == 0) // page id is zero if object is not instantiated as an UI component
								{
									// When no owner is attached, the performer is looked up. A
									// page id of 0 means an application child, found by ControlID;
									// otherwise the performer is found in its page.
									p2 = frmMain.objApp.GetChildByID(objH.ControlID);
								}
								else
								{
									p2 = frmMain.objMainForm.findPerformer(objH.objPageHeader.pageID, objH.ControlID, false, false);
								}
							}
							if (p2 != null)
							{
								System.EventHandler evHandler = null;
								// A ParentID of 0 marks an application child. Only then does the
								// menu get deleteAppChild as its delete handler.
								if (p2.ParentID == 0)
								{
									evHandler = new EventHandler(this.deleteAppChild);
								}
								EPControl.IUIText[] uiText = null;
								EPControl.IUIResource rs = p2 as EPControl.IUIResource;
								if ((rs != null))
								{
									uiText = rs.GetUITexts();
								}
								ContextMenu contextMenu = EPControl.clsAppGlobals.CreateComponentMenu(evHandler, uiText, p2, this, 0);
								contextMenu.Show(this, p);
							}
						}
					}
					else if (objData.type == enumObjNodeTypes.METHODLIST)
					{
					}
					else if (objData.type == enumObjNodeTypes.METHOD)
					{
						// On method and event nodes a right-click acts at once, creating an action
						// or linking a handler, instead of showing a menu.
						createAction(treeView1.SelectedNode);
					}
					else if (objData.type == enumObjNodeTypes.EVENTLIST)
					{
					}
					else if (objData.type == enumObjNodeTypes.EVENT)
					{
						linkEvent(treeView1.SelectedNode);
					}
					else if (objData.type == enumObjNodeTypes.PAGE)
					{
						clsPageHeader ph = objData.data as clsPageHeader;
						if (ph != null)
						{
							EPControl.IPerformer p2 = ph.OwnerPerformer;
							if (p2 != null)
							{
								EPControl.IUIText[] uiText = null;
								EPControl.IUIResource rs = p2 as EPControl.IUIResource;
								if ((rs != null))
								{
									uiText = rs.GetUITexts();
								}
								ContextMenu contextMenu = EPControl.clsAppGlobals.CreateComponentMenu(null, uiText, p2, this, 0);
								contextMenu.Show(treeView1, p);
							}
						}
					}
				}
			}
			// Runs for every mouse button, so any press arms a possible drag in
			// treeView1_MouseMove.
			EPControl.clsAppGlobals.frmActive = this;
			bMouseDown = true;
		}

		/// <summary>
		/// Runs only when OnSelectHandler reports that a handler was chosen. The page owning the
		/// event's control is loaded if needed, by walking up to the PAGETEMPLATE node. Then the
		/// page's event handlers are loaded, the owner is rebound by ControlID, and the event is
		/// re-fetched by ID so the node shows the live event. After that the node, its EVENT
		/// ancestors and the property window are refreshed.
		/// </summary>
		private void linkEvent(System.Windows.Forms.TreeNode ndSel)
		{
			clsObjNodeType objTag = (EP.clsObjNodeType)ndSel.Tag;
			EventHeader    evHeader = (EventHeader)objTag.data;
			if (EPControl.clsAppGlobals.OnSelectHandler(evHeader.objControl.owner, evHeader.Event) == true)
			{
			    if ((evHeader.objControl.objPageHeader.objTemplate.page == null))
			    {
			        // Find the template
			        TreeNode tn = ndSel.Parent;
			        while (tn != null)
			        {
				        clsObjNodeType objNode = tn.Tag as clsObjNodeType;
				        if (objNode.type == enumObjNodeTypes.PAGETEMPLATE)
				        {
					        clsPageTemplateHeader pth =
						        (clsPageTemplateHeader)objNode.data;
					        loadPageTemplate(pth);
                            evHeader.objControl.objPageHeader.objTemplate.page = pth.page;
					        break;
				        }
				        tn = tn.Parent;
			        }
			    }
                if ((evHeader.objControl.objPageHeader.objTemplate.page != null))
                {
				    frmMain.objMainForm.objPrj.LoadPageEventHandlers(evHeader.objControl.objPageHeader.objTemplate.page);
				    // Only a ControlID above 0 is looked up in the page; otherwise the existing
				    // owner and event are kept.
				    if (evHeader.objControl.ControlID > 0)
				    {
					    evHeader.objControl.owner = evHeader.objControl.objPageHeader.objTemplate.page.FindComponentByID(evHeader.objControl.ControlID);
					    if (evHeader.objControl.owner != null)
					    {
						    evHeader.Event = evHeader.objControl.owner.getEventByID(evHeader.Event.ID);
					    }
				    }
                }

				// After linking, this node always shows the linked icon 14. Its ancestors use
				// hasHandler instead.
				ndSel.ImageIndex = 14;
				ndSel.SelectedImageIndex = 14;
				ndSel.Text = evHeader.ToString();

				// update the parent nodes as well
				TreeNode parent = ndSel.Parent;
				while (parent != null)
				{
					if (((EP.clsObjNodeType)parent.Tag).type != enumObjNodeTypes.EVENT)
						break;
					evHeader = ((EP.clsObjNodeType)parent.Tag).data as EventHeader;
					parent.Text = evHeader.ToString();
					if (evHeader.Event.hasHandler())
					{
						parent.ImageIndex = 14;
						parent.SelectedImageIndex = 14;
					}
					else
					{
						parent.ImageIndex = 13;
						parent.SelectedImageIndex = 13;
					}
					parent = parent.Parent;
				}

				// Selecting the node again refreshes the property window for the event's owner.
				OnSelectNode(ndSel);
				clsEPDesignTools.RedrawEvents();
			}
		}

		/// <summary>
		/// Adds an action to the method on ndSel, only when its performer is loaded and the main
		/// form returns an action. The child count is read before LoadAction, so the icon changes
		/// to 18 only when this is the method's first action.
		/// </summary>
		private void createAction(System.Windows.Forms.TreeNode ndSel)
		{
				clsObjNodeType objPNode;
				EP.MethodHeader methodH;
				objPNode = (clsObjNodeType)ndSel.Tag;
				methodH = objPNode.data as MethodHeader;
				if (methodH != null)
				{
					EPControl.clsMethodMenuItem objM = new EPControl.clsMethodMenuItem("");
					if (methodH.objControl.owner != null)
                    {
						objM.p = methodH.objControl.owner;
						objM.method = methodH.method;
						EPControl.clsAction objAct = frmMain.objMainForm.CreateAction(objM);
						if (objAct != null)
						{
							int nCount = ndSel.Nodes.Count;
							objPNode.LoadAction(ndSel.Nodes, methodH, objAct);
							if (nCount == 0)
							{
								ndSel.SelectedImageIndex = 18;
								ndSel.ImageIndex = 18;
							}
						}
					}
				}
		}
		/// <summary>
		/// Deletes an application child after a Yes/No prompt naming its class and name. The node
		/// is removed only when DeleteChildByID reports success.
		/// </summary>
		private void deleteAppChild(object sender, System.EventArgs e)
		{
			TreeNode nd = treeView1.SelectedNode;
			EP.clsObjNodeType objNode = nd.Tag as EP.clsObjNodeType;
			EP.clsControlHeader objH = objNode.data as EP.clsControlHeader;
			string sMsg = "Do you want to delete the selected performer?";
			sMsg += "\r\n"; 
			sMsg += objH.sClassName; 
			sMsg += " - "; 
			sMsg += objH.sName;
			if (EPControl.clsAppGlobals.MsgBox(this, sMsg, frmMain.objUIText.GetText(EPControl.ep.objMsg, 46),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				if (frmMain.objApp.DeleteChildByID(objH.ControlID))
				{
					TreeNode parent = nd.Parent;
					parent.Nodes.Remove(nd);
				}
			}
		}

		private void deletePageChild(object sender, System.EventArgs e)
		{
			TreeNode nd = treeView1.SelectedNode;
			EP.clsObjNodeType objNode = nd.Tag as EP.clsObjNodeType;
			EP.clsControlHeader objH = objNode.data as EP.clsControlHeader;
			string sMsg = "Do you want to delete the selected performer?";
			sMsg += "\r\n"; 
			sMsg += nd.Text;
			if (EPControl.clsAppGlobals.MsgBox(this, sMsg, frmMain.objUIText.GetText(EPControl.ep.objMsg, 46),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// A Performer wrapper is visual only when IsControl is set; its Control comes from
				// GetObject. Any other owner counts as visual when it is itself a Control.
				bool bDone = false;
				clsEPFormDesigner designer =
					DesignerManager.GetPageDesigner(objH.objPageHeader.objTemplate.pageTemplateID);
				// Check if this is a visual control
				System.Windows.Forms.Control c = null;
				Performer.Performer per = objH.owner as Performer.Performer;
				if (per != null)
				{
					if (per.IsControl)
						c = per.GetObject() as System.Windows.Forms.Control;
				}
				else
				{
					c = objH.owner as System.Windows.Forms.Control;
				}
				// Visual controls are deleted through the page designer. Wrappers and non-visual
				// owners go through DeleteNonUIComponent. bDone is set only on that second path,
				// so the node is removed only then. Without a designer nothing is deleted.
				if (c != null && designer != null)
				{
					clsEPDesigner.onDesign_DeleteControl(designer.OwnerPage, objH.owner);
				}
				if (c == null || per != null)
				{
					if (designer != null)
					{
						designer.DeleteNonUIComponent(objH.owner);
						bDone = true;
					}
				}
				if (bDone)
				{
					TreeNode parent = nd.Parent;
					if (parent != null)
					{
						parent.Nodes.Remove(nd);
					}
				}
			}
		}

		public void changePrjname(int PrjID, string newName)
		{
			clsObjNodeType.changePrjname(treeView1.Nodes, PrjID, newName);
		}

		/// <summary>
		/// clsObjNodeType.ReloadPrj returns the node to fill, and the project's contents are then
		/// loaded beneath it.
		/// </summary>
		public void ReloadPrj(int ParentID, EP.clsPrj objPrj)
		{
			TreeNode nd = clsObjNodeType.ReloadPrj(treeView1, ParentID, objPrj.nPrjID);
			clsObjNodeType.loadPrj(this, nd.Nodes, objPrj, true, true, true, false, true);
		}

		private void treeView1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ((e.Button == MouseButtons.Left) && bMouseDown)
			{
				// Cleared before any checks, so a press that starts on empty space or an
				// undraggable node does not try again during the same press.
				bMouseDown = false;
				// search for a drag node;
				System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
				TreeNode nd = treeView1.GetNodeAt(p);
				if (nd != null)
				{
					clsObjNodeType objNode = (clsObjNodeType)nd.Tag;
					if (objNode.type == enumObjNodeTypes.PRJ)
					{
						dragPage = null;
						dragPrj = (clsPrj)objNode.data;
						// Project ID 1 is the root project and never starts a drag.
						if (dragPrj.nPrjID == 1) // do not move root project
						{
							dragPrj = null;
							return;
						}
						treeView1.SelectedNode = nd;
						ndDrag = nd;
						DragDropEffects dropEffect =
							treeView1.DoDragDrop(dragPrj, DragDropEffects.All);
						if (dropEffect == DragDropEffects.Move)
						{
							return ;
						}
					}
					else if (objNode.type == enumObjNodeTypes.PAGETEMPLATE)
					{
						dragPrj = null;
						dragPage = (clsPageTemplateHeader)objNode.data;
						// A project's home page template never starts a drag.
						if (frmMain.objMainForm.objPrj.IsProjHomePage(dragPage.pageTemplateID))
						{
							dragPage = null;
							return;
						}
						treeView1.SelectedNode = nd;
						ndDrag = nd;
						DragDropEffects dropEffect =
							treeView1.DoDragDrop(dragPage, DragDropEffects.All);
					}
				}
			}
		}

		/// <summary>
		/// Runs for every drag over the tree. The screen point is converted to tree coordinates,
		/// the target is checked, the drop highlight is moved, and the tree scrolls when the cursor
		/// is near the top or bottom.
		/// </summary>
		private void treeView1_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			bool bReady = false;
			bool bCheck = true;
			System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
			p = treeView1.PointToClient(p);
			TreeNode nd = treeView1.GetNodeAt(p);
			if (dragPrj != null)
			{
				if (nd != null)
				{
					clsObjNodeType objPrj = (clsObjNodeType)nd.Tag;
					if (objPrj.type == enumObjNodeTypes.PRJ)
					{
						clsPrj parent = (clsPrj)objPrj.data;
						if (parent.nPrjID != dragPrj.nPrjID)
						{
							// Check if parent is not one of the child projects
							if (frmMain.objMainForm.objPrj.IsChild(dragPrj.nPrjID,
								parent.nPrjID) == false
							&& frmMain.objMainForm.objPrj.IsDirectChild(parent.nPrjID,
								dragPrj.nPrjID) == false)
							{
								bReady = true;
							}
							if (bReady)
							{
								e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
								if (ndDrop != nd && ndDrop != null)
								{
									ndDrop.BackColor = System.Drawing.Color.White;
								}
								ndDrop = nd;
								ndDrop.BackColor = System.Drawing.Color.GreenYellow;
							}
							else
							{
								e.Effect = DragDropEffects.None;
							}
						}
					}
				}
			}
			else if (dragPage != null)
			{
				if (nd != null)
				{
					clsObjNodeType objPrj = (clsObjNodeType)nd.Tag;
					// Both PRJ and PAGETEMPLATELIST nodes carry a clsPrj, so either can take a
					// page template, as long as it is a different project from the one holding it
					// now.
					if (objPrj.type == enumObjNodeTypes.PRJ
					|| objPrj.type == enumObjNodeTypes.PAGETEMPLATELIST)
					{
						clsPrj parent = (clsPrj)objPrj.data;
						if (parent.nPrjID != dragPage.PrjID)
						{
							bReady = true;
						}
					}
					if (bReady)
					{
						e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
						if (ndDrop != nd && ndDrop != null)
						{
							ndDrop.BackColor = System.Drawing.Color.White;
						}
						ndDrop = nd;
						ndDrop.BackColor = System.Drawing.Color.GreenYellow;
					}
					else
					{
						e.Effect = DragDropEffects.None;
					}
				}
			}
			else // not a valid drag
			{
				// Drags not started in this tree change neither the effect, the highlight nor the
				// scroll position.
				bCheck = false;
			}
			if (bCheck)
			{
				if (!bReady)
				{
					if (ndDrop != null)
					{
						ndDrop.BackColor = System.Drawing.Color.White;
						ndDrop = null;
					}
				}
				// Enable scrolling during drag and drop by dragging to top or bottom
				int delta1, delta2;
				// Within one item height of the top, each step of more than nDeltaDragMove pixels
				// brings the nearest hidden node above into view. If there is none under TopNode,
				// its ancestors are tried in turn.
				if (p.Y < treeView1.ItemHeight)
				{
					delta1 = p.Y - y0;
					if (delta1 < 0) delta1 = -delta1;
					delta2 = p.X - x0;
					if (delta2 < 0) delta2 = -delta2;
					if (delta2 < delta1)
						delta2 = delta1;
					if (delta2 > nDeltaDragMove)
					{
						y0 = p.Y;
						x0 = p.X;
						// scroll 1 line back
						TreeNode ndUp = treeView1.TopNode;
						while (ndUp != null)
						{
							TreeNode tmp = clsObjNodeType.FindInvisibleNodeUp(ndUp);
							if (tmp != null)
							{
								tmp.EnsureVisible();
								break;
							}
							ndUp = ndUp.Parent;
						}
					}
				}
				else if (p.Y > treeView1.ClientSize.Height - treeView1.ItemHeight)
				{
					delta1 = p.Y - y0;
					if (delta1 < 0) delta1 = -delta1;
					delta2 = p.X - x0;
					if (delta2 < 0) delta2 = -delta2;
					if (delta2 < delta1)
						delta2 = delta1;
					if (delta2 > nDeltaDragMove)
					{
						y0 = p.Y;
						x0 = p.X;
						// scroll 1 line forward
						TreeNode ndDown = treeView1.GetNodeAt(p);
						if (ndDown != null)
						{
							ndDown = clsObjNodeType.FindInvisibleNodeDn(ndDown);
						}
						if (ndDown != null)
						{
							ndDown.EnsureVisible();
						}
					}
				}
			}
		}

		private void treeView1_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			bool bReady = false;
			System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
			p = treeView1.PointToClient(p);
			TreeNode nd = treeView1.GetNodeAt(p);
			// The project drop repeats DragOver's checks, since a drop can arrive at a point
			// DragOver rejected. It then re-parents the project in storage and has the main form
			// reload it.
			if (dragPrj != null)
			{
				if (nd != null)
				{
					clsObjNodeType objPrj = (clsObjNodeType)nd.Tag;
					if (objPrj.type == enumObjNodeTypes.PRJ)
					{
						clsPrj parent = (clsPrj)objPrj.data;
						// can not drag a directory onto itself
						if (parent.nPrjID != dragPrj.nPrjID)
						{
							// Check if parent is not one of the child projects
							if (frmMain.objMainForm.objPrj.IsChild(dragPrj.nPrjID,
								parent.nPrjID) == false
							&& frmMain.objMainForm.objPrj.IsDirectChild(parent.nPrjID,
								dragPrj.nPrjID) == false)
							{
								bReady = true;
							}
							if (bReady)
							{
								frmMain.objMainForm.objPrj.setParentPrj(parent.nPrjID, dragPrj.nPrjID);
								frmMain.objMainForm.ReloadPrj(parent.nPrjID, dragPrj);
							}
						}
					}
				}
				dragPrj = null;
			}
			else if (dragPage != null)
			{
				if (nd != null)
				{
					clsObjNodeType objPrj = (clsObjNodeType)nd.Tag;
					if (objPrj.type == enumObjNodeTypes.PRJ
					|| objPrj.type == enumObjNodeTypes.PAGETEMPLATELIST)
					{
						clsPrj parent = (clsPrj)objPrj.data;
						// can not drag a page on t top of itself
						if (dragPage != null && parent.nPrjID != dragPage.PrjID)
						{
							int NewPrjID = parent.nPrjID;
							int OldPrjID = dragPage.PrjID;
							// The page template's project is changed in storage first, then in the
							// header, and then its tree node is moved.
							frmMain.objMainForm.objPrj.UpdatePageTemplateProject(
								dragPage.pageTemplateID, NewPrjID);
							dragPage.PrjID = NewPrjID;

							// A PRJ target is retargeted to its PAGETEMPLATELIST child. If it has
							// none, the node is added straight under the project node.
							if (objPrj.type == enumObjNodeTypes.PRJ)
							{
								for (int i = 0; i < nd.Nodes.Count; ++i)
								{
									clsObjNodeType objType = (clsObjNodeType)nd.Nodes[i].Tag;
									if (objType.type == enumObjNodeTypes.PAGETEMPLATELIST)
									{
										nd = nd.Nodes[i];
										break;
									}
								}
							}
							TreeNode parentNd = ndDrag.Parent;
							parentNd.Nodes.Remove(ndDrag);
							nd.Nodes.Add(ndDrag);
						}
					}
				}
				dragPage = null;
			}
			// The highlight and drag node are always cleared here, whether or not anything moved.
			if (ndDrop != null)
			{
				ndDrop.BackColor = System.Drawing.Color.White;
				ndDrop = null;
			}
			ndDrag = null;
		}

		/// <summary>
		/// F2 works while the tree has focus because KeyPreview is set on the form.
		/// </summary>
		private void frmPrjExplorer_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// toggle between design and run time
			if (e.KeyCode == Keys.F2) // F2
			{
				frmMain.objMainForm.toggleDesignRun();
			}
		}

		private void treeView1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void frmPrjExplorer_Activated(object sender, System.EventArgs e)
		{
			EPControl.clsAppGlobals.frmActive = this;
		}

		/// <summary>
		/// Loads children on first expansion. RemoveNodeToBeLoaded returns the marker node, or null
		/// once the level is loaded. A NodeProperties marker supplies its own LoadType as the type
		/// to load. Otherwise the expanded node's own tag loads, always into nd.Nodes.
		/// </summary>
		private void treeView1_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			TreeNode nd = e.Node;
			// insert child node and set to loaded
			if (nd != null)
			{
				TreeNode nd2 = clsObjNodeType.RemoveNodeToBeLoaded(nd.Nodes);
				if (nd2 != null)
				{
					clsObjNodeType obj;
					if (nd2.Tag is NodeProperties)
					{
						obj = nd2.Tag as NodeProperties;
						obj.type = ((NodeProperties)obj).LoadType;
					}
					else
					{
						obj = (clsObjNodeType)nd.Tag;
					}
					obj.LoadNextLevel(nd.Nodes, null);
				}
			}
		}

		/// <summary>
		/// The first top-level node is taken as the application node. It is selected and expanded,
		/// then the add dialog opens with sName preselected.
		/// </summary>
		public void AddChildToApp(string sName)
		{
			SelectFirstNode();
			addChildToApp(treeView1.Nodes[0], sName);
		}

		/// <summary>
		/// Searches only the direct children of the first top-level node. Each performer's
		/// StaticTypeName is upper-cased but sName is not, so sName must be upper case to match:
		/// "ABC" matches a type named "Abc", but "Abc" does not.
		/// </summary>
		public void FinsChildInApp(string sName)
		{
			// serach for an object type by its name (for children only)
			SelectFirstNode();
			for (int i = 0; i < treeView1.Nodes[0].Nodes.Count; ++i)
			{
				EP.clsObjNodeType objNode = treeView1.Nodes[0].Nodes[i].Tag as EP.clsObjNodeType;
				if (objNode != null
				&& objNode.type == enumObjNodeTypes.CONTROL)
				{
					EP.clsControlHeader objH = objNode.data as EP.clsControlHeader;
					if (objH != null)
					{
						EPControl.IPerformer p = objH.OwnerPerformer;
						if (p != null
						&& ((EPControl.Iepid)p).StaticTypeName.ToUpper() == sName)
						{
							treeView1.SelectedNode = treeView1.Nodes[0].Nodes[i];
							return;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Adds a non-visual performer to the application from the add dialog. When the chosen type
		/// is SingleInstance and any application child already has exactly the same runtime type,
		/// nothing is added.
		/// </summary>
		private void addChildToApp(System.Windows.Forms.TreeNode appNode, string sName)
		{
			dlgAddNonUIPerformer dlgData = new dlgAddNonUIPerformer();
			dlgData.AddTypes();
			if (sName != null && sName.Length > 0)
			{
				dlgData.SelectPerformer(sName);
			}

			if (EPControl.clsAppGlobals.ShowModule(dlgData, this) ==
				DialogResult.OK)
			{
				EPControl.clsControlType ct = dlgData.objRet;
                EPControl.IForAppOnly single = ct.obj as EPControl.IForAppOnly;
                bool bAddNew = true;
                if (single != null && single.SingleInstance == true)
                {
					// Search for matching performer type
                    System.Type t = single.GetType();
					for (int i = 0; i < frmMain.objApp.ControlCount; ++i)
					{
						EPControl.IPerformer p = frmMain.objApp.GetChild(i);
						if (p != null)
						{
							System.Type t2 = p.GetType();
							if (t.Equals(t2))
							{
								bAddNew = false;
								break;
							}
						}
					}
                }

                if (bAddNew)
                {
					// The added performer comes from a new clsControlType built from the same
					// assembly index and type, not from the dialog's ct.obj.
					EPControl.clsControlType ct2 = new EPControl.clsControlType(ct.AssemblyIndex,
						                                         ct.ControlType);
					EPControl.IPerformer p = ct2.obj as EPControl.IPerformer;
					frmMain.objApp.AddNewChild(p);
					((EPControl.IProperties)frmMain.objApp).Changed = true;
					p.setDefault();
					// A stand-alone header with pageID 0 stands for the application, matching
					// FindPerformer's rule that page id 0 means an application child.
					clsPageHeader ph = new clsPageHeader();
					ph.pageID = 0;
					ph.pageName = "Application";
					ph.imgMan = this;
					// The first two children of the application node are kept; every control node
					// after them is removed and reloaded, so the list includes the new performer.
					while (appNode.Nodes.Count > 2)
						appNode.Nodes.RemoveAt(2);
					clsObjNodeType.loadControls(appNode.Nodes, ph, false, true, null);
                }
			}
		}

		/// <summary>
		/// Refreshes one event node after its handler changed elsewhere. The performer node is
		/// found by page and control id, then the event node by event ID. The owning page is loaded
		/// if needed, and the owner and event are re-fetched from the page. Then the node, its
		/// EVENT ancestors and the property window are updated. Nothing happens when either node is
		/// missing.
		/// </summary>
		public void UpdateEvent(int pageID, int ControlID, EPControl.IEvent e)
		{
			TreeNode nd = FindPerformer(treeView1.Nodes, pageID, ControlID);
			if (nd != null)
			{
				nd = FindEvent(nd.Nodes, e);
				if (nd != null)
				{
					EP.clsObjNodeType objNode = (EP.clsObjNodeType)nd.Tag;
					EventHeader evHeader = objNode.data as EventHeader;
					// If the page has not been loaded (instanciated) do it now
					if (evHeader.objControl.objPageHeader.objTemplate.page == null)
					{
						loadPageTemplate(evHeader.objControl.objPageHeader.objTemplate);
					}
                    if (evHeader.objControl.objPageHeader.objTemplate.page != null)
                    {
						frmMain.objMainForm.objPrj.LoadPageEventHandlers(evHeader.objControl.objPageHeader.objTemplate.page);
						evHeader.objControl.owner = evHeader.objControl.objPageHeader.objTemplate.page.FindComponentByID(ControlID);
						if (evHeader.objControl.owner != null)
						{
							e = evHeader.objControl.owner.getEventByID(e.ID);
						}
                    }
					evHeader.Event = e;
					nd.Text = evHeader.ToString();
					if (e.hasHandler())
					{
						nd.ImageIndex = 14;
						nd.SelectedImageIndex = 14;
					}
					else
					{
						nd.ImageIndex = 13;
						nd.SelectedImageIndex = 13;
					}

					// update the parent nodes as well
					TreeNode parent = nd.Parent;
					while (parent != null)
					{
						if (((EP.clsObjNodeType)parent.Tag).type != enumObjNodeTypes.EVENT)
							break;
						evHeader = ((EP.clsObjNodeType)parent.Tag).data as EventHeader;
						parent.Text = evHeader.ToString();
						if (evHeader.Event.hasHandler())
						{
							parent.ImageIndex = 14;
							parent.SelectedImageIndex = 14;
						}
						else
						{
							parent.ImageIndex = 13;
							parent.SelectedImageIndex = 13;
						}
						parent = parent.Parent;
					}

					OnSelectNode(nd);
				}
			}
		}
		/// <summary>
		/// Recursive search by event ID. EVENT nodes are matched and then searched for nested
		/// events. The first EVENTLIST among siblings is searched and ends the loop whether or not
		/// it matched. Other node types are skipped without descending.
		/// </summary>
		private System.Windows.Forms.TreeNode FindEvent(System.Windows.Forms.TreeNodeCollection nodeParent,
			EPControl.IEvent e)
		{
			EP.clsObjNodeType objNode;
			EventHeader evHeader;

			TreeNode nd = null;
			for (int i = 0; i < nodeParent.Count; ++i)
			{
				objNode = (EP.clsObjNodeType)nodeParent[i].Tag;
				if (objNode.type == enumObjNodeTypes.EVENT)
				{
					evHeader = objNode.data as EventHeader;
					if (evHeader.Event.ID == e.ID)
					{
						nd = nodeParent[i];
						break;
					}
					nd = FindEvent(nodeParent[i].Nodes, e);
					if (nd != null)
					{
						break;
					}
				}
				else if (objNode.type == enumObjNodeTypes.EVENTLIST)
				{
					nd = FindEvent(nodeParent[i].Nodes, e);
					break;
				}
			}
			return nd;
		}

		/// <summary>
		/// Descends only through CONTROL nodes and returns the first one whose ControlID matches,
		/// or null.
		/// </summary>
		private System.Windows.Forms.TreeNode FindChild(System.Windows.Forms.TreeNodeCollection nodeParent, int ControlID)
		{
			EP.clsObjNodeType objNode;
			EP.clsControlHeader objHeader;
			TreeNode nd = null;
			for (int i = 0; i < nodeParent.Count; ++i)
			{
				objNode = (EP.clsObjNodeType)nodeParent[i].Tag;
				if (objNode.type == enumObjNodeTypes.CONTROL)
				{
					objHeader = objNode.data as EP.clsControlHeader;
					if (objHeader.ControlID == ControlID)
					{
						nd = nodeParent[i];
						break;
					}
					nd = FindChild(nodeParent[i].Nodes, ControlID);
					if (nd != null) break;
				}
			}
			return nd;
		}
		/// <summary>
		/// A null collection means the whole tree. An APP node answers pageID 0: ControlID 0 gives
		/// the node itself and any other ControlID searches its controls. A matching PAGE node
		/// gives itself for ControlID 0, otherwise its child control. For example, (0, 5) finds
		/// control 5 under the application and (12, 0) finds page node 12. Other node types are
		/// searched recursively; PAGE nodes that do not match are not entered.
		/// </summary>
		private System.Windows.Forms.TreeNode FindPerformer(System.Windows.Forms.TreeNodeCollection nodeParent, int pageID, int ControlID)
		{
			EP.clsObjNodeType objNode;
			EP.clsPageHeader objHeader;
			TreeNode nd = null;

			if (nodeParent == null)
				nodeParent = this.treeView1.Nodes;

			for (int i = 0; i < nodeParent.Count; ++i)
			{
				objNode = (EP.clsObjNodeType)nodeParent[i].Tag;
				if (objNode.type == enumObjNodeTypes.APP)
				{
				    if ((pageID == 0 && ControlID == 0))
				    {
					    nd = nodeParent[i];
					    break;
				    }
				    else if ((pageID == 0 && ControlID != 0))
				    {
					    nd = FindChild(nodeParent[i].Nodes, ControlID);
					    break;
				    }
				}
				else if (objNode.type == enumObjNodeTypes.PAGE)
				{
					objHeader = objNode.data as EP.clsPageHeader;
					if (objHeader.pageID == pageID)
					{
						if (ControlID == 0)
						{
							nd = nodeParent[i];
						}
						else
						{
							nd = FindChild(nodeParent[i].Nodes, ControlID);
						}
						break;
					}
				}
				else
				{
					nd = FindPerformer(nodeParent[i].Nodes, pageID, ControlID);
					if (nd != null) break;
				}
			}
			return nd;
		}

		/// <summary>
		/// Part of IImageListMan, delegated to imgMan, which indexes imageListTreeview.
		/// </summary>
		public int GetImageIndex(EPControl.IPerformer p)
		{
			return imgMan.GetImageIndex(p);
		}
		public bool UseDefaultIcon
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Maps standard icons to positions in imageListTreeview; any unlisted icon gets 0. Event's
		/// 13 is the same index event nodes get when they have no handler.
		/// </summary>
		public int StandardImage(enumProjectIcons ico)
		{
			switch ( ico)
			{
				case enumProjectIcons.Event: return 13; // .Event
				case enumProjectIcons.Events: return 12; // .Events
				case enumProjectIcons.Method: return 17; // .Method
				case enumProjectIcons.Methods: return 9; // .Methods
				case enumProjectIcons.Action: return 10; // .Action
				case enumProjectIcons.Properties: return 6; // .Properties
				case enumProjectIcons.Property: return 7; // .Property
				case enumProjectIcons.MultiPropDialog: return 24;
				case enumProjectIcons.MultiPropList: return 25;
				case enumProjectIcons.Database: return 22;
				case enumProjectIcons.Property_Readonly: return 26;
				case enumProjectIcons.Property_event: return 27;
				case enumProjectIcons.Property_method: return 28;
				case enumProjectIcons.Property_performer: return 29;
				case enumProjectIcons.Property_performer_readOnly: return 30;

				default:
					return 0;
			}
		}

		public EPControl.LibItemData GetLibItem()
		{
			return null;
		}

		/// <summary>
		/// Performers created through this provider are application children.
		/// </summary>
		public EPControl.enumChildCreation CreationType
		{
			get
			{
				return EPControl.enumChildCreation.APPCHILD;
			}
		}

		public void SelectFirstNode()
		{
			// Assumes at least one top-level node exists.
			treeView1.SelectedNode = treeView1.Nodes[0];
			treeView1.SelectedNode.Expand();
		}

		/// <summary>
		/// Called when a page designer adds a performer. The designer's performer is the parent. A
		/// parent with ParentID -1 is a page, so the lookup uses (page id, 0) to reach the page
		/// node; otherwise it uses (ParentID, ID) to reach the parent control's node. The new
		/// performer is then loaded under that node, with h being the node data as a clsPageHeader,
		/// or null.
		/// </summary>
		private void clsEPDesigner_OnAddPerformer(object sender, object data)
		{
			EPControl.IPerformer p = data as EPControl.IPerformer;
			if (sender is clsEPDesigner
			&& p != null)
			{
				clsEPDesigner designer = (clsEPDesigner)sender;
				EPControl.IPerformer parent = designer.performer;
				if (parent != null)
				{
					int ParentID = parent.ParentID;
					int ID = ((EPControl.Iepid)parent).ID;
					if (ParentID == -1) // page
					{
						ParentID = ID;
						ID = 0;
					}
					TreeNode nd = FindPerformer(treeView1.Nodes,
						ParentID, ID);
					if (nd != null)
					{
						EP.clsObjNodeType obj;
						obj = nd.Tag as clsObjNodeType;
						EP.clsPageHeader h = obj.data as clsPageHeader;
						clsObjNodeType.loadSubPerformer(nd.Nodes, h, p, true, true, null);
					}
				}
			}
		}
	}
}
