// dlgAssignAction: the map's "Link Event to Action" ends here, after the user clicked the target icon.
// It binds an event of one performer (the event firer) to an action of the other (the actor): an
// action the actor already has, or a new one made from one of its methods (frmMain.CreateAction).
// When the event already runs an action list, dlgReplaceHandlerTask asks whether the action joins
// that list or replaces it. NewHandler is the handler the caller sets on the event.
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgAssignAction : System.Windows.Forms.Form
	{
		public clsTask NewHandler = null;
		private IPerformer objActer = null;
		private IPerformer objEvnter = null;
		private int nEventID = 0;
		private System.Windows.Forms.Label lbEvent;
		private System.Windows.Forms.Label lbActer;
		private System.Windows.Forms.ListBox lstActions;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(5, 0, "System", 7310, "Assign action");

		/// <summary>
		/// One choice: an existing action (act) or a method to make a new action from.
		/// </summary>
		private class ActionChoice
		{
			public clsAction act = null;
			public clsMethod method = null;
			public string text = "";
			public override string ToString()
			{
				return text;
			}
		}

		public dlgAssignAction()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Assign an action to the event");
			objMsg.SetDefault(1, "Action");
			objMsg.SetDefault(2, "New action");
			objMsg.SetDefault(3, "Please select an action");
			objMsg.SetDefault(4, "carries out");
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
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
			this.lbEvent = new System.Windows.Forms.Label();
			this.lbActer = new System.Windows.Forms.Label();
			this.lstActions = new System.Windows.Forms.ListBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lbEvent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lbEvent.Location = new System.Drawing.Point(12, 10);
			this.lbEvent.Size = new System.Drawing.Size(300, 18);
			this.lbActer.Location = new System.Drawing.Point(12, 30);
			this.lbActer.Size = new System.Drawing.Size(300, 18);
			this.lstActions.Location = new System.Drawing.Point(12, 52);
			this.lstActions.Size = new System.Drawing.Size(300, 212);
			this.lstActions.TabIndex = 0;
			this.lstActions.DoubleClick += new System.EventHandler(this.btOK_Click);
			this.btOK.Location = new System.Drawing.Point(176, 274);
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(248, 274);
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			this.CancelButton = this.btCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(324, 310);
			this.Controls.Add(this.lbEvent);
			this.Controls.Add(this.lbActer);
			this.Controls.Add(this.lstActions);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgAssignAction";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Lists the actor's existing actions, then its methods (each makes a new action).
		/// </summary>
		public void LoadData(IPerformer acter, IPerformer evnter, int eventID)
		{
			objActer = acter;
			objEvnter = evnter;
			nEventID = eventID;
			lbEvent.Text = evnter.InstanceName + " - " + evnter.getEventNameByID(eventID);
			lbActer.Text = frmMain.objUIText.GetText(objMsg, 4) + " " + acter.InstanceName;
			lstActions.Items.Clear();
			int nPageID, nCtrlID;
			frmMain.objMainForm.ParsePerformerID(acter, out nPageID, out nCtrlID);
			clsAction[] acts = frmMain.objMainForm.objPrj.GetActions(nPageID, nCtrlID);
			if (acts != null)
			{
				foreach (clsAction a in acts)
				{
					ActionChoice c = new ActionChoice();
					c.act = a;
					c.text = frmMain.objUIText.GetText(objMsg, 1) + ": " + a.sName;
					lstActions.Items.Add(c);
				}
			}
			int n = acter.getMethodCount();
			for (int i = 0; i < n; i++)
			{
				clsMethod m = acter.getMethod(i);
				if (m == null)
					continue;
				ActionChoice c = new ActionChoice();
				c.method = m;
				c.text = frmMain.objUIText.GetText(objMsg, 2) + ": " + m.MethodName;
				lstActions.Items.Add(c);
			}
			if (lstActions.Items.Count > 0)
				lstActions.SelectedIndex = 0;
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			try
			{
				ActionChoice c = lstActions.SelectedItem as ActionChoice;
				if (c == null)
				{
					clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 3), this.Text);
					return;
				}
				clsAction act = c.act;
				if (act == null)
				{
					clsMethodMenuItem item = new clsMethodMenuItem(c.method.MethodName);
					item.p = objActer;
					item.method = c.method;
					item.frmCaller = this;
					act = frmMain.objMainForm.CreateAction(item);
					if (act == null)
						return;
				}
				if (assign(act))
				{
					this.DialogResult = DialogResult.OK;
					Close();
				}
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		/// <summary>
		/// Stores the event handler. An event that runs an action list asks first whether the action
		/// joins the list or replaces it; false when the user cancels that question.
		/// </summary>
		private bool assign(clsAction act)
		{
			int nPageID, nCtrlID;
			frmMain.objMainForm.ParsePerformerID(objEvnter, out nPageID, out nCtrlID);
			IEvent ev = objEvnter.getEventByID(nEventID);
			clsTask existing = (ev != null) ? ev.getBaseEvent().getTask() : null;
			if (existing != null && existing.nTaskID > 0)
			{
				clsTask taskNew = new clsTask();
				taskNew.nTaskID = act.nID;
				taskNew.sTaskName = act.sName;
				dlgReplaceHandlerTask dlg = new dlgReplaceHandlerTask();
				dlg.LoadData(objEvnter, nEventID, existing, taskNew);
				if (clsAppGlobals.ShowModule(dlg, this) != DialogResult.OK)
					return false;
				if (dlg.TaskNew != null && dlg.TaskNew.nTaskID == existing.nTaskID)
				{
					// the action joined the existing list, which stays the handler
					NewHandler = dlg.TaskNew;
					return true;
				}
			}
			IEvent2 ev2 = ev as IEvent2;
			if (ev2 != null)
			{
				// the performer keeps its handler itself and is saved with its page
				ev2.IsAction = true;
				ev2.ActionTaskID = act.nID;
				objEvnter.Changed = true;
			}
			else
			{
				frmMain.objMainForm.objPrj.SaveEventHandler(nPageID, nCtrlID, nEventID, act.nID, 1);
			}
			NewHandler = frmMain.objMainForm.objPrj.LoadEventHandler(true, act.nID);
			return true;
		}
	}
}
