/*
 * Shows a list of copy error messages; selecting one puts its full text in the read-only box
 * below, and the title comes from the shared UI text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
	public class dlgCopyFileErrors : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.TextBox textBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public dlgCopyFileErrors()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The title is text 13 of the shared forms subset, overriding the designer default.
			this.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 13);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.Location = new System.Drawing.Point(8, 8);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(416, 108);
			this.listBox1.TabIndex = 0;
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(8, 128);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox1.Size = new System.Drawing.Size(416, 144);
			this.textBox1.TabIndex = 1;
			this.textBox1.Text = "";
			// 
			// dlgCopyFileErrors
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(434, 280);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.listBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgCopyFileErrors";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "File copy errors";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Each message becomes one list entry; long messages can be read in full in the text box
		/// on selection.
		/// </summary>
		public void AddMsg(string sMsg)
		{
			listBox1.Items.Add(sMsg);
		}

		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A cleared selection (index -1) leaves the previous text in place.
			if (listBox1.SelectedIndex >= 0) this.textBox1.Text = listBox1.Items[listBox1.SelectedIndex].ToString();
		}
	}
}
