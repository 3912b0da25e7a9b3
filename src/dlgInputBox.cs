// dlgInputBox: a small dialog asking for one line of text (a new action name, a library name or
// category, a distribution folder). The caller gives the title, an optional picture and the starting
// value; the value comes back through the ref parameter when the user presses OK.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Asks the user for a line or a block of text in a modal dialog and hands the trimmed answer
	/// back through a ref parameter. GetUserInput builds a dialog, sets the password mask if asked,
	/// calls Start and then disposes the dialog. Start adjusts the layout, seeds the box from value
	/// and shows the form through clsAppGlobals.ShowModule. btOK_Click refuses a blank answer when
	/// bNotEmpty is set and otherwise closes with OK, which is the result Start waits for before
	/// writing value.
	/// </summary>
	public class dlgInputBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picIcon;
		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.TextBox txtValue;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by Start from its parameter; when true, btOK_Click keeps the dialog open if the
		/// answer is empty after trimming.
		/// </summary>
		private bool bNotEmpty = true;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(1, 0, "System", 7220, "Input box");

		public dlgInputBox()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Please enter a value");
			btOK.Text = EPControl.clsAppGlobals.objUIText.GetText(EPControl.ep.objUIForms, 2);
			btCancel.Text = EPControl.clsAppGlobals.objUIText.GetText(EPControl.ep.objUIForms, 3);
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
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.lbTitle = new System.Windows.Forms.Label();
			this.txtValue = new System.Windows.Forms.TextBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.picIcon.Location = new System.Drawing.Point(12, 12);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(32, 32);
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picIcon.TabStop = false;
			this.lbTitle.Location = new System.Drawing.Point(52, 12);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(260, 32);
			this.txtValue.Location = new System.Drawing.Point(52, 52);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(260, 20);
			this.txtValue.TabIndex = 0;
			this.btOK.Location = new System.Drawing.Point(176, 88);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(248, 88);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 124);
			this.Controls.Add(this.picIcon);
			this.Controls.Add(this.lbTitle);
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgInputBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Asks for a value. bNotEmpty refuses an empty (blank) answer; bMultiLine gives a multi-line box;
		/// bPassword hides the typed text. Returns true on OK with the trimmed answer in value.
		/// </summary>
		public static bool GetUserInput(Form owner, string title, Image img, bool bNotEmpty, bool bMultiLine,
			ref string value, bool bPassword)
		{
			dlgInputBox dlg = new dlgInputBox();
			if (bPassword)
				dlg.txtValue.PasswordChar = '*';
			// value changes only when the user presses OK; on Cancel it keeps what the caller
			// passed in.
			bool b = dlg.Start(owner, title, img, bNotEmpty, bMultiLine, ref value);
			dlg.Dispose();
			return b;
		}

		public bool Start(Form owner, string title, Image img, bool bNotEmpty, bool bMultiLine, ref string value)
		{
			this.bNotEmpty = bNotEmpty;
			this.Text = title;
			lbTitle.Text = title;
			picIcon.Image = img;
			if (bMultiLine)
			{
				txtValue.Multiline = true;
				txtValue.ScrollBars = ScrollBars.Vertical;
				txtValue.Height = 80;
				// In a multi-line box Enter must start a new line, so the form drops its accept
				// button; the buttons move to 12 pixels below the taller box, e.g. box top 52 plus
				// height 80 gives bottom 132, buttons at 144 and client height 168 + 12 = 180.
				this.AcceptButton = null;
				btOK.Top = btCancel.Top = txtValue.Bottom + 12;
				this.ClientSize = new Size(this.ClientSize.Width, btOK.Bottom + 12);
			}
			// A null starting value shows as an empty box; SelectAll lets the first keystroke
			// replace the starting text.
			txtValue.Text = (value == null) ? "" : value;
			txtValue.SelectAll();
			if (EPControl.clsAppGlobals.ShowModule(this, owner) == DialogResult.OK)
			{
				// The answer is trimmed here as well, so leading and trailing spaces never reach
				// the caller, even when bNotEmpty is false.
				value = txtValue.Text.Trim();
				return true;
			}
			return false;
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			if (bNotEmpty && txtValue.Text.Trim().Length == 0)
			{
				EPControl.clsAppGlobals.MsgBox(this, EPControl.clsAppGlobals.objUIText.GetText(objMsg, 0), this.Text);
				txtValue.Focus();
				return;
			}
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
