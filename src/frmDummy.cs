/*
 * Defines a form whose designer code places a button and a 3D-bordered, right-to-left label with
 * an image loaded from the form's resources; the form has no taskbar entry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
	public class frmDummy : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.ComponentModel.Container components = null;

		public frmDummy()
		{
			InitializeComponent();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmDummy));
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// label1
			//
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
			this.label1.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.label1.Location = new System.Drawing.Point(56, 32);
			this.label1.Name = "label1";
			this.label1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.label1.TabIndex = 0;
			this.label1.Text = "label1";
			this.label1.MouseEnter += new System.EventHandler(this.label1_MouseEnter);
			//
			// button1
			//
			this.button1.Location = new System.Drawing.Point(32, 72);
			this.button1.Name = "button1";
			this.button1.TabIndex = 1;
			this.button1.Text = "button1";
			//
			// frmDummy
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.Name = "frmDummy";
			this.ShowInTaskbar = false;
			this.Text = "frmDummy";
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// Attached to the label's MouseEnter in InitializeComponent; its empty body does nothing.
		/// </summary>
		void label1_MouseEnter(object sender,EventArgs e)
		{
		}
	}
}
