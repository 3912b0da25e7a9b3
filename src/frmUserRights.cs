/*
 * Shows the application and its projects as a tree, colours each node by the access rights of one
 * account, and lets the Edit button change those rights. The caller runs LoadProjects to build the
 * tree, then SetUser to read the account and paint it, then Start to show the form. Node
 * background colours are the only record of rights inside the tree: setUserColor paints them from
 * objUser, and the Edit handler reads them back through getRights to find inherited rights before
 * writing changes to objUser and to frmMain.objMainForm.objPrj. On closing, redundant project
 * entries are deleted, and a failure there is kept in excp for Start to rethrow.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Summary description for frmUserRights.
	/// </summary>
	public class frmUserRights : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton btEdit;
		private System.Windows.Forms.ToolBarButton btHelp;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.TreeView treeView1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Each background colour stands for one permission level, and getRights maps these same
		/// colours back to numbers, so changing a colour here changes how rights are read back from
		/// the tree. Any granted level draws text in cActive, and no permission draws it in
		/// cInActive.
		/// </summary>
		System.Drawing.Color cAdmin = Color.LightPink;
		System.Drawing.Color cDesigner = Color.GreenYellow;
		System.Drawing.Color cView = Color.Yellow;
		System.Drawing.Color cNone = System.Drawing.Color.White;
		System.Drawing.Color cActive = Color.Red;
		System.Drawing.Color cInActive = Color.Black;

		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ToolBarButton btAdmin;
		private System.Windows.Forms.ToolBarButton sep1;
		private System.Windows.Forms.ToolBarButton sep2;
		private System.Windows.Forms.ToolBarButton btDesign;
		private System.Windows.Forms.ToolBarButton btViewer;

		/// <summary>
		/// The account being shown and edited; it is null until SetUser reads one, and the toolbar
		/// and Closing handlers do nothing while it is null.
		/// </summary>
		public clsUser objUser = null;

		/// <summary>
		/// Set only by the Closing handler when deleting rights fails, so that Start can throw it
		/// to its caller once ShowModule returns.
		/// </summary>
		System.Exception excp = null;


		public frmUserRights()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Localized texts fill the title and the buttons at indexes 0, 1, 4, 5 and 6; indexes
			// 2 and 3 are the separators, so these indexes depend on the AddRange order in
			// InitializeComponent.
			this.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 83);
			this.toolBar1.Buttons[0].Text = frmMain.objUIText.GetText(EPControl.ep.objButtons, 1);
			this.toolBar1.Buttons[1].Text = frmMain.objUIText.GetText(EPControl.ep.objButtons, 5);
			this.toolBar1.Buttons[4].Text = frmMain.objUIText.GetText(EPControl.ep.objButtons, 11);
			this.toolBar1.Buttons[5].Text = frmMain.objUIText.GetText(EPControl.ep.objButtons, 12);
			this.toolBar1.Buttons[6].Text = frmMain.objUIText.GetText(EPControl.ep.objButtons, 13);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components such as the timer and image list are released only on an explicit
			// Dispose, not from the finalizer path.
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
			System.Configuration.AppSettingsReader configurationAppSettings = new System.Configuration.AppSettingsReader();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmUserRights));
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.sep1 = new System.Windows.Forms.ToolBarButton();
			this.sep2 = new System.Windows.Forms.ToolBarButton();
			this.btDesign = new System.Windows.Forms.ToolBarButton();
			this.btHelp = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.btEdit = new System.Windows.Forms.ToolBarButton();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btAdmin = new System.Windows.Forms.ToolBarButton();
			this.btViewer = new System.Windows.Forms.ToolBarButton();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.ImageIndex = -1;
			this.treeView1.Location = new System.Drawing.Point(0, 40);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new System.Drawing.Size(80, 120);
			this.treeView1.TabIndex = 2;
			// 
			// sep1
			// 
			this.sep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// sep2
			// 
			this.sep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btDesign
			// 
			this.btDesign.ImageIndex = ((int)(configurationAppSettings.GetValue("btDesign.ImageIndex", typeof(int))));
			this.btDesign.Pushed = true;
			this.btDesign.Text = "Designer";
			// 
			// btHelp
			// 
			this.btHelp.ImageIndex = 1;
			this.btHelp.Text = "Help";
			this.btHelp.Visible = false;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btEdit
			// 
			this.btEdit.ImageIndex = 0;
			this.btEdit.Text = "Edit";
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						 this.btEdit,
																						 this.btHelp,
																						 this.sep1,
																						 this.sep2,
																						 this.btAdmin,
																						 this.btDesign,
																						 this.btViewer});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(448, 42);
			this.toolBar1.TabIndex = 1;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// btAdmin
			// 
			this.btAdmin.ImageIndex = 2;
			this.btAdmin.Pushed = true;
			this.btAdmin.Text = "Admin";
			// 
			// btViewer
			// 
			this.btViewer.ImageIndex = 4;
			this.btViewer.Pushed = true;
			this.btViewer.Text = "Viewer";
			// 
			// frmUserRights
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(448, 266);
			this.Controls.Add(this.treeView1);
			this.Controls.Add(this.toolBar1);
			this.Name = "frmUserRights";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "User rights";
			this.Resize += new System.EventHandler(this.frmUserRights_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmUserRights_Closing);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Places the tree under the toolbar and stretches it across the client area. Its height is
		/// set only when the client is taller than the toolbar, so the height is never set to zero
		/// or a negative value.
		/// </summary>
		private void frmUserRights_Resize(object sender, System.EventArgs e)
		{
			treeView1.Left = 0;
			treeView1.Top = toolBar1.Height;
			treeView1.Width = this.ClientSize.Width;
			if(this.ClientSize.Height > toolBar1.Height)
				treeView1.Height = this.ClientSize.Height - toolBar1.Height;

		}

		/// <summary>
		/// Rebuilds the tree from scratch with one "This application" root node, whose image index
		/// is the numeric value of its node type. It must run before SetUser, because the colouring
		/// code reads treeView1.Nodes[0].
		/// </summary>
		public void LoadProjects()
		{
			this.treeView1.BeginUpdate();
			this.treeView1.Nodes.Clear();

			this.Cursor = Cursors.WaitCursor;
			clsObjNodeType nt = new clsObjNodeType();
			nt.type = enumObjNodeTypes.APP;
			nt.data = frmMain.objApp;
			TreeNode nApp = new TreeNode("This application");
			nApp.Tag = nt;
			nApp.ImageIndex = (int)nt.type;
			nApp.SelectedImageIndex = (int)nt.type;
			treeView1.Nodes.Add(nApp);

			// Fills the root with the project nodes; BeginUpdate and EndUpdate around this work
			// keep the tree from repainting once for each added node.
			clsObjNodeType.loadAllProjects(null, nApp.Nodes, true, false, false, false, false);
			treeView1.EndUpdate();
			treeView1.ExpandAll();
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// Depth-first search below nd for the project node whose clsPrj.nPrjID equals
		/// prjRights.prjID. It returns the first match or null. Every visited node must carry a
		/// clsObjNodeType tag, or the cast throws.
		/// </summary>
		private TreeNode findNode(TreeNode nd, clsPrjPermissions prjRights)
		{
			TreeNode ndret = null;
			clsObjNodeType nt = (clsObjNodeType)nd.Tag;
			if(nt.type == enumObjNodeTypes.PRJ)
			{
				clsPrj prj = (clsPrj)nt.data;
				if(prj.nPrjID == prjRights.prjID)
					return nd;
			}

			for(int i = 0; i < nd.Nodes.Count; i ++)
			{
				ndret = this.findNode(nd.Nodes[i], prjRights);
				if(ndret != null)
					break;
			}
			return ndret;
		}
		/// <summary>
		/// Colours the subtree of one project entry. When nd is null, the node is found by project
		/// ID from the root. An entry with no matching node is ignored.
		/// </summary>
		private void SetPrjColors(clsPrjPermissions prjRights, TreeNode nd)
		{
			if(nd == null)
				nd = this.findNode(treeView1.Nodes[0], prjRights);

			if(nd != null)
			{
				Color cBack, cFore;
				enumPermission perm = enumPermission.None;
				try
				{
					// Any exception while reading the entry's rights leaves perm at None, which
					// paints nothing, because setTVcolor never applies the None colour.
					perm = (enumPermission)(prjRights.permissions.AccRights);
				}
				catch {}

				this.makeTVcolor(perm, out cBack, out cFore);
				this.setTVcolor(nd, cBack, cFore);
			}
		}
		/// <summary>
		/// Maps a permission to its background and text colours; any value other than Admin,
		/// Designer or Viewer gets cNone and cInActive.
		/// </summary>
		private void makeTVcolor(enumPermission p, out Color cBack, out Color cFore)
		{
			switch(p)
			{
				case enumPermission.Admin:
					cBack = cAdmin;
					cFore = cActive;
					break;

				case enumPermission.Designer:
					cBack = cDesigner;
					cFore = cActive;
					break;

				case enumPermission.Viewer:
					cBack = cView;
					cFore = cActive;
					break;

				default:
					cBack = cNone;
					cFore = cInActive;
					break;
			}
		}
		/// <summary>
		/// Paints nd and its whole subtree, but only ever raises the colour, never lowers it. For
		/// example, Admin overwrites anything. Designer overwrites everything except Admin and
		/// Designer. Viewer overwrites only uncoloured nodes. cNone never changes a node. The
		/// recursion continues into children even when the node itself is left unchanged.
		/// </summary>
		private void setTVcolor(TreeNode nd, Color cBack, Color cFore)
		{
			bool bChange = false;
			if(cBack == cAdmin)
			{
				if(nd.BackColor != cAdmin)
					bChange = true;
			}
			else if(cBack == cDesigner)
			{
				if((nd.BackColor != cAdmin)
					&& (nd.BackColor != cDesigner))
					bChange = true;
			}
			else if(cBack == cView)
			{
				if((nd.BackColor != cAdmin)
					&& (nd.BackColor != cDesigner)
					&& (nd.BackColor != cView))
					bChange = true;
			}
			
			if(bChange)
			{
				nd.BackColor = cBack;
				nd.ForeColor = cFore;
			}

			// Children inherit the same colours, so a project's rights cover its subprojects
			// unless one of them already has a stronger colour.
			for(int i = 0; i < nd.Nodes.Count; i ++)
			{
				this.setTVcolor(nd.Nodes[i], cBack, cFore);
			}
		}
		/// <summary>
		/// Resets every node at every depth to no permission. This is needed before repainting,
		/// because setTVcolor cannot lower a colour.
		/// </summary>
		private void clearColor(TreeNodeCollection nodes)
		{
			for(int i = 0; i < nodes.Count; i ++)
			{
				nodes[i].BackColor = cNone;
				nodes[i].ForeColor = cInActive;
				if(nodes[i].Nodes.Count > 0)
					clearColor(nodes[i].Nodes);
			}
		}
		/// <summary>
		/// Paints the whole tree with the account's application-level rights, starting from the
		/// root node; any exception while reading them means None.
		/// </summary>
		private void setAppColor()
		{
			enumPermission perm = enumPermission.None;
			try
			{
				perm = (enumPermission)(objUser.permissions.AccRights);
			}
			catch {}

			System.Drawing.Color cBack, cFore;
			makeTVcolor(perm, out cBack, out cFore);
			setTVcolor(treeView1.Nodes[0], cBack, cFore);
		}
		/// <summary>
		/// The order matters: clear all nodes, paint the application rights over the whole tree,
		/// then layer each project entry on top. The project entries are applied only when
		/// isAppAdmin returns false, so an application admin's tree stays coloured by the
		/// application rights alone.
		/// </summary>
		private void setUserColor()
		{
			this.clearColor(treeView1.Nodes);
			this.setAppColor();

			if(objUser.isAppAdmin() == false && objUser.prjPermissions != null)
			{
				for(int i = 0; i < objUser.prjPermissions.Length; i ++)
					this.SetPrjColors(objUser.prjPermissions[i], null);
			}
		}
		/// <summary>
		/// Reads either group rights or a user by account ID. The result becomes objUser only when
		/// it is not null, and only then are the title and colours updated.
		/// </summary>
		public void SetUser(int accID, bool bGroup)
		{
			if(bGroup)
				this.objUser = frmMain.objMainForm.objPrj.ReadGroupRights(accID);
			else
				this.objUser = frmMain.objMainForm.objPrj.ReadUser(accID, false);

			if(objUser != null)
			{
				this.Text = "User rights - Account name: " + objUser.AccName;

				this.setUserColor();
			}
		}
		/// <summary>
		/// The timer runs the resize layout once shortly after the form is shown. Any exception
		/// recorded by the Closing handler before ShowModule returns is thrown here to the caller.
		/// </summary>
		public void Start(Form owner)
		{
			this.timer1.Enabled = true;

			EPControl.clsAppGlobals.ShowModule(this, owner);

			if(excp != null)
				throw excp;
		}
		/// <summary>
		/// Runs once: the timer switches itself off before laying out the tree.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Enabled = false;
			frmUserRights_Resize(sender, null);
		}
		/// <summary>
		/// Reads a node's rights back from its colour: 1 for the admin colour, 2 for the designer
		/// colour, 4 for the viewer colour, and 0 for anything else. The Edit handler passes these
		/// numbers to the permission dialog and to checkPermissionConflict.
		/// </summary>
		private int getRights(TreeNode nd)
		{
			int nret = 0;

			if(nd.BackColor == cAdmin)
			{
				nret = 1;
			}
			else if(nd.BackColor == cDesigner)
			{
				nret = 2;
			}
			else if(nd.BackColor == cView)
			{
				nret = 4;
			}
			return nret;
		}
		/// <summary>
		/// Walks upward while each node has the same background as its parent, leaving ndParent at
		/// the highest ancestor in that same-coloured run. For example, with App, P1 and P2 all
		/// pink, starting at P2 gives App. If the colour differs at the first step, ndParent keeps
		/// the value the caller passed in.
		/// </summary>
		private void findPrjParent(TreeNode nd, ref TreeNode ndParent)
		{
			if(nd.Parent != null && nd.BackColor == nd.Parent.BackColor)
			{
				ndParent = nd.Parent;
				findPrjParent(nd.Parent, ref ndParent);
			}
		}
		/// <summary>
		/// Returns true when pNew may be set under an inherited permission nOldRights. The new
		/// permission may not be weaker than the inherited one. Examples: Admin is always allowed;
		/// anything below an inherited Admin is refused; Viewer or None under Designer is refused;
		/// None under Viewer is refused.
		/// </summary>
		private Boolean checkPermissionConflict(int nOldRights, enumPermission pNew)
		{
			if(pNew == enumPermission.Admin)
				return true;

			enumPermission pOld = enumPermission.None;
			try
			{
				pOld = (enumPermission)(nOldRights);
			}
			catch {}

			if(pOld == enumPermission.Admin)
				return false;

			if(pOld == enumPermission.Designer)
			{
				if((pNew == enumPermission.Viewer) || pNew == enumPermission.None)
					return false;
			}
			else if(pOld == enumPermission.Viewer)
			{
				if(pNew == enumPermission.None)
					return false;
			}
			return true;
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(treeView1.SelectedNode == null || objUser == null)
				return;

			bool bret;
			
			clsEditRights editUser = objUser as clsEditRights;
			clsObjNodeType nt = (clsObjNodeType)treeView1.SelectedNode.Tag;

			// Only the Edit button, at index 0, does anything; the Admin, Designer and Viewer
			// buttons fall to the default case.
			switch(toolBar1.Buttons.IndexOf(e.Button))
			{
				case 0:
                    // Application rights may be changed only when the signed-in account is an
                    // application admin. An account of type clsEditRights skips the last-admin
                    // check. Any other account is stopped from giving up Admin when IsOnlyAdmin
                    // reports it as the only admin.
                    if (nt.type == enumObjNodeTypes.APP)
                    {
                        if (frmMain.objMainForm.IsAppAdmin() == true)
                        {
                            frmPermission frmPerm = new frmPermission();
                            frmPerm.setTitle("", "Application");
                            frmPerm.setPermission(objUser.permissions.AccRights);

                            if (frmPerm.Start(this) == true)
                            {
                                if (frmPerm.ret != enumPermission.Admin)
                                {
                                    if (editUser != null)
                                    {
                                        bret = true;
                                    }
                                    else
                                    {
                                        if (frmMain.objMainForm.objPrj.IsOnlyAdmin(objUser.AccID) == true)
                                        {
                                            EPControl.clsAppGlobals.MsgBox(this,
                                                frmMain.objUIText.GetText(EPControl.ep.objMsg, 67),
                                                frmMain.objUIText.GetText(EPControl.ep.objMsg, 54));
                                            bret = false;
                                        }
                                        else
                                            bret = true;
                                    }
                                }
                                else
                                    bret = true;

                                // The in-memory rights, the stored rights and the colours are all
                                // updated together, so the tree matches what was saved.
                                if (bret == true)
                                {
                                    this.objUser.permissions.AccRights = (int)(frmPerm.ret);
                                    frmMain.objMainForm.objPrj.UpdateUserAppRights(objUser.AccID, (int)(frmPerm.ret), editUser != null);
                                    setUserColor();
                                }
                            }
                        }
                        else
                        {
                            EPControl.clsAppGlobals.MsgBox(this,
                                frmMain.objUIText.GetText(EPControl.ep.objMsg, 68),
                                frmMain.objUIText.GetText(EPControl.ep.objMsg, 54));
                            return;
                        }
                    }
                    else if (nt.type == enumObjNodeTypes.PRJ || nt.type == enumObjNodeTypes.PAGETEMPLATELIST)
                    {
                        clsPrj prj = (clsPrj)nt.data;
                        if (frmMain.objMainForm.IsPrjAdmin(prj.nPrjID, false) == true)
                        {
                            TreeNode ndPrj;
                            if (nt.type == enumObjNodeTypes.PRJ)
                                ndPrj = treeView1.SelectedNode;
                            else
                                ndPrj = treeView1.SelectedNode.Parent;

                            TreeNode ndParent;
                            // An uncoloured node inherits nothing, so no parent lookup is done.
                            // Otherwise the highest same-coloured ancestor is taken as the source
                            // of the inherited rights.
                            if (treeView1.SelectedNode.BackColor == cNone)
                            {
                                ndParent = null;
                            }
                            else
                            {
                                ndParent = ndPrj.Parent;
                                this.findPrjParent(ndPrj, ref ndParent);
                            }
                            int nParentPerm;
                            clsObjNodeType ntinfo;
                            if (ndParent != null)
                            {
                                nParentPerm = this.getRights(ndParent);
                                ntinfo = (clsObjNodeType)ndParent.Tag;
                            }
                            else
                            {
                                nParentPerm = 0;
                                ntinfo = (clsObjNodeType)ndPrj.Tag;
                            }

                            // A project that sits under an inherited Admin cannot be edited, and
                            // the refusal is reported without opening the dialog.
                            if (ndParent != null && nParentPerm == 1) //Parent is admin
                            {
                                bret = false;
                            }
                            else
                            {
                                frmPermission frmPerm = new frmPermission();
                                frmPerm.setTitle("Project name:", prj.sPrjName);
                                // The dialog opens preset to the rights shown by the selected
                                // node's current colour.
                                frmPerm.setPermission(this.getRights(this.treeView1.SelectedNode));

                                if (frmPerm.Start(this) == true)
                                {
                                    // Choosing None removes the project entry from memory and from
                                    // storage, but only when it does not drop below an inherited
                                    // permission.
                                    if (frmPerm.ret == enumPermission.None)
                                    {
                                        if (ndParent != null)
                                            bret = checkPermissionConflict(nParentPerm, frmPerm.ret);
                                        else
                                            bret = true;

                                        if (bret == true)
                                        {
                                            //Erase
                                            if (objUser.prjPermissions != null)
                                            {
                                                if (objUser.prjPermissions.Length <= 1)
                                                {
                                                    objUser.prjPermissions = null;
                                                }
                                                else
                                                {
                                                    // Removes the matching entry by copying the others
                                                    // into an array one shorter. For example, [A, B, C]
                                                    // with B matched becomes [A, C].
                                                    int pos = -1;
                                                    for (int i = 0; i < objUser.prjPermissions.Length; i++)
                                                    {
                                                        if (objUser.prjPermissions[i].prjID == prj.nPrjID)
                                                        {
                                                            pos = i;
                                                            break;
                                                        }
                                                    }
                                                    if (pos >= 0)
                                                    {
                                                        clsPrjPermissions[] perms = new clsPrjPermissions[objUser.prjPermissions.Length - 1];
                                                        for (int i = 0; i < objUser.prjPermissions.Length; i++)
                                                        {
                                                            if (i < pos)
                                                                perms[i] = objUser.prjPermissions[i];
                                                            else if (i > pos)
                                                                perms[i - 1] = objUser.prjPermissions[i];
                                                        }
                                                        objUser.prjPermissions = perms;
                                                    }
                                                }
                                            }
                                            frmMain.objMainForm.objPrj.DeleteProjectRights(prj.nPrjID, objUser.AccID, editUser != null);
                                            setUserColor();
                                        }
                                    }
                                    else //Permission not NONE
                                    {
                                        // For any other permission, an existing entry for this
                                        // project is updated in place and in storage. Without one,
                                        // a new stored entry is added and appended to the array.
                                        // For example, a list of length 2 gets the new entry at
                                        // index 2 of a new array of 3.
                                        if (ndParent != null)
                                            bret = checkPermissionConflict(nParentPerm, frmPerm.ret);
                                        else
                                            bret = true;

                                        if (bret == true)
                                        {
                                            int pos = -1;
                                            if (objUser.prjPermissions != null)
                                            {
                                                for (int i = 0; i < objUser.prjPermissions.Length; i++)
                                                {
                                                    if (objUser.prjPermissions[i].prjID == prj.nPrjID)
                                                    {
                                                        objUser.prjPermissions[i].permissions.AccRights = (int)(frmPerm.ret);
                                                        frmMain.objMainForm.objPrj.UpdateProjectRights(prj.nPrjID, objUser.AccID, (int)(frmPerm.ret), editUser != null);
                                                        pos = i;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (pos < 0)
                                            {
                                                frmMain.objMainForm.objPrj.AddNewProjectRights(prj.nPrjID, objUser.AccID, (int)(frmPerm.ret), editUser != null);
                                                if (objUser.prjPermissions == null)
                                                {
                                                    objUser.prjPermissions = new clsPrjPermissions[1];
                                                    objUser.prjPermissions[0] = new clsPrjPermissions();
                                                    objUser.prjPermissions[0].prjID = prj.nPrjID;
                                                    objUser.prjPermissions[0].permissions.AccRights = (int)(frmPerm.ret);
                                                    pos = 0;
                                                }
                                                else
                                                {
                                                    pos = objUser.prjPermissions.Length;
                                                    clsPrjPermissions[] prms = new clsPrjPermissions[pos + 1];
                                                    for (int i = 0; i < pos; i++)
                                                    {
                                                        prms[i] = objUser.prjPermissions[i];
                                                    }
                                                    prms[pos] = new clsPrjPermissions();
                                                    prms[pos].prjID = prj.nPrjID;
                                                    prms[pos].permissions.AccRights = (int)(frmPerm.ret);
                                                    objUser.prjPermissions = prms;
                                                }
                                            }
                                            setUserColor();
                                        }
                                    }
                                }
                                else
                                    bret = true;
                            }
                            // bret is false only after a non-null ndParent was found, either
                            // because of an inherited Admin or because checkPermissionConflict
                            // refused, so ndParent.Text is available for the message.
                            if (bret == false)
                            {
                                string s = frmMain.objUIText.GetText(EPControl.ep.objMsg, 69);
                                if (ntinfo.type == enumObjNodeTypes.PRJ)
                                    s += " parent ";
                                s += ndParent.Text;
                                EPControl.clsAppGlobals.MsgBox(this,
                                    s,
                                    frmMain.objUIText.GetText(EPControl.ep.objMsg, 54));
                                return;
                            }
                        }
                        else
                        {
                            EPControl.clsAppGlobals.MsgBox(this,
                                frmMain.objUIText.GetText(EPControl.ep.objMsg, 68),
                                frmMain.objUIText.GetText(EPControl.ep.objMsg, 54));
                            return;
                        }
                    }
                    else if (nt.type == enumObjNodeTypes.PAGETEMPLATE)
                    {
                    }
                    break;

				default:
					break;
			}

		}

 
		/// <summary>
		/// Before the form closes, deletes stored project entries that add nothing. This runs only
		/// for an account with project entries. Each entry is checked against its page permissions
		/// and against the other project entries.
		/// </summary>
		private void frmUserRights_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(objUser == null || objUser.prjPermissions == null)
				return;

			this.Cursor = Cursors.WaitCursor;
			try
			{
				int rigts, pos;
				bool bErase;
				clsEditRights editUser = objUser as clsEditRights;

				for(pos = 0; pos < objUser.prjPermissions.Length; pos ++)
				{
					//Check subprojects for permissions
					rigts = objUser.prjPermissions[pos].permissions.AccRights;

					if(objUser.prjPermissions[pos].pagePermissions != null)
					{
						for(int j = 0; j < objUser.prjPermissions[pos].pagePermissions.Length; j ++)
						{
							if(objUser.prjPermissions[pos].pagePermissions[j].permissions.AccRights != (int)enumPermission.None)
							{
								if(rigts == (int)enumPermission.None)
								{
									rigts = objUser.prjPermissions[pos].pagePermissions[j].permissions.AccRights;
								}
								else
								{
									if(objUser.prjPermissions[pos].pagePermissions[j].permissions.AccRights < rigts)
									{
										rigts = objUser.prjPermissions[pos].pagePermissions[j].permissions.AccRights;
									}
								}
							}
						}
					}
					// An entry with no effective rights is deleted. Otherwise it is deleted when
					// another non-None entry with a value at most as large is reported by IsChild
					// for that pair of project IDs.
					if(rigts == (int)enumPermission.None)
						bErase = true;
					else
					{
						bErase = false;
						for(int j = 0; j < objUser.prjPermissions.Length; j ++)
						{
							if(pos != j)
							{
								if(objUser.prjPermissions[j].permissions.AccRights != (int)enumPermission.None)
								{
									if(objUser.prjPermissions[j].permissions.AccRights <= rigts)
									{
										if(frmMain.objMainForm.objPrj.IsChild(objUser.prjPermissions[j].prjID,
											objUser.prjPermissions[pos].prjID))
										{
											bErase = true;
											break;
										}
									}
								}
							}
						}
					}

					if(bErase == true)
					{
						// Only the stored entry is deleted here; objUser.prjPermissions keeps its
						// entries, so the loop indexes stay valid.
						frmMain.objMainForm.objPrj.DeleteProjectRights(
							objUser.prjPermissions[pos].prjID, 
							objUser.AccID,
							editUser != null);
					}
				}
			}
			catch (System.Exception exc)
			{
				// The error text, with its message and stack trace, is stored rather than thrown,
				// so the form can still close; Start throws it afterwards.
				string s = "\r\n***********************************\r\n";
				s += exc.Message + "\r\n" + exc.StackTrace;
				excp = new Exception(s);
			}

			this.Cursor = Cursors.Default;
		}

	}
}
