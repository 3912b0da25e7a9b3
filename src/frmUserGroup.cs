// frmUserGroup: makes a new user group under a parent group, or renames an existing one and edits its
// notes, in the users window. Start returns true when the group was saved; objUser is the group.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EP
{
	public class frmUserGroup : System.Windows.Forms.Form
	{
		/// <summary>
		/// Null while a new group is being made, until OK saves it; once Start returns true it
		/// holds the saved group, which is a fresh object for a new group or the passed object with
		/// GroupName updated for an edit.
		/// </summary>
		public clsUserGroup objUser = null;
		private int nParentID = 0;
		/// <summary>
		/// Set to true only after both the name and the notes are saved, and returned by Start.
		/// </summary>
		private bool bRet = false;
		/// <summary>
		/// Holds a failure caught in the OK handler, so that Start can throw it to its caller after
		/// ShowModule returns.
		/// </summary>
		private Exception excp = null;
		private System.Windows.Forms.Label lbParent;
		private System.Windows.Forms.TextBox txtParent;
		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lbNotes;
		private System.Windows.Forms.TextBox txtNotes;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Message table for this form; the constructor sets default texts for indexes 0 to 6, and
		/// the calls below ask for them by index.
		/// </summary>
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(7, 0, "System", 7260, "User group");

		public frmUserGroup()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "User group");
			objMsg.SetDefault(1, "Parent group");
			objMsg.SetDefault(2, "Group name");
			objMsg.SetDefault(3, "Notes");
			objMsg.SetDefault(4, "Please enter the group name");
			objMsg.SetDefault(5, "A group with this name exists. Please choose another name");
			objMsg.SetDefault(6, "The group name is too long");
			// Runs after InitializeComponent because the controls must exist first; the button
			// texts replace the designer's "OK" and "Cancel".
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			lbParent.Text = frmMain.objUIText.GetText(objMsg, 1);
			lbName.Text = frmMain.objUIText.GetText(objMsg, 2);
			lbNotes.Text = frmMain.objUIText.GetText(objMsg, 3);
			btOK.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 2);
			btCancel.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 3);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lbParent = new System.Windows.Forms.Label();
			this.txtParent = new System.Windows.Forms.TextBox();
			this.lbName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lbNotes = new System.Windows.Forms.Label();
			this.txtNotes = new System.Windows.Forms.TextBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lbParent.Location = new System.Drawing.Point(12, 16);
			this.lbParent.Size = new System.Drawing.Size(90, 20);
			this.txtParent.Location = new System.Drawing.Point(104, 14);
			this.txtParent.ReadOnly = true;
			this.txtParent.Size = new System.Drawing.Size(220, 20);
			this.txtParent.TabStop = false;
			this.lbName.Location = new System.Drawing.Point(12, 44);
			this.lbName.Size = new System.Drawing.Size(90, 20);
			this.txtName.Location = new System.Drawing.Point(104, 42);
			this.txtName.MaxLength = 50;
			this.txtName.Size = new System.Drawing.Size(220, 20);
			this.txtName.TabIndex = 0;
			this.lbNotes.Location = new System.Drawing.Point(12, 72);
			this.lbNotes.Size = new System.Drawing.Size(90, 20);
			this.txtNotes.Location = new System.Drawing.Point(104, 70);
			this.txtNotes.Multiline = true;
			this.txtNotes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtNotes.Size = new System.Drawing.Size(220, 80);
			this.txtNotes.TabIndex = 1;
			this.btOK.Location = new System.Drawing.Point(188, 162);
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(260, 162);
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			this.CancelButton = this.btCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(338, 198);
			this.Controls.Add(this.lbParent);
			this.Controls.Add(this.txtParent);
			this.Controls.Add(this.lbName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lbNotes);
			this.Controls.Add(this.txtNotes);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmUserGroup";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// group null makes a new group under parentID (0 = top level); otherwise the group is edited.
		/// </summary>
		public bool Start(clsUserGroup group, string parentName, int parentID, Form owner)
		{
			objUser = group;
			nParentID = parentID;
			txtParent.Text = parentName;
			if (group != null)
			{
				txtName.Text = group.GroupName;
				// The notes come from the project by GroupID, not from the group object.
				txtNotes.Text = frmMain.objMainForm.objPrj.getUserGroupMem(group.GroupID);
			}
			EPControl.clsAppGlobals.ShowModule(this, owner);
			if (excp != null)
				throw excp;
			return bRet;
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			try
			{
				// The trimmed name is what is checked and saved, so "  Admins " is stored as
				// "Admins".
				string name = txtName.Text.Trim();
				if (name.Length == 0)
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 4), this.Text);
					return;
				}
				// MaxLength 50 limits only typing, not text set from code, so a longer GroupName
				// loaded in Start can still reach this check.
				if (name.Length > 50)
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 6), this.Text);
					return;
				}
				if (objUser == null)
				{
					int id = frmMain.objMainForm.objPrj.CreateUserGroup(nParentID, name);
					// An id of 0 from CreateUserGroup is reported with the name-exists message,
					// and the form stays open.
					if (id == 0)
					{
						EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 5), this.Text);
						return;
					}
					objUser = new clsUserGroup();
					objUser.GroupID = id;
					objUser.ParentID = nParentID;
				}
				else if (!frmMain.objMainForm.objPrj.ChangeUserGroupName(objUser.GroupID, name))
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 5), this.Text);
					return;
				}
				// Runs for both paths, only after the project has accepted the name.
				objUser.GroupName = name;
				frmMain.objMainForm.objPrj.setUserGroupMem(objUser.GroupID, txtNotes.Text);
				bRet = true;
				this.DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				// The error is wrapped with its message and stack trace, and the form closes with
				// bRet still false; Start then rethrows it.
				excp = new Exception("\r\n***********************************\r\n" + ex.Message + "\r\n" + ex.StackTrace);
				Close();
			}
		}
	}
}
