// dlgPerformerUsage.Designer.cs: the designer half of dlgPerformerUsage, which tells that a performer
// type file cannot be removed and lists where its types are used.
namespace EP
{
	public partial class dlgPerformerUsage
	{
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lstTypes = new System.Windows.Forms.ListBox();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = System.Drawing.SystemIcons.Warning.ToBitmap();
			this.pictureBox1.Location = new System.Drawing.Point(12, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(52, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(300, 32);
			this.label1.Text = "Performer type in use";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 52);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.Text = "File";
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(96, 52);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(256, 16);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 76);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(340, 16);
			this.label3.Text = "It is used by:";
			// 
			// lstTypes
			// 
			this.lstTypes.Location = new System.Drawing.Point(12, 96);
			this.lstTypes.Name = "lstTypes";
			this.lstTypes.Size = new System.Drawing.Size(340, 160);
			this.lstTypes.TabIndex = 0;
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(288, 266);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// dlgPerformerUsage
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(364, 302);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lstTypes);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgPerformerUsage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Performer type in use";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
