// dlgSelectString: picks one name from a list (the library window's Load Lib offers the library
// files of the Lib folder that are not loaded yet). LoadData adds one name; sRet is the chosen one.
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Callers add names one by one with LoadData, can check ItemCount, then show the dialog and
	/// read sRet after OK; Cancel leaves sRet as "".
	/// </summary>
	public class dlgSelectString : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(2, 0, "System", 7100, "Select");

		/// <summary>The selected name after OK.</summary>
		public string sRet = "";

		public dlgSelectString()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Select");
			objMsg.SetDefault(1, "Select an item from the list.");
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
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
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// listBox1
			//
			this.listBox1.Location = new System.Drawing.Point(8, 8);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(264, 186);
			this.listBox1.Sorted = true;
			this.listBox1.TabIndex = 0;
			this.listBox1.DoubleClick += new System.EventHandler(this.btOK_Click);
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(116, 204);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// btCancel
			//
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(197, 204);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			//
			// dlgSelectString
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(280, 236);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.listBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgSelectString";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>Adds one name to the list.</summary>
		public void LoadData(string s)
		{
			// Null and empty names are dropped; a repeated name is added again.
			if (s != null && s.Length > 0)
			{
				listBox1.Items.Add(s);
				// Only the first accepted name triggers this, so once the list holds a name it is
				// never shown without a selection.
				if (listBox1.SelectedIndex < 0)
					listBox1.SelectedIndex = 0;
			}
		}

		public int ItemCount
		{
			get
			{
				// This counts only names LoadData accepted, so a count of zero means there is
				// nothing to choose.
				return listBox1.Items.Count;
			}
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			// This can be reached only if the user clears the selection; the message keeps the
			// dialog open.
			if (listBox1.SelectedIndex < 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 1), this.Text);
				return;
			}
			sRet = listBox1.SelectedItem.ToString();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
