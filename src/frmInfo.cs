/*
 * A topmost, read-only message window that closes itself. ShowMessage creates the window, loads
 * the text, shows it without blocking and then starts the timer. The first tick stops the timer
 * and closes the window; the Close button closes it sooner.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Summary description for frmInfo.
	/// </summary>
	public class frmInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtInfo;
		private System.Windows.Forms.Button btClose;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;

		public frmInfo()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Replaces the designer caption with localized text 12 of the shared message set.
			this.btClose.Text=EPControl.clsAppGlobals.objUIText.GetText(EPControl.ep.objMsg,12);
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.txtInfo = new System.Windows.Forms.TextBox();
			this.btClose = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// txtInfo
			// 
			this.txtInfo.ForeColor = System.Drawing.Color.Red;
			this.txtInfo.Location = new System.Drawing.Point(32, 24);
			this.txtInfo.Multiline = true;
			this.txtInfo.Name = "txtInfo";
			this.txtInfo.ReadOnly = true;
			this.txtInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtInfo.Size = new System.Drawing.Size(400, 248);
			this.txtInfo.TabIndex = 0;
			this.txtInfo.Text = "";
			// 
			// btClose
			// 
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btClose.Location = new System.Drawing.Point(200, 280);
			this.btClose.Name = "btClose";
			this.btClose.TabIndex = 1;
			this.btClose.Text = "Close";
			this.btClose.Click += new System.EventHandler(this.btClose_Click);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// frmInfo
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(464, 310);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.txtInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Information";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion
		public void Loaddata(string sMsg)
		{
			txtInfo.Text=sMsg;
		}
        /// <summary>
        ///  Start the close timer
        /// </summary>
        /// <param name="showTime"></param>
		public void StartTimer(int showTime)
		{
			// The interval is in milliseconds, so 3000 closes the window after about three
			// seconds; Windows Forms rejects values below 1.
			timer1.Interval=showTime;
			timer1.Enabled=true;
		}
        /// <summary>
        /// Show message window
        /// </summary>
        /// <param name="sMsg"></param>
        /// <param name="showTime"></param>
		public static void ShowMessage(string sMsg,int showTime)
		{
			frmInfo frm=new frmInfo();
			frm.Loaddata(sMsg);
			frm.Show();
			frm.StartTimer(showTime);
		}

		private void btClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// The timer is stopped before closing so it cannot tick again.
			timer1.Enabled=false;
			Close();
		}
	}
}
