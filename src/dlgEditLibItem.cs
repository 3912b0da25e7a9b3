// dlgEditLibItem: edits the name and description of a library item (library window, EditObj).
// objRet is the item with the new texts; the caller saves it with LibDist.Save.
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Lets the user change the name and description of a library item while showing, for reference
	/// only, the performers and actions it holds. The caller passes the item to LoadData, which
	/// fills the boxes and keeps the same object in objRet. On OK the name is checked and then
	/// written into that object in place, and the dialog closes with DialogResult.OK.
	/// LibDist.NameDuplicate reads the candidate name from the item itself, so the new name is set
	/// before the check and put back if it clashes.
	/// </summary>
	public class dlgEditLibItem : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.TextBox txtDesc;
		private System.Windows.Forms.Label lblContents;
		private System.Windows.Forms.ListBox lstContents;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Seven texts, indices 0 to 6, with defaults set in the constructor; index 6 is the prefix
		/// put before each action name in the contents list.
		/// </summary>
		private clsUIMessages objMsg = new clsUIMessages(7, 0, "System", 7120, "Library item");

		/// <summary>The edited item after OK.</summary>
		public LibItemData objRet = null;

		public dlgEditLibItem()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Library item");
			objMsg.SetDefault(1, "Item name");
			objMsg.SetDefault(2, "Description");
			objMsg.SetDefault(3, "The item name cannot be empty.");
			objMsg.SetDefault(4, "The item name is already used in this library.");
			objMsg.SetDefault(5, "Contents");
			objMsg.SetDefault(6, "Action: ");
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblName.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.lblDesc.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.lblContents.Text = clsAppGlobals.objUIText.GetText(objMsg, 5);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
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
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblDesc = new System.Windows.Forms.Label();
			this.txtDesc = new System.Windows.Forms.TextBox();
			this.lblContents = new System.Windows.Forms.Label();
			this.lstContents = new System.Windows.Forms.ListBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblName
			//
			this.lblName.Location = new System.Drawing.Point(8, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(336, 16);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Item name";
			//
			// txtName
			//
			this.txtName.Location = new System.Drawing.Point(8, 26);
			this.txtName.MaxLength = 50;
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(336, 20);
			this.txtName.TabIndex = 1;
			//
			// lblDesc
			//
			this.lblDesc.Location = new System.Drawing.Point(8, 54);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(336, 16);
			this.lblDesc.TabIndex = 2;
			this.lblDesc.Text = "Description";
			//
			// txtDesc
			//
			this.txtDesc.Location = new System.Drawing.Point(8, 72);
			this.txtDesc.Multiline = true;
			this.txtDesc.Name = "txtDesc";
			this.txtDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDesc.Size = new System.Drawing.Size(336, 64);
			this.txtDesc.TabIndex = 3;
			//
			// lblContents
			//
			this.lblContents.Location = new System.Drawing.Point(8, 144);
			this.lblContents.Name = "lblContents";
			this.lblContents.Size = new System.Drawing.Size(336, 16);
			this.lblContents.TabIndex = 4;
			this.lblContents.Text = "Contents";
			//
			// lstContents
			//
			this.lstContents.Location = new System.Drawing.Point(8, 162);
			this.lstContents.Name = "lstContents";
			this.lstContents.Size = new System.Drawing.Size(336, 95);
			this.lstContents.TabIndex = 5;
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(188, 266);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 6;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// btCancel
			//
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(269, 266);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "Cancel";
			//
			// dlgEditLibItem
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(352, 298);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lstContents);
			this.Controls.Add(this.lblContents);
			this.Controls.Add(this.txtDesc);
			this.Controls.Add(this.lblDesc);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgEditLibItem";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Library item";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the item's name, description, and the performers and actions it holds.
		/// </summary>
		public void LoadData(LibItemData item)
		{
			// The item is edited in place, not copied, so LoadData must be called before the
			// dialog is shown, since btOK_Click works on objRet.
			objRet = item;
			txtName.Text = item.ItemName;
			txtDesc.Text = item.ItemDesc;
			lstContents.Items.Clear();
			if (item.Performers != null)
			{
				for (int i = 0; i < item.Performers.Length; i++)
				{
					// Null performer slots are skipped, so the list can hold fewer lines than the
					// arrays together.
					if (item.Performers[i] != null)
						lstContents.Items.Add(item.Performers[i].InstanceName);
				}
			}
			if (item.Actions != null)
			{
				for (int i = 0; i < item.Actions.Length; i++)
				{
					lstContents.Items.Add(clsAppGlobals.objUIText.GetText(objMsg, 6) + item.Actions[i].sName);
				}
			}
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			string sName = txtName.Text.Trim();
			if (sName.Length == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 3), this.Text);
				return;
			}
			// The old name is kept so a clash can be undone: renaming to a name another item
			// already has shows message 4, restores the old name and leaves the dialog open.
			string sOld = objRet.ItemName;
			objRet.ItemName = sName;
			if (LibDist.NameDuplicate(objRet))
			{
				objRet.ItemName = sOld;
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 4), this.Text);
				return;
			}
			// The description is written only after the name passes both checks, so a refused OK
			// leaves it as it was.
			objRet.ItemDesc = txtDesc.Text;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
