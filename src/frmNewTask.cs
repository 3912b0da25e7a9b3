/*
 * Shows a modal dialog that asks for a task name and creates the task, returning its ID from
 * Start. When objLib is set, the name check and task creation go to that library item; otherwise
 * they go to the main form's open project. Errors thrown while handling OK are wrapped, kept in
 * excp and rethrown by Start once the dialog has closed. The form also implements IUIText, so its
 * captions and messages can be listed and edited per language through the shared UI text service.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EPControl;
using System.Runtime.InteropServices;

namespace EP
{
	/// <summary>
	/// Summary description for frmNewTask.
	/// </summary>
	[ComVisible(false)]	
	public class frmNewTask : System.Windows.Forms.Form,EPControl.IUIText
	{
        /// <summary>
        /// Base added to each index in TextID, so the form's texts get IDs starting at 1250.
        /// </summary>
        private const ushort nSubsetID	= 1250;

		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private System.Exception excp=null;
		private int nTaskID=0;
        private int nPrjID = 0;
		// The text in all languages
		private string[] txtUI=null;
		/// <summary>
		/// Holds the dialog's message texts; the constructor fills defaults at indices 0 (caption),
		/// 1 (empty name) and 2 (name taken).
		/// </summary>
		private EPControl.clsUIMessages objMsg=new EPControl.clsUIMessages(3,
			0,"System",1260,"New task");
        /// <summary>
        /// Set before calling Start to send the name check and task creation to this library item
        /// instead of the current project.
        /// </summary>
        public EPControl.LibItemData objLib = null;
		public frmNewTask()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			objMsg.SetDefault(0,"Create task");
            objMsg.SetDefault(1, "Task name cannot be empty");
            objMsg.SetDefault(2, "The task name is already in use");
			// Set all UI
			frmMain.objUIText.SetupMultiUI(this,ref txtUI);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmNewTask));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(48, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(34, 37);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 16);
			this.label1.TabIndex = 1;
			this.label1.Tag = "2";
			this.label1.Text = "Action list name:";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(112, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(136, 24);
			this.label2.TabIndex = 3;
			this.label2.Tag = "1";
			this.label2.Text = "New action list";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(104, 64);
			this.txtName.MaxLength = 50;
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(168, 20);
			this.txtName.TabIndex = 2;
			this.txtName.Text = "";
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(128, 96);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(72, 24);
			this.btOK.TabIndex = 4;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(200, 96);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(72, 24);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// frmNewTask
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(306, 130);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmNewTask";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create new action list";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmNewTask_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			// Ensures Start reports 0, meaning no task was created.
			nTaskID=0;

			Close();
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				string name=txtName.Text.Trim();

				// A name made only of spaces trims to length 0 and is refused here, leaving the
				// dialog open.
				if(name.Length==0)
				{
					EPControl.clsAppGlobals.MsgBox(this,frmMain.objUIText.GetText(
						objMsg,1),
						frmMain.objUIText.GetText(objMsg,0));
					return;
				}else
				{
                    // Uniqueness is checked against the same target that will create the task.
                    bool bNameOK=false;
                    if (objLib != null)
                    {
                        bNameOK = objLib.CheckNewTaskName(name);
                    }
                    else
                    {
                        bNameOK = frmMain.objMainForm.objPrj.CheckNewTaskName(name);
                    }

                    if (!bNameOK)
                    {
                        EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(
                            objMsg, 2),
                            frmMain.objUIText.GetText(objMsg, 0));
                        return;
                    }
				}
                if (objLib != null)
                {
                    // On the library path the new ID comes from the library database file, and
                    // CreateTask returns the ID that is kept.
                    nTaskID = LibDist.GetNewTaskID(objLib.dbFile);
                    nTaskID = objLib.CreateTask(nTaskID, nPrjID, name);
                }
                else
                {
                    nTaskID = frmMain.objMainForm.objPrj.CreateTask(nPrjID, name);
                }
                
				Close();
			}
			catch(System.Exception exp)
			{
				// Message and stack trace are packed into a new exception because the handler runs
				// inside the modal loop; Start rethrows it after ShowModule returns.
				string msg="\r\n***********************************\r\n";
				msg+=exp.Message+"\r\n"+exp.StackTrace;
				excp=new System.Exception(msg);
				Close();
			}
		}

		/// <summary>
		/// prjID must be set before the dialog shows, because btOK_Click passes nPrjID to
		/// CreateTask.
		/// </summary>
		public int Start(int prjID,System.Windows.Forms.Form owner)
		{
            nPrjID = prjID;

			EPControl.clsAppGlobals.ShowModule(this,owner);

			// Reports a failure from btOK_Click to the caller instead of a task ID.
			if(excp!=null)
				throw excp;

			// Returns 0 after Cancel or when the window is closed without a successful OK.
			return nTaskID;
		}

		private void frmNewTask_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a right-click outside run mode, with UI texts not read-only, opens the
			// text-editing menu for the form and its messages.
			if(!EPControl.clsAppGlobals.RunMode && e.Button==System.Windows.Forms.MouseButtons.Right
				&& !frmMain.objUIText.ReadOnly)
			{
				EPControl.IUIText[] objs=new EPControl.IUIText[2];
				objs[0]=this;
				objs[1]=objMsg;
				ContextMenu ctxMenu=frmMain.objUIText.CreateUIMenu(objs,this);
				ctxMenu.Show(this,new Point(e.X,e.Y));
			}
		}

		#region IUIText Members

		public EPControl.IUIText[] GetAllUI()
		{
			EPControl.IUIText[] objs=new EPControl.IUIText[2];
			objs[0]=this;
			objs[1]=objMsg;

			return objs;
		}

		public void SetUIText(object sender, System.EventArgs e)
		{
			if(!this.IsDisposed)
			{
				// The title comes from this form's texts, and the button captions come from the
				// shared form texts at indices 2 and 3.
				this.Text=frmMain.objUIText.GetText(this,0);
				btOK.Text=frmMain.objUIText.GetText(EPControl.ep.objUIForms,2);
				btCancel.Text=frmMain.objUIText.GetText(EPControl.ep.objUIForms,3);
				frmMain.objUIText.SetUIText(this);
			}
		}

		public string SubsetName
		{
			get
			{
				return txtUI[0];
			}
		}

		public string CategoryName
		{
			get
			{
				return "System";
			}
		}

		public ushort Count
		{
			get
			{
				return (ushort)txtUI.Length;
			}
		}

		public ushort CategoryID
		{
			get
			{
				return (ushort)0;
			}
		}

		public ushort SubsetID
		{
			get
			{
				return nSubsetID;
			}
		}

		public string DefaultText(ushort index)
		{
			return txtUI[index];
		}

		public ushort TextID(ushort index)
		{
			// Since CategoryID is 0, index 2 gives 0 + 2 + 1250 = 1252.
			return (ushort)(((EPControl.IUIText)this).CategoryID+index
				+((EPControl.IUIText)this).SubsetID);
		}

		#endregion
	}
}
