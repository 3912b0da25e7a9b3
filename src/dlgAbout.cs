// dlgAbout: Help > About: the program's name, version and folder, and the licence level of this copy.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblLicence;
		private System.Windows.Forms.Label lblPath;
		private System.Windows.Forms.Button btOK;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The dialog's own table of four texts, indices 0 to 3, filled by the constructor.
		/// </summary>
		private clsUIMessages objMsg = new clsUIMessages(4, 0, "System", 7480, "About");

		public dlgAbout()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "About");
			objMsg.SetDefault(1, "Version ");
			objMsg.SetDefault(2, "Licence: ");
			objMsg.SetDefault(3, "Program folder: ");
			// SetUIText must run after the defaults above, since it fetches each text by index
			// from objMsg.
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
			this.lblName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblLicence = new System.Windows.Forms.Label();
			this.lblPath = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblName
			//
			this.lblName.Location = new System.Drawing.Point(12, 12);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(316, 24);
			this.lblName.TabIndex = 0;
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			//
			// lblVersion
			//
			this.lblVersion.Location = new System.Drawing.Point(12, 40);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(316, 16);
			this.lblVersion.TabIndex = 1;
			//
			// lblLicence
			//
			this.lblLicence.Location = new System.Drawing.Point(12, 60);
			this.lblLicence.Name = "lblLicence";
			this.lblLicence.Size = new System.Drawing.Size(316, 32);
			this.lblLicence.TabIndex = 2;
			//
			// lblPath
			//
			this.lblPath.Location = new System.Drawing.Point(12, 96);
			this.lblPath.Name = "lblPath";
			this.lblPath.Size = new System.Drawing.Size(316, 32);
			this.lblPath.TabIndex = 3;
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(253, 136);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 4;
			this.btOK.Text = "OK";
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			//
			// dlgAbout
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btOK;
			this.ClientSize = new System.Drawing.Size(340, 168);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lblPath);
			this.Controls.Add(this.lblLicence);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);
		}
		#endregion

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
			// The version comes from the assembly that defines this dialog, and the folder from
			// the running executable's path.
			System.Reflection.Assembly asm = typeof(dlgAbout).Assembly;
			// The product name is shown as is, not taken from the message table.
			this.lblName.Text = Application.ProductName;
			this.lblVersion.Text = clsAppGlobals.objUIText.GetText(objMsg, 1) + asm.GetName().Version.ToString();
			this.lblPath.Text = clsAppGlobals.objUIText.GetText(objMsg, 3) + Path.GetDirectoryName(Application.ExecutablePath);
		}

		/// <summary>sLicence: the licence level of this copy of the program, as text.</summary>
		public void SetData(string sLicence)
		{
			// The licence label is filled only here, so it stays empty unless the caller calls
			// SetData before showing the dialog.
			this.lblLicence.Text = clsAppGlobals.objUIText.GetText(objMsg, 2) + sLicence;
		}
	}
}
