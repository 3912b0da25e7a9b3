/*
 * A window for managing project user accounts and user groups. It shows a tree of groups on the
 * left and, on the right, either a read-only grid of accounts or a notes box, with a draggable
 * splitter between them. Selecting a tree node picks which pane is shown, reloads the "Account"
 * table from the project file for user-list nodes, and enables toolbar buttons according to the
 * logged-in user's admin rights. Toolbar clicks re-check those rights, then open add, edit, delete
 * or rights dialogs, which update both frmMain.objMainForm.objPrj and the in-memory DataSet or
 * tree. Dragging a grid row onto a group moves a user, and dragging a group node reparents it;
 * both share the dragData field. LoadUsers must run after construction, because it fills the tree
 * and the dataset and installs the grid's column styles.
 */
namespace EP
{
    using EPControl;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    public class frmUserList : System.Windows.Forms.Form
    {
        private DataGrid dataGrid1;
        private ToolBar toolBar1;
        /// <summary>
        /// Holds the "Account" table bound to dataGrid1. reloadUsers replaces the whole DataSet on
        /// every load, so a DataRow taken before a reload no longer belongs to the bound table.
        /// </summary>
        private DataSet ds;
        /// <summary>
        /// AccID that EditUserRights read from the grid's current row; 0 means no row could be read
        /// and the rights dialog is skipped.
        /// </summary>
        private int nPrjAccID;
        private ImageList imageList1;
        private ToolBarButton btNew;
        private ToolBarButton btEdit;
        private ToolBarButton btDel;
        private ToolBarButton btHelp;
        private ToolBarButton btRights;
        private TreeView treeView1;
        private IContainer components;
        private PictureBox picSplit;
        private ImageList imageListTreeview;
        private TextBox txtNotes;
        /// <summary>
        /// x0 is shared by two gestures. During a splitter drag it is the press position in form
        /// coordinates. During a tree drag-over, x0 and y0 are the pointer position at which edge
        /// auto-scrolling last acted.
        /// </summary>
        private int x0 = 0;
        private int y0;
        /// <summary>
        /// True while the splitter holds mouse capture, so capture is taken only once per drag.
        /// </summary>
        private bool bSizing = false;
        /// <summary>
        /// Tree width at the moment the splitter was pressed; picSplit_MouseMove adds pointer
        /// travel to it.
        /// </summary>
        private int width0;
        /// <summary>
        /// Tree node currently painted as the drop target. It is reset to white when the pointer
        /// moves to another node, leaves the tree, or the drop ends.
        /// </summary>
        private TreeNode ndDrop = null;
        /// <summary>
        /// Payload of the drag in progress, set when a drag starts in the grid or the tree and
        /// cleared by clearDrag after a drop. The drag handlers ignore events while it is null.
        /// When it is a clsDragUserGroupData, a group is being moved and AccID holds the parent
        /// group's ID rather than an account.
        /// </summary>
        private clsDragUserData dragData = null;
        /// <summary>
        /// Minimum pointer travel in pixels, on the larger of the two axes, before hovering at a
        /// tree edge scrolls again.
        /// </summary>
        private int nDeltaDragMove = 3;
        /// <summary>
        /// Whether Rights may be enabled for the selected node. treeView1_AfterSelect sets it, and
        /// dataGrid1_CurrentCellChanged falls back to it for rows other than the logged-in user.
        /// </summary>
        private bool bGroupRightEnabled = false;
        /// <summary>
        /// Set by a press in the grid or tree and cleared on release or on the first left-button
        /// move, so each press can start at most one drag.
        /// </summary>
        private bool bMouseDown = false;

        /// <summary>
        /// Builds the controls, then replaces the captions of the window and of the five toolbar
        /// buttons with text from frmMain.objUIText. Buttons[0] to Buttons[4] rely on
        /// InitializeComponent adding New, Edit, Delete, Rights and Help in that order.
        /// </summary>
        public frmUserList()
        {
            this.InitializeComponent();
            // The 3-pixel splitter width matches the 3-pixel gap that frmUserList_Resize leaves
            // between the tree and the grid.
            this.picSplit.Width = 3;
            this.picSplit.Top = this.toolBar1.Height;
            this.Text = frmMain.objUIText.GetText(ep.objUIForms, 0x52);
            this.toolBar1.Buttons[0].Text = frmMain.objUIText.GetText(ep.objButtons, 0);
            this.toolBar1.Buttons[1].Text = frmMain.objUIText.GetText(ep.objButtons, 1);
            this.toolBar1.Buttons[2].Text = frmMain.objUIText.GetText(ep.objButtons, 2);
            this.toolBar1.Buttons[3].Text = frmMain.objUIText.GetText(ep.objButtons, 10);
            this.toolBar1.Buttons[4].Text = frmMain.objUIText.GetText(ep.objButtons, 5);
        }

        /// <summary>
        /// Runs the login dialog. If it yields a user, the method may place that user in objGroup,
        /// opens the detail editor, and appends a matching row to the Account table. The grid then
        /// shows the account without reloading from the database.
        /// </summary>
        private void AddNewUser(clsUserGroup objGroup)
        {
            frmNewLogin login = new frmNewLogin();
            login.setOptions(false);
            login.Start(this);
            clsUser objUser = login.objUser;
            if (objUser != null)
            {
                // GroupID 0 is the "All Groups" entry, so a user created there is not added to any
                // group.
                if (objGroup.GroupID != 0)
                {
                    frmMain.objMainForm.objPrj.AddUserToGroup(objUser.AccID, objGroup.GroupID);
                }
                frmEditUser user = new frmEditUser();
                user.setUser(objUser);
                user.Start(this);
                clsUserDetail objUserDetail;
                // When the detail editor returns no details, a detail object is built from the
                // login dialog instead. The grid still gets a row with the account and its login
                // name; email, tel and address keep whatever a new clsUserDetail holds.
                if (user.objUserDetail != null)
                {
                    objUserDetail = user.objUserDetail;
                }
                else
                {
                    objUserDetail = new clsUserDetail();
                    objUserDetail.objUser = objUser;
                    objUserDetail.login = login.sLogin;
                }
                // Indexes 0 to 5 follow the column order of the SELECT in reloadUsers: AccID,
                // AccName, Login, email, tel, Address.
                DataRow row = this.ds.Tables["Account"].NewRow();
                row.BeginEdit();
                row[0] = objUserDetail.objUser.AccID;
                row[1] = objUserDetail.objUser.AccName;
                row[2] = objUserDetail.login;
                row[3] = objUserDetail.email;
                row[4] = objUserDetail.tel;
                row[5] = objUserDetail.address;
                row.EndEdit();
                this.ds.Tables["Account"].Rows.Add(row);
            }
        }

        /// <summary>
        /// frmUserGroup.Start is called with no existing group, the parent group's name and ID, and
        /// this form as owner. Only a true result adds a node for form.objUser to the tree.
        /// </summary>
        private void AddNewUserGroup(clsUserGroup objParentGroup, TreeNode ndParent)
        {
            frmUserGroup form = new frmUserGroup();
            if (form.Start(null, objParentGroup.GroupName, objParentGroup.GroupID, this))
            {
                // For the "All Groups" parent (GroupID 0), the new group goes under the first root
                // node of the tree rather than under ndParent.
                if (objParentGroup.GroupID == 0)
                {
                    clsObjNodeType.AddUserGroup(this.treeView1.Nodes[0].Nodes, form.objUser);
                }
                else
                {
                    clsObjNodeType.AddUserGroup(ndParent.Nodes, form.objUser);
                }
            }
        }

        /// <summary>
        /// Ends drag state: removes the drop-target highlight and drops the payload, so DragOver
        /// and DragDrop ignore events until a new drag starts.
        /// </summary>
        private void clearDrag()
        {
            if (this.ndDrop != null)
            {
                this.ndDrop.BackColor = System.Drawing.Color.White;
                this.ndDrop = null;
            }
            this.dragData = null;
        }

        /// <summary>
        /// Maps the grid's visible row index to its DataRow through the form's CurrencyManager for
        /// ds and "Account", so it follows the view order rather than the table order. Callers
        /// check CurrentRowIndex &gt;= 0 first, because a negative index is not a valid position in
        /// manager.List.
        /// </summary>
        private DataRow GetCurrentRow()
        {
            CurrencyManager manager = (CurrencyManager)this.BindingContext[this.ds, "Account"];
            return ((DataRowView)manager.List[this.dataGrid1.CurrentRowIndex]).Row;
        }

        /// <summary>
        /// Runs when the grid's current cell moves. Rights (button 3) is always enabled on the
        /// logged-in user's own row; any other row uses the flag last set by treeView1_AfterSelect.
        /// </summary>
        private void dataGrid1_CurrentCellChanged(object sender, EventArgs e)
        {
            if (this.dataGrid1.CurrentRowIndex >= 0)
            {
                DataRow row = this.GetCurrentRow();
                if (frmMain.objMainForm.SameUser((int)row[0]))
                {
                    this.toolBar1.Buttons[3].Enabled = true;
                }
                else
                {
                    this.toolBar1.Buttons[3].Enabled = this.bGroupRightEnabled;
                }
            }
        }

        /// <summary>
        /// Arms drag detection; dataGrid1_MouseMove starts the drag on the next left-button move.
        /// </summary>
        private void dataGrid1_MouseDown(object sender, MouseEventArgs e)
        {
            this.bMouseDown = true;
        }

        /// <summary>
        /// Starts a user drag on the first left-button move after a press in the grid. It needs a
        /// current row and a selected tree node, and the logged-in user must be able to administer
        /// that account.
        /// </summary>
        private void dataGrid1_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && this.bMouseDown)
            {
                this.bMouseDown = false;
                if ((this.dataGrid1.CurrentRowIndex >= 0) && (this.treeView1.SelectedNode != null))
                {
                    DataRow row = null;
                    row = this.GetCurrentRow();
                    clsUserGroup objNodeTypeData = ((clsObjNodeType)this.treeView1.SelectedNode.Tag).data as clsUserGroup;
                    int groupID = objNodeTypeData.GroupID;
                    // Under "All Groups" the selected node's GroupID is 0, so the admin check uses
                    // the group the account itself belongs to.
                    if (groupID == 0)
                    {
                        groupID = frmMain.objMainForm.objPrj.getUserGroupID((int)row[0]);
                    }
                    if (frmMain.objMainForm.IsUserAdmin((int)row[0], groupID))
                    {
                        // objGroup records the source group, which DragOver and DragDrop compare
                        // with the target to reject a drop onto the same group.
                        this.dragData = new clsDragUserData();
                        this.dragData.objGroup = objNodeTypeData;
                        this.dragData.AccID = (int)row[0];
                        ((Control)this.dataGrid1).DoDragDrop(this.dragData, DragDropEffects.Move | DragDropEffects.Copy);
                    }
                }
            }
        }

        /// <summary>
        /// Disarms drag detection so later moves without a press do not start a drag.
        /// </summary>
        private void dataGrid1_MouseUp(object sender, MouseEventArgs e)
        {
            this.bMouseDown = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Checks run in this order. A logged-in user cannot delete their own account, and the only
        /// admin cannot be deleted. An admin of the account in this group confirms, then the
        /// account is deleted from the database and its row removed. Otherwise, after confirmation,
        /// the account is only revoked from each project where the logged-in user holds admin
        /// permission, and the row stays in the grid.
        /// </summary>
        private void DelUser(clsUserGroup objGroup)
        {
            if (this.dataGrid1.CurrentRowIndex >= 0)
            {
                DataRow row = this.GetCurrentRow();
                int accID = (int)row[0];
                if (frmMain.objMainForm.Loggedin() && frmMain.objMainForm.SameUser(accID))
                {
                    clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 0x38), frmMain.objUIText.GetText(ep.objMsg, 0x36));
                }
                else if (frmMain.objMainForm.objPrj.IsOnlyAdmin(accID))
                {
                    clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 0x39), frmMain.objUIText.GetText(ep.objMsg, 0x36));
                }
                else if (frmMain.objMainForm.IsUserAdmin(accID, objGroup.GroupID))
                {
                    string text = frmMain.objUIText.GetText(ep.objMsg, 0x3a);
                    // The confirmation text is the localized prompt followed by the account name
                    // from column 1 and a question mark.
                    text = text + (string)row[1];
                    text = text + "?";
                    if (clsAppGlobals.MsgBox(this, text, frmMain.objUIText.GetText(ep.objMsg, 0x36), MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        frmMain.objMainForm.objPrj.DeleteUser(accID);
                        this.ds.Tables["Account"].Rows.Remove(row);
                    }
                }
                else if (clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 0x3b), frmMain.objUIText.GetText(ep.objMsg, 0x36), MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Permissions are indexed from 0 to PrjPermissionCount - 1; only those that
                    // HasAdminPrjPermission reports as admin are revoked, each through its project
                    // ID.
                    int prjPermissionCount = frmMain.objMainForm.PrjPermissionCount;
                    for (int i = 0; i < prjPermissionCount; i++)
                    {
                        if (frmMain.objMainForm.HasAdminPrjPermission(i))
                        {
                            frmMain.objMainForm.objPrj.revokeUserFromPrj(frmMain.objMainForm.PrjPermissionPrjID(i), accID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The "All Groups" entry (GroupID 0) is never deleted. A node with more than one child
        /// node is refused with a message, so at most one child is allowed. A group whose deletion
        /// IsOnlyGroupAdmin rejects is refused as well. Only after a Yes is the group deleted in
        /// the database and its node removed.
        /// </summary>
        private void DeleteUserGroup(clsUserGroup objGroup, TreeNode nd)
        {
            if (objGroup.GroupID != 0)
            {
                if (nd.Nodes.Count > 1)
                {
                    clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 60), frmMain.objUIText.GetText(ep.objMsg, 0x36));
                }
                else if (frmMain.objMainForm.objPrj.IsOnlyGroupAdmin(objGroup.GroupID))
                {
                    clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 0x3d), frmMain.objUIText.GetText(ep.objMsg, 0x36));
                }
                else if (clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 0x3e), frmMain.objUIText.GetText(ep.objMsg, 0x36), MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    frmMain.objMainForm.objPrj.DeleteUserGroup(objGroup.GroupID);
                    nd.Remove();
                    // After the node is removed, selection moves to the first root node, which
                    // runs treeView1_AfterSelect and resets the panes and buttons.
                    this.treeView1.SelectedNode = this.treeView1.Nodes[0];
                }
            }
        }

        /// <summary>
        /// Hands the editor a clsUser carrying only AccID, for accounts the logged-in user may
        /// administer. If the editor returns details, the current row is updated in place with the
        /// same column order as AddNewUser; if it returns none, the row is left unchanged.
        /// </summary>
        private void EditUser(clsUserGroup objGroup)
        {
            if (this.dataGrid1.CurrentRowIndex >= 0)
            {
                DataRow row = this.GetCurrentRow();
                clsUser objUser = new clsUser();
                objUser.AccID = (int)row[0];
                if (frmMain.objMainForm.IsUserAdmin(objUser.AccID, objGroup.GroupID))
                {
                    frmEditUser user = new frmEditUser();
                    user.setUser(objUser);
                    user.Start(this);
                    if (user.objUserDetail != null)
                    {
                        clsUserDetail objUserDetail = user.objUserDetail;
                        row.BeginEdit();
                        row[0] = objUserDetail.objUser.AccID;
                        row[1] = objUserDetail.objUser.AccName;
                        row[2] = objUserDetail.login;
                        row[3] = objUserDetail.email;
                        row[4] = objUserDetail.tel;
                        row[5] = objUserDetail.address;
                        row.EndEdit();
                    }
                }
                else
                {
                    clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 0x37), frmMain.objUIText.GetText(ep.objMsg, 0x36));
                }
            }
        }

        /// <summary>
        /// Reopens the group dialog for an existing group. The parent's name and ID come from the
        /// parent node's tag, or from a new clsUserGroup when the node is a root. A true result
        /// renames the node and refreshes the notes box, which is the pane shown for group nodes.
        /// </summary>
        private void EditUserGroup(clsUserGroup objGroup, TreeNode nd)
        {
            if (objGroup.GroupID != 0)
            {
                clsUserGroup objNodeTypeData;
                if (nd.Parent != null)
                {
                    clsObjNodeType tag = (clsObjNodeType)nd.Parent.Tag;
                    objNodeTypeData = (clsUserGroup)tag.data;
                }
                else
                {
                    objNodeTypeData = new clsUserGroup();
                }
                frmUserGroup form = new frmUserGroup();
                if (form.Start(objGroup, objNodeTypeData.GroupName, objNodeTypeData.GroupID, this))
                {
                    nd.Text = objGroup.GroupName;
                    this.txtNotes.Text = frmMain.objMainForm.objPrj.getUserGroupMem(objGroup.GroupID);
                }
            }
        }

        /// <summary>
        /// Opens the rights dialog in group mode (second SetUser argument true) for a real group.
        /// If the dialog leaves objUser set, the main form re-checks the group through
        /// CheckUserChangeByGroup.
        /// </summary>
        private void EditGroupRights(clsUserGroup objGroup)
        {
            if (objGroup.GroupID != 0)
            {
                frmUserRights rights = new frmUserRights();
                rights.LoadProjects();
                rights.SetUser(objGroup.GroupID, true);
                rights.Start(this);
                if (rights.objUser != null)
                {
                    frmMain.objMainForm.CheckUserChangeByGroup(objGroup.GroupID);
                }
            }
        }

        /// <summary>
        /// Reads AccID from column 0 of the grid row holding the current cell; the column is kept
        /// but hidden by LoadUsers. Any failure, such as having no current cell, yields 0, and then
        /// nothing happens.
        /// </summary>
        private void EditUserRights()
        {
            try
            {
                this.nPrjAccID = (int)this.dataGrid1[this.dataGrid1.CurrentCell.RowNumber, 0];
            }
            catch
            {
                this.nPrjAccID = 0;
            }
            if (this.nPrjAccID != 0)
            {
                int userGroupID = frmMain.objMainForm.objPrj.getUserGroupID(this.nPrjAccID);
                // An account that belongs to a group (non-zero group ID) needs a Yes on a
                // confirmation first; an account with no group goes straight to the dialog in user
                // mode.
                if ((userGroupID == 0) || (clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 0x3f), frmMain.objUIText.GetText(ep.objMsg, 0x36), MessageBoxButtons.YesNo) == DialogResult.Yes))
                {
                    frmUserRights rights = new frmUserRights();
                    rights.LoadProjects();
                    rights.SetUser(this.nPrjAccID, false);
                    rights.Start(this);
                    if (rights.objUser != null)
                    {
                        frmMain.objMainForm.CheckUserChange(this.nPrjAccID);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the static frmMain.objUserList reference when this window closes.
        /// </summary>
        private void frmUserList_Closed(object sender, EventArgs e)
        {
            frmMain.objUserList = null;
        }

        /// <summary>
        /// Puts the tree at the left under the toolbar, leaves a 3-pixel splitter gap, and lets the
        /// grid and notes box share the rest. Tree width comes from nUserFormTVsize but is capped
        /// at client width minus 8. For example, with a client width of 400 and a stored width of
        /// 500, the tree is 392, the grid starts at 395 and is 5 wide. The splitter calls this
        /// directly with null event arguments.
        /// </summary>
        public void frmUserList_Resize(object sender, EventArgs e)
        {
            this.treeView1.Left = 0;
            this.treeView1.Top = this.toolBar1.Height;
            // Heights and widths are only assigned when the result would be positive, so a tiny or
            // minimized client area keeps the previous sizes.
            if (base.ClientSize.Height > this.toolBar1.Height)
            {
                this.treeView1.Height = base.ClientSize.Height - this.toolBar1.Height;
            }
            if (frmMain.objConfig.nUserFormTVsize < (base.ClientSize.Width - 8))
            {
                this.treeView1.Width = frmMain.objConfig.nUserFormTVsize;
            }
            else if (base.ClientSize.Width > 8)
            {
                this.treeView1.Width = base.ClientSize.Width - 8;
            }
            this.dataGrid1.Top = this.toolBar1.Height;
            this.dataGrid1.Left = this.treeView1.Width + 3;
            this.dataGrid1.Height = this.treeView1.Height;
            if (base.ClientSize.Width > (this.treeView1.Width + 3))
            {
                this.dataGrid1.Width = (base.ClientSize.Width - this.treeView1.Width) - 3;
            }
            this.picSplit.Left = this.treeView1.Width;
            this.picSplit.Height = this.treeView1.Height;
            // The notes box takes exactly the grid's rectangle; treeView1_AfterSelect makes only
            // one of the two visible.
            this.txtNotes.Left = this.dataGrid1.Left;
            this.txtNotes.Top = this.dataGrid1.Top;
            this.txtNotes.Width = this.dataGrid1.Width;
            this.txtNotes.Height = this.dataGrid1.Height;
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so F2 reaches this handler even when a child
        /// control has focus.
        /// </summary>
        private void frmUserList_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F2)
            {
                frmMain.objMainForm.toggleDesignRun();
            }
        }

        /// <summary>
        /// Creates the controls and wires their events. The toolbar buttons are added as New, Edit,
        /// Delete, Rights, Help, the index order used by the constructor, treeView1_AfterSelect,
        /// toolBar1_ButtonClick and enumUserLstBUTTONS. New, Edit, Delete and Rights start disabled
        /// until a tree node is selected, and Help is hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ResourceManager manager = new ResourceManager(typeof(frmUserList));
            this.btHelp = new ToolBarButton();
            this.imageList1 = new ImageList(this.components);
            this.btRights = new ToolBarButton();
            this.btEdit = new ToolBarButton();
            this.toolBar1 = new ToolBar();
            this.btNew = new ToolBarButton();
            this.btDel = new ToolBarButton();
            this.dataGrid1 = new DataGrid();
            this.treeView1 = new TreeView();
            this.imageListTreeview = new ImageList(this.components);
            this.picSplit = new PictureBox();
            this.txtNotes = new TextBox();
            this.dataGrid1.BeginInit();
            base.SuspendLayout();
            this.btHelp.ImageIndex = 4;
            this.btHelp.Text = "Help";
            this.btHelp.Visible = false;
            this.imageList1.ImageSize = new Size(0x10, 0x10);
            this.imageList1.ImageStream = (ImageListStreamer)manager.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.btRights.Enabled = false;
            this.btRights.ImageIndex = 3;
            this.btRights.Text = "Rights";
            this.btEdit.Enabled = false;
            this.btEdit.ImageIndex = 1;
            this.btEdit.Text = "Edit";
            this.toolBar1.Buttons.AddRange(new ToolBarButton[] { this.btNew, this.btEdit, this.btDel, this.btRights, this.btHelp });
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Location = new Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new Size(0x1d0, 0x2a);
            this.toolBar1.TabIndex = 1;
            this.toolBar1.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            this.btNew.Enabled = false;
            this.btNew.ImageIndex = 0;
            this.btNew.Text = "New";
            this.btDel.Enabled = false;
            this.btDel.ImageIndex = 2;
            this.btDel.Text = "Delete";
            this.dataGrid1.DataMember = "";
            this.dataGrid1.HeaderForeColor = SystemColors.ControlText;
            this.dataGrid1.Location = new Point(0xe0, 0x20);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.ReadOnly = true;
            this.dataGrid1.Size = new Size(0x108, 0xb0);
            this.dataGrid1.TabIndex = 0;
            this.dataGrid1.MouseDown += new MouseEventHandler(this.dataGrid1_MouseDown);
            this.dataGrid1.MouseUp += new MouseEventHandler(this.dataGrid1_MouseUp);
            this.dataGrid1.CurrentCellChanged += new EventHandler(this.dataGrid1_CurrentCellChanged);
            this.dataGrid1.MouseMove += new MouseEventHandler(this.dataGrid1_MouseMove);
            this.treeView1.AllowDrop = true;
            this.treeView1.Cursor = Cursors.Default;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageList = this.imageListTreeview;
            this.treeView1.Location = new Point(8, 0x30);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new Size(0xa8, 0x90);
            this.treeView1.TabIndex = 2;
            this.treeView1.MouseDown += new MouseEventHandler(this.treeView1_MouseDown);
            this.treeView1.MouseUp += new MouseEventHandler(this.treeView1_MouseUp);
            this.treeView1.DragOver += new DragEventHandler(this.treeView1_DragOver);
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.MouseMove += new MouseEventHandler(this.treeView1_MouseMove);
            this.treeView1.DragLeave += new EventHandler(this.treeView1_DragLeave);
            this.treeView1.DragDrop += new DragEventHandler(this.treeView1_DragDrop);
            this.imageListTreeview.ImageSize = new Size(0x10, 0x10);
            this.imageListTreeview.ImageStream = (ImageListStreamer)manager.GetObject("imageListTreeview.ImageStream");
            this.imageListTreeview.TransparentColor = System.Drawing.Color.Transparent;
            this.picSplit.BackColor = SystemColors.ControlDark;
            this.picSplit.Cursor = Cursors.VSplit;
            this.picSplit.Location = new Point(0xb8, 0x38);
            this.picSplit.Name = "picSplit";
            this.picSplit.Size = new Size(8, 0x60);
            this.picSplit.TabIndex = 5;
            this.picSplit.TabStop = false;
            this.picSplit.MouseUp += new MouseEventHandler(this.picSplit_MouseUp);
            this.picSplit.MouseMove += new MouseEventHandler(this.picSplit_MouseMove);
            this.picSplit.MouseDown += new MouseEventHandler(this.picSplit_MouseDown);
            this.txtNotes.Location = new Point(0xc0, 0x30);
            this.txtNotes.Multiline = true;
            this.txtNotes.Name = "txtNotes";
            this.txtNotes.ReadOnly = true;
            this.txtNotes.ScrollBars = ScrollBars.Vertical;
            this.txtNotes.Size = new Size(0x90, 120);
            this.txtNotes.TabIndex = 6;
            this.txtNotes.Text = "";
            this.AutoScaleBaseSize = new Size(5, 13);
            base.ClientSize = new Size(0x1d0, 0xf6);
            base.Controls.Add(this.txtNotes);
            base.Controls.Add(this.picSplit);
            base.Controls.Add(this.treeView1);
            base.Controls.Add(this.toolBar1);
            base.Controls.Add(this.dataGrid1);
            base.KeyPreview = true;
            base.Name = "frmUserList";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "User list";
            base.Resize += new EventHandler(this.frmUserList_Resize);
            base.KeyUp += new KeyEventHandler(this.frmUserList_KeyUp);
            base.Closed += new EventHandler(this.frmUserList_Closed);
            this.dataGrid1.EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Fills the tree, loads every account (group 0 applies no filter), then adds a table style
        /// whose MappingName "Account" matches the bound table. That sets which columns the grid
        /// shows and their headers.
        /// </summary>
        public void LoadUsers()
        {
            clsObjNodeType.LoadAllUserGroup(this.treeView1.Nodes);
            this.reloadUsers(0);
            DataGridTableStyle gridTableStyle = new DataGridTableStyle();
            gridTableStyle.MappingName = "Account";
            DataGridColumnStyle column = new DataGridTextBoxColumn();
            column.MappingName = "AccID";
            column.HeaderText = "Account ID";
            // Width 0 hides AccID but keeps it as grid column 0, which EditUserRights reads
            // through the grid indexer.
            column.Width = 0;
            gridTableStyle.GridColumnStyles.Add(column);
            column = new DataGridTextBoxColumn();
            column.MappingName = "AccName";
            column.HeaderText = "Account name";
            column.Width = 80;
            gridTableStyle.GridColumnStyles.Add(column);
            column = new DataGridTextBoxColumn();
            column.MappingName = "Login";
            column.HeaderText = "Login name";
            column.Width = 80;
            gridTableStyle.GridColumnStyles.Add(column);
            column = new DataGridTextBoxColumn();
            column.MappingName = "email";
            column.HeaderText = "e-mail";
            column.Width = 100;
            gridTableStyle.GridColumnStyles.Add(column);
            column = new DataGridTextBoxColumn();
            column.MappingName = "tel";
            column.HeaderText = "Telephone";
            column.Width = 80;
            gridTableStyle.GridColumnStyles.Add(column);
            column = new DataGridTextBoxColumn();
            column.MappingName = "Address";
            column.HeaderText = "Address";
            column.Width = 80;
            gridTableStyle.GridColumnStyles.Add(column);
            this.dataGrid1.TableStyles.Add(gridTableStyle);
        }

        /// <summary>
        /// Stores the press position in form coordinates and the current tree width as the base for
        /// the drag.
        /// </summary>
        private void picSplit_MouseDown(object sender, MouseEventArgs e)
        {
            this.x0 = e.X + this.picSplit.Left;
            this.width0 = this.treeView1.Width;
        }

        private void picSplit_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // e.X is relative to the splitter. Adding picSplit.Left turns it into form
                // coordinates, so nWidth is the starting width plus the pointer's travel. For
                // example, with the tree 200 wide and a press at e.X 1, x0 is 201; at e.X 21 with
                // Left still 200, nWidth is 21 - 201 + 200 + 200 = 220.
                int nWidth = ((e.X - this.x0) + this.width0) + this.picSplit.Left;
                // A width that would leave the tree at 3 pixels or less, or the right pane under
                // 6, is ignored rather than clamped, so the tree stays at its last accepted width.
                if (nWidth > 3)
                {
                    if (nWidth < (this.ClientSize.Width - 6))
                    {
                        // Capture keeps mouse events coming to the splitter while the pointer is
                        // outside its 3-pixel strip.
                        if (!this.bSizing)
                        {
                            this.bSizing = true;
                            this.picSplit.Capture = true;
                        }
                        // The new width goes into the config and frmUserList_Resize re-lays out
                        // everything from it, so the config value drives the tree width.
                        frmMain.objConfig.nUserFormTVsize = nWidth;
                        this.frmUserList_Resize(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on any release over the splitter, even after a plain click. It stores the tree
        /// width as laid out (which Resize may have capped), marks the config dirty, and releases
        /// capture.
        /// </summary>
        private void picSplit_MouseUp(object sender, MouseEventArgs e)
        {
            frmMain.objConfig.nUserFormTVsize = this.treeView1.Width;
            frmMain.objConfig.bDirty = true;
            this.picSplit.Capture = false;
            this.bSizing = false;
        }

        /// <summary>
        /// Opens an OLE DB connection to the project file frmMain.sPrjFile and builds a new DataSet
        /// named "Users". Its "Account" table holds the six account columns, filtered to GroupID
        /// when it is non-zero and sorted by AccName. The connection is closed after the fill, and
        /// the grid is rebound to the new table, which resets its current row.
        /// </summary>
        private void reloadUsers(int GroupID)
        {
            string password = "<database-password>";
            OleDbConnection connection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Password=\"\";User ID=Admin;Data Source=" + frmMain.sPrjFile + ";Mode=ReadWrite;Extended Properties=\"\";Jet OLEDB:System database=\"\";Jet OLEDB:Registry Path=\"\";Jet OLEDB:Database Password=" + password + ";Jet OLEDB:Engine Type=5;Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Global Bulk Transactions=1;Jet OLEDB:New Database Password=\"\";Jet OLEDB:Create System Database=False;Jet OLEDB:Encrypt Database=False;Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False");
            connection.Open();
            this.ds = new DataSet("Users");
            string selectCommandText = "SELECT Account.AccID,Account.AccName,Account.Login,Account.email,Account.tel,Account.Address FROM Account ";
            if (GroupID != 0)
            {
                selectCommandText = selectCommandText + " WHERE Account.GroupID=";
                selectCommandText = selectCommandText + GroupID.ToString();
            }
            selectCommandText = selectCommandText + " ORDER BY AccName";
            OleDbCommand selectCommand = new OleDbCommand(selectCommandText, connection);
            new OleDbDataAdapter(selectCommand).Fill(this.ds, "Account");
            connection.Close();
            this.dataGrid1.SetDataBinding(this.ds, "Account");
            this.dataGrid1.CaptionText = "User list";
        }

        /// <summary>
        /// Switches panes by node type. A USERGROUP node shows the notes box: fixed help text for
        /// "All Groups", otherwise the group's stored memo. New follows app-admin rights, and Edit,
        /// Delete and Rights are allowed only for a real group. A USERLIST node reloads the grid
        /// for its group and sets all four buttons from one admin check. Exceptions are reported
        /// through NotifyException rather than passed on.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (this.treeView1.SelectedNode != null)
                {
                    bool bAdmin = false;
                    clsUserGroup objNodeTypeData;
                    clsObjNodeType tag = (clsObjNodeType)this.treeView1.SelectedNode.Tag;
                    objNodeTypeData = (clsUserGroup)tag.data;
                    switch (tag.type)
                    {
                        case enumObjNodeTypes.USERGROUP:
                            bAdmin = frmMain.objMainForm.IsAppAdmin();
                            this.txtNotes.Visible = true;
                            this.dataGrid1.Visible = false;
                            if (objNodeTypeData.GroupID == 0)
                            {
                                this.txtNotes.Text = "'Users' under 'All Groups' lists all users, including users who do not belong to any user groups.\r\nUsers listed under 'All Groups' may have different access rights. Users listed under each of other user groups have the same access rights.\r\n\r\nUse 'New' button to create top level user groups.";
                                this.bGroupRightEnabled = false;
                            }
                            else
                            {
                                this.bGroupRightEnabled = bAdmin;
                                this.txtNotes.Text = frmMain.objMainForm.objPrj.getUserGroupMem(objNodeTypeData.GroupID);
                            }
                            this.toolBar1.Buttons[0].Enabled = bAdmin;
                            this.toolBar1.Buttons[1].Enabled = this.bGroupRightEnabled;
                            this.toolBar1.Buttons[2].Enabled = this.bGroupRightEnabled;
                            this.toolBar1.Buttons[3].Enabled = this.bGroupRightEnabled;
                            break;

                        case enumObjNodeTypes.USERLIST:
                            {
                                this.reloadUsers(objNodeTypeData.GroupID);
                                this.txtNotes.Visible = false;
                                this.dataGrid1.Visible = true;
                                // When nobody is logged in, bAdmin stays false and all buttons are
                                // disabled.
                                if (frmMain.objMainForm.Loggedin())
                                {
                                    if (objNodeTypeData.GroupID == 0)
                                    {
                                        bAdmin = frmMain.objMainForm.IsAppAdmin();
                                    }
                                    else
                                    {
                                        // For a specific group, admin rights are asked with
                                        // account ID 0 and the group's ID.
                                        bAdmin = frmMain.objMainForm.IsUserAdmin(0, objNodeTypeData.GroupID);
                                    }
                                }
                                this.toolBar1.Buttons[0].Enabled = bAdmin;
                                this.toolBar1.Buttons[1].Enabled = bAdmin;
                                this.toolBar1.Buttons[2].Enabled = bAdmin;
                                this.toolBar1.Buttons[3].Enabled = bAdmin;
                                this.bGroupRightEnabled = bAdmin;
                                break;
                            }
                    }
                }
            }
            catch (Exception exception)
            {
                clsAppGlobals.NotifyException(this, exception);
            }
        }

        /// <summary>
        /// Re-checks rights at click time for every button except Help (index 4). On group nodes
        /// the user must be an app admin. New on a user list needs a login and admin rights on at
        /// least one project (FindOnePrjIDAsAdmin &gt;= 0). Edit, Delete and Rights on a user list
        /// need a current row the user may administer; with no row the click does nothing. A
        /// refused click shows one shared message.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            try
            {
                if (this.treeView1.SelectedNode != null)
                {
                    bool bAllowed = false;
                    clsUserGroup objNodeTypeData;
                    clsObjNodeType tag = (clsObjNodeType)this.treeView1.SelectedNode.Tag;
                    objNodeTypeData = (clsUserGroup)tag.data;
                    if (this.toolBar1.Buttons.IndexOf(e.Button) != 4)
                    {
                        if (tag.type == enumObjNodeTypes.USERGROUP)
                        {
                            bAllowed = frmMain.objMainForm.IsAppAdmin();
                        }
                        else if (this.toolBar1.Buttons.IndexOf(e.Button) == 0)
                        {
                            if (frmMain.objMainForm.Loggedin() && (frmMain.objMainForm.FindOnePrjIDAsAdmin() >= 0))
                            {
                                bAllowed = true;
                            }
                        }
                        else
                        {
                            if (this.dataGrid1.CurrentRowIndex < 0)
                            {
                                return;
                            }
                            DataRow row = this.GetCurrentRow();
                            bAllowed = frmMain.objMainForm.IsUserAdmin((int)row[0], objNodeTypeData.GroupID);
                        }
                        if (!bAllowed)
                        {
                            clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 0x40), frmMain.objUIText.GetText(ep.objMsg, 0x36));
                            return;
                        }
                    }
                    // The button's index is cast to enumUserLstBUTTONS; Help has no case, so its
                    // click does nothing here.
                    switch ((enumUserLstBUTTONS)this.toolBar1.Buttons.IndexOf(e.Button))
                    {
                        case enumUserLstBUTTONS.NEW:
                            {
                                if (tag.type == enumObjNodeTypes.USERLIST)
                                {
                                    this.AddNewUser(objNodeTypeData);
                                }
                                else if (tag.type == enumObjNodeTypes.USERGROUP)
                                {
                                    this.AddNewUserGroup(objNodeTypeData, this.treeView1.SelectedNode);
                                }
                                break;
                            }
                        case enumUserLstBUTTONS.EDIT:
                            {
                                if (tag.type == enumObjNodeTypes.USERLIST)
                                {
                                    this.EditUser(objNodeTypeData);
                                }
                                else if (tag.type == enumObjNodeTypes.USERGROUP)
                                {
                                    this.EditUserGroup(objNodeTypeData, this.treeView1.SelectedNode);
                                }
                                break;
                            }
                        case enumUserLstBUTTONS.DELETE:
                            {
                                if (tag.type == enumObjNodeTypes.USERLIST)
                                {
                                    this.DelUser(objNodeTypeData);
                                }
                                else if (tag.type == enumObjNodeTypes.USERGROUP)
                                {
                                    this.DeleteUserGroup(objNodeTypeData, this.treeView1.SelectedNode);
                                }
                                break;
                            }
                        case enumUserLstBUTTONS.RIGHTS:
                            {
                                if (tag.type == enumObjNodeTypes.USERLIST)
                                {
                                    // On a user list, "All Groups" edits one account's rights,
                                    // while a specific group edits the group's rights.
                                    if (objNodeTypeData.GroupID == 0)
                                    {
                                        this.EditUserRights();
                                    }
                                    else
                                    {
                                        this.EditGroupRights(objNodeTypeData);
                                    }
                                }
                                else if (tag.type == enumObjNodeTypes.USERGROUP)
                                {
                                    this.EditGroupRights(objNodeTypeData);
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception exception)
            {
                clsAppGlobals.NotifyException(this, exception);
            }
        }

        /// <summary>
        /// Re-checks on drop the same target rules as treeView1_DragOver, then applies the move. A
        /// group drag reparents the group in the database, the tree and objGroup.ParentID. A user
        /// drag also checks admin rights before adding the account to the target group. clearDrag
        /// runs in finally, so the highlight and payload are cleared after success, refusal or an
        /// exception.
        /// </summary>
        private void treeView1_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                bool bDrop = false;
                System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
                pt = this.treeView1.PointToClient(pt);
                TreeNode nodeAt = this.treeView1.GetNodeAt(pt);
                if ((this.dragData != null) && (nodeAt != null))
                {
                    clsObjNodeType tag = (clsObjNodeType)nodeAt.Tag;
                    clsUserGroup objNodeTypeData = (clsUserGroup)tag.data;
                    if (objNodeTypeData.GroupID != this.dragData.objGroup.GroupID)
                    {
                        bDrop = true;
                        // This local only tests the payload type; the rest of the branch reads the
                        // field.
                        clsDragUserGroupData dragData = this.dragData as clsDragUserGroupData;
                        if (dragData != null)
                        {
                            if (tag.type == enumObjNodeTypes.USERLIST)
                            {
                                bDrop = false;
                            }
                            else if (this.dragData.AccID == objNodeTypeData.GroupID)
                            {
                                bDrop = false;
                            }
                            else
                            {
                                // Walks up from the target: if the dragged group is an ancestor of
                                // the target, the move would put a group inside itself. For
                                // example, dragging group 5 onto its grandchild 9 finds 5 in 9's
                                // parent chain and is refused.
                                for (TreeNode nodeUp = nodeAt.Parent; nodeUp != null; nodeUp = nodeUp.Parent)
                                {
                                    clsObjNodeType tagUp = (clsObjNodeType)nodeUp.Tag;
                                    clsUserGroup groupUp = (clsUserGroup)tagUp.data;
                                    if (groupUp.GroupID == this.dragData.objGroup.GroupID)
                                    {
                                        bDrop = false;
                                        break;
                                    }
                                }
                            }
                            if (bDrop)
                            {
                                // The database is updated first, then the tree nodes, then the
                                // in-memory ParentID, so the tree and the group object match what
                                // was stored.
                                frmMain.objMainForm.objPrj.SetGroupParent(objNodeTypeData.GroupID, this.dragData.objGroup.GroupID);
                                clsObjNodeType.ChangeUserGroupParent(this.treeView1.Nodes, this.dragData.objGroup, objNodeTypeData.GroupID);
                                this.dragData.objGroup.ParentID = objNodeTypeData.GroupID;
                            }
                        }
                        else
                        {
                            // A drop onto a real group requires that the logged-in user may
                            // administer the account in that group; "All Groups" skips this check.
                            if ((objNodeTypeData.GroupID != 0) && !frmMain.objMainForm.IsUserAdmin(this.dragData.AccID, objNodeTypeData.GroupID))
                            {
                                clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 0x41), frmMain.objUIText.GetText(ep.objMsg, 0x36));
                                bDrop = false;
                            }
                            if (bDrop)
                            {
                                bool bTargetHasAdmin = false;
                                // Moving an admin needs more checks. If the target already has an
                                // admin (for "All Groups", per IsUserAdminNoGroup), the move is
                                // allowed; otherwise it is allowed only when the user is not the
                                // only admin. Refusal shows a message.
                                bool bMovedIsAdmin = frmMain.objMainForm.objPrj.IsUserAdmin(this.dragData.AccID);
                                if (bMovedIsAdmin)
                                {
                                    if (objNodeTypeData.GroupID != 0)
                                    {
                                        bTargetHasAdmin = frmMain.objMainForm.objPrj.IsGroupAdmin(objNodeTypeData.GroupID);
                                    }
                                    else
                                    {
                                        bTargetHasAdmin = frmMain.objMainForm.objPrj.IsUserAdminNoGroup(this.dragData.AccID);
                                    }
                                    if (!bTargetHasAdmin)
                                    {
                                        bDrop = !frmMain.objMainForm.objPrj.IsOnlyAdmin(this.dragData.AccID);
                                    }
                                }
                                if (!bDrop)
                                {
                                    clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg, 0x42), frmMain.objUIText.GetText(ep.objMsg, 0x36));
                                }
                            }
                            if (bDrop)
                            {
                                frmMain.objMainForm.objPrj.AddUserToGroup(this.dragData.AccID, objNodeTypeData.GroupID);
                                // When the source was a specific group, the current grid row, the
                                // one the drag started from, is removed, since the account no
                                // longer belongs to that filtered list. Under "All Groups" the row
                                // stays.
                                if ((this.dataGrid1.CurrentRowIndex >= 0) && (this.dragData.objGroup.GroupID != 0))
                                {
                                    DataRow row = this.GetCurrentRow();
                                    this.ds.Tables["Account"].Rows.Remove(row);
                                }
                                frmMain.objMainForm.CheckUserChange(this.dragData.AccID);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                clsAppGlobals.NotifyException(this, exception);
            }
            finally
            {
                this.clearDrag();
            }
        }

        /// <summary>
        /// Only the highlight is cleared; dragData is kept, so re-entering the tree continues the
        /// same drag.
        /// </summary>
        private void treeView1_DragLeave(object sender, EventArgs e)
        {
            if (this.ndDrop != null)
            {
                this.ndDrop.BackColor = System.Drawing.Color.White;
                this.ndDrop = null;
            }
        }

        /// <summary>
        /// Marks valid targets with the same rules as treeView1_DragDrop, except the admin checks,
        /// which run only on drop. e.Effect is set only for a valid target, and that node is
        /// painted GreenYellow. The method then auto-scrolls when the pointer is within one item
        /// height of the top or bottom edge.
        /// </summary>
        private void treeView1_DragOver(object sender, DragEventArgs e)
        {
            bool bDrop = false;
            System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
            pt = this.treeView1.PointToClient(pt);
            TreeNode nodeAt = this.treeView1.GetNodeAt(pt);
            if ((this.dragData != null) && (nodeAt != null))
            {
                clsObjNodeType tag = (clsObjNodeType)nodeAt.Tag;
                clsUserGroup objNodeTypeData = (clsUserGroup)tag.data;
                bDrop = objNodeTypeData.GroupID != this.dragData.objGroup.GroupID;
                clsDragUserGroupData dragData = this.dragData as clsDragUserGroupData;
                if (dragData != null)
                {
                    if (tag.type == enumObjNodeTypes.USERLIST)
                    {
                        bDrop = false;
                    }
                    else if (this.dragData.AccID == objNodeTypeData.GroupID)
                    {
                        bDrop = false;
                    }
                    else
                    {
                        for (TreeNode nodeUp = nodeAt.Parent; nodeUp != null; nodeUp = nodeUp.Parent)
                        {
                            clsObjNodeType tagUp = (clsObjNodeType)nodeUp.Tag;
                            clsUserGroup groupUp = (clsUserGroup)tagUp.data;
                            if (groupUp.GroupID == this.dragData.objGroup.GroupID)
                            {
                                bDrop = false;
                                break;
                            }
                        }
                    }
                }
                if (bDrop)
                {
                    e.Effect = DragDropEffects.Move | DragDropEffects.Copy;
                    // Repaints the previous target white when the pointer moves onto another valid
                    // node.
                    if ((this.ndDrop != nodeAt) && (this.ndDrop != null))
                    {
                        this.ndDrop.BackColor = System.Drawing.Color.White;
                    }
                    this.ndDrop = nodeAt;
                    this.ndDrop.BackColor = System.Drawing.Color.GreenYellow;
                }
            }
            if (!bDrop && (this.ndDrop != null))
            {
                this.ndDrop.BackColor = System.Drawing.Color.White;
                this.ndDrop = null;
            }
            // Top band: scrolling acts only after the pointer has moved more than nDeltaDragMove
            // pixels on its larger axis since the last scroll. For example, with x0 at 100 and y0
            // at 5, a point at (102, 9) moves 2 and 4; since 4 exceeds 3, the tree scrolls and x0,
            // y0 become 102, 9.
            if (pt.Y < this.treeView1.ItemHeight)
            {
                int nMoveY = pt.Y - this.y0;
                if (nMoveY < 0)
                {
                    nMoveY = -nMoveY;
                }
                int nMove = pt.X - this.x0;
                if (nMove < 0)
                {
                    nMove = -nMove;
                }
                if (nMove < nMoveY)
                {
                    nMove = nMoveY;
                }
                if (nMove > this.nDeltaDragMove)
                {
                    this.y0 = pt.Y;
                    this.x0 = pt.X;
                    nodeAt = this.treeView1.TopNode;
                    while (nodeAt != null)
                    {
                        // Starting from the top visible node and then its ancestors, the first
                        // node FindInvisibleNodeUp returns is made visible, which scrolls the tree
                        // up.
                        TreeNode nodeUp = clsObjNodeType.FindInvisibleNodeUp(nodeAt);
                        if (nodeUp != null)
                        {
                            nodeUp.EnsureVisible();
                            break;
                        }
                        nodeAt = nodeAt.Parent;
                    }
                }
            }
            else if (pt.Y > (this.treeView1.ClientSize.Height - this.treeView1.ItemHeight))
            {
                // Bottom band: same travel threshold as the top band, but it starts from the node
                // under the pointer and makes the node found by FindInvisibleNodeDn visible.
                int nMoveY = pt.Y - this.y0;
                if (nMoveY < 0)
                {
                    nMoveY = -nMoveY;
                }
                int nMove = pt.X - this.x0;
                if (nMove < 0)
                {
                    nMove = -nMove;
                }
                if (nMove < nMoveY)
                {
                    nMove = nMoveY;
                }
                if (nMove > this.nDeltaDragMove)
                {
                    this.y0 = pt.Y;
                    this.x0 = pt.X;
                    nodeAt = this.treeView1.GetNodeAt(pt);
                    if (nodeAt != null)
                    {
                        nodeAt = clsObjNodeType.FindInvisibleNodeDn(nodeAt);
                    }
                    if (nodeAt != null)
                    {
                        nodeAt.EnsureVisible();
                    }
                }
            }
        }

        /// <summary>
        /// Arms drag detection for treeView1_MouseMove.
        /// </summary>
        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            this.bMouseDown = true;
        }

        /// <summary>
        /// Starts a group drag on the first left-button move after a press, only for app admins and
        /// only from a USERGROUP node that has a parent, so root nodes cannot be dragged. The node
        /// is selected first. AccID carries the parent's GroupID, which the drop handlers compare
        /// to refuse a move to the current parent.
        /// </summary>
        private void treeView1_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && this.bMouseDown)
            {
                this.bMouseDown = false;
                if (frmMain.objMainForm.IsAppAdmin())
                {
                    System.Drawing.Point point = new System.Drawing.Point(e.X, e.Y);
                    TreeNode nodeAt = this.treeView1.GetNodeAt(point);
                    if (((nodeAt != null) && (nodeAt.Parent != null)) && (((clsObjNodeType)nodeAt.Tag).type == enumObjNodeTypes.USERGROUP))
                    {
                        TreeNode parent = nodeAt.Parent;
                        clsObjNodeType tag = (clsObjNodeType)parent.Tag;
                        this.treeView1.SelectedNode = nodeAt;
                        clsUserGroup objNodeTypeData = (clsUserGroup)((clsObjNodeType)nodeAt.Tag).data;
                        clsUserGroup parentGroup = (clsUserGroup)tag.data;
                        this.dragData = new clsDragUserGroupData();
                        this.dragData.objGroup = objNodeTypeData;
                        this.dragData.AccID = parentGroup.GroupID;
                        this.treeView1.DoDragDrop(this.dragData, DragDropEffects.Move | DragDropEffects.Copy);
                    }
                }
            }
        }

        private void treeView1_MouseUp(object sender, MouseEventArgs e)
        {
        }
    }
}
