// dlgLanguage.Designer.cs: the designer half of dlgLanguage (the project languages dialog): the two
// language lists (used / not used), the buttons that move a language between them, and New, Edit,
// Delete and Close.
namespace EP
{
	public partial class dlgLanguage
	{
		private System.Windows.Forms.Button btClose;

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lstNotUsed = new EPControl.ListboxImage();
			this.lstUsed = new EPControl.ListboxImage();
			this.btUse = new System.Windows.Forms.Button();
			this.btNotUse = new System.Windows.Forms.Button();
			this.btNew = new System.Windows.Forms.Button();
			this.btDelete = new System.Windows.Forms.Button();
			this.btEdit = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(12, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(52, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(380, 32);
			this.label1.Text = "Languages of the application";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 52);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(170, 16);
			this.label2.Text = "Languages used";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(262, 52);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(170, 16);
			this.label3.Text = "Languages not used";
			// 
			// lstUsed
			// 
			this.lstUsed.Location = new System.Drawing.Point(12, 70);
			this.lstUsed.Name = "lstUsed";
			this.lstUsed.Size = new System.Drawing.Size(170, 186);
			this.lstUsed.TabIndex = 0;
			this.lstUsed.SelectedIndexChanged += new System.EventHandler(this.lstUsed_SelectedIndexChanged);
			// 
			// lstNotUsed
			// 
			this.lstNotUsed.Location = new System.Drawing.Point(262, 70);
			this.lstNotUsed.Name = "lstNotUsed";
			this.lstNotUsed.Size = new System.Drawing.Size(170, 186);
			this.lstNotUsed.TabIndex = 3;
			this.lstNotUsed.SelectedIndexChanged += new System.EventHandler(this.lstNotUsed_SelectedIndexChanged);
			// 
			// btUse
			// 
			this.btUse.Enabled = false;
			this.btUse.Location = new System.Drawing.Point(192, 120);
			this.btUse.Name = "btUse";
			this.btUse.Size = new System.Drawing.Size(60, 24);
			this.btUse.TabIndex = 1;
			this.btUse.Text = "<<";
			this.btUse.Click += new System.EventHandler(this.btUse_Click);
			// 
			// btNotUse
			// 
			this.btNotUse.Enabled = false;
			this.btNotUse.Location = new System.Drawing.Point(192, 152);
			this.btNotUse.Name = "btNotUse";
			this.btNotUse.Size = new System.Drawing.Size(60, 24);
			this.btNotUse.TabIndex = 2;
			this.btNotUse.Text = ">>";
			this.btNotUse.Click += new System.EventHandler(this.btNotUse_Click);
			// 
			// btNew
			// 
			this.btNew.Location = new System.Drawing.Point(12, 268);
			this.btNew.Name = "btNew";
			this.btNew.Size = new System.Drawing.Size(72, 24);
			this.btNew.TabIndex = 4;
			this.btNew.Text = "New";
			this.btNew.Click += new System.EventHandler(this.btNew_Click);
			// 
			// btEdit
			// 
			this.btEdit.Location = new System.Drawing.Point(92, 268);
			this.btEdit.Name = "btEdit";
			this.btEdit.Size = new System.Drawing.Size(72, 24);
			this.btEdit.TabIndex = 5;
			this.btEdit.Text = "Edit";
			this.btEdit.Click += new System.EventHandler(this.btEdit_Click);
			// 
			// btDelete
			// 
			this.btDelete.Location = new System.Drawing.Point(172, 268);
			this.btDelete.Name = "btDelete";
			this.btDelete.Size = new System.Drawing.Size(72, 24);
			this.btDelete.TabIndex = 6;
			this.btDelete.Text = "Delete";
			this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
			// 
			// btClose
			// 
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btClose.Location = new System.Drawing.Point(360, 268);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(72, 24);
			this.btClose.TabIndex = 7;
			this.btClose.Text = "OK";
			// 
			// dlgLanguage
			// 
			this.AcceptButton = this.btClose;
			this.CancelButton = this.btClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(444, 304);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lstUsed);
			this.Controls.Add(this.lstNotUsed);
			this.Controls.Add(this.btUse);
			this.Controls.Add(this.btNotUse);
			this.Controls.Add(this.btNew);
			this.Controls.Add(this.btEdit);
			this.Controls.Add(this.btDelete);
			this.Controls.Add(this.btClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgLanguage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Languages";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
