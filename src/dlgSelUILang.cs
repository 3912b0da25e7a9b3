// dlgSelUILang: chooses the language of the designer's user interface (Tools > UI Language) from the
// languages of the UI text database (epUI.mdb). On OK the language is stored with the application
// (nUILangID) and applied at once: the UI texts switch and open windows retitle.
using System;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Items in the list are clsLanguage objects read from the database when the dialog is built,
	/// so the list reflects the languages present at that moment.
	/// </summary>
	public class dlgSelUILang : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbInfo;
		private System.Windows.Forms.ListBox lstLang;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(2, 0, "System", 7370, "UI language");

		public dlgSelUILang()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "User interface language");
			objMsg.SetDefault(1, "Choose the language of the menus and dialogs:");
			// Texts are read here, after the defaults above, because GetText is given objMsg and
			// an index set just before.
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			lbInfo.Text = frmMain.objUIText.GetText(objMsg, 1);
			btOK.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 2);
			btCancel.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 3);
			LoadLanguages();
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
			this.lbInfo = new System.Windows.Forms.Label();
			this.lstLang = new System.Windows.Forms.ListBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lbInfo.Location = new System.Drawing.Point(12, 10);
			this.lbInfo.Size = new System.Drawing.Size(260, 30);
			this.lstLang.Location = new System.Drawing.Point(12, 44);
			this.lstLang.Size = new System.Drawing.Size(260, 186);
			this.lstLang.TabIndex = 0;
			this.lstLang.DoubleClick += new System.EventHandler(this.btOK_Click);
			this.btOK.Location = new System.Drawing.Point(136, 240);
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(208, 240);
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(284, 276);
			this.Controls.Add(this.lbInfo);
			this.Controls.Add(this.lstLang);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgSelUILang";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Lists the languages of the UI text database; the one in use is selected.
		/// </summary>
		private void LoadLanguages()
		{
			// With no application open, 0 is passed in place of a stored ID; the returned ID is
			// the one to preselect.
			int current = frmMain.objUIText.GetUILangID(frmMain.objApp != null ? frmMain.objApp.nUILangID : 0);
			lstLang.Items.Clear();
			// The connection is released in finally, so it is closed even when reading a row
			// throws.
			int cn = frmMain.objUIText.GetNewConnect();
			try
			{
				OleDbDataReader r = frmMain.objUIText.LoadAllLanguages(cn);
				while (r.Read())
				{
					clsLanguage lang = clsUIText.readLanguage(r);
					int n = lstLang.Items.Add(lang);
					// If no row matches the current ID, nothing is selected and OK does nothing
					// until the user picks one.
					if (lang.LangID == current)
						lstLang.SelectedIndex = n;
				}
				r.Close();
			}
			finally
			{
				frmMain.objUIText.CloseConnect(cn);
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			clsLanguage lang = lstLang.SelectedItem as clsLanguage;
			// Double-clicking an empty list also comes here, and the early return keeps the dialog
			// open.
			if (lang == null)
				return;
			// Without an open application the new language is still applied below, but it is not
			// stored anywhere.
			if (frmMain.objApp != null)
			{
				frmMain.objApp.nUILangID = lang.LangID;
				frmMain.objApp.Changed = true;
			}
			frmMain.objUIText.SetLanguageID(lang.LangID);
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
