/*
 * Shows a dialog for choosing one of four permission levels and reports the choice. Callers may
 * preset the labels with setTitle and the choice with setPermission, then call Start. Start passes
 * the form to ShowModule and afterwards reads what the button handlers left: bRet for success, ret
 * for the level and excp for a failure from OK, which it rethrows. The form is its own IUIText
 * source for localized texts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Zusammenfassung für frmPermission.
	/// </summary>
	public class frmPermission : System.Windows.Forms.Form, EPControl.IUIText
	{
		/// <summary>
		/// Base of this form's text IDs: TextID gives 0 + index + 1280, so index 2 maps to 1282.
		/// </summary>
		const ushort nSubsetID=1280;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rdNone;
		private System.Windows.Forms.RadioButton rdViewer;
		private System.Windows.Forms.RadioButton rdDesigner;
		private System.Windows.Forms.RadioButton rdAdmin;
		private System.Windows.Forms.Label lbTitleName;
		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		public EP.enumPermission ret;
		private bool bRet=false;
		private Exception excp=null;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Starts null and is passed by ref to SetupMultiUI, which may replace it; SubsetName,
		/// Count and DefaultText read the array it then holds.
		/// </summary>
		private string[] txtUI=null;


		public frmPermission()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
			frmMain.objUIText.SetupMultiUI(this, ref txtUI);
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode
		/// darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.rdNone = new System.Windows.Forms.RadioButton();
			this.rdViewer = new System.Windows.Forms.RadioButton();
			this.lbTitle = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rdDesigner = new System.Windows.Forms.RadioButton();
			this.rdAdmin = new System.Windows.Forms.RadioButton();
			this.lbTitleName = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(184, 224);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(56, 24);
			this.btCancel.TabIndex = 8;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(112, 224);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(56, 24);
			this.btOK.TabIndex = 8;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// rdNone
			// 
			this.rdNone.Checked = true;
			this.rdNone.Location = new System.Drawing.Point(24, 96);
			this.rdNone.Name = "rdNone";
			this.rdNone.Size = new System.Drawing.Size(160, 16);
			this.rdNone.TabIndex = 3;
			this.rdNone.TabStop = true;
			this.rdNone.Tag = "6";
			this.rdNone.Text = "None";
			// 
			// rdViewer
			// 
			this.rdViewer.Location = new System.Drawing.Point(24, 72);
			this.rdViewer.Name = "rdViewer";
			this.rdViewer.Size = new System.Drawing.Size(168, 16);
			this.rdViewer.TabIndex = 2;
			this.rdViewer.Tag = "5";
			this.rdViewer.Text = "Viewer";
			// 
			// lbTitle
			// 
			this.lbTitle.AutoSize = true;
			this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbTitle.Location = new System.Drawing.Point(48, 48);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(90, 22);
			this.lbTitle.TabIndex = 7;
			this.lbTitle.Text = "All projects";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rdNone);
			this.groupBox1.Controls.Add(this.rdViewer);
			this.groupBox1.Controls.Add(this.rdDesigner);
			this.groupBox1.Controls.Add(this.rdAdmin);
			this.groupBox1.Location = new System.Drawing.Point(16, 88);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(256, 120);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Tag = "2";
			this.groupBox1.Text = "Application permissions";
			// 
			// rdDesigner
			// 
			this.rdDesigner.Location = new System.Drawing.Point(24, 48);
			this.rdDesigner.Name = "rdDesigner";
			this.rdDesigner.Size = new System.Drawing.Size(176, 16);
			this.rdDesigner.TabIndex = 1;
			this.rdDesigner.Tag = "4";
			this.rdDesigner.Text = "Designer";
			// 
			// rdAdmin
			// 
			this.rdAdmin.Location = new System.Drawing.Point(24, 24);
			this.rdAdmin.Name = "rdAdmin";
			this.rdAdmin.Size = new System.Drawing.Size(184, 16);
			this.rdAdmin.TabIndex = 0;
			this.rdAdmin.Tag = "3";
			this.rdAdmin.Text = "Administrator";
			// 
			// lbTitleName
			// 
			this.lbTitleName.AutoSize = true;
			this.lbTitleName.Location = new System.Drawing.Point(40, 24);
			this.lbTitleName.Name = "lbTitleName";
			this.lbTitleName.Size = new System.Drawing.Size(74, 16);
			this.lbTitleName.TabIndex = 6;
			this.lbTitleName.Tag = "1";
			this.lbTitleName.Text = "Project name:";
			// 
			// frmPermission
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(300, 274);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lbTitle);
			this.Controls.Add(this.lbTitleName);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPermission";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Set permissions";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmPermission_MouseDown);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		public void setTitle(string sName, string sTitle)
		{
			lbTitleName.Text=sName;
			lbTitle.Text=sTitle;
		}

		
		/// <summary>
		/// 0, 1, 2 and 4 check None, Administrator, Designer and Viewer; other values keep the
		/// current choice, which starts as None.
		/// </summary>
		public void setPermission(int p)
		{
			switch (p)
			{
				case 0:
					rdNone.Checked=true;
					break;
				
				case 1:
					rdAdmin.Checked=true;
					break;
				
				case 2:
					rdDesigner.Checked=true;
					break;
				
				case 3:
					break;
				
				case 4:
					rdViewer.Checked=true;
					break;
			}		
		}


		private void btOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				bRet=true;
				// The group keeps one button checked, so the final else stands for None.
				if (rdAdmin.Checked==true)
				{
					ret=enumPermission.Admin;
				}
				else if (rdDesigner.Checked==true)
				{
					ret=enumPermission.Designer;
				}
				else if (rdViewer.Checked==true)
				{
					ret=enumPermission.Viewer;
				}
				else
				{
					ret=enumPermission.None;
				}
				this.Close();
			}
			catch (Exception excpt)
			{
				// The failure, with its message and stack trace, is kept in excp and the form
				// closes with bRet false, so Start rethrows it to the caller instead of it
				// escaping the click handler.
				string sMsg="\r\n***********************************\r\n";
				sMsg=sMsg+excpt.Message+"\r\n"+excpt.StackTrace;
				excp=new Exception(sMsg);
				
				bRet=false;
				this.Close();
			}
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			bRet=false;
			this.Close();
		}

		public bool Start(Form owner)
		{
			EPControl.clsAppGlobals.ShowModule(this, owner);
			// Cancel leaves excp null and yields false without throwing; a failed OK throws here.
			if (bRet==false && excp!=null)
			{
				throw excp;
			}
			return bRet;
		}

		private void frmPermission_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The text-editing menu opens only on a right click while RunMode is false and the
			// text store is writable, and it covers only this form.
			if (EPControl.clsAppGlobals.RunMode==false && e.Button==MouseButtons.Right)
			{
				if (frmMain.objUIText.ReadOnly==false)
				{
					EPControl.IUIText[] objUI=new EPControl.IUIText[1];
					objUI[0]=this;
					ContextMenu objMenu=frmMain.objUIText.CreateUIMenu(objUI, this);
					objMenu.Show(this, new Point(e.X, e.Y));
				}
			}
		}

		#region IUIText Members

		public EPControl.IUIText[] GetAllUI()
		{
			EPControl.IUIText[] ret=new EPControl.IUIText[1];
			ret[0]=this;
			return ret;
		}

		public void SetUIText(object sender, System.EventArgs e)
		{
			// The title uses this form's index 0; the buttons use indices 2 and 3 of the shared
			// forms set.
			if(IsDisposed == false)
			{
				Text = frmMain.objUIText.GetText(this, 0);
				btOK.Text= frmMain.objUIText.GetText(EPControl.ep.objUIForms, 2);
				btCancel.Text= frmMain.objUIText.GetText(EPControl.ep.objUIForms, 3);
				frmMain.objUIText.SetUIText(this);
			}
		}

		public string SubsetName
		{
			get{return txtUI[0];}
		}

		public string CategoryName
		{
			get{return "System";}
		}

		public ushort Count
		{
			get{return (ushort)txtUI.Length;}
		}

		public ushort CategoryID
		{
			get{return 0;}
		}

		public ushort SubsetID
		{
			get{return nSubsetID;}
		}

		 
		public string DefaultText(ushort index)
		{
			return txtUI[index];
		}

		public ushort TextID(ushort index)
		{
			return (ushort)(CategoryID + index + SubsetID);
		}

		#endregion
	}
}
