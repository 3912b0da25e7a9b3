/*
 * Shows a fixed-size, centred prompt warning that kiosk mode is starting and asking whether to
 * continue. The Yes and No buttons carry DialogResult values, so a modal caller reads the answer
 * from the form's result. The form is also its own IUIText source: the constructor has
 * clsAppGlobals.objUIText set up txtUI, SetUIText refreshes the caption and labels from it, and a
 * right-click while RunMode is false opens a menu for editing those texts.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Summary description for dlgKioskPrompt.
	/// </summary>
	public class dlgKioskPrompt : System.Windows.Forms.Form, EPControl.IUIText
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btYes;
		private System.Windows.Forms.Button btNo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region UITEXT
		private const UInt16	nSubsetID = 3660;
		private string[]	txtUI = null;
		#endregion

		public dlgKioskPrompt()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// txtUI is passed by ref so this call can replace the array that SubsetName, Count and
			// DefaultText read.
			clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.btYes = new System.Windows.Forms.Button();
			this.btNo = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(32, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(232, 40);
			this.label1.TabIndex = 0;
			this.label1.Tag = "1";
			this.label1.Text = "This computer is entering into kiosk mode.";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(32, 104);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(240, 64);
			this.label2.TabIndex = 1;
			this.label2.Tag = "3";
			this.label2.Text = "Once in kiosk mode, you cannot shutdown the computer if you do not know the exit-" +
				"code.";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(32, 64);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(248, 32);
			this.label3.TabIndex = 2;
			this.label3.Tag = "2";
			this.label3.Text = "Do you know the exit-code?";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(32, 168);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(240, 32);
			this.label4.TabIndex = 3;
			this.label4.Tag = "4";
			this.label4.Text = "Do you want to continue?";
			// 
			// btYes
			// 
			this.btYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btYes.Location = new System.Drawing.Point(104, 216);
			this.btYes.Name = "btYes";
			this.btYes.TabIndex = 4;
			this.btYes.Tag = "5";
			this.btYes.Text = "Yes";
			// 
			// btNo
			// 
			this.btNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btNo.Location = new System.Drawing.Point(200, 216);
			this.btNo.Name = "btNo";
			this.btNo.TabIndex = 5;
			this.btNo.Tag = "6";
			this.btNo.Text = "No";
			// 
			// dlgKioskPrompt
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.btNo);
			this.Controls.Add(this.btYes);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgKioskPrompt";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Entering kiosk";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dlgKioskPrompt_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		#region UITEXT
		private void dlgKioskPrompt_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The edit menu appears only outside run mode, on the right mouse button, and only
			// when the UI text store is writable.
			if( clsAppGlobals.RunMode == false && 
				e.Button == System.Windows.Forms.MouseButtons.Right && 
				clsAppGlobals.objUIText.ReadOnly == false )
			{
				System.Windows.Forms.ContextMenu	zuiMenu = clsAppGlobals.objUIText.CreateUIMenu(new IUIText[] { this }, this);
				zuiMenu.Show( this, new Point(e.X, e.Y) );
			}
		}
		public IUIText[]	GetAllUI()
		{
			return new IUIText[] { this };
		}
		public void			SetUIText(object sender, System.EventArgs e)
		{
			if( IsDisposed == false )
			{
				// Index 0 supplies the window caption; the same slot of txtUI also backs
				// SubsetName.
				Text = clsAppGlobals.objUIText.GetText(this, 0);
				clsAppGlobals.objUIText.SetUIText(this);
			}
		}

		public string	SubsetName		{ get { return txtUI[0]; } }
		public string	CategoryName	{ get { return "System"; } }
		public UInt16	Count			{ get { return (UInt16)txtUI.Length; } }
		public UInt16	CategoryID		{ get { return 0; } }
		public UInt16	SubsetID		{ get { return nSubsetID; } }
		public string	DefaultText(UInt16 index)
		{
			return txtUI[index];
		}
		public UInt16	TextID(UInt16 index)
		{
			// Text ids are offsets from the subset id, e.g. index 2 gives 0 + 2 + 3660 = 3662.
			return (UInt16)(CategoryID + index + SubsetID);
		}
		#endregion
	}
}
