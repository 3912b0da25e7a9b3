// dlgEditLang: makes a new project language or edits one (code, name and flag picture) for the
// languages dialog. The three callbacks come from the application: the check for a duplicate code
// (1) or name (2), adding a language, updating one. bRet tells whether it was saved; objRet is the
// language.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgEditLang : System.Windows.Forms.Form
	{
		public bool bRet = false;
		public clsLanguage objRet = null;
		private clsLanguage objLang = null;
		/// <summary>
		/// Bytes of the flag picture; bImageChanged becomes true only after a picture file was read
		/// and parsed.
		/// </summary>
		private byte[] imageData = null;
		private bool bImageChanged = false;
		private fnCheckEditLanguage fnCheck = null;
		private fnAddLanguage fnAdd = null;
		private fnUpdateLanguage fnUpdate = null;
		/// <summary>
		/// Holds an error caught in btOK_Click so that Start can rethrow it to the caller once the
		/// modal dialog has closed.
		/// </summary>
		private Exception excp = null;
		private System.Windows.Forms.Label lbCode;
		private System.Windows.Forms.TextBox txtCode;
		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lbImage;
		private System.Windows.Forms.PictureBox picFlag;
		private System.Windows.Forms.Button btImage;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(9, 0, "System", 7320, "Edit language");

		public dlgEditLang()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Language");
			objMsg.SetDefault(1, "Code");
			objMsg.SetDefault(2, "Name");
			objMsg.SetDefault(3, "Flag");
			objMsg.SetDefault(4, "Please enter the language code and name");
			objMsg.SetDefault(5, "Another language has this code");
			objMsg.SetDefault(6, "Another language has this name");
			objMsg.SetDefault(7, "The picture cannot be read");
			objMsg.SetDefault(8, "Browse...");
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			lbCode.Text = frmMain.objUIText.GetText(objMsg, 1);
			lbName.Text = frmMain.objUIText.GetText(objMsg, 2);
			lbImage.Text = frmMain.objUIText.GetText(objMsg, 3);
			btImage.Text = frmMain.objUIText.GetText(objMsg, 8);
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
			this.lbCode = new System.Windows.Forms.Label();
			this.txtCode = new System.Windows.Forms.TextBox();
			this.lbName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lbImage = new System.Windows.Forms.Label();
			this.picFlag = new System.Windows.Forms.PictureBox();
			this.btImage = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lbCode.Location = new System.Drawing.Point(12, 16);
			this.lbCode.Size = new System.Drawing.Size(70, 18);
			this.txtCode.Location = new System.Drawing.Point(86, 14);
			this.txtCode.MaxLength = 5;
			this.txtCode.Size = new System.Drawing.Size(60, 20);
			this.txtCode.TabIndex = 0;
			this.lbName.Location = new System.Drawing.Point(12, 44);
			this.lbName.Size = new System.Drawing.Size(70, 18);
			this.txtName.Location = new System.Drawing.Point(86, 42);
			this.txtName.MaxLength = 80;
			this.txtName.Size = new System.Drawing.Size(200, 20);
			this.txtName.TabIndex = 1;
			this.lbImage.Location = new System.Drawing.Point(12, 72);
			this.lbImage.Size = new System.Drawing.Size(70, 18);
			this.picFlag.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picFlag.Location = new System.Drawing.Point(86, 70);
			this.picFlag.Size = new System.Drawing.Size(34, 24);
			this.picFlag.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picFlag.TabStop = false;
			this.btImage.Location = new System.Drawing.Point(128, 70);
			this.btImage.Size = new System.Drawing.Size(80, 24);
			this.btImage.TabIndex = 2;
			this.btImage.Click += new System.EventHandler(this.btImage_Click);
			this.btOK.Location = new System.Drawing.Point(150, 108);
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(222, 108);
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(300, 144);
			this.Controls.Add(this.lbCode);
			this.Controls.Add(this.txtCode);
			this.Controls.Add(this.lbName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lbImage);
			this.Controls.Add(this.picFlag);
			this.Controls.Add(this.btImage);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgEditLang";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// null makes a new language; otherwise the language is edited.
		/// </summary>
		public void setLanguage(clsLanguage lang)
		{
			// Called before Start; null leaves the fields empty and picFlag without a picture.
			objLang = lang;
			if (lang != null)
			{
				txtCode.Text = lang.LangCode;
				txtName.Text = lang.LangName;
				imageData = lang.ImageBytes;
				// An empty array is treated as no picture.
				if (imageData != null && imageData.Length > 0)
					picFlag.Image = clsLanguage.ParseImage(imageData);
			}
		}

		/// <summary>
		/// bRet is reset so that a cancelled dialog reports false.
		/// </summary>
		public void Start(Form owner, fnCheckEditLanguage check, fnAddLanguage add, fnUpdateLanguage update)
		{
			fnCheck = check;
			fnAdd = add;
			fnUpdate = update;
			bRet = false;
			clsAppGlobals.ShowModule(this, owner);
			// Rethrown only after the modal loop has ended.
			if (excp != null)
				throw excp;
		}

		private void btImage_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Pictures|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.ico|*.*|*.*";
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;
			try
			{
				// The file is read and parsed before anything is assigned, so a file that fails
				// keeps the previous picture and imageData.
				byte[] data = File.ReadAllBytes(dlg.FileName);
				picFlag.Image = clsLanguage.ParseImage(data);
				imageData = data;
				bImageChanged = true;
			}
			catch
			{
				clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 7), this.Text);
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			try
			{
				string code = txtCode.Text.Trim();
				string name = txtName.Text.Trim();
				if (code.Length == 0 || name.Length == 0)
				{
					clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 4), this.Text);
					return;
				}
				clsLanguage lang = new clsLanguage();
				// A new language gets ID 0; an edited one keeps its ID.
				lang.LangID = (objLang != null) ? objLang.LangID : 0;
				lang.LangCode = code;
				lang.LangName = name;
				// An edited language always gets imageData, which keeps its existing bytes if no
				// new picture was chosen; a new language gets a picture only when one was chosen.
				if (bImageChanged || objLang != null)
					lang.LoadImage(imageData);
				// 1 means a duplicate code and 2 a duplicate name. Any other value, or a missing
				// callback, passes the check.
				int nCheck = (fnCheck != null) ? fnCheck(lang) : 0;
				if (nCheck == 1)
				{
					clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 5), this.Text);
					return;
				}
				if (nCheck == 2)
				{
					clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 6), this.Text);
					return;
				}
				// A new language goes to fnAdd and an existing one to fnUpdate; a missing callback
				// is skipped, but the language still counts as saved.
				if (objLang == null)
				{
					if (fnAdd != null)
						fnAdd(lang);
				}
				else if (fnUpdate != null)
				{
					fnUpdate(lang);
				}
				objRet = lang;
				bRet = true;
				this.DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				// The message and stack trace are wrapped in the text of a new exception. The
				// dialog closes without OK, so bRet stays false.
				excp = new Exception("\r\n***********************************\r\n" + ex.Message + "\r\n" + ex.StackTrace);
				Close();
			}
		}
	}
}
