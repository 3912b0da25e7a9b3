// frmDesc: the description window beside the event map (frmMap). LoadData shows the description of
// the selected action or action list; an edited description is saved to the application (or the
// library item) when another item is loaded with saveCurrent, and when the window closes. The window
// keeps its place per LoadFlag (set by the map while it constructs the window) through the
// application's form-bounds hook.
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class frmDesc : System.Windows.Forms.Form
	{
		/// <summary>
		/// Who opens the window ("Map"); read by the constructor only.
		/// </summary>
		public static string LoadFlag = "";
		/// <summary>
		/// Raised after a description was saved.
		/// </summary>
		public fnOnSaveDesc OnSaveDesc = null;
		private string sBoundsKey = "";
		private int nID = 0;
		private bool bIsAction = false;
		private LibItemData objLib = null;
		private bool bLoaded = false;
		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.TextBox txtDesc;
		private System.ComponentModel.Container components = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(1, 0, "System", 7290, "Description");

		public frmDesc()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Description");
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			if (LoadFlag != null && LoadFlag.Length > 0)
			{
				sBoundsKey = LoadFlag + "Desc";
				if (clsAppGlobals.OnSetFormBounds != null)
				{
					object o = "S" + sBoundsKey;
					clsAppGlobals.OnSetFormBounds(this, ref o);
				}
			}
			this.Closing += new System.ComponentModel.CancelEventHandler(frmDesc_Closing);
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
			this.lbName = new System.Windows.Forms.Label();
			this.txtDesc = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			this.lbName.Dock = System.Windows.Forms.DockStyle.Top;
			this.lbName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lbName.Size = new System.Drawing.Size(280, 20);
			this.lbName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.txtDesc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtDesc.Multiline = true;
			this.txtDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDesc.AcceptsReturn = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(280, 180);
			this.Controls.Add(this.txtDesc);
			this.Controls.Add(this.lbName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "frmDesc";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the description of action (isAction) or action list id. With saveCurrent an edited
		/// description of the item shown so far is saved first.
		/// </summary>
		public void LoadData(int id, bool isAction, string name, string desc, LibItemData lib, bool saveCurrent)
		{
			if (saveCurrent)
				SaveCurrent();
			nID = id;
			bIsAction = isAction;
			objLib = lib;
			lbName.Text = name;
			txtDesc.Text = (desc == null) ? "" : desc;
			txtDesc.Modified = false;
			bLoaded = true;
		}

		private void SaveCurrent()
		{
			if (!bLoaded || !txtDesc.Modified)
				return;
			if (bIsAction)
			{
				if (objLib != null)
					objLib.SetActDesc(nID, txtDesc.Text);
				else
					frmMain.objMainForm.objPrj.SetActDesc(nID, txtDesc.Text);
			}
			else
			{
				if (objLib != null)
					objLib.SetTaskDesc(nID, txtDesc.Text);
				else
					frmMain.objMainForm.objPrj.SetTaskDesc(nID, txtDesc.Text);
			}
			txtDesc.Modified = false;
			if (OnSaveDesc != null)
				OnSaveDesc(nID, bIsAction, txtDesc.Text);
		}

		private void frmDesc_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				SaveCurrent();
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
			if (sBoundsKey.Length > 0 && clsAppGlobals.OnSetFormBounds != null)
			{
				object o = "E" + sBoundsKey;
				clsAppGlobals.OnSetFormBounds(this, ref o);
			}
		}
	}
}
