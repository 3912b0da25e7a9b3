// frmMsg: a short notice ("Application saved", "Action created") shown in a small window in the middle of
// the screen that closes itself after two seconds; the user goes on working meanwhile.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	public class frmMsg : Form
	{
		private Label lblMsg;
		private Timer tmClose;

		public frmMsg()
		{
			lblMsg = new Label();
			lblMsg.Dock = DockStyle.Fill;
			lblMsg.TextAlign = ContentAlignment.MiddleCenter;
			lblMsg.BorderStyle = BorderStyle.FixedSingle;
			lblMsg.BackColor = SystemColors.Info;
			lblMsg.ForeColor = SystemColors.InfoText;
			Controls.Add(lblMsg);
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			TopMost = true;
			Size = new Size(300, 60);
			tmClose = new Timer();
			tmClose.Interval = 2000;
			tmClose.Tick += new EventHandler(tmClose_Tick);
		}
		/// <summary>Shows sFromText for two seconds without blocking.</summary>
		public static void ShowMsg(string sFromText)
		{
			frmMsg frm = new frmMsg();
			frm.lblMsg.Text = (sFromText == null) ? "" : sFromText;
			Size sz = TextRenderer.MeasureText(frm.lblMsg.Text, frm.lblMsg.Font);
			frm.Size = new Size(Math.Max(300, sz.Width + 40), Math.Max(60, sz.Height + 30));
			frm.Show();
			frm.tmClose.Enabled = true;
		}
		private void tmClose_Tick(object sender, EventArgs e)
		{
			tmClose.Enabled = false;
			Close();
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing)
				tmClose.Dispose();
			base.Dispose(disposing);
		}
	}
}
