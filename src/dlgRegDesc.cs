// dlgRegDesc: what registering the program means, and where to ask for a licence (WebSite, also
// used by the notice an unlicensed application shows, frmAds).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgRegDesc : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.LinkLabel lnkWeb;
		private System.Windows.Forms.Button btOK;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(2, 0, "System", 7520, "Registration");

		public dlgRegDesc()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Registration");
			objMsg.SetDefault(1, "This copy of the program is not registered. A registered copy runs applications without the notice. Use File > Register to ask for a licence.");
			// SetUIText runs after the defaults are set, so GetText has them.
			SetUIText();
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
			this.lblInfo = new System.Windows.Forms.Label();
			this.lnkWeb = new System.Windows.Forms.LinkLabel();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblInfo
			//
			this.lblInfo.Location = new System.Drawing.Point(12, 12);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(316, 64);
			this.lblInfo.TabIndex = 0;
			//
			// lnkWeb
			//
			this.lnkWeb.Location = new System.Drawing.Point(12, 80);
			this.lnkWeb.Name = "lnkWeb";
			this.lnkWeb.Size = new System.Drawing.Size(316, 16);
			this.lnkWeb.TabIndex = 1;
			this.lnkWeb.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkWeb_LinkClicked);
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(253, 104);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			//
			// dlgRegDesc
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btOK;
			this.ClientSize = new System.Drawing.Size(340, 136);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lnkWeb);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgRegDesc";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Registration";
			this.ResumeLayout(false);
		}
		#endregion

		private const string REG_KEY = "Software\\EP\\Settings\\Register";

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
			this.lnkWeb.Text = WebSite();
			// The link is hidden when WebSite returns no text, so no empty link is shown.
			this.lnkWeb.Visible = this.lnkWeb.Text.Length > 0;
		}

		/// <summary>
		/// The web site where a licence is asked for, as the program's settings name it
		/// (HKEY_CURRENT_USER\Software\EP\Settings\Register, value "WebSite"); empty when none is set.
		/// </summary>
		public static string WebSite()
		{
			try
			{
				// The key is opened read-only; OpenSubKey returns null when the key does not
				// exist.
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(REG_KEY, false);
				if (key == null)
					return "";
				try
				{
					object v = key.GetValue("WebSite");
					// A value that is not a string is turned into text with ToString.
					return v == null ? "" : v.ToString();
				}
				finally
				{
					// The finally block closes the key even when GetValue throws.
					key.Close();
				}
			}
			catch
			{
				// Any failure to read the registry is treated as no web site being set.
				return "";
			}
		}

		private void lnkWeb_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The link's text is passed as the target together with this window's handle, so the
			// address opened is the one shown.
			WindowsUtility.WinUtil.spawn(this.Handle, lnkWeb.Text, "", "");
		}
	}
}
