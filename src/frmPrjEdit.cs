/*
 * Shows a dialog that creates a child project under a given parent from a typed name. The caller
 * sets the parent with setParentPrj, then calls Start. OK validates the name, asks the main form's
 * project object to create the project and stores it in objPrj, while bRet and excp carry success
 * or a wrapped failure back through Start. The three designer texts double as default texts for
 * localization and follow language changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Zusammenfassung für frmPrjEdit.
	/// </summary>
	public class frmPrjEdit : System.Windows.Forms.Form, EPControl.IUIText
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Label lblParent;
		private bool bRet=false;
		private Exception excp=null;
		public clsPrj objPrj=null;
		private clsPrj objParentPrj=null;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Default texts in index order: parent label, name label, window title; SetUIText reads
		/// the same indices.
		/// </summary>
		private string[] txtUI=new string[3];



		public frmPrjEdit()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
			// Must follow InitializeComponent, which creates the controls whose designer texts
			// become the defaults.
			txtUI[0] = label1.Text;
			txtUI[1] = lbName.Text;
			txtUI[2] = Text;
			((EPControl.IUIText)this).SetUIText(null, null);
			// Subscribed for each language change; the IsDisposed check in SetUIText makes calls
			// after disposal do nothing.
			frmMain.objUIText.OnUILanguageChange += new System.EventHandler(((EPControl.IUIText)this).SetUIText);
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

		public EPControl.IUIText[] GetAllUI()
		{
			EPControl.IUIText[] ret = new EPControl.IUIText[1];
			ret[0] = this;
			return ret;
		}

		void EPControl.IUIText.SetUIText(object sender, EventArgs e)
		{
			if(IsDisposed == false)
			{
				label1.Text = frmMain.objUIText.GetText(this, 0);
				lbName.Text = frmMain.objUIText.GetText(this, 1);
				Text = frmMain.objUIText.GetText(this, 2);
				this.Refresh();
			}
		}
		ushort EPControl.IUIText.CategoryID{ get{return 0;} }
		string EPControl.IUIText.CategoryName{ get{return "System";} }
		ushort EPControl.IUIText.SubsetID{ get{return 800;} }
		string EPControl.IUIText.SubsetName{ get{return "Project name";} }
		ushort EPControl.IUIText.Count{ get{return (ushort)txtUI.Length;} }

		/// <summary>
		/// With CategoryID 0 and SubsetID 800, index 1 gives 0 + 1 + 800 = 801.
		/// </summary>
		ushort EPControl.IUIText.TextID(ushort index){return (ushort)(((EPControl.IUIText)this).CategoryID + index + ((EPControl.IUIText)this).SubsetID);}
		string EPControl.IUIText.DefaultText(ushort index){return txtUI[index];}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.lbName = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.lblParent = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(79, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Parent Project:";
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(184, 80);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(72, 24);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// lbName
			// 
			this.lbName.AutoSize = true;
			this.lbName.Location = new System.Drawing.Point(16, 48);
			this.lbName.Name = "lbName";
			this.lbName.Size = new System.Drawing.Size(74, 16);
			this.lbName.TabIndex = 2;
			this.lbName.Text = "Project name:";
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(104, 80);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(72, 24);
			this.btOK.TabIndex = 4;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// lblParent
			// 
			this.lblParent.AutoSize = true;
			this.lblParent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblParent.Location = new System.Drawing.Point(104, 24);
			this.lblParent.Name = "lblParent";
			this.lblParent.Size = new System.Drawing.Size(67, 16);
			this.lblParent.TabIndex = 1;
			this.lblParent.Text = "Base project";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(104, 48);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(152, 20);
			this.txtName.TabIndex = 3;
			this.txtName.Text = "";
			// 
			// frmPrjEdit
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(276, 120);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lbName);
			this.Controls.Add(this.lblParent);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPrjEdit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "New project";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmPrjEdit_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			bRet=false;
			this.Close();
		}


		/// <summary>
		/// Must run before OK is pressed, since btOK_Click reads objParentPrj.nPrjID to create the
		/// project.
		/// </summary>
		public void setParentPrj(clsPrj objParent)
		{
			objParentPrj=objParent;
			lblParent.Text=objParentPrj.sPrjName;
		}
		
		private void btOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Surrounding blanks are dropped, so "  Alpha " is checked and created as "Alpha";
				// an empty or blank name shows message 41 and keeps the dialog open.
				string sPrjName=txtName.Text.Trim();
				if (sPrjName.Length==0)
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(EPControl.ep.objMsg, 41), frmMain.objUIText.GetText(EPControl.ep.objMsg, 42));
				}
				else if (frmMain.objMainForm.objPrj.CheckNewPrjName(sPrjName)==true)
				{
					// Reached only when CheckNewPrjName accepts the name; otherwise message 43 is
					// shown and the user can retry.
					objPrj=frmMain.objMainForm.objPrj.CreateProject(objParentPrj.nPrjID, sPrjName);
					
					bRet=true;
					this.Close();
				}
				else
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(EPControl.ep.objMsg, 43), frmMain.objUIText.GetText(EPControl.ep.objMsg, 42));
				}
			}
			catch (Exception excpt)
			{
				// Wrapped with its message and stack trace in excp, which Start rethrows after
				// ShowModule returns.
				string sMsg="\r\n***********************************\r\n";
				sMsg=sMsg+excpt.Message+"\r\n"+excpt.StackTrace;
				excp=new Exception(sMsg);
				
				bRet=false;
				this.Close();
			}
		}

		public bool Start(Form owner)
		{
			EPControl.clsAppGlobals.ShowModule(this, owner);
			// Cancel gives false without throwing; a failed OK throws the stored exception.
			if (bRet==false && excp!=null)
			{
				throw excp;
			}
			return bRet;
		}

		private void frmPrjEdit_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A right click opens the text-editing menu for this form only when RunMode is false
			// and the text store is writable.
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
	}
}
