// dlgActCondition: the condition step of an action that has no parameters. Shows the action's
// condition (a LogicExpCtrl) and writes it back into the action on OK; the caller saves the action.
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgActCondition : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbAction;
		private System.Windows.Forms.Label lbCondition;
		private EPControl.LogicExpCtrl ctrlLogic;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The action being edited; it stays null until LoadData runs, and in that case OK closes
		/// without writing anything.
		/// </summary>
		private clsAction objAct = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(2, 0, "System", 7230, "Action condition");

		public dlgActCondition()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Action condition");
			objMsg.SetDefault(1, "The action runs only when this condition is true:");
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			lbCondition.Text = frmMain.objUIText.GetText(objMsg, 1);
			btOK.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 2);
			btCancel.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 3);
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
			this.lbAction = new System.Windows.Forms.Label();
			this.lbCondition = new System.Windows.Forms.Label();
			this.ctrlLogic = new EPControl.LogicExpCtrl();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lbAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lbAction.Location = new System.Drawing.Point(12, 12);
			this.lbAction.Name = "lbAction";
			this.lbAction.Size = new System.Drawing.Size(350, 18);
			this.lbCondition.Location = new System.Drawing.Point(12, 36);
			this.lbCondition.Name = "lbCondition";
			this.lbCondition.Size = new System.Drawing.Size(350, 18);
			this.ctrlLogic.Location = new System.Drawing.Point(12, 58);
			this.ctrlLogic.Name = "ctrlLogic";
			this.ctrlLogic.Size = new System.Drawing.Size(350, 48);
			this.ctrlLogic.TabIndex = 0;
			this.btOK.Location = new System.Drawing.Point(226, 118);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(298, 118);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(374, 154);
			this.Controls.Add(this.lbAction);
			this.Controls.Add(this.lbCondition);
			this.Controls.Add(this.ctrlLogic);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgActCondition";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Must be called before the dialog is shown: it keeps a reference to the action and fills
		/// the label and the condition control from it.
		/// </summary>
		public void LoadData(clsAction act)
		{
			objAct = act;
			lbAction.Text = act.sName;
			ctrlLogic.LogicExp = act.GetController();
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// The expression goes into the same object the caller passed to LoadData, not into a
			// copy of it.
			if (objAct != null)
				objAct.SetController(ctrlLogic.LogicExp);
			// btOK has no DialogResult of its own in the designer, so the handler sets OK here;
			// Cancel closes through its DialogResult and never touches the action.
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
