// dlgDelType: the progress window shown while the program checks whether a performer DLL is still used.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// Shows how far the check of the pages for a performer DLL has come.
	/// </summary>
	public class dlgDelType : Form
	{
		private ProgressBar progressBar1;
		private Label lblInfo;

		public dlgDelType()
		{
			lblInfo = new Label();
			lblInfo.Text = "Checking the pages ...";
			lblInfo.Location = new Point(8, 8);
			lblInfo.Size = new Size(280, 16);
			progressBar1 = new ProgressBar();
			progressBar1.Location = new Point(8, 32);
			progressBar1.Size = new Size(280, 20);
			progressBar1.Minimum = 0;
			progressBar1.Maximum = 100;
			ClientSize = new Size(296, 64);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Controls.Add(lblInfo);
			Controls.Add(progressBar1);
		}

		/// <summary>Sets the progress, 0.0 to 1.0.</summary>
		public void SetCheckingProgress(double p)
		{
			int n = (int)(p * 100.0);
			if(n < 0) n = 0;
			if(n > 100) n = 100;
			progressBar1.Value = n;
			progressBar1.Refresh();
			Application.DoEvents();
		}
	}
}
