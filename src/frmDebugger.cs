/*
 * Provides a debugger window for action lists that have an IF condition, a THEN list and an ELSE
 * list. The THEN list is shown in dataGrid1 and the ELSE list in dataGrid2, each bound to its own
 * table in one DataSet, and the condition is shown in ctrlLogic. During a run the main form calls
 * onNotifyExecute before each action and onNotifyTaskFinish when a list ends; these move the seek
 * marker and break arrow, keep a call stack of parent lists, and pause by returning false. The
 * field `state` decides which toolbar images showButton draws, and each button handler moves
 * `state` to a new value. Breakpoints are loaded in the constructor, toggled from the grids and
 * saved when the window closes; the edit buttons change the list through objLib or the project and
 * then reload it.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class frmDebugger : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox picSeek;
		private System.Windows.Forms.PictureBox picPlay;
		private System.Windows.Forms.PictureBox picStep;
		private System.Windows.Forms.PictureBox picPause;
		private System.Windows.Forms.PictureBox picStop;
		/// <summary>
		/// Public so other forms can reach the record button directly.
		/// </summary>
		public System.Windows.Forms.PictureBox picRec;
		private System.Windows.Forms.PictureBox picTask;
		private System.Windows.Forms.PictureBox picClearBPs;
		private System.Windows.Forms.PictureBox picWatch;
		private System.Windows.Forms.PictureBox picPlay1;
		private System.Windows.Forms.PictureBox picPlay3;
		private System.Windows.Forms.PictureBox picStep3;
		private System.Windows.Forms.PictureBox picStep2;
		private System.Windows.Forms.PictureBox picStep1;
		private System.Windows.Forms.PictureBox picStop3;
		private System.Windows.Forms.PictureBox picStop2;
		private System.Windows.Forms.PictureBox picStop1;
		private System.Windows.Forms.PictureBox picPause3;
		private System.Windows.Forms.PictureBox picPause2;
		private System.Windows.Forms.PictureBox picPause1;
		private System.Windows.Forms.PictureBox picTask3;
		private System.Windows.Forms.PictureBox picTask2;
		private System.Windows.Forms.PictureBox picTask1;
		private System.Windows.Forms.PictureBox picRec3;
		private System.Windows.Forms.PictureBox picRec2;
		private System.Windows.Forms.PictureBox picRec1;
		private System.Windows.Forms.PictureBox picPlay2;
		private System.Windows.Forms.PictureBox picClearBP;
		private System.Windows.Forms.PictureBox picClearBPDisable;
		private System.Windows.Forms.PictureBox picOver3;
		private System.Windows.Forms.PictureBox picOver2;
		private System.Windows.Forms.PictureBox picOver1;
		/// <summary>
		/// Public like picRec; this is the step-over button.
		/// </summary>
		public System.Windows.Forms.PictureBox picOver;
		private System.Windows.Forms.PictureBox picElse2;
		private System.Windows.Forms.PictureBox picElse1;
		private System.Windows.Forms.DataGrid dataGrid2;
		private System.Windows.Forms.Label lblElse;
		private System.Windows.Forms.Button btReplace;
		private System.Windows.Forms.Button btCopyFrom;
		private System.Windows.Forms.Button btEdit;
		private System.Windows.Forms.Button btDown;
		private System.Windows.Forms.Button btUP;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Button btDel;
		private System.Windows.Forms.Button btNew;
		private EPControl.LogicExpCtrl ctrlLogic;
		private System.Windows.Forms.Label lblName;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Drives tmRecurse_Tick, which turns itself off and calls picPlay_Click once per tick.
		/// </summary>
		private System.Windows.Forms.Timer tmRecurse;
		private System.Windows.Forms.Button btBreak;
		/// <summary>
		/// When set, tasks and actions are read and written through this library item; when null,
		/// the main form's project is used.
		/// </summary>
		public LibItemData objLib = null;
		/// <summary>
		/// Current debugger mode, read by showButton and onNotifyExecute and changed by the button
		/// handlers.
		/// </summary>
		private enumDebugState state = enumDebugState.NONE;
		/// <summary>
		/// Seven buttons with three images each, indexed as button*3+state (state 0 normal, ST_DOWN
		/// pressed, ST_DISABLE grey); e.g. IMG_STOP*3+ST_DISABLE = 3*3+2 = 11, which is picStop3's
		/// image.
		/// </summary>
		private Image[] pics = new Image[21];
		/// <summary>
		/// Holds table 0 "ActionList" (THEN) and table 1 "ActionList2" (ELSE); code uses both the
		/// index and the name to reach them.
		/// </summary>
		private System.Data.DataSet ds;
		/// <summary>
		/// The single watch window, created on demand and recreated only after it has been
		/// disposed.
		/// </summary>
		private frmWatch objWatcher=null;

		private const int IMG_PALY=0;
		private const int IMG_STEP=1;
		private const int IMG_PAUSE=2;
		private const int IMG_STOP=3;
		private const int IMG_REC=4;
		private const int IMG_TASK=5;
		private const int IMG_OVER=6;
		private const int ST_DOWN=1;
		private const int ST_DISABLE=2;
		/// <summary>
		/// Column positions in both tables; they must match the order in which setupGrids adds the
		/// columns.
		/// </summary>
		private const int COL_ST=0;
		private const int COL_BK=1;
		private const int COL_NM=2;
		private const int COL_LI=3;
		private const int COL_ID=4;
		private const int COL_OR=5;
		/// <summary>
		/// Null until a breakpoint is first toggled or loaded; picClearBPs_Click sets it back to
		/// null.
		/// </summary>
		private BreakPoints breaks=null;
		private System.Windows.Forms.Label lblSep;
		/// <summary>
		/// Static, so it is shared by every debugger instance; it holds the notification the run is
		/// paused on, and setting its Break to false lets that run continue.
		/// </summary>
		protected static ActionNotify currentBreak=null;
		private System.Windows.Forms.Label lblTHEN;
		private System.Windows.Forms.Label lblIF;
		/// <summary>
		/// The action list currently shown and debugged; execution may switch it to a nested list
		/// and back.
		/// </summary>
		private clsTask objTask=null;
		/// <summary>
		/// True while the ELSE grid is the active one; it chooses which grid the edit, break and
		/// seek handlers use.
		/// </summary>
		private bool bIsElse=false;
		/// <summary>
		/// Pixel range the seek marker moves across; picSeek.Left = index*ratio + nStartPos.
		/// </summary>
		int nStartPos=0;
		int nEndPos=238;
		/// <summary>
		/// Row picked for a single step; showTask resets it to 0.
		/// </summary>
		int nStartIndex=0;
      private System.Windows.Forms.PictureBox picBreak;
		private System.Windows.Forms.PictureBox picBreak2;
		/// <summary>
		/// Pixels per action for the THEN (rt1) and ELSE (rt2) lists, computed in showTask.
		/// </summary>
		double rt1=1;
		double rt2=1;
	   /// <summary>
	   /// Stack of CallStackNode entries, one per parent list entered during execution, created on
	   /// the first push.
	   /// </summary>
	   private LinkedList callStack=null;
		/// <summary>
		/// Passed to LocateAction in the selection dialogs; nothing shown here sets it, so it stays
		/// 0.
		/// </summary>
		int nPrjID=0;
		/// <summary>
		/// Mouse Y at the moment the splitter label was pressed, used to turn later moves into
		/// offsets.
		/// </summary>
		int y0=0;

		public frmDebugger()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			picBreak.Parent=dataGrid1;
			picBreak2.Parent=dataGrid2;
			// The order here must follow the button*3+state layout used by showButton.
			pics[0]=picPlay1.Image;
			pics[1]=picPlay2.Image;
			pics[2]=picPlay3.Image;
			pics[3]=picStep1.Image;
			pics[4]=picStep2.Image;
			pics[5]=picStep3.Image;
			pics[6]=picPause1.Image;
			pics[7]=picPause2.Image;
			pics[8]=picPause3.Image;
			pics[9]=picStop1.Image;
			pics[10]=picStop2.Image;
			pics[11]=picStop3.Image;
			pics[12]=picRec1.Image;
			pics[13]=picRec2.Image;
			pics[14]=picRec3.Image;
			pics[15]=picTask1.Image;
			pics[16]=picTask2.Image;
			pics[17]=picTask3.Image;
			pics[18]=picOver1.Image;
			pics[19]=picOver2.Image;
			pics[20]=picOver3.Image;

			// Breakpoints are loaded before the grids are filled, so showTask can tick the Break
			// column from them.
			breaks=BreakPoints.LoadBreakPoints();
			//
			ds=new DataSet("Actions");
			// ActionList must be added first so it becomes Tables[0], which setupGrids(0) and the
			// COL_BK loops rely on.
			ds.Tables.Add("ActionList");
			ds.Tables.Add("ActionList2");
			setupGrids(0);
			setupGrids(1);

			// Sets the clear button to enabled or grey to match what was loaded.
			showClearBreakPoints();
		}


		/// <summary>
		/// Shows the enabled image and a hand cursor only when at least one breakpoint exists; the
		/// click handler itself checks only that breaks is non-null.
		/// </summary>
		private void showClearBreakPoints()
		{
			if(!hasBreakPoints())
			{
				picClearBPs.Image=picClearBPDisable.Image;
				picClearBPs.Cursor=Cursors.Default;
			}
			else
			{
				picClearBPs.Image=picClearBP.Image;
				picClearBPs.Cursor=Cursors.Hand;
			}
		}

		private bool hasBreakPoints()
		{
			// Counts an existing but empty collection as having no breakpoints, unlike
			// HasBreakPoints.
			return (breaks!=null&&!breaks.IsEmpty);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from the finalizer
			// path.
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmDebugger));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.picSeek = new System.Windows.Forms.PictureBox();
			this.picPlay = new System.Windows.Forms.PictureBox();
			this.picStep = new System.Windows.Forms.PictureBox();
			this.picPause = new System.Windows.Forms.PictureBox();
			this.picStop = new System.Windows.Forms.PictureBox();
			this.picRec = new System.Windows.Forms.PictureBox();
			this.picTask = new System.Windows.Forms.PictureBox();
			this.picClearBPs = new System.Windows.Forms.PictureBox();
			this.picWatch = new System.Windows.Forms.PictureBox();
			this.picPlay1 = new System.Windows.Forms.PictureBox();
			this.picPlay2 = new System.Windows.Forms.PictureBox();
			this.picPlay3 = new System.Windows.Forms.PictureBox();
			this.picStep3 = new System.Windows.Forms.PictureBox();
			this.picStep2 = new System.Windows.Forms.PictureBox();
			this.picStep1 = new System.Windows.Forms.PictureBox();
			this.picStop3 = new System.Windows.Forms.PictureBox();
			this.picStop2 = new System.Windows.Forms.PictureBox();
			this.picStop1 = new System.Windows.Forms.PictureBox();
			this.picPause3 = new System.Windows.Forms.PictureBox();
			this.picPause2 = new System.Windows.Forms.PictureBox();
			this.picPause1 = new System.Windows.Forms.PictureBox();
			this.picTask3 = new System.Windows.Forms.PictureBox();
			this.picTask2 = new System.Windows.Forms.PictureBox();
			this.picTask1 = new System.Windows.Forms.PictureBox();
			this.picRec3 = new System.Windows.Forms.PictureBox();
			this.picRec2 = new System.Windows.Forms.PictureBox();
			this.picRec1 = new System.Windows.Forms.PictureBox();
			this.picClearBP = new System.Windows.Forms.PictureBox();
			this.picClearBPDisable = new System.Windows.Forms.PictureBox();
			this.picOver3 = new System.Windows.Forms.PictureBox();
			this.picOver2 = new System.Windows.Forms.PictureBox();
			this.picOver1 = new System.Windows.Forms.PictureBox();
			this.picOver = new System.Windows.Forms.PictureBox();
			this.picElse2 = new System.Windows.Forms.PictureBox();
			this.picElse1 = new System.Windows.Forms.PictureBox();
			this.dataGrid2 = new System.Windows.Forms.DataGrid();
			this.lblElse = new System.Windows.Forms.Label();
			this.lblTHEN = new System.Windows.Forms.Label();
			this.lblIF = new System.Windows.Forms.Label();
			this.btReplace = new System.Windows.Forms.Button();
			this.btCopyFrom = new System.Windows.Forms.Button();
			this.btEdit = new System.Windows.Forms.Button();
			this.btDown = new System.Windows.Forms.Button();
			this.btUP = new System.Windows.Forms.Button();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.btDel = new System.Windows.Forms.Button();
			this.btNew = new System.Windows.Forms.Button();
			this.ctrlLogic = new EPControl.LogicExpCtrl();
			this.lblName = new System.Windows.Forms.Label();
			this.tmRecurse = new System.Windows.Forms.Timer(this.components);
			this.btBreak = new System.Windows.Forms.Button();
			this.lblSep = new System.Windows.Forms.Label();
			this.picBreak = new System.Windows.Forms.PictureBox();
			this.picBreak2 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(247, 19);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// picSeek
			// 
			this.picSeek.Image = ((System.Drawing.Image)(resources.GetObject("picSeek.Image")));
			this.picSeek.Location = new System.Drawing.Point(0, 24);
			this.picSeek.Name = "picSeek";
			this.picSeek.Size = new System.Drawing.Size(10, 21);
			this.picSeek.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picSeek.TabIndex = 1;
			this.picSeek.TabStop = false;
			// 
			// picPlay
			// 
			this.picPlay.Image = ((System.Drawing.Image)(resources.GetObject("picPlay.Image")));
			this.picPlay.Location = new System.Drawing.Point(0, 0);
			this.picPlay.Name = "picPlay";
			this.picPlay.Size = new System.Drawing.Size(20, 19);
			this.picPlay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picPlay.TabIndex = 2;
			this.picPlay.TabStop = false;
			this.picPlay.Click += new System.EventHandler(this.picPlay_Click);
			// 
			// picStep
			// 
			this.picStep.Image = ((System.Drawing.Image)(resources.GetObject("picStep.Image")));
			this.picStep.Location = new System.Drawing.Point(20, 0);
			this.picStep.Name = "picStep";
			this.picStep.Size = new System.Drawing.Size(22, 21);
			this.picStep.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picStep.TabIndex = 3;
			this.picStep.TabStop = false;
			this.picStep.Click += new System.EventHandler(this.picStep_Click);
			this.picStep.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picStep_MouseUp);
			this.picStep.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picStep_MouseDown);
			// 
			// picPause
			// 
			this.picPause.Image = ((System.Drawing.Image)(resources.GetObject("picPause.Image")));
			this.picPause.Location = new System.Drawing.Point(64, 0);
			this.picPause.Name = "picPause";
			this.picPause.Size = new System.Drawing.Size(20, 19);
			this.picPause.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picPause.TabIndex = 4;
			this.picPause.TabStop = false;
			this.picPause.Click += new System.EventHandler(this.picPause_Click);
			// 
			// picStop
			// 
			this.picStop.Image = ((System.Drawing.Image)(resources.GetObject("picStop.Image")));
			this.picStop.Location = new System.Drawing.Point(84, 0);
			this.picStop.Name = "picStop";
			this.picStop.Size = new System.Drawing.Size(22, 19);
			this.picStop.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picStop.TabIndex = 5;
			this.picStop.TabStop = false;
			this.picStop.Click += new System.EventHandler(this.picStop_Click);
			// 
			// picRec
			// 
			this.picRec.Image = ((System.Drawing.Image)(resources.GetObject("picRec.Image")));
			this.picRec.Location = new System.Drawing.Point(106, 0);
			this.picRec.Name = "picRec";
			this.picRec.Size = new System.Drawing.Size(22, 21);
			this.picRec.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picRec.TabIndex = 6;
			this.picRec.TabStop = false;
			this.picRec.Visible = false;
			this.picRec.Click += new System.EventHandler(this.picRec_Click);
			// 
			// picTask
			// 
			this.picTask.Image = ((System.Drawing.Image)(resources.GetObject("picTask.Image")));
			this.picTask.Location = new System.Drawing.Point(106, 0);
			this.picTask.Name = "picTask";
			this.picTask.Size = new System.Drawing.Size(43, 21);
			this.picTask.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picTask.TabIndex = 7;
			this.picTask.TabStop = false;
			this.picTask.Click += new System.EventHandler(this.picTask_Click);
			// 
			// picClearBPs
			// 
			this.picClearBPs.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picClearBPs.Image = ((System.Drawing.Image)(resources.GetObject("picClearBPs.Image")));
			this.picClearBPs.Location = new System.Drawing.Point(176, 2);
			this.picClearBPs.Name = "picClearBPs";
			this.picClearBPs.Size = new System.Drawing.Size(15, 15);
			this.picClearBPs.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picClearBPs.TabIndex = 10;
			this.picClearBPs.TabStop = false;
			this.picClearBPs.Click += new System.EventHandler(this.picClearBPs_Click);
			// 
			// picWatch
			// 
			this.picWatch.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picWatch.Image = ((System.Drawing.Image)(resources.GetObject("picWatch.Image")));
			this.picWatch.Location = new System.Drawing.Point(200, 2);
			this.picWatch.Name = "picWatch";
			this.picWatch.Size = new System.Drawing.Size(16, 16);
			this.picWatch.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picWatch.TabIndex = 11;
			this.picWatch.TabStop = false;
			this.picWatch.Click += new System.EventHandler(this.picWatch_Click);
			// 
			// picPlay1
			// 
			this.picPlay1.Image = ((System.Drawing.Image)(resources.GetObject("picPlay1.Image")));
			this.picPlay1.Location = new System.Drawing.Point(600, 48);
			this.picPlay1.Name = "picPlay1";
			this.picPlay1.Size = new System.Drawing.Size(20, 19);
			this.picPlay1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picPlay1.TabIndex = 12;
			this.picPlay1.TabStop = false;
			this.picPlay1.Visible = false;
			// 
			// picPlay2
			// 
			this.picPlay2.Image = ((System.Drawing.Image)(resources.GetObject("picPlay2.Image")));
			this.picPlay2.Location = new System.Drawing.Point(624, 48);
			this.picPlay2.Name = "picPlay2";
			this.picPlay2.Size = new System.Drawing.Size(20, 19);
			this.picPlay2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picPlay2.TabIndex = 13;
			this.picPlay2.TabStop = false;
			this.picPlay2.Visible = false;
			// 
			// picPlay3
			// 
			this.picPlay3.Image = ((System.Drawing.Image)(resources.GetObject("picPlay3.Image")));
			this.picPlay3.Location = new System.Drawing.Point(656, 48);
			this.picPlay3.Name = "picPlay3";
			this.picPlay3.Size = new System.Drawing.Size(20, 19);
			this.picPlay3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picPlay3.TabIndex = 14;
			this.picPlay3.TabStop = false;
			this.picPlay3.Visible = false;
			// 
			// picStep3
			// 
			this.picStep3.Image = ((System.Drawing.Image)(resources.GetObject("picStep3.Image")));
			this.picStep3.Location = new System.Drawing.Point(656, 80);
			this.picStep3.Name = "picStep3";
			this.picStep3.Size = new System.Drawing.Size(22, 21);
			this.picStep3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picStep3.TabIndex = 17;
			this.picStep3.TabStop = false;
			this.picStep3.Visible = false;
			// 
			// picStep2
			// 
			this.picStep2.Image = ((System.Drawing.Image)(resources.GetObject("picStep2.Image")));
			this.picStep2.Location = new System.Drawing.Point(624, 80);
			this.picStep2.Name = "picStep2";
			this.picStep2.Size = new System.Drawing.Size(22, 21);
			this.picStep2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picStep2.TabIndex = 16;
			this.picStep2.TabStop = false;
			this.picStep2.Visible = false;
			// 
			// picStep1
			// 
			this.picStep1.Image = ((System.Drawing.Image)(resources.GetObject("picStep1.Image")));
			this.picStep1.Location = new System.Drawing.Point(600, 80);
			this.picStep1.Name = "picStep1";
			this.picStep1.Size = new System.Drawing.Size(22, 21);
			this.picStep1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picStep1.TabIndex = 15;
			this.picStep1.TabStop = false;
			this.picStep1.Visible = false;
			// 
			// picStop3
			// 
			this.picStop3.Image = ((System.Drawing.Image)(resources.GetObject("picStop3.Image")));
			this.picStop3.Location = new System.Drawing.Point(656, 144);
			this.picStop3.Name = "picStop3";
			this.picStop3.Size = new System.Drawing.Size(22, 19);
			this.picStop3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picStop3.TabIndex = 23;
			this.picStop3.TabStop = false;
			this.picStop3.Visible = false;
			// 
			// picStop2
			// 
			this.picStop2.Image = ((System.Drawing.Image)(resources.GetObject("picStop2.Image")));
			this.picStop2.Location = new System.Drawing.Point(624, 144);
			this.picStop2.Name = "picStop2";
			this.picStop2.Size = new System.Drawing.Size(22, 19);
			this.picStop2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picStop2.TabIndex = 22;
			this.picStop2.TabStop = false;
			this.picStop2.Visible = false;
			// 
			// picStop1
			// 
			this.picStop1.Image = ((System.Drawing.Image)(resources.GetObject("picStop1.Image")));
			this.picStop1.Location = new System.Drawing.Point(600, 144);
			this.picStop1.Name = "picStop1";
			this.picStop1.Size = new System.Drawing.Size(22, 19);
			this.picStop1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picStop1.TabIndex = 21;
			this.picStop1.TabStop = false;
			this.picStop1.Visible = false;
			// 
			// picPause3
			// 
			this.picPause3.Image = ((System.Drawing.Image)(resources.GetObject("picPause3.Image")));
			this.picPause3.Location = new System.Drawing.Point(656, 112);
			this.picPause3.Name = "picPause3";
			this.picPause3.Size = new System.Drawing.Size(20, 19);
			this.picPause3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picPause3.TabIndex = 20;
			this.picPause3.TabStop = false;
			this.picPause3.Visible = false;
			// 
			// picPause2
			// 
			this.picPause2.Image = ((System.Drawing.Image)(resources.GetObject("picPause2.Image")));
			this.picPause2.Location = new System.Drawing.Point(624, 112);
			this.picPause2.Name = "picPause2";
			this.picPause2.Size = new System.Drawing.Size(20, 19);
			this.picPause2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picPause2.TabIndex = 19;
			this.picPause2.TabStop = false;
			this.picPause2.Visible = false;
			// 
			// picPause1
			// 
			this.picPause1.Image = ((System.Drawing.Image)(resources.GetObject("picPause1.Image")));
			this.picPause1.Location = new System.Drawing.Point(600, 112);
			this.picPause1.Name = "picPause1";
			this.picPause1.Size = new System.Drawing.Size(20, 19);
			this.picPause1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picPause1.TabIndex = 18;
			this.picPause1.TabStop = false;
			this.picPause1.Visible = false;
			// 
			// picTask3
			// 
			this.picTask3.Image = ((System.Drawing.Image)(resources.GetObject("picTask3.Image")));
			this.picTask3.Location = new System.Drawing.Point(656, 208);
			this.picTask3.Name = "picTask3";
			this.picTask3.Size = new System.Drawing.Size(43, 21);
			this.picTask3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picTask3.TabIndex = 29;
			this.picTask3.TabStop = false;
			this.picTask3.Visible = false;
			// 
			// picTask2
			// 
			this.picTask2.Image = ((System.Drawing.Image)(resources.GetObject("picTask2.Image")));
			this.picTask2.Location = new System.Drawing.Point(624, 208);
			this.picTask2.Name = "picTask2";
			this.picTask2.Size = new System.Drawing.Size(43, 21);
			this.picTask2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picTask2.TabIndex = 28;
			this.picTask2.TabStop = false;
			this.picTask2.Visible = false;
			// 
			// picTask1
			// 
			this.picTask1.Image = ((System.Drawing.Image)(resources.GetObject("picTask1.Image")));
			this.picTask1.Location = new System.Drawing.Point(600, 208);
			this.picTask1.Name = "picTask1";
			this.picTask1.Size = new System.Drawing.Size(43, 21);
			this.picTask1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picTask1.TabIndex = 27;
			this.picTask1.TabStop = false;
			this.picTask1.Visible = false;
			// 
			// picRec3
			// 
			this.picRec3.Image = ((System.Drawing.Image)(resources.GetObject("picRec3.Image")));
			this.picRec3.Location = new System.Drawing.Point(656, 176);
			this.picRec3.Name = "picRec3";
			this.picRec3.Size = new System.Drawing.Size(22, 21);
			this.picRec3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picRec3.TabIndex = 26;
			this.picRec3.TabStop = false;
			this.picRec3.Visible = false;
			// 
			// picRec2
			// 
			this.picRec2.Image = ((System.Drawing.Image)(resources.GetObject("picRec2.Image")));
			this.picRec2.Location = new System.Drawing.Point(624, 176);
			this.picRec2.Name = "picRec2";
			this.picRec2.Size = new System.Drawing.Size(22, 21);
			this.picRec2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picRec2.TabIndex = 25;
			this.picRec2.TabStop = false;
			this.picRec2.Visible = false;
			// 
			// picRec1
			// 
			this.picRec1.Image = ((System.Drawing.Image)(resources.GetObject("picRec1.Image")));
			this.picRec1.Location = new System.Drawing.Point(600, 176);
			this.picRec1.Name = "picRec1";
			this.picRec1.Size = new System.Drawing.Size(22, 21);
			this.picRec1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picRec1.TabIndex = 24;
			this.picRec1.TabStop = false;
			this.picRec1.Visible = false;
			// 
			// picClearBP
			// 
			this.picClearBP.Image = ((System.Drawing.Image)(resources.GetObject("picClearBP.Image")));
			this.picClearBP.Location = new System.Drawing.Point(600, 240);
			this.picClearBP.Name = "picClearBP";
			this.picClearBP.Size = new System.Drawing.Size(15, 15);
			this.picClearBP.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picClearBP.TabIndex = 30;
			this.picClearBP.TabStop = false;
			this.picClearBP.Visible = false;
			// 
			// picClearBPDisable
			// 
			this.picClearBPDisable.Image = ((System.Drawing.Image)(resources.GetObject("picClearBPDisable.Image")));
			this.picClearBPDisable.Location = new System.Drawing.Point(624, 240);
			this.picClearBPDisable.Name = "picClearBPDisable";
			this.picClearBPDisable.Size = new System.Drawing.Size(15, 15);
			this.picClearBPDisable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picClearBPDisable.TabIndex = 31;
			this.picClearBPDisable.TabStop = false;
			this.picClearBPDisable.Visible = false;
			// 
			// picOver3
			// 
			this.picOver3.Image = ((System.Drawing.Image)(resources.GetObject("picOver3.Image")));
			this.picOver3.Location = new System.Drawing.Point(656, 264);
			this.picOver3.Name = "picOver3";
			this.picOver3.Size = new System.Drawing.Size(22, 21);
			this.picOver3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picOver3.TabIndex = 34;
			this.picOver3.TabStop = false;
			this.picOver3.Visible = false;
			// 
			// picOver2
			// 
			this.picOver2.Image = ((System.Drawing.Image)(resources.GetObject("picOver2.Image")));
			this.picOver2.Location = new System.Drawing.Point(624, 264);
			this.picOver2.Name = "picOver2";
			this.picOver2.Size = new System.Drawing.Size(22, 21);
			this.picOver2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picOver2.TabIndex = 33;
			this.picOver2.TabStop = false;
			this.picOver2.Visible = false;
			// 
			// picOver1
			// 
			this.picOver1.Image = ((System.Drawing.Image)(resources.GetObject("picOver1.Image")));
			this.picOver1.Location = new System.Drawing.Point(600, 264);
			this.picOver1.Name = "picOver1";
			this.picOver1.Size = new System.Drawing.Size(22, 21);
			this.picOver1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picOver1.TabIndex = 32;
			this.picOver1.TabStop = false;
			this.picOver1.Visible = false;
			// 
			// picOver
			// 
			this.picOver.Image = ((System.Drawing.Image)(resources.GetObject("picOver.Image")));
			this.picOver.Location = new System.Drawing.Point(42, 0);
			this.picOver.Name = "picOver";
			this.picOver.Size = new System.Drawing.Size(22, 21);
			this.picOver.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picOver.TabIndex = 35;
			this.picOver.TabStop = false;
			this.picOver.Click += new System.EventHandler(this.picOver_Click);
			this.picOver.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picOver_MouseUp);
			this.picOver.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picOver_MouseDown);
			// 
			// picElse2
			// 
			this.picElse2.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picElse2.Image = ((System.Drawing.Image)(resources.GetObject("picElse2.Image")));
			this.picElse2.Location = new System.Drawing.Point(8, 80);
			this.picElse2.Name = "picElse2";
			this.picElse2.Size = new System.Drawing.Size(16, 16);
			this.picElse2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picElse2.TabIndex = 60;
			this.picElse2.TabStop = false;
			this.picElse2.Visible = false;
			this.picElse2.Click += new System.EventHandler(this.picElse2_Click);
			// 
			// picElse1
			// 
			this.picElse1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picElse1.Image = ((System.Drawing.Image)(resources.GetObject("picElse1.Image")));
			this.picElse1.Location = new System.Drawing.Point(8, 424);
			this.picElse1.Name = "picElse1";
			this.picElse1.Size = new System.Drawing.Size(16, 16);
			this.picElse1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picElse1.TabIndex = 59;
			this.picElse1.TabStop = false;
			this.picElse1.Click += new System.EventHandler(this.picElse1_Click);
			// 
			// dataGrid2
			// 
			this.dataGrid2.AllowSorting = false;
			this.dataGrid2.CaptionVisible = false;
			this.dataGrid2.DataMember = "";
			this.dataGrid2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid2.Location = new System.Drawing.Point(32, 432);
			this.dataGrid2.Name = "dataGrid2";
			this.dataGrid2.ReadOnly = true;
			this.dataGrid2.Size = new System.Drawing.Size(352, 8);
			this.dataGrid2.TabIndex = 58;
			this.dataGrid2.DoubleClick += new System.EventHandler(this.dataGrid2_DoubleClick);
			this.dataGrid2.CurrentCellChanged += new System.EventHandler(this.dataGrid2_CurrentCellChanged);
			// 
			// lblElse
			// 
			this.lblElse.AutoSize = true;
			this.lblElse.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblElse.Location = new System.Drawing.Point(0, 400);
			this.lblElse.Name = "lblElse";
			this.lblElse.Size = new System.Drawing.Size(64, 27);
			this.lblElse.TabIndex = 57;
			this.lblElse.Text = "ELSE";
			// 
			// lblTHEN
			// 
			this.lblTHEN.AutoSize = true;
			this.lblTHEN.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTHEN.Location = new System.Drawing.Point(384, 48);
			this.lblTHEN.Name = "lblTHEN";
			this.lblTHEN.Size = new System.Drawing.Size(76, 27);
			this.lblTHEN.TabIndex = 56;
			this.lblTHEN.Text = ")THEN";
			// 
			// lblIF
			// 
			this.lblIF.AutoSize = true;
			this.lblIF.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblIF.Location = new System.Drawing.Point(0, 48);
			this.lblIF.Name = "lblIF";
			this.lblIF.Size = new System.Drawing.Size(35, 27);
			this.lblIF.TabIndex = 55;
			this.lblIF.Text = "IF(";
			// 
			// btReplace
			// 
			this.btReplace.Location = new System.Drawing.Point(400, 168);
			this.btReplace.Name = "btReplace";
			this.btReplace.Size = new System.Drawing.Size(80, 24);
			this.btReplace.TabIndex = 53;
			this.btReplace.Tag = "6";
			this.btReplace.Text = "Replace";
			this.btReplace.Click += new System.EventHandler(this.btReplace_Click);
			// 
			// btCopyFrom
			// 
			this.btCopyFrom.Location = new System.Drawing.Point(400, 112);
			this.btCopyFrom.Name = "btCopyFrom";
			this.btCopyFrom.Size = new System.Drawing.Size(80, 24);
			this.btCopyFrom.TabIndex = 52;
			this.btCopyFrom.Tag = "5";
			this.btCopyFrom.Text = "Copy from...";
			this.btCopyFrom.Click += new System.EventHandler(this.btCopyFrom_Click);
			// 
			// btEdit
			// 
			this.btEdit.Location = new System.Drawing.Point(400, 224);
			this.btEdit.Name = "btEdit";
			this.btEdit.Size = new System.Drawing.Size(80, 24);
			this.btEdit.TabIndex = 46;
			this.btEdit.Text = "Edit";
			this.btEdit.Click += new System.EventHandler(this.btEdit_Click);
			// 
			// btDown
			// 
			this.btDown.Image = ((System.Drawing.Image)(resources.GetObject("btDown.Image")));
			this.btDown.Location = new System.Drawing.Point(400, 272);
			this.btDown.Name = "btDown";
			this.btDown.Size = new System.Drawing.Size(80, 24);
			this.btDown.TabIndex = 50;
			this.btDown.Click += new System.EventHandler(this.btDown_Click);
			// 
			// btUP
			// 
			this.btUP.Image = ((System.Drawing.Image)(resources.GetObject("btUP.Image")));
			this.btUP.Location = new System.Drawing.Point(400, 248);
			this.btUP.Name = "btUP";
			this.btUP.Size = new System.Drawing.Size(80, 24);
			this.btUP.TabIndex = 51;
			this.btUP.Click += new System.EventHandler(this.btUP_Click);
			// 
			// dataGrid1
			// 
			this.dataGrid1.AllowSorting = false;
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(32, 104);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.PreferredColumnWidth = 300;
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.RowHeaderWidth = 25;
			this.dataGrid1.Size = new System.Drawing.Size(352, 288);
			this.dataGrid1.TabIndex = 49;
			this.dataGrid1.DoubleClick += new System.EventHandler(this.dataGrid1_DoubleClick);
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			// 
			// btDel
			// 
			this.btDel.Location = new System.Drawing.Point(400, 192);
			this.btDel.Name = "btDel";
			this.btDel.Size = new System.Drawing.Size(80, 24);
			this.btDel.TabIndex = 48;
			this.btDel.Text = "Delete";
			this.btDel.Click += new System.EventHandler(this.btDel_Click);
			// 
			// btNew
			// 
			this.btNew.Location = new System.Drawing.Point(400, 144);
			this.btNew.Name = "btNew";
			this.btNew.Size = new System.Drawing.Size(80, 24);
			this.btNew.TabIndex = 47;
			this.btNew.Text = "Add";
			this.btNew.Click += new System.EventHandler(this.btNew_Click);
			// 
			// ctrlLogic
			// 
			this.ctrlLogic.LogicExp = ((EPControl.BoolValue)(resources.GetObject("ctrlLogic.LogicExp")));
			this.ctrlLogic.Location = new System.Drawing.Point(32, 48);
			this.ctrlLogic.Name = "ctrlLogic";
			this.ctrlLogic.Size = new System.Drawing.Size(352, 48);
			this.ctrlLogic.TabIndex = 62;
			// 
			// lblName
			// 
			this.lblName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblName.Location = new System.Drawing.Point(256, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(224, 32);
			this.lblName.TabIndex = 61;
			this.lblName.Text = "Action List Name";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tmRecurse
			// 
			this.tmRecurse.Tick += new System.EventHandler(this.tmRecurse_Tick);
			// 
			// btBreak
			// 
			this.btBreak.Location = new System.Drawing.Point(400, 304);
			this.btBreak.Name = "btBreak";
			this.btBreak.Size = new System.Drawing.Size(80, 24);
			this.btBreak.TabIndex = 63;
			this.btBreak.Text = "Breakpoint";
			this.btBreak.Click += new System.EventHandler(this.btBreak_Click);
			// 
			// lblSep
			// 
			this.lblSep.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblSep.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.lblSep.Location = new System.Drawing.Point(72, 408);
			this.lblSep.Name = "lblSep";
			this.lblSep.Size = new System.Drawing.Size(312, 16);
			this.lblSep.TabIndex = 64;
			this.lblSep.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblSep_MouseMove);
			this.lblSep.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblSep_MouseDown);
			// 
			// picBreak
			// 
			this.picBreak.Image = ((System.Drawing.Image)(resources.GetObject("picBreak.Image")));
			this.picBreak.Location = new System.Drawing.Point(408, 344);
			this.picBreak.Name = "picBreak";
			this.picBreak.Size = new System.Drawing.Size(16, 16);
			this.picBreak.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picBreak.TabIndex = 65;
			this.picBreak.TabStop = false;
			this.picBreak.Visible = false;
			// 
			// picBreak2
			// 
			this.picBreak2.Image = ((System.Drawing.Image)(resources.GetObject("picBreak2.Image")));
			this.picBreak2.Location = new System.Drawing.Point(408, 368);
			this.picBreak2.Name = "picBreak2";
			this.picBreak2.Size = new System.Drawing.Size(16, 16);
			this.picBreak2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picBreak2.TabIndex = 66;
			this.picBreak2.TabStop = false;
			this.picBreak2.Visible = false;
			// 
			// frmDebugger
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(488, 454);
			this.Controls.Add(this.picBreak2);
			this.Controls.Add(this.picBreak);
			this.Controls.Add(this.lblSep);
			this.Controls.Add(this.btBreak);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.picElse2);
			this.Controls.Add(this.picElse1);
			this.Controls.Add(this.dataGrid2);
			this.Controls.Add(this.lblElse);
			this.Controls.Add(this.lblTHEN);
			this.Controls.Add(this.lblIF);
			this.Controls.Add(this.btReplace);
			this.Controls.Add(this.btCopyFrom);
			this.Controls.Add(this.btEdit);
			this.Controls.Add(this.btDown);
			this.Controls.Add(this.btUP);
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.btDel);
			this.Controls.Add(this.btNew);
			this.Controls.Add(this.ctrlLogic);
			this.Controls.Add(this.picOver);
			this.Controls.Add(this.picOver3);
			this.Controls.Add(this.picOver2);
			this.Controls.Add(this.picOver1);
			this.Controls.Add(this.picClearBPDisable);
			this.Controls.Add(this.picClearBP);
			this.Controls.Add(this.picTask3);
			this.Controls.Add(this.picTask2);
			this.Controls.Add(this.picTask1);
			this.Controls.Add(this.picRec3);
			this.Controls.Add(this.picRec2);
			this.Controls.Add(this.picRec1);
			this.Controls.Add(this.picStop3);
			this.Controls.Add(this.picStop2);
			this.Controls.Add(this.picStop1);
			this.Controls.Add(this.picPause3);
			this.Controls.Add(this.picPause2);
			this.Controls.Add(this.picPause1);
			this.Controls.Add(this.picStep3);
			this.Controls.Add(this.picStep2);
			this.Controls.Add(this.picStep1);
			this.Controls.Add(this.picPlay3);
			this.Controls.Add(this.picPlay2);
			this.Controls.Add(this.picPlay1);
			this.Controls.Add(this.picWatch);
			this.Controls.Add(this.picClearBPs);
			this.Controls.Add(this.picTask);
			this.Controls.Add(this.picRec);
			this.Controls.Add(this.picStop);
			this.Controls.Add(this.picPause);
			this.Controls.Add(this.picStep);
			this.Controls.Add(this.picPlay);
			this.Controls.Add(this.picSeek);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDebugger";
			this.Text = "Debugger";
			this.TopMost = true;
			this.Resize += new System.EventHandler(this.frmDebugger_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmDebugger_Closing);
			this.Load += new System.EventHandler(this.frmDebugger_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void frmDebugger_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Redraws the seven toolbar buttons from state, picking normal, pressed or grey images and
		/// matching Enabled and cursor; states not listed leave the buttons as they are.
		/// </summary>
		public void showButton()
		{
			switch(state)
			{
				case enumDebugState.NONE:
					picPlay.Image=pics[IMG_PALY*3];
					picPlay.Enabled=true;
					picPlay.Cursor=Cursors.Hand;
					// Before a run there is nothing to step, so step, over, pause and stop are
					// grey.
					picStep.Image=pics[IMG_STEP*3+ST_DISABLE];
					picStep.Enabled=false;
					picStep.Cursor=Cursors.Default;
					picOver.Image=pics[IMG_OVER*3+ST_DISABLE];
					picOver.Enabled=false;
					picOver.Cursor=Cursors.Default;
					picPause.Image=pics[IMG_PAUSE*3+ST_DISABLE];
					picPause.Enabled=false;
					picPause.Cursor=Cursors.Default;
					picStop.Image=pics[IMG_STOP*3+ST_DISABLE];
					picStop.Enabled=false;
					picStop.Cursor=Cursors.Default;
					picRec.Image=pics[IMG_REC*3];
					picRec.Enabled=true;
					picRec.Cursor=Cursors.Hand;
					picTask.Image=pics[IMG_TASK*3];
					picTask.Enabled=true;
					picTask.Cursor=Cursors.Hand;
					// Resets the seek marker to the start of the track; STOP and RECORDSTOP do the
					// same.
					picSeek.Left=nStartPos;
					break;
				case enumDebugState.PLAY:
					picPlay.Image=pics[IMG_PALY*3+ST_DOWN];
					picPlay.Enabled=false;
					picPlay.Cursor=Cursors.Default;
					picStep.Image=pics[IMG_STEP*3+ST_DISABLE];
					picStep.Enabled=false;
					picStep.Cursor=Cursors.Default;
					picOver.Image=pics[IMG_OVER*3+ST_DISABLE];
					picOver.Enabled=false;
					picOver.Cursor=Cursors.Default;
					picPause.Image=pics[IMG_PAUSE*3];
					picPause.Enabled=true;
					picPause.Cursor=Cursors.Hand;
					picStop.Image=pics[IMG_STOP*3];
					picStop.Enabled=true;
					picStop.Cursor=Cursors.Hand;
					picRec.Image=pics[IMG_REC*3+ST_DISABLE];
					picRec.Enabled=false;
					picRec.Cursor=Cursors.Default;
					picTask.Image=pics[IMG_TASK*3];
					picTask.Enabled=true;
					picTask.Cursor=Cursors.Hand;
					break;
				// While stepping, step and over are drawn pressed but stay clickable so each click
				// advances once more.
				case enumDebugState.STEP:
					picPlay.Image=pics[IMG_PALY*3];
					picPlay.Enabled=true;
					picPlay.Cursor=Cursors.Hand;
					picStep.Image=pics[IMG_STEP*3+ST_DOWN];
					picStep.Enabled=true;
					picStep.Cursor=Cursors.Hand;
					picOver.Image=pics[IMG_OVER*3+ST_DOWN];
					picOver.Enabled=true;
					picOver.Cursor=Cursors.Hand;
					picPause.Image=pics[IMG_PAUSE*3];
					picPause.Enabled=true;
					picPause.Cursor=Cursors.Hand;
					picStop.Image=pics[IMG_STOP*3];
					picStop.Enabled=true;
					picStop.Cursor=Cursors.Hand;
					picRec.Image=pics[IMG_REC*3+ST_DISABLE];
					picRec.Enabled=false;
					picRec.Cursor=Cursors.Default;
					picTask.Image=pics[IMG_TASK*3+ST_DISABLE];
					picTask.Enabled=false;
					picTask.Cursor=Cursors.Default;
					break;
				case enumDebugState.PAUSE:
					// Paused without a loaded list, nothing can be resumed or stepped, so those
					// buttons are greyed.
					if(objTask!=null)
					{
						picPlay.Image=pics[IMG_PALY*3];
						picPlay.Enabled=true;
						picPlay.Cursor=Cursors.Hand;
						picStep.Image=pics[IMG_STEP*3];
						picStep.Enabled=true;
						picStep.Cursor=Cursors.Hand;
						picOver.Image=pics[IMG_OVER*3];
						picOver.Enabled=true;
						picOver.Cursor=Cursors.Hand;
					}
					else
					{
						picPlay.Image=pics[IMG_PALY*3+ST_DISABLE];
						picPlay.Enabled=false;
						picPlay.Cursor=Cursors.Default;
						picStep.Image=pics[IMG_STEP*3+ST_DISABLE];
						picStep.Enabled=false;
						picStep.Cursor=Cursors.Default;
						picOver.Image=pics[IMG_OVER*3+ST_DISABLE];
						picOver.Enabled=false;
						picOver.Cursor=Cursors.Default;
					}
					picPause.Image=pics[IMG_PAUSE*3];
					picPause.Enabled=true;
					picPause.Cursor=Cursors.Hand;
					picStop.Image=pics[IMG_STOP*3];
					picStop.Enabled=true;
					picStop.Cursor=Cursors.Hand;
					picRec.Image=pics[IMG_REC*3+ST_DISABLE];
					picRec.Enabled=false;
					picRec.Cursor=Cursors.Default;
					picTask.Image=pics[IMG_TASK*3];
					picTask.Enabled=true;
					picTask.Cursor=Cursors.Hand;
					break;
				// This case never assigns picStop, so the stop button keeps whatever image it had
				// before.
				case enumDebugState.STOP:
					picPlay.Image=pics[IMG_PALY*3];
					picPlay.Enabled=true;
					picPlay.Cursor=Cursors.Hand;
					picStep.Image=pics[IMG_STEP*3+ST_DISABLE];
					picStep.Enabled=false;
					picStep.Cursor=Cursors.Default;
					picOver.Image=pics[IMG_OVER*3+ST_DISABLE];
					picOver.Enabled=false;
					picOver.Cursor=Cursors.Default;
					picPause.Image=pics[IMG_PAUSE*3+ST_DISABLE];
					picPause.Enabled=false;
					picPause.Cursor=Cursors.Default;
					picRec.Image=pics[IMG_REC*3];
					picRec.Enabled=true;
					picRec.Cursor=Cursors.Hand;
					picTask.Image=pics[IMG_TASK*3];
					picTask.Enabled=true;
					picTask.Cursor=Cursors.Hand;
					picSeek.Left=nStartPos;
					break;
				case enumDebugState.RECORDSTOP:
					picPlay.Image=pics[IMG_PALY*3];
					picPlay.Enabled=true;
					picPlay.Cursor=Cursors.Hand;
					picStep.Image=pics[IMG_STEP*3];
					picStep.Enabled=true;
					picStep.Cursor=Cursors.Hand;
					picOver.Image=pics[IMG_OVER*3];
					picOver.Enabled=true;
					picOver.Cursor=Cursors.Hand;
					picPause.Image=pics[IMG_PAUSE*3+ST_DISABLE];
					picPause.Enabled=false;
					picPause.Cursor=Cursors.Default;
					picStop.Image=pics[IMG_STOP*3+ST_DISABLE];
					picStop.Enabled=false;
					picStop.Cursor=Cursors.Default;
					picRec.Image=pics[IMG_REC*3+ST_DOWN];
					picRec.Enabled=true;
					picRec.Cursor=Cursors.Hand;
					picTask.Image=pics[IMG_TASK*3+ST_DISABLE];
					picTask.Enabled=false;
					picTask.Cursor=Cursors.Default;
					picSeek.Left=nStartPos;
					break;
				case enumDebugState.RECORD:
					picPlay.Image=pics[IMG_PALY*3+ST_DISABLE];
					picPlay.Enabled=false;
					picPlay.Cursor=Cursors.Default;
					picStep.Image=pics[IMG_STEP*3+ST_DISABLE];
					picStep.Enabled=false;
					picStep.Cursor=Cursors.Default;
					picOver.Image=pics[IMG_OVER*3+ST_DISABLE];
					picOver.Enabled=false;
					picOver.Cursor=Cursors.Default;
					picPause.Image=pics[IMG_PAUSE*3];
					picPause.Enabled=true;
					picPause.Cursor=Cursors.Hand;
					picStop.Image=pics[IMG_STOP*3];
					picStop.Enabled=true;
					picStop.Cursor=Cursors.Hand;
					picRec.Image=pics[IMG_REC*3+ST_DOWN];
					picRec.Enabled=false;
					picRec.Cursor=Cursors.Default;
					picTask.Image=pics[IMG_TASK*3+ST_DISABLE];
					picTask.Enabled=false;
					picTask.Cursor=Cursors.Default;
					break;
				case enumDebugState.RECORDPAUSE:
					picPlay.Image=pics[IMG_PALY*3];
					picPlay.Enabled=true;
					picPlay.Cursor=Cursors.Hand;
					picStep.Image=pics[IMG_STEP*3];
					picStep.Enabled=true;
					picStep.Cursor=Cursors.Hand;
					picOver.Image=pics[IMG_OVER*3];
					picOver.Enabled=true;
					picOver.Cursor=Cursors.Hand;
					picPause.Image=pics[IMG_PAUSE*3+ST_DOWN];
					picPause.Enabled=false;
					picPause.Cursor=Cursors.Default;
					picStop.Image=pics[IMG_STOP*3];
					picStop.Enabled=true;
					picStop.Cursor=Cursors.Hand;
					picRec.Image=pics[IMG_REC*3+ST_DOWN];
					picRec.Enabled=true;
					picRec.Cursor=Cursors.Hand;
					picTask.Image=pics[IMG_TASK*3+ST_DISABLE];
					picTask.Enabled=false;
					picTask.Cursor=Cursors.Default;
					break;
				case enumDebugState.RECORDSTEP:
					picPlay.Image=pics[IMG_PALY*3];
					picPlay.Enabled=true;
					picPlay.Cursor=Cursors.Hand;
					picStep.Image=pics[IMG_STEP*3+ST_DOWN];
					picStep.Enabled=false;
					picStep.Cursor=Cursors.Default;
					picOver.Image=pics[IMG_OVER*3+ST_DOWN];
					picOver.Enabled=false;
					picOver.Cursor=Cursors.Default;
					picPause.Image=pics[IMG_PAUSE*3];
					picPause.Enabled=true;
					picPause.Cursor=Cursors.Hand;
					picStop.Image=pics[IMG_STOP*3];
					picStop.Enabled=true;
					picStop.Cursor=Cursors.Hand;
					picRec.Image=pics[IMG_REC*3+ST_DOWN];
					picRec.Enabled=true;
					picRec.Cursor=Cursors.Hand;
					picTask.Image=pics[IMG_TASK*3+ST_DISABLE];
					picTask.Enabled=false;
					picTask.Cursor=Cursors.Default;
					break;
			}
			// Processes pending window messages so the new images paint even while a run is in
			// progress.
			Application.DoEvents();
		}
		
		/// <summary>
		/// Called by the main form before each action; returns true to let the action run and false
		/// to hold the run at it.
		/// </summary>
		protected bool onNotifyExecute(object sender)
		{
			// Outside run mode the debugger lets everything through.
			if(!clsAppGlobals.RunMode)
				return true;
			int idx=-1;
			try
			{
				bool bNew=true;
				ActionNotify obj=sender as ActionNotify;
				if(obj==null)
					return true;
				idx=obj.ActionIdx;
				if(idx==-1)	//action list virtual action, start or end
					return true;
				// A notification from a different task means execution has entered a nested list;
				// the list shown so far is pushed so onNotifyTaskFinish can restore it.
				if(objTask!=null&&obj.TaskID==objTask.nTaskID)
				{
					bNew=false;
				}
				if(bNew)
				{
					pushToSTack(new CallStackNode(objTask,obj.ActionIdx,obj.IsElse));
					objTask=obj.Task;
					showTask();
				}
				//--------------------
				if(obj.IsElse)
					picSeek.Left=(int)(idx*rt2)+nStartPos;
				else
					picSeek.Left=(int)(idx*rt1)+nStartPos;
				//---------------------------
				if(obj.IsElse)
				{
					// The arrow is placed over the cell of the action about to run, and the
					// current row is set to the row after it.
					Rectangle rc=dataGrid2.GetCellBounds(idx,0);
					picBreak2.Left=rc.Left;
					picBreak2.Top=rc.Top;
					picBreak2.Visible=true;
					picBreak.Visible=false;
					dataGrid2.CurrentRowIndex=idx+1;
				}
				else
				{
					Rectangle rc=dataGrid1.GetCellBounds(idx,0);
					picBreak.Left=rc.Left;
					picBreak.Top=rc.Top;
					picBreak.Visible=true;
					picBreak2.Visible=false;
					dataGrid1.CurrentRowIndex=idx+1;
				}
			
				// PAUSE stops at the very next action at any depth. STEP stops only when the
				// action is no deeper than the one last stopped at, so nested lists run through
				// (step over). Any other state stops only on a breakpoint.
				bool bBreak=false;
				if(state==enumDebugState.PAUSE)
				{
					bBreak=true;
				}
				else
				{
					if(state==enumDebugState.STEP)
					{
						if(currentBreak==null)
							bBreak=true;
						else
						{
							if(obj.Level <= currentBreak.Level)
								bBreak=true;
						}
					}
					if(!bBreak)
					{
						if(obj.ActionIdx!=-1)
							bBreak=IsAtBreakPoint(obj.TaskID,obj.ActionID,obj.IsElse);
						else
							bBreak=IsAtBreakPoint(0,-obj.TaskID,obj.IsElse);
					}
				}
				if(bBreak)
				{
					this.Show();
					currentBreak=obj;
					// Break=true is what holds the run; the resume handlers clear it through
					// currentBreak.
					obj.Break=true;
					// STEP is kept so the next over-click keeps the same depth rule; other states
					// become PAUSE.
					if(state!=enumDebugState.STEP)
						state=enumDebugState.PAUSE;
					showButton();
					return false;	//pause
				}
				Application.DoEvents();
			}
			catch(Exception) 
			{
			}		
			return true;	//continue		
		}

	//--------------------------------------------------------------------
		protected bool onNotifyTaskFinish(object sender)
		{
			// When a nested list ends, its parent is restored and the row after the nested-list
			// entry is selected; when no parent remains the run is over.
			try
			{
				CallStackNode node=popFromCallStack();
				if(node!=null)
				{
					objTask=node.objTask;
					showTask();
					//--------------------
					if(node.IsElse)
					{
						dataGrid2.CurrentRowIndex=node.ListPosition+1;
					}
					else
					{
						dataGrid1.CurrentRowIndex=node.ListPosition+1;
					}
				}
				else
				{
					// An empty stack ends the session: buttons go to STOP and both arrows are
					// hidden.
					state=enumDebugState.STOP;
					showButton();
					this.picBreak2.Visible=false;
					this.picBreak.Visible=false;
				}

			}
			catch(Exception e) 
			{
				// Errors are reported, and the method still returns true.
				clsAppGlobals.NotifyException(this,e);
			}
			return true;
		}
		/// <summary>
		/// Removes and returns the most recently pushed node; returns null when the stack was never
		/// created or is empty.
		/// </summary>
		private CallStackNode popFromCallStack()
		{
			CallStackNode ret=null;
			if(callStack!=null)
			{
				if(callStack.Last!=null)
				{
					ret=(CallStackNode)callStack.Last.Value;
					callStack.RemoveLast();
				}
			}
			return ret;
		}
		//------------------------------------------------------------------------
		private void picPlay_Click(object sender, System.EventArgs e)
		{
			// Handles Play for every state: it resumes a pause, starts a run, or switches
			// recording to RECORD.
			try
			{
				switch(state)
				{
					case enumDebugState.PAUSE:
						// Resuming needs a held notification; without one the state is left as
						// PAUSE.
						if(currentBreak!=null)
						{
							state=enumDebugState.PLAY;
							showButton();
							currentBreak.Break=false;
						}
						break;
					case enumDebugState.NONE:
					case enumDebugState.PLAY:
					case enumDebugState.STOP:
						// State is set to PAUSE first so that, if the run stops at once, it stops
						// in a pausable state.
						state=enumDebugState.PAUSE;
						showButton();
						// Condition edits made in ctrlLogic are saved before running, so the run
						// uses the edited IF.
						if(objTask!=null&&ctrlLogic.Changed)
						{
							if(objLib!=null)
								objLib.UpdateTaskController(objTask);
							else
							   frmMain.objMainForm.objPrj.UpdateTaskController(objTask);
							ctrlLogic.ResetChanged();
						}
						if (clsAppGlobals.RunMode)
						{
							if(objTask!=null)
							{
								state=enumDebugState.PLAY;
								showButton();
								frmMap.DebugState=enumMapDebugState.RUN;
								// In run mode with a list loaded, the list is executed with this
								// form passed to the main form.
								frmMain.objMainForm.ExecuteTask(objTask,this,null,0,null);
							}
						}
						else
						{
							// Outside run mode the callbacks are registered and the main form is
							// started. The handler then calls itself, re-entering the STOP case;
							// that call executes the list only if Run left the application in run
							// mode with a list loaded.
							state=enumDebugState.STOP;
							showButton();
							frmMain.objMainForm.OnDebug=new NotifyFramework(onNotifyExecute);
							frmMain.objMainForm.OnDebugTaskFinish=new NotifyFramework(onNotifyTaskFinish);
							frmMap.DebugState=enumMapDebugState.RUN;
							frmMain.bMapDebug=false;//start with flag
							frmMain.objMainForm.Run();
							this.BringToFront();
							this.TopMost=true;
							picPlay_Click(sender,e);
						}
						break;
					case enumDebugState.RECORDPAUSE:
						state=enumDebugState.RECORD;
						break;
					case enumDebugState.RECORDSTEP:
						state=enumDebugState.RECORD;
						break;
					case enumDebugState.STEP:
						state=enumDebugState.PLAY;
						showButton();
						if(currentBreak!=null)
						{
							currentBreak.Break=false;
						}
						break;
					case enumDebugState.RECORDSTOP:
						state=enumDebugState.RECORD;
						break;
					default:
						return;
				}
				showButton();
			}
			catch(Exception ex) 
			{
				clsAppGlobals.NotifyException(this,ex);
			}
		}
		/// <summary>
		/// Pushes only when a list is already being shown, so the outermost list never gets a
		/// parent entry.
		/// </summary>
		private void pushToSTack(CallStackNode node)
		{
			if(objTask!=null)
			{
				if(callStack==null)
					callStack=new EPControl.LinkedList();
				callStack.Add(node);
			}
		}
		
		/// <summary>
		/// Runs a single action of the current list: it picks the branch from objTask.Enabled, uses
		/// the selected row of that branch, and executes a clone in which every other action of the
		/// branch is disabled.
		/// </summary>
		private void step(bool stepInto)
		{
			if(clsAppGlobals.RunMode&&objTask!=null)
			{
				//---------
				bool bEnabled=objTask.Enabled;
				// The branch is chosen from the list's own flag, not from the user's last grid
				// choice, and setupUI switches the layout to match.
				bIsElse=!bEnabled;
				setupUI();

				int count=objTask.Count(bIsElse);
				if (bEnabled)//if clear then, we use else
				{
					nStartIndex=dataGrid1.CurrentRowIndex;
					// A row outside the real actions (negative, or the END row) does nothing.
					if(nStartIndex<0||nStartIndex>=objTask.Count1)
					{
						return;
					}
					else if(stepInto&&objTask.objActions[nStartIndex].nMethodID==-100&&objTask.objActions[nStartIndex].objTask!=null)
					{
						pushToSTack(new CallStackNode(objTask,nStartIndex,false));
						objTask=objTask.objActions[nStartIndex].objTask;
						showTask();
						return;
					}
				}
				else
				{
					nStartIndex=dataGrid2.CurrentRowIndex;
					if(nStartIndex<0||nStartIndex>=objTask.Count2)
					{
						return;
					}
					else if(stepInto&&objTask.objActions2[nStartIndex].nMethodID==-100&&objTask.objActions2[nStartIndex].objTask!=null)
					{
						pushToSTack(new CallStackNode(objTask,nStartIndex,true));
						objTask=objTask.objActions2[nStartIndex].objTask;
						showTask();
						return;
					}
				}

				// The original list stays unchanged; only the clone gets the disabled actions.
				clsTask obj=(clsTask)objTask.Clone();
				for(int t=0;t<count;t++)
				{
					if (t!=nStartIndex)
					{
						obj.DisableAction(t,bEnabled==false);
					}
				}
				frmMain.objMainForm.ExecuteTask(obj,this,null,0,null);
			}
		}

		/// <summary>
		/// Step over: puts the debugger in STEP so onNotifyExecute skips nested actions deeper than
		/// the current stop.
		/// </summary>
		private void picOver_Click(object sender, System.EventArgs e)
		{//step over
			try
			{
				switch(state)
				{
					case enumDebugState.PAUSE:
						state=enumDebugState.STEP;
						// As with Play, pending condition edits are saved before the run
						// continues.
						if(objTask!=null&&ctrlLogic.Changed)
						{
							if(objLib!=null)
								objLib.UpdateTaskController(objTask);
							else
								frmMain.objMainForm.objPrj.UpdateTaskController(objTask);
							ctrlLogic.ResetChanged();
						}
						if(currentBreak!=null)
						{
							currentBreak.Break=false;
						}
						break;
					case enumDebugState.RECORDPAUSE:
						state=enumDebugState.RECORDSTEP;
						break;
					case enumDebugState.STEP:
						if(currentBreak!=null)
						{
							currentBreak.Break=false;
						}
						break;
					case enumDebugState.PLAY:
						state=enumDebugState.STEP;
						if(currentBreak!=null)
						{
							currentBreak.Break=false;
						}
						break;
					case enumDebugState.RECORDSTEP:
						state=enumDebugState.RECORDSTEP;
						break;
					case enumDebugState.STOP:
						// From STOP this only changes the mode and redraws; nothing is executed.
						state=enumDebugState.STEP;
						break;
					case enumDebugState.RECORDSTOP:
						state=enumDebugState.RECORDSTEP;
						break;
					default:
						return;
				}
				showButton();
			}
			catch(Exception ex) 
			{
				clsAppGlobals.NotifyException(this,ex);
			}
		}

		/// <summary>
		/// Step into: keeps or sets PAUSE and releases the held action, so onNotifyExecute stops
		/// again at the very next action, nested or not.
		/// </summary>
		private void picStep_Click(object sender, System.EventArgs e)
		{//step into
			try
			{
				switch(state)
				{
					case enumDebugState.PAUSE:
						if(objTask!=null&&ctrlLogic.Changed)
						{
							if(objLib!=null)
								objLib.UpdateTaskController(objTask);
							else
							   frmMain.objMainForm.objPrj.UpdateTaskController(objTask);
							ctrlLogic.ResetChanged();
						}
						state=enumDebugState.PAUSE;
						if(currentBreak!=null)
						{
							currentBreak.Break=false;
						}
						break;
					case enumDebugState.RECORDPAUSE:
						state=enumDebugState.RECORDSTEP;
						break;
					case enumDebugState.STEP:
						state=enumDebugState.PAUSE;
						if(currentBreak!=null)
						{
							currentBreak.Break=false;
						}
						break;
					case enumDebugState.PLAY:
						state=enumDebugState.PAUSE;
						if(currentBreak!=null)
						{
							currentBreak.Break=false;
						}
						break;
					case enumDebugState.RECORDSTEP:
						state=enumDebugState.RECORDSTEP;
						break;
					case enumDebugState.RECORDSTOP:
						state=enumDebugState.RECORDSTEP;
						break;
					// STOP is accepted but changes nothing, apart from the redraw below.
					case enumDebugState.STOP:
						break;
					default:
						return;
				}
				showButton();
			}
			catch(Exception ex) 
			{
				clsAppGlobals.NotifyException(this,ex);
			}
		}

		private void picPause_Click(object sender, System.EventArgs e)
		{
			switch(state)
			{
				case enumDebugState.PLAY:
					state=enumDebugState.PAUSE;
					break;
				case enumDebugState.STEP:
					state=enumDebugState.PAUSE;
					break;
				case enumDebugState.RECORD:
					state=enumDebugState.RECORDPAUSE;
					break;
				case enumDebugState.RECORDSTEP:
					state=enumDebugState.RECORDPAUSE;
					break;
				// Other states have nothing running to pause, so they return without redrawing.
				default:
					return;
			}
			showButton();
		}
		private void picStop_Click(object sender, System.EventArgs e)
		{
			// Only in run mode are the held action released and the main form switched back to
			// design; otherwise only the buttons are redrawn.
			if(clsAppGlobals.RunMode)
			{
				state=enumDebugState.STOP;
				frmMap.DebugState=enumMapDebugState.DESIGN;
				if(currentBreak!=null)
				{
					currentBreak.Break=false;
				}
				frmMain.objMainForm.toggleDesignRun();
			}
			showButton();
		}

		private void picRec_Click(object sender, System.EventArgs e)
		{
			switch(state)
			{
				case enumDebugState.NONE:
					state=enumDebugState.RECORDSTOP;
					break;
				case enumDebugState.STOP:
					state=enumDebugState.RECORDSTOP;
					break;
				case enumDebugState.RECORDSTOP:
					// Leaving record goes back to STOP when a list is loaded and to NONE when it
					// is not.
					if(objTask!=null)
						state=enumDebugState.STOP;
					else
						state=enumDebugState.NONE;
					break;
				default:
					return;
			}
			showButton();
		}
		private void picWatch_Click(object sender, System.EventArgs e)
		{
			if(objWatcher!=null&&objWatcher.IsDisposed)
				objWatcher=null;
			if(objWatcher==null)
			{
				objWatcher=new frmWatch();
				objWatcher.Owner=this;
			}
			objWatcher.Show();
		}
		/// <summary>
		/// Releases any held action so the run is not left waiting after the window closes, then
		/// saves the breakpoints, which may be null after a clear.
		/// </summary>
		private void frmDebugger_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			frmMap.DebugState=enumMapDebugState.DESIGN;
			if(currentBreak!=null)
			{
				currentBreak.Break=false;
			}
			Application.DoEvents();
			BreakPoints.SaveBreakPoints(breaks);
		}

		private void picClearBPs_Click(object sender, System.EventArgs e)
		{
			if(breaks!=null)
			{
				// After confirmation, breaks is dropped and the Break box is cleared in both
				// grids' rows; the clear button is greyed directly instead of through
				// showClearBreakPoints.
				if(MessageBox.Show(this,"Do you want to clear all break points?",this.Text,MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
				{
					picClearBPs.Image=picClearBPDisable.Image;
					picClearBPs.Cursor=Cursors.Default;
					breaks=null;
					//----------
					if(ds!=null)
					{
						if(ds.Tables.Count>0)
						{
							for(int t=0;t<ds.Tables[0].Rows.Count;t++)
							{
								// Only ticked rows are edited, so unticked rows are left as they
								// are.
								if(clsProperty.ToBool(ds.Tables[0].Rows[t][COL_BK]))
								{
									ds.Tables[0].Rows[t].BeginEdit();
									ds.Tables[0].Rows[t][COL_BK]=false;
									ds.Tables[0].Rows[t].EndEdit() ;
								}
							}
						}
						if(ds.Tables.Count>1)
						{
							for(int t=0;t<ds.Tables[1].Rows.Count;t++)
							{
								if(clsProperty.ToBool(ds.Tables[1].Rows[t][COL_BK]))
								{
									ds.Tables[1].Rows[t].BeginEdit();
									ds.Tables[1].Rows[t][COL_BK]=false;
									ds.Tables[1].Rows[t].EndEdit() ;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Lets the user choose a root list from the project (objLib is cleared for the dialog) and
		/// loads it. Any held action is released and the map is returned to design first.
		/// </summary>
		private void picTask_Click(object sender, System.EventArgs e)
		{
			frmTasks dlg=new frmTasks();
			dlg.dlgUsage=enumTaskSelect.SelectTask;
			dlg.objLib=null;
			dlg.loadData();
			dlg.Start(this);
			// A return ID of 0 means the dialog was cancelled.
			if(dlg.nRetID!=0)
			{
				frmMap.DebugState=enumMapDebugState.DESIGN;
				if(currentBreak!=null)
				{
					currentBreak.Break=false;
				}
				objTask=frmMain.objMainForm.objPrj.LoadRootTask(dlg.nRetID);
				if(objTask!=null)
					showTask();
			}
		}	

		#region Exposed to user
		/// <summary>
		/// True whenever a breakpoint collection exists, even an empty one.
		/// </summary>
		public bool HasBreakPoints()
		{
			return(!(breaks==null));
		}
		/// <summary>
		/// Without a collection nothing is a breakpoint.
		/// </summary>
		public bool IsAtBreakPoint(int nTaskID,int nActID,bool isElse)
		{
			if(breaks!=null)
				return breaks.IsAtBreakPoint(nTaskID,nActID,isElse);
			else
				return false;
		}
		#endregion
	//==========debugger UI=============================================================

		private void setupGrids(int idx)
		{
			//------datatable---------------------
			ds.Tables[idx].Columns.Add("Step"); //COL_ST
			// Columns are added in COL_ST..COL_OR order, so the positions in the constants hold
			// for both tables.
			ds.Tables[idx].Columns[COL_ST].DataType = typeof(string);
			ds.Tables[idx].Columns[COL_ST].ReadOnly=true;
			ds.Tables[idx].Columns.Add("Break");	//COL_BK
			ds.Tables[idx].Columns[COL_BK].DataType = typeof(bool);
			ds.Tables[idx].Columns[COL_BK].ReadOnly = false;
			
			ds.Tables[idx].Columns.Add("ActName");	//COL_NM
			ds.Tables[idx].Columns[COL_NM].DataType = typeof(string);
			ds.Tables[idx].Columns[COL_NM].ReadOnly = true;
			ds.Tables[idx].Columns[COL_NM].MaxLength=500;
			ds.Tables[idx].Columns[COL_NM].Caption="Action Name";
			
			ds.Tables[idx].Columns.Add("ActionList");	//COL_LI
			ds.Tables[idx].Columns[COL_LI].DataType = typeof(bool);
			ds.Tables[idx].Columns[COL_LI].ReadOnly = true;
			ds.Tables[idx].Columns[COL_LI].Caption="Is ActionList";

			ds.Tables[idx].Columns.Add("ID");//COL_ID
			ds.Tables[idx].Columns[COL_ID].DataType = typeof(Int32);
			ds.Tables[idx].Columns[COL_ID].ColumnName="ID";
			ds.Tables[idx].Columns[COL_ID].ReadOnly=true;

			ds.Tables[idx].Columns.Add("Order");//COL_OR
			ds.Tables[idx].Columns[COL_OR].DataType = typeof(Int32);
			ds.Tables[idx].Columns[COL_OR].ColumnName="Order";
			ds.Tables[idx].Columns[COL_OR].ReadOnly=true;
			
			//-----grid---------------------------
			DataGridTableStyle TS = new DataGridTableStyle();
			// MappingName must equal the table name, or the grid ignores this style and shows
			// default columns.
			if(idx==0)
				TS.MappingName = "ActionList";
			else
				TS.MappingName = "ActionList2";
			//--COL_ST--
			DataGridColumnStyle TextCol = new DataGridTextBoxColumn();
			TextCol.MappingName = "Step";
			TextCol.HeaderText = "Step";
			TextCol.Width = 40;
			TS.GridColumnStyles.Add(TextCol);
			//--COL_BK--
			DataGridBoolColumn boolCol = new DataGridBoolColumn();
			boolCol.MappingName = "Break";
			boolCol.HeaderText = "Break";
			boolCol.ReadOnly=false;
			boolCol.Width = 40;
			TS.GridColumnStyles.Add(boolCol);
			//--COL_NM--
			TextCol = new DataGridTextBoxColumn();
			TextCol.MappingName = "ActName";
			TextCol.HeaderText = "Action Name";
			TextCol.Width = 180;
			TextCol.ReadOnly=true;
			TS.GridColumnStyles.Add(TextCol);
			//--COL_LI--
			boolCol = new DataGridBoolColumn();
			boolCol.MappingName = "ActionList";
			boolCol.HeaderText = "Is List";
			boolCol.Width = 50;
			boolCol.ReadOnly=true;
			TS.GridColumnStyles.Add(boolCol);
			//--COL_ID--
			TextCol = new DataGridTextBoxColumn();
			TextCol.MappingName = "ID";
			TextCol.HeaderText = "";
			// ID and Order have zero width: they stay hidden but remain in the rows for the edit
			// buttons to read.
			TextCol.Width = 0;
			TextCol.ReadOnly=true;
			TS.GridColumnStyles.Add(TextCol);
			//--COL_OR--
			TextCol = new DataGridTextBoxColumn();
			TextCol.MappingName = "Order";
			TextCol.HeaderText = "";
			TextCol.Width = 0;
			TextCol.ReadOnly=true;
			TS.GridColumnStyles.Add(TextCol);

			TS.AllowSorting=false;
			if(idx==0)
				dataGrid1.TableStyles.Add(TS);
			else
				dataGrid2.TableStyles.Add(TS);
		}
		
		//---------------------------
		private void showTask()
		{
			// Rebuilds both grids from objTask: it loads the condition, one row per action in each
			// branch plus an END row, and the seek ratios, then selects the first rows.
			nStartIndex=0;
			if(objTask==null)
			{
				lblName.Text="No action list selected";
				return;
			}
			ctrlLogic.LogicExp=objTask.GetController();
			lblName.Text=objTask.sTaskName;
			ds.Tables["ActionList"].Rows.Clear();
			ds.Tables["ActionList2"].Rows.Clear();
			EPControl.TaskRec tr;
			// Action order records come from the library, with an empty record when none is found,
			// or from the project.
			if(objLib!=null)
			{
				tr=objLib.FindTaskRec(objTask.nTaskID);
				if(tr==null)
					tr=new TaskRec();
			}
			else
				tr=frmMain.objMainForm.objPrj.FindActionOrder(objTask.nTaskID);
			//------------
			object[] objs;			
			for(int t=0;t<objTask.Count1;t++)
			{
				EPControl.clsAction act=objTask[t,false];
				objs=new object[6];
				int nActID;
				// Nested lists (method ID -100) with a positive ID are stored negated, e.g. nID 12
				// becomes -12; that sign is how the edit buttons tell lists from actions, and
				// breakpoints use the same signed ID.
				if(act.nMethodID==-100)
				{
					if(act.nID>0)
						nActID=-act.nID;
					else
						nActID=act.nID;
				}
				else
					nActID=act.nID;
				objs[COL_ST]=t+1;
				// The Break box is ticked from the stored breakpoints for this list, branch and
				// signed ID.
				objs[COL_BK]=IsAtBreakPoint(objTask.nTaskID,nActID,false);
				objs[COL_NM]=act.sName;
				objs[COL_LI]=act.nMethodID==-100;
				objs[COL_ID]=nActID;
				// The stored order value is what the reorder, replace and delete calls use to
				// identify the entry.
				objs[COL_OR]=tr.GetActionOrder(t,false);
				ds.Tables[0].Rows.Add(objs);		
			}
			
			// A sentinel END row with a null ID; handlers compare against Rows.Count-1 so it is
			// never edited, moved or deleted.
			objs=new object[6];
			objs[COL_ST]="END";
			objs[COL_BK]=false;
			objs[COL_NM]="===End of List=====";
			objs[COL_LI]=false;
			objs[COL_ID]=null;
			objs[COL_OR]=null;
			ds.Tables[0].Rows.Add(objs);		
			
			dataGrid1.DataSource = ds;
			dataGrid1.DataMember = "ActionList";
			dataGrid1.AllowSorting=false;
			//---------else
			for(int t=0;t<objTask.Count2;t++)
			{
				int nActID;
				EPControl.clsAction act=objTask[t,true];
				objs=new object[6];
				if(act.nMethodID==-100)
				{
					if(act.nID>0)
						nActID=-act.nID;
					else
						nActID=act.nID;
				}
				else
					nActID=act.nID;
				objs[COL_ST]=t+1;
				objs[COL_BK]=IsAtBreakPoint(objTask.nTaskID,nActID,true);
				objs[COL_NM]=act.sName;
				objs[COL_LI]=act.nMethodID==-100;
				objs[COL_ID]=nActID;
				objs[COL_OR]=tr.GetActionOrder(t,true);
				ds.Tables[1].Rows.Add(objs);		
			}
			
			//---last one
			objs=new object[6];
			objs[COL_ST]="END";
			objs[COL_BK]=false;
			objs[COL_NM]="===End of List=====";
			objs[COL_LI]=false;
			objs[COL_ID]=null;
			objs[COL_OR]=null;
			ds.Tables[1].Rows.Add(objs);		
			
			dataGrid2.DataSource = ds;
			dataGrid2.DataMember = "ActionList2";
			dataGrid2.AllowSorting=false;
			// Both operands are integers, so the division truncates, e.g. (238-0)/10 = 23, and the
			// last of ten actions puts the marker at 9*23 = 207.
			if(objTask.Count1>0)
				rt1=(nEndPos-nStartPos)/objTask.Count1;
			else
				rt1=1;

			if(objTask.Count2>0)
				rt2=(nEndPos-nStartPos)/objTask.Count2;
			else
				rt2=1;

			// Selecting row 0 fires CurrentCellChanged, which moves the seek marker back to the
			// start.
			dataGrid1.CurrentRowIndex=0;
			dataGrid2.CurrentRowIndex=0;
			showButton();
		}

		/// <summary>
		/// Keeps the seek marker on the selected THEN row, but only while THEN is the active
		/// branch.
		/// </summary>
		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			if(!bIsElse)
				picSeek.Left=(int)(dataGrid1.CurrentCell.RowNumber*rt1)+nStartPos;
		}

		/// <summary>
		/// Shows the pressed image while the mouse is down; Refresh paints it at once instead of
		/// waiting for the next paint.
		/// </summary>
		private void picStep_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
				picStep.Image=pics[IMG_STEP*3+ST_DOWN];
				picStep.Refresh();
		}

		private void picStep_MouseUp(object sender, System.Windows.Forms.MouseEventArgs ep)
		{
				picStep.Image=pics[IMG_STEP*3];
				picStep.Refresh();
		}
		
		/// <summary>
		/// Switches the breakpoint on the selected THEN row, in both the breakpoint store and the
		/// row's Break box.
		/// </summary>
		private void toggoleBreak1()
		{
			if(dataGrid1.CurrentRowIndex<0)
				return;
			//---need to toggle
			int nActID=clsProperty.ToInt(ds.Tables[0].Rows[dataGrid1.CurrentRowIndex][COL_ID]);
			// An ID of 0 gives no valid breakpoint key, so nothing is changed.
			if(nActID==0)
				return;
			bool chk=clsProperty.ToBool(ds.Tables[0].Rows[dataGrid1.CurrentRowIndex][COL_BK]);
			// The first breakpoint creates the collection, and the row is ticked whatever it
			// showed before.
			if(breaks==null)
			{
				breaks=new BreakPoints();
				breaks.AddBreakPoint(objTask.nTaskID,nActID,false);
				chk=true;
			}
			else 
			{
				if(chk)
					breaks.DeleteBreakPoint(objTask.nTaskID,nActID,false);
				else
					breaks.AddBreakPoint(objTask.nTaskID,nActID,false);
				chk=!chk;
			}
			System.Data.DataRow row=ds.Tables[0].Rows[dataGrid1.CurrentRowIndex];
			row.BeginEdit();
			row[COL_BK]=chk;
			row.EndEdit();
			// The clear button's look follows whether any breakpoints remain.
			showClearBreakPoints();
		}
		
		private void dataGrid1_DoubleClick(object sender, System.EventArgs e)
		{
			try
			{
				// Only a double-click in the Break column of a real action row, with a list
				// loaded, toggles a breakpoint.
				if(dataGrid1.CurrentRowIndex>=0&&dataGrid1.CurrentRowIndex<ds.Tables[0].Rows.Count-1&&objTask!=null&&dataGrid1.CurrentCell.ColumnNumber==COL_BK)
				{
					toggoleBreak1();
				}
			}
			catch(Exception ex) 
			{
				clsAppGlobals.NotifyException(this,ex);
			}
		}

		private void picOver_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
				picOver.Image=pics[IMG_OVER*3+ST_DOWN];
				picOver.Refresh();
		}

		private void picOver_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
				picOver.Image=pics[IMG_OVER*3];
				picOver.Refresh();
		}

		/// <summary>
		/// Appends every THEN and ELSE entry of a chosen list to the end of the same branch in the
		/// current list. If none is loaded, the chosen list itself becomes the target.
		/// </summary>
		private void btCopyFrom_Click(object sender, System.EventArgs e)
		{
			try
			{
				frmTasks dlg=new frmTasks();
				dlg.dlgUsage=enumTaskSelect.SelectTask;
				dlg.objLib=objLib;
				dlg.loadData();
				dlg.Start(this);
				if(dlg.nRetID!=0)
				{
					clsTask task=null;
					if(objLib!=null)
						task=objLib.GetTask(dlg.nRetID,false);
					else
						task=frmMain.objMainForm.objPrj.LoadRootTask(dlg.nRetID);
					if(task!=null)
					{
						if(objTask==null)
							objTask=task;
						for(int t=0;t<task.Count1;t++)
						{
							// Each entry is added by its ID, flagged as a list when its method ID
							// is -100.
							if(objLib!=null)
								objLib.AddAction2task(objTask.nTaskID,task[t,false].nID,task[t,false].nMethodID==-100,false);
							else
								frmMain.objMainForm.objPrj.AddAction2task(objTask.nTaskID,task[t,false].nID,task[t,false].nMethodID==-100,false);
						}
						for(int t=0;t<task.Count2;t++)
						{
							if(objLib!=null)
								objLib.AddAction2task(objTask.nTaskID,task[t,true].nID,task[t,true].nMethodID==-100,true);
							else
								frmMain.objMainForm.objPrj.AddAction2task(objTask.nTaskID,task[t,true].nID,task[t,true].nMethodID==-100,true);
						}
						//-----------
						reloadTask();
					}
				}
			}
			catch(Exception ex) 
			{
				clsAppGlobals.NotifyException(this,ex);
			}
		}

		/// <summary>
		/// Adds one or more selected actions or lists to the end of the active branch; the dialog
		/// is first positioned on the item in the selected row.
		/// </summary>
		private void btNew_Click(object sender, System.EventArgs e)
		{
			if(objTask!=null)
			{
				try
				{
					frmTasks dlg=new frmTasks();
					dlg.objLib=objLib;
					dlg.dlgUsage=enumTaskSelect.MultiTaskOrAction;
					dlg.loadData();
					if(bIsElse)
					{
						if(dataGrid2.CurrentRowIndex>=0&&dataGrid2.CurrentRowIndex<ds.Tables["ActionList2"].Rows.Count-1)
						{
							System.Data.DataRow row=ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
							int nID=clsProperty.ToInt(row[COL_ID]);
							bool isTask=clsProperty.ToBool(row[COL_LI]);
							// List rows hold negated IDs, so the ID is flipped back before
							// locating the task.
							if(isTask)
								dlg.LocateTask(-nID);
							else
								dlg.LocateAction(nPrjID,nID);
						}
					}
					else
					{
						if(dataGrid1.CurrentRowIndex>=0&&dataGrid1.CurrentRowIndex<ds.Tables["ActionList"].Rows.Count)
						{
							System.Data.DataRow row=ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
							int nID=clsProperty.ToInt(row[COL_ID]);
							bool isTask=clsProperty.ToBool(row[COL_LI]);
							if(isTask)
								dlg.LocateTask(-nID);
							else
								dlg.LocateAction(nPrjID,nID);
						}
					}
					dlg.Start(this);
					// When the dialog gives back a single ID instead of an array, a one-element
					// array is built from it, and IsTask is read from dlgUsage as the dialog left
					// it.
					if(dlg.objRets==null&&dlg.nRetID!=0)
					{
						dlg.objRets=new TaskActSelect[1];
						dlg.objRets[0]=new TaskActSelect();
						dlg.objRets[0].ActID=dlg.nRetID;
						dlg.objRets[0].Name=dlg.sRetName;
						dlg.objRets[0].IsTask=dlg.dlgUsage==enumTaskSelect.SelectTask;
					}
					if(dlg.objRets!=null)
					{
						for(int t=0;t<dlg.objRets.Length;t++)
						{
							if(objLib!=null)
								objLib.AddAction2task(objTask.nTaskID,dlg.objRets[t].ActID,
									dlg.objRets[t].IsTask,bIsElse);
							else
								frmMain.objMainForm.objPrj.AddAction2task(objTask.nTaskID,dlg.objRets[t].ActID,
									dlg.objRets[t].IsTask,bIsElse);
						}
						reloadTask();
					}
				}
				catch(Exception ex) 
				{
					clsAppGlobals.NotifyException(this,ex);
				}
			}
		}

		/// <summary>
		/// Re-reads the current list by ID from the project or library, then rebuilds the grids;
		/// showTask selects row 0, so callers set the row again afterwards.
		/// </summary>
		private void reloadTask()
		{
			if(objLib==null)
				objTask=frmMain.objMainForm.objPrj.LoadRootTask(objTask.nTaskID);
			else
				objTask=objLib.GetTask(objTask.nTaskID,false);
			showTask();
		}

		/// <summary>
		/// Swaps the entry in the selected row for one chosen in the dialog, keeping its order
		/// position, then reloads and selects the same row.
		/// </summary>
		private void btReplace_Click(object sender, System.EventArgs e)
		{
			if(objTask!=null)
			{
				try
				{
					bool bSelected=false;
					int idx;
					if(bIsElse)
					{
						idx=dataGrid2.CurrentRowIndex;
						// Rows.Count-1 leaves out the END row.
						bSelected=idx>=0&&idx<ds.Tables["ActionList2"].Rows.Count-1;
					}
					else
					{
						idx=dataGrid1.CurrentRowIndex;
						bSelected=idx>=0&&idx<ds.Tables["ActionList"].Rows.Count-1;
					}
					if(bSelected)
					{
						System.Data.DataRow row;
						if(bIsElse)
							row=ds.Tables["ActionList2"].Rows[idx];
						else
							row=ds.Tables["ActionList"].Rows[idx];
						int nID=clsProperty.ToInt(row[COL_ID]);
						bool isTask=clsProperty.ToBool(row[COL_LI]);
						int nOrder=clsProperty.ToInt(row[COL_OR]);
						frmTasks dlg=new frmTasks();
						dlg.objLib=objLib;
						dlg.dlgUsage=enumTaskSelect.MultiTaskOrAction;
						dlg.loadData();
						if(isTask)
							dlg.LocateTask(-nID);
						else
							dlg.LocateAction(nPrjID,nID);
						dlg.Start(this);
						if(dlg.nRetID!=0)
						{
							isTask=dlg.dlgUsage==enumTaskSelect.SelectTask;
							int nActID=dlg.nRetID;
							if(isTask)
								nActID=-nActID;
							if(objLib!=null)
								bSelected=objLib.ReplaceAction(objTask.nTaskID,nOrder,nID,nActID,bIsElse);
							else
								bSelected=frmMain.objMainForm.objPrj.ReplaceAction(objTask.nTaskID,nOrder,nID,nActID,bIsElse);
							if(bSelected)
							{
								int nPos=idx;
								reloadTask();
								if(bIsElse)
									dataGrid2.CurrentRowIndex=nPos;
								else
									dataGrid1.CurrentRowIndex=nPos;
							}
						}
					}
				}
				catch(Exception ex) 
				{
					clsAppGlobals.NotifyException(this,ex);
				}
			}
		}

		/// <summary>
		/// Deletes the selected entry from storage and removes its row from the table directly,
		/// without reloading the list.
		/// </summary>
		private void btDel_Click(object sender, System.EventArgs e)
		{
			if(objTask!=null)
			{
				try
				{
					bool bSelected=false;
					int idx;
					if(bIsElse)
					{
						idx=dataGrid2.CurrentRowIndex;
						bSelected=idx>=0&&idx<ds.Tables["ActionList2"].Rows.Count-1;
					}
					else
					{
						idx=dataGrid1.CurrentRowIndex;
						bSelected=idx>=0&&idx<ds.Tables["ActionList"].Rows.Count-1;
					}
					if(bSelected)
					{
						System.Data.DataRow row;
						if(bIsElse)
							row=ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
						else
							row=ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
						int nID=clsProperty.ToInt(row[COL_ID]);
						// Both ID and order are passed, so the store can tell apart repeated uses
						// of the same action.
						int nOrder=clsProperty.ToInt(row[COL_OR]);
						if(objLib!=null)
							objLib.DelActionFromtask(objTask.nTaskID,nID,nOrder,bIsElse);
						else
							frmMain.objMainForm.objPrj.DelActionFromtask(objTask.nTaskID,nID,nOrder,bIsElse);
						if(bIsElse)
							ds.Tables["ActionList2"].Rows.Remove(row);
						else
							ds.Tables["ActionList"].Rows.Remove(row);
					}
				}
				catch(Exception ex) 
				{
					clsAppGlobals.NotifyException(this,ex);
				}
			}
		}

		/// <summary>
		/// Opens the editor for the selected entry: the list editor for nested lists, the action
		/// editor for single actions. The grids are reloaded only when the editor reports a change.
		/// </summary>
		private void btEdit_Click(object sender, System.EventArgs e)
		{
			if(objTask!=null)
			{
				try
				{
					bool bSelected=false;
					int idx;
					if(bIsElse)
					{
						idx=dataGrid2.CurrentRowIndex;
						bSelected=idx>=0&&idx<ds.Tables["ActionList2"].Rows.Count-1;
					}
					else
					{
						idx=dataGrid1.CurrentRowIndex;
						bSelected=idx>=0&&idx<ds.Tables["ActionList"].Rows.Count-1;
					}
					if(bSelected)
					{
						System.Data.DataRow row;
						if(bIsElse)
						   row=ds.Tables["ActionList2"].Rows[idx];
						else
						   row=ds.Tables["ActionList"].Rows[idx];
						int nID=clsProperty.ToInt(row[COL_ID]);
						bool isTask=clsProperty.ToBool(row[COL_LI]);
						string nm=clsProperty.ToString(row[COL_NM]);
						bool bRet=false;
						if(isTask)
						{
							// Undoing the negation from showTask gives the positive list ID; a
							// value of 0 or less opens no editor.
							nID=-nID;
							if(nID>0)
							{
								frmTask dlg=new frmTask();
								dlg.objLib=objLib;
								if(dlg.Start(nID,0,this))
									bRet=true;
							}
						}
						else
						{
							clsAction act=null;
							EPControl.EPSTDEventArgs args=null;
							if(objLib!=null)
								act=objLib.GetAction(nID);
							else
							{
								act=frmMain.objMainForm.objPrj.LoadAction(null,nID);
								// No event arguments are ever passed to the action editor here.
								args=null;
							}
							frmActPerformer dlg=new frmActPerformer();
							dlg.objLib=objLib;
							dlg.NameSet();//must be the first time
							if(dlg.Start(act,args,this))
								bRet=true;
						}
						if(bRet)
						{
							reloadTask();
							if(bIsElse)
								dataGrid2.CurrentRowIndex=idx;
							else
								dataGrid1.CurrentRowIndex=idx;
						}
					}
				}
				catch(Exception ex) 
				{
					clsAppGlobals.NotifyException(this,ex);
				}
			}
		}

		/// <summary>
		/// Moves the selected entry up by swapping it with the row above, using both IDs and order
		/// values.
		/// </summary>
		private void btUP_Click(object sender, System.EventArgs e)
		{
			if(objTask!=null)
			{
				try
				{
					bool bSelected=false;
					if(bIsElse)
					{
						// Row 0 cannot move up, and the END row is excluded.
						bSelected=dataGrid2.CurrentRowIndex>0&&
							dataGrid2.CurrentRowIndex<ds.Tables["ActionList2"].Rows.Count-1;
					}
					else
						bSelected=dataGrid1.CurrentRowIndex>0&&
							dataGrid1.CurrentRowIndex<ds.Tables["ActionList"].Rows.Count-1;
					if(bSelected)
					{
						int nID1,nID2,nOrder1,nOrder2;
						System.Data.DataRow row;

						if(bIsElse)
							row=ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
						else
							row=ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
						nID1=clsProperty.ToInt(row[COL_ID]);
						nOrder1=clsProperty.ToInt(row[COL_OR]);
						
						if(bIsElse)
							row=ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex-1];
						else
							row=ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex-1];
						nID2=clsProperty.ToInt(row[COL_ID]);
						nOrder2=clsProperty.ToInt(row[COL_OR]);
						
						if(objLib!=null)
							bSelected=objLib.SwitchActions(objTask.nTaskID,nID1,nOrder1,nID2,nOrder2,bIsElse);
						else
							bSelected=frmMain.objMainForm.objPrj.SwitchActions(objTask.nTaskID,nID1,nOrder1,nID2,nOrder2,bIsElse);
						// On success the selection follows the moved entry; on failure the store
						// no longer has it, so the user is told and the grids are rebuilt.
						if(bSelected)
						{
							int idx;
							if(bIsElse)
								idx=dataGrid2.CurrentRowIndex-1;
							else
								idx=dataGrid1.CurrentRowIndex-1;
							reloadTask();
							if(bIsElse)
								dataGrid2.CurrentRowIndex=idx;
							else
								dataGrid1.CurrentRowIndex=idx;
						}
						else
						{
							clsAppGlobals.MsgBox("This action has been deleted.");
							showTask();
						}
					}
				}
				catch(Exception ex) 
				{
					clsAppGlobals.NotifyException(this,ex);
				}
			}
		}

		/// <summary>
		/// Moves the selected entry down by swapping it with the row below it.
		/// </summary>
		private void btDown_Click(object sender, System.EventArgs e)
		{
			if(objTask!=null)
			{
				try
				{
					bool bSelected=false;
					if(bIsElse)
					{
						// Rows.Count-2 keeps the END row fixed: with 3 actions plus END there are
						// 4 rows, so only rows 0 and 1 can move down.
						bSelected=dataGrid2.CurrentRowIndex>=0&&
							dataGrid2.CurrentRowIndex<ds.Tables["ActionList2"].Rows.Count-2;
					}
					else
						bSelected=dataGrid1.CurrentRowIndex>=0&&
							dataGrid1.CurrentRowIndex<ds.Tables["ActionList"].Rows.Count-2;
					if(bSelected)
					{
						int nID1,nID2,nOrder1,nOrder2;
						System.Data.DataRow row;

						if(bIsElse)
							row=ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
						else
							row=ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
						nID1=clsProperty.ToInt(row[COL_ID]);
						nOrder1=clsProperty.ToInt(row[COL_OR]);

						if(bIsElse)
							row=ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex+1];
						else
							row=ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex+1];
						nID2=clsProperty.ToInt(row[COL_ID]);
						nOrder2=clsProperty.ToInt(row[COL_OR]);

						if(objLib!=null)
							bSelected=objLib.SwitchActions(objTask.nTaskID,nID1,nOrder1,nID2,nOrder2,bIsElse);
						else
							bSelected=frmMain.objMainForm.objPrj.SwitchActions(objTask.nTaskID,nID1,nOrder1,nID2,nOrder2,bIsElse);
						if(bSelected)
						{
							int idx;
							if(bIsElse)
								idx=dataGrid2.CurrentRowIndex+1;
							else
								idx=dataGrid1.CurrentRowIndex+1;
							reloadTask();
							if(bIsElse)
								dataGrid2.CurrentRowIndex=idx;
							else
								dataGrid1.CurrentRowIndex=idx;
						}
						else
						{
							clsAppGlobals.MsgBox("This action has been deleted.");
							showTask();
						}
					}
				}
				catch(Exception ex) 
				{
					clsAppGlobals.NotifyException(this,ex);
				}
			}
		}

		/// <summary>
		/// Lays out the two grids for the active branch: the active grid fills the space and the
		/// other shrinks to an 8-pixel strip, and the active keywords turn red.
		/// </summary>
		private void setupUI()
		{
			if(bIsElse)
			{
				dataGrid1.Height=8;
				lblElse.Top=dataGrid1.Top+dataGrid1.Height;
				dataGrid2.Top=lblElse.Top+lblElse.Height;
				// Here the ELSE grid takes all the height left below the ELSE label.
				dataGrid2.Height=this.ClientSize.Height-dataGrid2.Top-2;
				lblSep.Top=lblElse.Top+8;
				picElse1.Visible=false;
				picElse2.Visible=true;
				lblElse.ForeColor=Color.Red;
				lblIF.ForeColor=Color.Black;
				lblTHEN.ForeColor=Color.Black;
			}
			else
			{
				// The THEN layout puts the ELSE label 50 px above the bottom; with a client height
				// of 454 that gives label 404, splitter 412, ELSE grid top 436, and THEN grid
				// height 404-8-104 = 292.
				lblElse.Top=this.ClientSize.Height-50;
				picElse1.Top=lblElse.Top+24;
				lblSep.Top=lblElse.Top+8;
				dataGrid2.Top=lblElse.Top+32;
				dataGrid1.Height=lblElse.Top-8-dataGrid1.Top;
				dataGrid2.Height=8;
				picElse1.Visible=true;
				picElse2.Visible=false;
				lblElse.ForeColor=Color.Black;
				lblIF.ForeColor=Color.Red;
				lblTHEN.ForeColor=Color.Red;
			}
		}

		/// <summary>
		/// Returns to the THEN branch only when the window is tall enough, more than 60 px below
		/// the THEN grid's top, to show it.
		/// </summary>
		private void picElse2_Click(object sender, System.EventArgs e)
		{
			if(this.ClientSize.Height>dataGrid1.Top+60)
			{
				bIsElse=false;
				setupUI();
			}
		}

		private void picElse1_Click(object sender, System.EventArgs e)
		{
			bIsElse=true;
			setupUI();
		}

		/// <summary>
		/// Same toggle as toggoleBreak1, but on the selected ELSE row, with breakpoints keyed as
		/// ELSE.
		/// </summary>
		private void toggoleBreak2()
		{
			if(dataGrid2.CurrentRowIndex<0)
				return;
			//---need to toggle
			int nActID=clsProperty.ToInt(ds.Tables[1].Rows[dataGrid2.CurrentRowIndex][COL_ID]);
			if(nActID==0)
				return;
			bool chk=clsProperty.ToBool(ds.Tables[1].Rows[dataGrid2.CurrentRowIndex][COL_BK]);
			if(breaks==null)
			{
				breaks=new BreakPoints();
				breaks.AddBreakPoint(objTask.nTaskID,nActID,true);
				chk=true;
			}
			else 
			{
				if(chk)
					breaks.DeleteBreakPoint(objTask.nTaskID,nActID,true);
				else
					breaks.AddBreakPoint(objTask.nTaskID,nActID,true);
				chk=!chk;
			}
			System.Data.DataRow row=ds.Tables[1].Rows[dataGrid2.CurrentRowIndex];
			row.BeginEdit();
			row[COL_BK]=chk;
			row.EndEdit();
			showClearBreakPoints();
		}
		private void dataGrid2_DoubleClick(object sender, System.EventArgs e)
		{
			try
			{
				// Only a double-click in the Break column of a real ELSE action row, with a list
				// loaded, toggles a breakpoint.
				if(dataGrid2.CurrentRowIndex>=0&&dataGrid2.CurrentRowIndex<ds.Tables[1].Rows.Count-1&&objTask!=null&&dataGrid2.CurrentCell.ColumnNumber==COL_BK)
				{
					toggoleBreak2();
				}
			}
			catch(Exception ex) 
			{
				clsAppGlobals.NotifyException(this,ex);
			}
		}

		/// <summary>
		/// Moves the seek marker along the ELSE ratio, but only while ELSE is the active branch.
		/// </summary>
		private void dataGrid2_CurrentCellChanged(object sender, System.EventArgs e)
		{
			if(bIsElse)
				picSeek.Left=(int)(dataGrid2.CurrentCell.RowNumber*rt2)+nStartPos;
		}

		private void tmRecurse_Tick(object sender, System.EventArgs e)
		{
			// Disabling the timer first means each time it is enabled gives exactly one play call.
			tmRecurse.Enabled=false;
			picPlay_Click(null,null);
		}

		/// <summary>
		/// Toggles the breakpoint on the selected row of whichever grid is active.
		/// </summary>
		private void btBreak_Click(object sender, System.EventArgs e)
		{
			if(bIsElse)
			{
				this.toggoleBreak2();
				return;
			}
			this.toggoleBreak1();
		}

	//-----------------------------------------------------------------------
		private void lblSep_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The press position is relative to the splitter label, so moves are measured from it.
			y0=e.Y;
		}

		private void lblSep_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				// The new top is the current top plus how far the mouse moved since the press. It
				// is accepted only between 30 px below the THEN grid's top and 40 px above the
				// bottom, so neither grid collapses.
				int top=this.lblSep.Top+e.Y-y0;
				if(top>dataGrid1.Top+30)
				{
					if(top<this.ClientSize.Height-40)
					{
						this.lblSep.Top=top;
						this.dataGrid1.Height=top-this.dataGrid1.Top-16;
						this.lblElse.Top=top-8;
						this.picElse1.Top=top+16;
						this.dataGrid2.Top=top+24;
						// The ELSE grid is resized only when more than 5 px would remain.
						if(this.ClientSize.Height-this.dataGrid2.Top-6>5)
							this.dataGrid2.Height=this.ClientSize.Height-this.dataGrid2.Top-6;
					}
				}
			}
			

		}

		/// <summary>
		/// Above 496 px of width, the buttons are kept 8 px from the right edge and the grids widen
		/// with the window; e.g. at width 600 the buttons sit at 512 and the grids are 458 wide
		/// (600 minus 142).
		/// </summary>
		private void frmDebugger_Resize(object sender, System.EventArgs e)
		{
			if(this.ClientSize.Width>496)
			{
				btCopyFrom.Left=this.ClientSize.Width-btCopyFrom.Width-8;
				btNew.Left=btCopyFrom.Left;
				btReplace.Left=btCopyFrom.Left;
				btDel.Left=btCopyFrom.Left;
				btEdit.Left=btCopyFrom.Left;
				btUP.Left=btCopyFrom.Left;
				btDown.Left=btCopyFrom.Left;
				btBreak.Left=btCopyFrom.Left;
				dataGrid1.Width=this.ClientSize.Width-(544-402);
				lblSep.Width=dataGrid1.Width-40;
				dataGrid2.Width=dataGrid1.Width;
			}
			// The ELSE grid grows into any extra height, but only when more than 10 px would
			// remain for it.
			if(this.ClientSize.Height>dataGrid2.Top+50)
			{
				if(this.ClientSize.Height-dataGrid2.Top-8>10)
					dataGrid2.Height=this.ClientSize.Height-dataGrid2.Top-8;
			}

		}
	

   }
}
