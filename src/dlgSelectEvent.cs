// dlgSelectEvent: lists every event of a performer (for performers with too many events for the map's
// menu) and returns the ID of the chosen one in nRet.
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Callers fill the list with LoadData before showing the dialog and read nRet after OK; on
	/// Cancel nRet stays 0.
	/// </summary>
	public class dlgSelectEvent : System.Windows.Forms.Form
	{
		public int nRet = 0;
		private System.Windows.Forms.Label lbPerformer;
		private System.Windows.Forms.ListBox lstEvents;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(1, 0, "System", 7300, "Select event");

		/// <summary>
		/// The list box shows ToString, so the sorted list is ordered by event name while ID
		/// travels with each row.
		/// </summary>
		private class EventItem
		{
			public int ID;
			public string Name;
			public override string ToString()
			{
				return Name;
			}
		}

		public dlgSelectEvent()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Select an event");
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
			this.lbPerformer = new System.Windows.Forms.Label();
			this.lstEvents = new System.Windows.Forms.ListBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lbPerformer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lbPerformer.Location = new System.Drawing.Point(12, 10);
			this.lbPerformer.Size = new System.Drawing.Size(260, 18);
			this.lstEvents.Location = new System.Drawing.Point(12, 32);
			this.lstEvents.Size = new System.Drawing.Size(260, 238);
			this.lstEvents.Sorted = true;
			this.lstEvents.TabIndex = 0;
			this.lstEvents.DoubleClick += new System.EventHandler(this.btOK_Click);
			this.btOK.Location = new System.Drawing.Point(136, 280);
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(208, 280);
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(284, 316);
			this.Controls.Add(this.lbPerformer);
			this.Controls.Add(this.lstEvents);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgSelectEvent";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Lists the events of p; current (may be null) is preselected.
		/// </summary>
		public void LoadData(IPerformer p, IEvent current)
		{
			lbPerformer.Text = p.InstanceName;
			lstEvents.Items.Clear();
			// Events are walked by index from 0 to the count minus one; a null entry is skipped,
			// not shown as a blank row.
			int n = p.getEventCount();
			for (int i = 0; i < n; i++)
			{
				IEvent ev = p.getEventByIndex(i);
				if (ev == null)
					continue;
				EventItem it = new EventItem();
				it.ID = ev.ID;
				// The name is asked of the performer by ID, not of the event object.
				it.Name = p.getEventNameByID(ev.ID);
				// Because the list is sorted, Add returns the row's sorted position, so k is the
				// right index to select.
				int k = lstEvents.Items.Add(it);
				if (current != null && current.ID == ev.ID)
					lstEvents.SelectedIndex = k;
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// With nothing selected, both OK and double-click return without closing.
			EventItem it = lstEvents.SelectedItem as EventItem;
			if (it == null)
				return;
			nRet = it.ID;
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
