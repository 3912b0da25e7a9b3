/*
 * Dialog shown when an event already has a handler task and a new task is being attached to it.
 * The caller runs LoadData, which records the page, control and event ids plus both tasks and
 * fills the three labels, and then shows the dialog. On OK the user's choice either merges the new
 * task's action into the existing task or points the handler at the new task. Afterwards the
 * caller reads TaskNew for the resulting task. The IUIText members let the shared UI text service
 * relabel the form.
 */
using EPControl;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace EP
{
	public class dlgReplaceHandlerTask : System.Windows.Forms.Form,IUIText
	{
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.RadioButton rdoNew;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblActNew;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.RadioButton rdoReplace;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblAct;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label lblEvent;
		private System.Windows.Forms.PictureBox pictureBox1;

		/// <summary>
		/// Object whose event is being handled, kept so the page and control ids can be derived in
		/// LoadData.
		/// </summary>
		private EPControl.IPerformer EventP;
		private int PageID, ControlID,EventID;
		private EPControl.clsTask TaskExist;
		private System.Windows.Forms.CheckBox chkElse;
		private string[] txtUI = null;
		/// <summary>
		/// Public so the caller can read the result: the new task on replace, or the reloaded
		/// merged existing task on add.
		/// </summary>
		public  EPControl.clsTask	TaskNew = null;

		/// <summary>
		/// Base of this form's text ids; TextID adds the index to it.
		/// </summary>
		private const ushort nSubsetID = 5690;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public dlgReplaceHandlerTask()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Fills txtUI, which SubsetName, Count and DefaultText read, so those members depend
			// on this call.
			clsAppGlobals.objUIText.SetupMultiUI(this,ref txtUI);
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
		private void InitializeComponent()
		{
			ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgReplaceHandlerTask));
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.rdoNew = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.lblActNew = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.rdoReplace = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.lblAct = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.lblEvent = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.chkElse = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(256, 216);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 29;
			this.btCancel.Text = "Cancel";
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(168, 216);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 28;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// rdoNew
			// 
			this.rdoNew.Location = new System.Drawing.Point(80, 144);
			this.rdoNew.Name = "rdoNew";
			this.rdoNew.Size = new System.Drawing.Size(336, 24);
			this.rdoNew.TabIndex = 27;
			this.rdoNew.Tag = "4";
			this.rdoNew.Text = "Add the new action to the existing handler";
			this.rdoNew.CheckedChanged += new System.EventHandler(this.rdoNew_CheckedChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 23);
			this.label2.TabIndex = 26;
			this.label2.Tag = "2";
			this.label2.Text = "New Handler Action:";
			// 
			// lblActNew
			// 
			this.lblActNew.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblActNew.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblActNew.ForeColor = System.Drawing.Color.Crimson;
			this.lblActNew.Location = new System.Drawing.Point(184, 72);
			this.lblActNew.Name = "lblActNew";
			this.lblActNew.Size = new System.Drawing.Size(296, 23);
			this.lblActNew.TabIndex = 25;
			this.lblActNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(160, 72);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(17, 17);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox3.TabIndex = 24;
			this.pictureBox3.TabStop = false;
			// 
			// rdoReplace
			// 
			this.rdoReplace.Checked = true;
			this.rdoReplace.Location = new System.Drawing.Point(80, 112);
			this.rdoReplace.Name = "rdoReplace";
			this.rdoReplace.Size = new System.Drawing.Size(248, 24);
			this.rdoReplace.TabIndex = 23;
			this.rdoReplace.TabStop = true;
			this.rdoReplace.Tag = "3";
			this.rdoReplace.Text = "Replace existing event handler";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 23);
			this.label1.TabIndex = 22;
			this.label1.Tag = "1";
			this.label1.Text = "Existing Handler Actions:";
			// 
			// lblAct
			// 
			this.lblAct.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblAct.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblAct.ForeColor = System.Drawing.Color.Black;
			this.lblAct.Location = new System.Drawing.Point(184, 40);
			this.lblAct.Name = "lblAct";
			this.lblAct.Size = new System.Drawing.Size(296, 23);
			this.lblAct.TabIndex = 21;
			this.lblAct.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(160, 40);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(17, 17);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 20;
			this.pictureBox2.TabStop = false;
			// 
			// lblEvent
			// 
			this.lblEvent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblEvent.Location = new System.Drawing.Point(48, 8);
			this.lblEvent.Name = "lblEvent";
			this.lblEvent.Size = new System.Drawing.Size(432, 23);
			this.lblEvent.TabIndex = 19;
			this.lblEvent.Text = "Event";
			this.lblEvent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(17, 18);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 18;
			this.pictureBox1.TabStop = false;
			// 
			// chkElse
			// 
			this.chkElse.Enabled = false;
			this.chkElse.Location = new System.Drawing.Point(120, 176);
			this.chkElse.Name = "chkElse";
			this.chkElse.Size = new System.Drawing.Size(264, 24);
			this.chkElse.TabIndex = 30;
			this.chkElse.Tag = "5";
			this.chkElse.Text = "Add to the ELSE part";
			// 
			// dlgReplaceHandlerTask
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(488, 254);
			this.Controls.Add(this.chkElse);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.rdoNew);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblActNew);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.rdoReplace);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblAct);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.lblEvent);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgReplaceHandlerTask";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Event Handler Exists";
			this.ResumeLayout(false);

		}
		#region IUIText Interface
		//Load the data for this task page
		public void LoadData(EPControl.IPerformer eventP,int eventID,clsTask taskExist,clsTask taskNew)
		{
			EventP = eventP;

			// A performer with no parent is treated as the page itself with control id 0;
			// otherwise its parent is the page and the performer is the control.
			if(((IPerformer)eventP).ParentID <=0)
			{
				PageID = ((Iepid)eventP).ID;
				ControlID = 0;
			}
			else
			{
				PageID = ((IPerformer)eventP).ParentID;
				ControlID = ((Iepid)eventP).ID;
			}
		
			// LoadData must run before OK is pressed, since btOK_Click uses TaskExist and TaskNew
			// and would throw NullReferenceException on null.
			EventID = eventID;
			TaskExist = taskExist;
			TaskNew = taskNew;

			// Load the controls
			lblEvent.Text = ((Iepid)EventP).InstanceName+" - "+EventP.getEventNameByID(eventID);
			lblAct.Text = taskExist.sTaskName;
			lblActNew.Text = taskNew.sTaskName;
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			if(rdoNew.Checked)
			{
				// Adds the new task's action to the existing task, into the ELSE part when chkElse
				// is ticked.
				frmMain.objMainForm.objPrj.AddAction2task(TaskExist.nTaskID,TaskNew.nTaskID,false,chkElse.Checked);
				// Reloads the existing task so TaskNew holds the merged result for the caller.
				TaskNew = frmMain.objMainForm.objPrj.LoadTask(null,TaskExist.nTaskID);
				DialogResult = DialogResult.OK;
				this.Close();
			}
			else
			{
				int nTask;
				nTask = TaskNew.nTaskID;
				// Replace path rebinds the page/control/event handler to the new task's id.
				frmMain.objMainForm.objPrj.SaveEventHandler(PageID,ControlID,EventID,nTask,0);

				DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			// The relabel menu is offered only on right click, outside run mode and when UI text
			// is editable.
			if(!clsAppGlobals.RunMode && e.Button == MouseButtons.Right && !clsAppGlobals.objUIText.ReadOnly)
			{
				IUIText[] list = new IUIText[1];
				list[0] = this;
				ContextMenu m = clsAppGlobals.objUIText.CreateUIMenu(list, this);
				m.Show(this, new Point(e.X,e.Y));
			}
		}

		public IUIText[] GetAllUI()
		{
			IUIText[] result = new IUIText[1];
			result[0] = this;
			return result;
		}
		public void SetUIText(Object sender,System.EventArgs e) 
		{
			this.Text = clsAppGlobals.objUIText.GetText(this,0);
			btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms,2);
			btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms,3);
		
			clsAppGlobals.objUIText.SetUIText(this); 
		}
		public string SubsetName
		{
			get {return txtUI[0];}
		}
		public string CategoryName
		{
			get {return "System";}
		}
		public ushort Count
		{
			get {return (ushort)txtUI.Length;}
		}
		public ushort CategoryID
		{
			get {return 0;}
		}
		public ushort SubsetID
		{
			get {return nSubsetID;}
		}
		public string DefaultText(ushort index)
		{
			return txtUI[index];
		}
		public ushort TextID(ushort index)
		{
			// CategoryID is 0, so index 3 gives 0 + 3 + 5690 = 5693.
			return (ushort) (((IUIText)this).CategoryID + index + ((IUIText)this).SubsetID);
		}
		#endregion

		private void rdoNew_CheckedChanged(object sender, System.EventArgs e)
		{
			// The ELSE option only applies when adding to the existing handler, so it follows
			// rdoNew.
			chkElse.Enabled = rdoNew.Checked;
		}
	}
}
