/*
 * Shows a file name and a list of names in a small dialog with an OK button that closes it. The
 * caller must fill it through setFileName and AddItem before showing it. The constructor sets
 * every caption from frmMain.objUIText lookups.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public partial class dlgPerformerUsage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox lstTypes;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btOK;
		/// <summary>
		/// 필수 디자이너 변수입니다.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public dlgPerformerUsage()
		{
			//
			// Windows Form 디자이너 지원에 필요합니다.
			//
			InitializeComponent();
			// The window title and label1 use the same text entry.
			this.Text = frmMain.objUIText.GetText(ep.objUIForms, (ushort)63);
			label1.Text = frmMain.objUIText.GetText(ep.objUIForms, (ushort)63);
			label2.Text = frmMain.objUIText.GetText(ep.objUIForms, (ushort)64);
			label3.Text = frmMain.objUIText.GetText(ep.objUIForms, (ushort)65);
			btOK.Text = frmMain.objUIText.GetText(ep.objUIForms, (ushort)2);
		}

		/// <summary>
		/// 사용 중인 모든 리소스를 정리합니다.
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

		private void btOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		public void AddItem(string sName)
		{
			// Each call appends one row, so duplicate names appear twice. The list is never
			// cleared here.
			lstTypes.Items.Add(sName);
		}

		public void setFileName(string sFile)
		{
			lblName.Text = sFile;
		}
	}
}
