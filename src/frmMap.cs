using System;
using WindowsUtility;
using System.Windows.Forms;

namespace EP
{
	public partial class frmMap : System.Windows.Forms.Form, EPControl.IUIText, IImageListMan
	{
		/// <summary>
		/// Indices into imageList1 used as tree node images. IMG_STOP marks a node that has a
		/// breakpoint, and IMG_BREAKPT marks the node where execution is paused.
		/// </summary>
		private const	int IMG_EVENT		= 0;
		private const	int IMG_ACTION		= 1;
		private const	int IMG_TASK		= 2;
		private const	int IMG_ACTELSE		= 3;
		private const	int IMG_TASKELSE	= 4;
		private const	int IMG_STOP		= 5;
		private const	int IMG_BREAKPT		= 6;
		private const	int IMG_ELSE		= 7;
		private const	int IMG_END			= 8;
		private const	int IMG_IF			= 9;

		private System.ComponentModel.IContainer		components;
		protected System.Windows.Forms.TreeView			treeView1;
		protected System.Windows.Forms.PictureBox		picSep;
		private System.Windows.Forms.ImageList			imageList1;
		protected System.Windows.Forms.PictureBox		picSepV;
		protected System.Windows.Forms.PictureBox		picPlayDisable;
		protected System.Windows.Forms.PictureBox		picPlay;
		protected System.Windows.Forms.PictureBox		picStepDisable;
		protected System.Windows.Forms.PictureBox		picStep;
		protected System.Windows.Forms.PictureBox		picStepOverDisable;
		protected System.Windows.Forms.PictureBox		picStepOver;
		protected EPControl.clsPropertyWnd				lstProperty;
		protected System.Windows.Forms.PictureBox		picStopDisable;
		protected System.Windows.Forms.PictureBox		picStop;
		protected System.Windows.Forms.Label			lblName;
		private System.Windows.Forms.PictureBox			picEvent;
		private System.Windows.Forms.PictureBox			picAct;
		protected EPControl.LogicExpCtrl				logicExpCtrl1;
		protected System.Windows.Forms.PictureBox		picSepL;

		/// <summary>
		/// When set, adding actions and reading descriptions go through this library item instead
		/// of the project held by frmMain.objMainForm.
		/// </summary>
		public EPControl.LibItemData	objLib					= null;
		/// <summary>
		/// Description window shared by all nodes. It is reused while it is open, and
		/// objDesc_Closing or a disposed check resets it to null.
		/// </summary>
		private frmDesc					objDesc					= null;
		private bool					bShowDesc				= false;

		protected System.EventHandler	hfnOnRemoveEventHandler	= null;	// The handler used when user select an or remove an event handler
		/// <summary>
		/// Next default position for an icon whose stored position is missing or out of range.
		/// setObjLocation moves it 80 pixels right per icon and wraps to a row 60 pixels lower once
		/// it passes the client width; loadData resets it before each load.
		/// </summary>
		protected int					x0						= 10;
		protected int					y0						= 80;

		/// <summary>
		/// Mouse Y at the moment a splitter is pressed; the move handlers offset the splitter by
		/// the pointer's travel from this point.
		/// </summary>
		private int						X0						= 0;
		private int						Y0						= 0;
		/// <summary>
		/// Holds picSep.Top when its drag starts and, on mouse up, the distance it moved, which
		/// adjustObjHeights adds to every icon.
		/// </summary>
		private int						dy						= 0;
		private int						dx						= 0;

		/// <summary>
		/// Tree node currently marked as executing in this map. The static debugger reaches it
		/// through currentMap and advances it as notifications arrive.
		/// </summary>
		protected System.Windows.Forms.TreeNode	ndExecuting		= null;
		protected MapLinkList			mapLinks				= new MapLinkList();
		/// <summary>
		/// -1 for the whole-application map, which findLinkedPage calls the ESPOP page; otherwise
		/// the page ID passed to RestoreSize. Many branches test it, and only a value above 0 makes
		/// loadData show a page with its performers.
		/// </summary>
		protected int					OwnerPageID				= -1;
		/// <summary>
		/// Settings key for the window layout. RestoreSize rebuilds it as "Map" plus the page ID,
		/// so each page map keeps its own sizes.
		/// </summary>
		protected string				key						= "Map-1";
		const	ushort					nSubsetID				= 5710;
		private string[]				txtUI					= null;
		/// <summary>
		/// Context menu texts, looked up by GetText(objMsg, n) with n from 0 to 10 as set up in the
		/// constructor.
		/// </summary>
		private EPControl.clsUIMessages	objMsg					= new EPControl.clsUIMessages(11, 0, "System", 5715, "Event Map");

		/// <summary>
		/// Set by loadData. Until then treeView1_AfterSelect only disables the logic editor, so
		/// selections made while nodes are still being built do nothing.
		/// </summary>
		protected bool					bLoaded					= false;
		protected System.EventHandler	hfnLinkEventToAction		= null;
		protected System.EventHandler	hfnSelectEvent			= null;

		/// <summary>
		/// End points of the rubber-band line drawn while an event is being linked; the start is
		/// the centre of the event icon.
		/// </summary>
		protected int					xStart					= 0;
		protected int					yStart					= 0;
		protected int					xEnd					= 0;
		protected int					yEnd					= 0;
		/// <summary>
		/// Icon whose event is being linked to an action. While it is non-null a link drag is in
		/// progress: OnMouseDown releases capture, and frmMap_MouseMove draws the line.
		/// </summary>
		public MapObject				objEvent				= null;
		protected int					nEventID				= -1;
		/// <summary>
		/// When true, the picSep and picSepV handlers return at once, so those two splitters cannot
		/// be dragged.
		/// </summary>
		protected bool					bForTask				= false;
		/// <summary>
		/// Icon last chosen by OnSelectIcon; it is deselected when another icon is chosen.
		/// </summary>
		protected MapObject				selectedIcon			= null;
	   	
		/// <summary>
		/// Raster operation that inverts the pixels under the pen, so drawing the same line twice
		/// restores the background.
		/// </summary>
		private const	int				R2_NOT				= 6;
		private	const	int				R2_XORPEN			= 7;

		/// <summary>
		/// Map holding the paused or executing node. It is static because the debug callbacks are
		/// static and must reach whichever map shows the sender's page.
		/// </summary>
		static protected frmMap			currentMap				= null;

		/// <summary>
		/// Debugger state shared by all maps. showButtons reads it to pick which button images are
		/// visible.
		/// </summary>
		static protected enumMapDebugState	debugState			= enumMapDebugState.DESIGN;
		/// <summary>
		/// Chosen by the toolbar buttons. onNotifyExecute reads it to decide whether the next
		/// notification pauses.
		/// </summary>
		static protected enumStepType		stepType			= enumStepType.Run;
		/// <summary>
		/// Breakpoints shared by all maps. The constructor loads them once, and they are saved when
		/// a map closes and when a run starts. Null means there are none.
		/// </summary>
		static protected BreakPoints		breaks				= null;
		/// <summary>
		/// Notification at which execution last paused. The resume and stop paths clear its Break
		/// flag, and step-over compares its Level with later notifications.
		/// </summary>
		static protected EPControl.ActionNotify	currentBreak		= null;
		static protected uint				currentThreadID		= 0;
		/// <summary>
		/// Debug ID of the notification that last paused. While it is nonzero, notifications
		/// carrying another ID are marked SubThread and let through. run and ResetCurDebugID set it
		/// back to 0.
		/// </summary>
		static protected int				currentDebugID		= 0;
		
		static protected EPControl.LinkedList	callStack		= null;
		private ImageListMan			imgMan				= new ImageListMan();
	
		/// <summary>
		/// InitializeComponent must run first, because the rest of the constructor positions and
		/// wires the designer controls. The three event handlers are created once, so every menu
		/// item built later shares the same delegate instances.
		/// </summary>
		public frmMap()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			objMsg.SetDefault(0, "Remove Breakpoint");
			objMsg.SetDefault(1, "Add Breakpoint");
			objMsg.SetDefault(2, "Clear All BreakPoints");
			objMsg.SetDefault(3, "Hide");
			objMsg.SetDefault(4, "Remove Event Handler");
			objMsg.SetDefault(5, "Move Up");
			objMsg.SetDefault(6, "Move Down");
			objMsg.SetDefault(7, "Remove action");
			objMsg.SetDefault(8, "Edit");
			objMsg.SetDefault(9, "Add action");
			objMsg.SetDefault(10, "Show Description");
			
			// Fills txtUI, which SubsetName, Count and DefaultText read.
			EPControl.clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);
			hfnLinkEventToAction = new System.EventHandler(linkEvent);
			hfnOnRemoveEventHandler = new EventHandler(onRemoveEventHandler);
			hfnSelectEvent = new System.EventHandler(selectEvent);
			
			// Called before any icon position is read through GetMapObjPos or saved through
			// SaveMapObjLocation.
			frmMain.objMainForm.objPrj.CheckAddMapTable();

			// Routes a click on any drawn link line to onLinkItemMouseDown.
			mapLinks.OnLinkObjMouseDown += new EventHandler(mapLinks_OnLinkObjMouseDown);
			imgMan.ImgList = this.imageList1;
			adjustHeight();
			adjustWidth();

			// Keeps both splitters above the icons and panels they overlap, so they can still be
			// grabbed.
			picSepV.BringToFront();
			picSep.BringToFront();

			// The shared breakpoint set is loaded from storage only when none is in memory.
			if (breaks == null) breaks = BreakPoints.LoadBreakPoints();
		}

		/// <summary>
		/// With the ID at 0, the SubThread filter in onNotifyExecute is skipped, so the next
		/// notification from any debug run is examined.
		/// </summary>
		static public void ResetCurDebugID()
		{
			currentDebugID = 0;
		}

		static public enumMapDebugState DebugState
		{
			get {
				return debugState;
			}

			set {
				debugState = value;
			}
		}
		
		public virtual  void ForceAdjustSize()	// This is used when launch the map on a wzrd step
		{	// It adjust the size but not save in the reg
			adjustHeight();
			adjustWidth();

			picSepV.BringToFront();
			picSep.BringToFront();
		}

		/// <summary>
		/// Breakpoints are keyed as (task, action, else-branch). The callers store a nested task
		/// under its parent task ID with the negated task ID as the action, and an action attached
		/// directly to an event under task 0.
		/// </summary>
		static public bool IsAtBreakPoint(int nTaskID, int nActID, bool isElse)
		{
			if (breaks == null) return false;

			return breaks.IsAtBreakPoint(nTaskID, nActID, isElse);
		}

		/// <summary>
		/// Reports only whether a breakpoint set object exists, not whether it holds any entries.
		/// </summary>
		static public bool HasBreakPoints()
		{
			return (breaks != null);
		}

		public int MapPageID
		{
			get	{
				return OwnerPageID;
			}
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
		   this.components = new System.ComponentModel.Container();
		   System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMap));
		   this.treeView1 = new System.Windows.Forms.TreeView();
		   this.imageList1 = new System.Windows.Forms.ImageList(this.components);
		   this.picSep = new System.Windows.Forms.PictureBox();
		   this.picSepV = new System.Windows.Forms.PictureBox();
		   this.lstProperty = new EPControl.clsPropertyWnd();
		   this.picPlayDisable = new System.Windows.Forms.PictureBox();
		   this.picPlay = new System.Windows.Forms.PictureBox();
		   this.picStepDisable = new System.Windows.Forms.PictureBox();
		   this.picStep = new System.Windows.Forms.PictureBox();
		   this.picStepOverDisable = new System.Windows.Forms.PictureBox();
		   this.picStepOver = new System.Windows.Forms.PictureBox();
		   this.picStopDisable = new System.Windows.Forms.PictureBox();
		   this.picStop = new System.Windows.Forms.PictureBox();
		   this.lblName = new System.Windows.Forms.Label();
		   this.picEvent = new System.Windows.Forms.PictureBox();
		   this.picAct = new System.Windows.Forms.PictureBox();
		   this.logicExpCtrl1 = new EPControl.LogicExpCtrl();
		   this.picSepL = new System.Windows.Forms.PictureBox();
		   this.SuspendLayout();
		   // 
		   // treeView1
		   // 
		   this.treeView1.HideSelection = false;
		   this.treeView1.ImageList = this.imageList1;
		   this.treeView1.Location = new System.Drawing.Point(0, 0);
		   this.treeView1.Name = "treeView1";
		   this.treeView1.Size = new System.Drawing.Size(360, 56);
		   this.treeView1.TabIndex = 0;
		   this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
		   this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
		   // 
		   // imageList1
		   // 
		   this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
		   this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
		   this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
		   // 
		   // picSep
		   // 
		   this.picSep.BackColor = System.Drawing.SystemColors.GrayText;
		   this.picSep.Cursor = System.Windows.Forms.Cursors.HSplit;
		   this.picSep.Location = new System.Drawing.Point(0, 80);
		   this.picSep.Name = "picSep";
		   this.picSep.Size = new System.Drawing.Size(552, 3);
		   this.picSep.TabIndex = 1;
		   this.picSep.TabStop = false;
		   this.picSep.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picSep_MouseUp);
		   this.picSep.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picSep_MouseMove);
		   this.picSep.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picSep_MouseDown);
		   // 
		   // picSepV
		   // 
		   this.picSepV.BackColor = System.Drawing.SystemColors.GrayText;
		   this.picSepV.Cursor = System.Windows.Forms.Cursors.VSplit;
		   this.picSepV.Location = new System.Drawing.Point(360, 0);
		   this.picSepV.Name = "picSepV";
		   this.picSepV.Size = new System.Drawing.Size(3, 80);
		   this.picSepV.TabIndex = 2;
		   this.picSepV.TabStop = false;
		   this.picSepV.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picSepV_MouseUp);
		   this.picSepV.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picSepV_MouseMove);
		   this.picSepV.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picSepV_MouseDown);
		   // 
		   // lstProperty
		   // 
		   this.lstProperty.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
		   this.lstProperty.IntegralHeight = false;
		   this.lstProperty.ItemHeight = 18;
		   this.lstProperty.Location = new System.Drawing.Point(368, 20);
		   this.lstProperty.Name = "lstProperty";
		   this.lstProperty.Size = new System.Drawing.Size(120, 60);
		   this.lstProperty.TabIndex = 3;
		   // 
		   // picPlayDisable
		   // 
		   this.picPlayDisable.Image = ((System.Drawing.Image)(resources.GetObject("picPlayDisable.Image")));
		   this.picPlayDisable.Location = new System.Drawing.Point(368, 0);
		   this.picPlayDisable.Name = "picPlayDisable";
		   this.picPlayDisable.Size = new System.Drawing.Size(20, 19);
		   this.picPlayDisable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		   this.picPlayDisable.TabIndex = 4;
		   this.picPlayDisable.TabStop = false;
		   this.picPlayDisable.Visible = false;
		   // 
		   // picPlay
		   // 
		   this.picPlay.Image = ((System.Drawing.Image)(resources.GetObject("picPlay.Image")));
		   this.picPlay.Location = new System.Drawing.Point(368, 0);
		   this.picPlay.Name = "picPlay";
		   this.picPlay.Size = new System.Drawing.Size(20, 19);
		   this.picPlay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		   this.picPlay.TabIndex = 5;
		   this.picPlay.TabStop = false;
		   this.picPlay.Click += new System.EventHandler(this.picPlay_Click);
		   // 
		   // picStepDisable
		   // 
		   this.picStepDisable.Image = ((System.Drawing.Image)(resources.GetObject("picStepDisable.Image")));
		   this.picStepDisable.Location = new System.Drawing.Point(388, 0);
		   this.picStepDisable.Name = "picStepDisable";
		   this.picStepDisable.Size = new System.Drawing.Size(22, 21);
		   this.picStepDisable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		   this.picStepDisable.TabIndex = 6;
		   this.picStepDisable.TabStop = false;
		   this.picStepDisable.Visible = false;
		   // 
		   // picStep
		   // 
		   this.picStep.Image = ((System.Drawing.Image)(resources.GetObject("picStep.Image")));
		   this.picStep.Location = new System.Drawing.Point(388, 0);
		   this.picStep.Name = "picStep";
		   this.picStep.Size = new System.Drawing.Size(22, 21);
		   this.picStep.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		   this.picStep.TabIndex = 7;
		   this.picStep.TabStop = false;
		   this.picStep.Click += new System.EventHandler(this.picStep_Click);
		   // 
		   // picStepOverDisable
		   // 
		   this.picStepOverDisable.Image = ((System.Drawing.Image)(resources.GetObject("picStepOverDisable.Image")));
		   this.picStepOverDisable.Location = new System.Drawing.Point(408, 0);
		   this.picStepOverDisable.Name = "picStepOverDisable";
		   this.picStepOverDisable.Size = new System.Drawing.Size(22, 21);
		   this.picStepOverDisable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		   this.picStepOverDisable.TabIndex = 8;
		   this.picStepOverDisable.TabStop = false;
		   this.picStepOverDisable.Visible = false;
		   // 
		   // picStepOver
		   // 
		   this.picStepOver.Image = ((System.Drawing.Image)(resources.GetObject("picStepOver.Image")));
		   this.picStepOver.Location = new System.Drawing.Point(408, 0);
		   this.picStepOver.Name = "picStepOver";
		   this.picStepOver.Size = new System.Drawing.Size(22, 21);
		   this.picStepOver.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		   this.picStepOver.TabIndex = 9;
		   this.picStepOver.TabStop = false;
		   this.picStepOver.Click += new System.EventHandler(this.picStepOver_Click);
		   // 
		   // picStopDisable
		   // 
		   this.picStopDisable.Image = ((System.Drawing.Image)(resources.GetObject("picStopDisable.Image")));
		   this.picStopDisable.Location = new System.Drawing.Point(428, 0);
		   this.picStopDisable.Name = "picStopDisable";
		   this.picStopDisable.Size = new System.Drawing.Size(22, 20);
		   this.picStopDisable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		   this.picStopDisable.TabIndex = 10;
		   this.picStopDisable.TabStop = false;
		   // 
		   // picStop
		   // 
		   this.picStop.Image = ((System.Drawing.Image)(resources.GetObject("picStop.Image")));
		   this.picStop.Location = new System.Drawing.Point(428, 0);
		   this.picStop.Name = "picStop";
		   this.picStop.Size = new System.Drawing.Size(22, 20);
		   this.picStop.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		   this.picStop.TabIndex = 11;
		   this.picStop.TabStop = false;
		   this.picStop.Visible = false;
		   this.picStop.Click += new System.EventHandler(this.picStop_Click);
		   // 
		   // lblName
		   // 
		   this.lblName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		   this.lblName.Location = new System.Drawing.Point(448, 0);
		   this.lblName.Name = "lblName";
		   this.lblName.Size = new System.Drawing.Size(100, 20);
		   this.lblName.TabIndex = 12;
		   this.lblName.Text = "Performer name";
		   this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		   // 
		   // picEvent
		   // 
		   this.picEvent.Image = ((System.Drawing.Image)(resources.GetObject("picEvent.Image")));
		   this.picEvent.Location = new System.Drawing.Point(352, 136);
		   this.picEvent.Name = "picEvent";
		   this.picEvent.Size = new System.Drawing.Size(17, 18);
		   this.picEvent.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		   this.picEvent.TabIndex = 13;
		   this.picEvent.TabStop = false;
		   this.picEvent.Visible = false;
		   // 
		   // picAct
		   // 
		   this.picAct.Image = ((System.Drawing.Image)(resources.GetObject("picAct.Image")));
		   this.picAct.Location = new System.Drawing.Point(392, 136);
		   this.picAct.Name = "picAct";
		   this.picAct.Size = new System.Drawing.Size(17, 17);
		   this.picAct.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		   this.picAct.TabIndex = 14;
		   this.picAct.TabStop = false;
		   this.picAct.Visible = false;
		   // 
		   // logicExpCtrl1
		   // 
		   this.logicExpCtrl1.Changed = false;
		   this.logicExpCtrl1.Enabled = false;
		   this.logicExpCtrl1.Location = new System.Drawing.Point(16, 112);
		   this.logicExpCtrl1.LogicExp = ((EPControl.BoolValue)(resources.GetObject("logicExpCtrl1.LogicExp")));
		   this.logicExpCtrl1.Name = "logicExpCtrl1";
		   this.logicExpCtrl1.Size = new System.Drawing.Size(296, 32);
		   this.logicExpCtrl1.TabIndex = 15;
		   // 
		   // picSepL
		   // 
		   this.picSepL.BackColor = System.Drawing.SystemColors.GrayText;
		   this.picSepL.Cursor = System.Windows.Forms.Cursors.HSplit;
		   this.picSepL.Location = new System.Drawing.Point(0, 56);
		   this.picSepL.Name = "picSepL";
		   this.picSepL.Size = new System.Drawing.Size(344, 3);
		   this.picSepL.TabIndex = 16;
		   this.picSepL.TabStop = false;
		   this.picSepL.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picSepL_MouseMove);
		   this.picSepL.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picSepL_MouseDown);
		   // 
		   // frmMap
		   // 
		   this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		   this.AutoScroll = true;
		   this.AutoScrollMargin = new System.Drawing.Size(30, 30);
		   this.AutoScrollMinSize = new System.Drawing.Size(3, 3);
		   this.ClientSize = new System.Drawing.Size(616, 310);
		   this.Controls.Add(this.picSepL);
		   this.Controls.Add(this.logicExpCtrl1);
		   this.Controls.Add(this.picAct);
		   this.Controls.Add(this.picEvent);
		   this.Controls.Add(this.lblName);
		   this.Controls.Add(this.picStop);
		   this.Controls.Add(this.picStopDisable);
		   this.Controls.Add(this.picStepOver);
		   this.Controls.Add(this.picStepOverDisable);
		   this.Controls.Add(this.picStep);
		   this.Controls.Add(this.picStepDisable);
		   this.Controls.Add(this.picPlay);
		   this.Controls.Add(this.picPlayDisable);
		   this.Controls.Add(this.lstProperty);
		   this.Controls.Add(this.picSepV);
		   this.Controls.Add(this.picSep);
		   this.Controls.Add(this.treeView1);
		   this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
		   this.MaximizeBox = false;
		   this.MinimizeBox = false;
		   this.Name = "frmMap";
		   this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		   this.Text = "Application Map";
		   this.Resize += new System.EventHandler(this.frmMap_Resize);
		   this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMap_Closing);
		   this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.frmMap_MouseUp);
		   this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMap_MouseMove);
		   this.ResumeLayout(false);
		}
		#endregion
	
		/// <summary>
		/// Ignores icons with no performer or out of scope. Otherwise it deselects the previous
		/// icon, shows the new one's name and properties, and invalidates both icons so their
		/// selection state is repainted.
		/// </summary>
		public void OnSelectIcon(MapObject obj)
		{
			if (obj == null) return;
			if (obj.Performer == null) return;
			if (!obj.InScope) return;
			
			if (selectedIcon != null)
			{
				selectedIcon.Selected = false;
				selectedIcon.Invalidate();
			}

			lblName.Text = obj.Performer.InstanceName;
			lstProperty.setPerformer(obj.Performer);
			selectedIcon = obj;
			selectedIcon.Selected = true;
			selectedIcon.Invalidate();
		}
	
		/// <summary>
		/// Icon names are drawn on the form surface after the base paint, and the link lines are
		/// drawn last so they lie over the names.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			for (int i = 0; i < this.Controls.Count; i++)
			{
				MapObject obj = this.Controls[i] as MapObject;
				if (obj != null) obj.DrawName(e);
			}
			
			mapLinks.OnPaint(e);
		}

		/// <summary>
		/// Reads the stored layout for this page's key and applies defaults for missing values.
		/// With nothing stored, nHt is 380, nHeight 150 and nHtL 30, so the tree is 150-30-3 = 117
		/// high. A stored nHeight of 400 with nHt 380 becomes 126. An nHtL of 100 exceeds 150-80,
		/// so nHeight grows to 180, giving the tree 77.
		/// </summary>
		public virtual void RestoreSize(int nPageID)
		{
			OwnerPageID = nPageID;
			key = "Map" + OwnerPageID.ToString();

			clsAppReg oReg = new clsAppReg(key);
			int nHeight = oReg.GetRegValueInt("TreeHeight");
			int nLeft	= oReg.GetRegValueInt("Left");
			int nTop	= oReg.GetRegValueInt("Top");
			int nWidth	= oReg.GetRegValueInt("Width");
			int nHt		= oReg.GetRegValueInt("Height");
			int nHtL	= oReg.GetRegValueInt("HeightL");
			if (nHt == 0) nHt = 380;
			if (nHeight == 0) nHeight = 150;
			else if (nHeight >= nHt) nHeight = nHt/3;
			if (nHtL <= 0) nHtL = 30;
			if (nHtL > nHeight - 80) nHeight = nHtL + 80;

			this.Height = nHt;

			treeView1.Height = nHeight - nHtL - picSepL.Height;
			picSepL.Top = treeView1.Height;
			picSepL.Width = treeView1.Width;

			logicExpCtrl1.Left = 0;
			logicExpCtrl1.Top = picSepL.Top + picSepL.Height;
			logicExpCtrl1.Height = nHtL;
			picSep.Top = nHeight;

			// The stored position and size are applied only when the width, height, left and top
			// all fall inside the primary screen's bounds. Otherwise the form keeps the height set
			// above and its centred start position.
			if (nWidth > 0 && nWidth < System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width
				&& nHt > 0 && nHt < System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height
				&& nTop >= 0 && nTop < System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height
				&& nLeft >= 0 && nLeft < System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width)
			{
				this.Location = new System.Drawing.Point(nLeft, nTop);
				this.Size = new System.Drawing.Size(nWidth, nHt);
			}
		}

		/// <summary>
		/// Returns the first icon whose PageID matches. In the application map any such icon
		/// qualifies. In a page map an icon of another page matches by page alone, while an icon of
		/// the map's own page must also match the control ID. For example, in the map of page 7 an
		/// action owned by performer 12 on page 7 resolves to icon (7, 12), and one on page 3
		/// resolves to page 3's icon.
		/// </summary>
		protected virtual MapObject findLinkedPage(int pageID, int ControlID)
		{
			MapObject objPerformer = null;
			for (int i = 0; i < this.Controls.Count; i++)
			{
				objPerformer = this.Controls[i] as MapObject;
				if (objPerformer != null && objPerformer.PageID == pageID)
				{
					if (OwnerPageID == -1)
					{	// It's ESPOP page
						return objPerformer;
					}
					else if (OwnerPageID == objPerformer.PageID)
					{
						if (objPerformer.ControlID == ControlID)
						{
							return objPerformer;
						}
					}
					else
					{
						return objPerformer;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// This is an overload of the unified versioned of locateActionOwners().
		/// </summary>
		protected void locateActionOwners(MapObject obj, EventLinkMap map, EventLinkDest destTask)
		{
			// Nested task entries recurse with the same map, so every EventLinkLine still records
			// the event that started the chain. Each resolved action adds an entry to the LinkLine
			// from obj to the action's owner icon.
			if (destTask == null) return;
			if (destTask.Actions == null) return;

			for (int j = 0; j < destTask.Actions.Length; j++)
			{
				if (destTask.Actions[j] is EventLinkDestAction)
				{
					EventLinkDestAction mapDest = destTask.Actions[j] as EventLinkDestAction;
					if (mapDest.objAction == null) continue;

					mapDest.ActionOwner = findLinkedPage(mapDest.objAction.nPageID, mapDest.objAction.nPerformerID);
					
					if (mapDest.ActionOwner != null)
					{
						LinkLine line = mapLinks.CreateMapItem(this, obj, mapDest.ActionOwner);
						if (line != null) line.destList.Add(new EventLinkLine(map, mapDest));
					}
				}
				else
				{
					locateActionOwners(obj, map, destTask.Actions[j]);
				}
			}
		}

		/// <summary>
		/// Resolves the owner icon of every action reached from every icon's links and files each
		/// action under the LinkLine from the firing icon to that owner. Nested tasks go to the
		/// overload above.
		/// </summary>
		protected void locateActionOwners()
		{
			for (int i = 0; i < this.Controls.Count; i++)
			{
				MapObject obj = this.Controls[i] as MapObject;
				if (obj == null) continue;
				// In a page map, page-level icons (ControlID 0) of other pages are skipped, so
				// only this page's icons contribute lines.
				if (OwnerPageID != -1 && obj.ControlID == 0 && OwnerPageID != obj.PageID) continue;
				if (obj.Links == null) continue;

				for (int j = 0; j < obj.Links.Length; j++)
				{
					if (obj.Links[j].LinkedObjs == null || obj.Links[j].LinkedObjs.Actions == null) continue;

					for (int k = 0; k < obj.Links[j].LinkedObjs.Actions.Length; k++)
					{
						if (obj.Links[j].LinkedObjs.Actions[k] is EventLinkDestAction)
						{
							EventLinkDestAction mapDest = obj.Links[j].LinkedObjs.Actions[k] as EventLinkDestAction;
							if (mapDest.objAction == null) continue;

							mapDest.ActionOwner = findLinkedPage(mapDest.objAction.nPageID, mapDest.objAction.nPerformerID);
							
							if (mapDest.ActionOwner != null)
							{
								LinkLine line = mapLinks.CreateMapItem(this, obj, mapDest.ActionOwner);
								if (line != null) line.destList.Add(new EventLinkLine(obj.Links[j], mapDest));
							}
						}
						else
						{
							locateActionOwners(obj, obj.Links[j], obj.Links[j].LinkedObjs.Actions[k]);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Creates one EventLinkMap for the event when it has a task, labelled as instance name,
		/// event name and task name. Sub-events of a multi-event recurse, so each sub-event with a
		/// task adds its own map to the same caller icon.
		/// </summary>
		protected void makeControlLinks(EPControl.IPerformer p, EPControl.IEvent e, MapObject caller)
		{
			EPControl.clsTask task = e.getBaseEvent().getTask();
			if (task != null)
			{
				EventLinkMap map = new EventLinkMap();
				map.LinkSource 	= caller;
				map.EventFirer	= p;
				map.EventID		= e.ID;
				map.IsAction	= task.IsAction;
				map.LinkedObjs	= new EventLinkDest(map, task);
				map.ActionID	= task.nTaskID;
				map.sEventName = p.InstanceName + "." 
					+ p.getEventNameByID(e.ID) + " - " + task.sTaskName;
				map.LoadActionOwner();
				caller.AddLink(map);
			}

			EPControl.clsMultiEvent multiEvents = e as EPControl.clsMultiEvent;
		
			if (multiEvents != null)
			{
				for (int i = 0; i < multiEvents.Count; i++)
				{
					if (multiEvents[i] != null) makeControlLinks(p, multiEvents[i], caller);
				}
			}

		}


		/// <summary>
		/// Walks every event of the performer by index. Only the application map then descends into
		/// child controls, attaching their events to the same caller icon.
		/// </summary>
		protected void makeControlLinks(EPControl.IPerformer p, MapObject caller)
		{
			int eventCount = p.getEventCount();
			for (int i = 0; i < eventCount; i++)
			{
				EPControl.IEvent ev = p.getEventByIndex(i);
				if (ev != null) makeControlLinks(p, ev, caller);
			}
			
			// Page maps stop here, because their performers already have their own icons.
			if (OwnerPageID != -1) return;
			
			System.Windows.Forms.Control c = p as System.Windows.Forms.Control;
			
			if (c == null) return;

			for (int i = 0; i < c.Controls.Count; i++)
			{
				EPControl.IPerformer child = c.Controls[i] as EPControl.IPerformer;
				if (child != null) makeControlLinks(child, caller);
			}
		}

		/// <summary>
		/// Builds the event links for every icon; a page map limits this to icons of its own page.
		/// In the application map, the events of a page's children or the application's children
		/// are gathered onto the page or application icon.
		/// </summary>
		protected void makePageLinks()
		{
			for (int i = 0; i < this.Controls.Count; i++)
			{
				MapObject obj = this.Controls[i] as MapObject;
				
				if (obj == null) continue;
				if (OwnerPageID != -1 && OwnerPageID != obj.PageID) continue;
				
				makeControlLinks(obj.Performer, obj);
				if (OwnerPageID != -1) continue;	// Only ESPOP should go thru the descent
				EPControl.EPForm page = obj.Performer as EPControl.EPForm;
				if (page != null)
				{
					if (page.Children != null)
					{
						for (int j = 0; j < page.Children.Length; j++) makeControlLinks(page.Children[j], obj);
					}
				}
				else
				{
					clsApp app = obj.Performer as clsApp;
					if (app != null)
					{
						int nLen = app.ControlCount;
						for (int j = 0; j < nLen; j++) makeControlLinks(app.GetChild(j), obj);
					}
				}
			}
		}

		/// <summary>
		/// Stores an icon's new position as soon as it moves.
		/// </summary>
		protected void onObjLocationChange(object sender, EventArgs e)
		{
			MapObject obj = sender as MapObject;
			if (obj != null) frmMain.objMainForm.objPrj.SaveMapObjLocation(obj);
		}

		/// <summary>
		/// Uses the stored position unless it lies outside 0 to 6000 or above picSep, which keeps
		/// icons below the splitter. Otherwise the next grid slot is used: the first fallback goes
		/// at (x0, y0) and the next 80 pixels to the right.
		/// </summary>
		protected virtual void setObjLocation(MapObject obj)
		{
			int nLeft, nTop;
			frmMain.objMainForm.objPrj.GetMapObjPos(obj.PageID, obj.ControlID, out nLeft, out nTop);
			if (nLeft < 0 || nLeft > 6000 || nTop < picSep.Top || nTop > 6000)
			{
				nLeft = x0;
				nTop  = y0;
				x0 += 80;
				if (x0 > this.ClientSize.Width)
				{
					x0 = 30;
					y0 += 60;
				}
			}
			obj.Left = nLeft;
			obj.Top  = nTop;
		}

		/// <summary>
		/// Refuses to close while debugging. Otherwise it saves any pending logic edit, then stores
		/// the splitter position, window rectangle and logic editor height under key, and saves the
		/// shared breakpoints.
		/// </summary>
		private void frmMap_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (debugState != enumMapDebugState.DESIGN)
			{
				e.Cancel = true;
				return;
			}

			SaveController();
			System.Windows.Forms.Application.DoEvents();
			
			clsAppReg oReg = new clsAppReg(key);
			oReg.SetRegValue("TreeHeight", picSep.Top);
			oReg.SetRegValue("Left", this.Location.X);
			oReg.SetRegValue("Top", this.Location.Y);
			oReg.SetRegValue("Width", this.Size.Width);
			oReg.SetRegValue("Height", this.Size.Height);
			oReg.SetRegValue("HeightL", logicExpCtrl1.Height);
			BreakPoints.SaveBreakPoints(breaks);
			if (OwnerPageID == -1) return;
		
			// Only for page map
			for (int i = 0; frmMain.pageMaps != null && i < frmMain.pageMaps.Length; i++)
			{
				if (frmMain.pageMaps[i] == null) continue;
				if (frmMain.pageMaps[i].IsDisposed) 
				{
					frmMain.pageMaps[i] = null;
					continue;
				}

				int nPID = OwnerPageID, nPPID = frmMain.pageMaps[i].MapPageID;
			}
		}

		/// <summary>
		/// The horizontal splitter width accounts for the scroll offset, which is negative when the
		/// form is scrolled, so it spans the whole scrolled area.
		/// </summary>
		private void frmMap_Resize(object sender, System.EventArgs e)
		{
			this.adjustHeight();
			this.adjustWidth();

			int nWidth = this.ClientSize.Width - 3 - this.AutoScrollPosition.X;
			if (nWidth > 0) picSep.Width = nWidth;	
			picSepV.Height = picSep.Top;
		}

		/// <summary>
		/// Records where the press happened and picSep's starting Top. picSep_MouseUp later turns
		/// that Top into the drag distance.
		/// </summary>
		private void picSep_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bForTask) return;
			Y0 = e.Y;
			dy = picSep.Top;
		}

		/// <summary>
		/// The first move with the left button takes mouse capture; each later move shifts picSep
		/// by the pointer's travel from Y0, as long as the result stays inside the client height.
		/// </summary>
		private void picSep_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bForTask) return;
			if (e.Button != MouseButtons.Left) return;

			if (picSep.Capture)
			{
				int nTop = picSep.Top + e.Y - Y0;
				if (nTop > 0 && nTop < this.ClientSize.Height) picSep.Top = nTop;
				return;
			}
			
			picSep.Capture = true;
			dy = picSep.Top;
		}

		
		/// <summary>
		/// Shifts every icon by the splitter's drag distance and saves each new position, so icons
		/// keep their gap below the splitter. For example, a splitter moved from 150 to 200 gives
		/// dy = 50 and moves an icon at 300 to 350.
		/// </summary>
		private void adjustObjHeights()
		{
			for (int i = 0; i < this.Controls.Count; i++)
			{
				MapObject obj = this.Controls[i] as MapObject;
				if (obj != null)
				{
					obj.Top += dy;
					frmMain.objMainForm.objPrj.SaveMapObjLocation(obj);
				}
			}
		}

		/// <summary>
		/// Stacks the left side from top to bottom: tree, picSepL, logic editor, picSep. The
		/// vertical splitter and the property list extend down to picSep.
		/// </summary>
		protected virtual void adjustHeight()
		{
			treeView1.Height = picSepL.Top;
			logicExpCtrl1.Top = picSepL.Top + picSepL.Height;
			picSep.Top = logicExpCtrl1.Top + logicExpCtrl1.Height;
			picSepV.Height = picSep.Top;
			if (picSep.Top > lstProperty.Top) lstProperty.Height = picSep.Top - lstProperty.Top;
		}

		/// <summary>
		/// nTop holds an x coordinate that advances across the toolbar. Each enabled and disabled
		/// button pair shares one spot, because showButtons shows only one of them. With picSepV at
		/// 360 and 3 pixels wide, play sits at 363, step at 383, step over at 405, stop at 427 and
		/// the name label at 449.
		/// </summary>
		protected virtual void adjustWidth()
		{
			this.SuspendLayout();
			int nTop = picSepV.Left + picSepV.Width;
			int nRightW = this.ClientSize.Width - nTop;
		
			treeView1.Width = picSepV.Left - this.AutoScrollPosition.X;
			picSepL.Width = treeView1.Width;
			logicExpCtrl1.Width = treeView1.Width;

			lstProperty.Left = nTop;
			picPlay.Left = nTop;
			picPlayDisable.Left = nTop;
			nTop += picPlay.Width;
			picStep.Left = nTop;
			picStepDisable.Left = nTop;
			nTop += picStep.Width;
			picStepOver.Left = nTop;
			picStepOverDisable.Left = nTop;
			nTop += picStepOver.Width;
			picStop.Left = nTop;
			picStopDisable.Left = nTop;
			nTop += picStop.Width;
			
			lblName.Left = nTop;
				
			if (nRightW > 3) lstProperty.Width = nRightW - 3;
			
			nRightW = this.ClientSize.Width - nTop;
			if (nRightW > 3) lblName.Width = nRightW - 3;
			
			this.ResumeLayout(false);
		}

		/// <summary>
		/// picSepL is moved so the logic editor keeps its height directly above the new picSep
		/// position. Icons are shifted only when the splitter actually moved.
		/// </summary>
		private void picSep_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bForTask) return;
			picSep.Capture = false;
			picSepL.Top = picSep.Top - logicExpCtrl1.Height - picSepL.Height;
			adjustHeight();
			dy = picSep.Top - dy;
			if (dy != 0) 
			{
				adjustObjHeights();
				this.Invalidate();
			}
		}

		private void mapLinks_OnLinkObjMouseDown(object sender, EventArgs e)
		{
			LinkLine line = sender as LinkLine;
			if (line != null) onLinkItemMouseDown(line);
		}

		/// <summary>
		/// Highlights only the clicked line. If the tree already holds a node for one of its
		/// events, that node is selected; otherwise the line's events are appended to the tree.
		/// </summary>
		private void onLinkItemMouseDown(LinkLine line)
		{
			mapLinks.ClearHighlight();
			line.Highlighted = true;

			if (OnSelectedLine(line)) return;
			showItemEvents(line);
		}

		/// <summary>
		/// Walks the nodes recursively. An action node whose event source icon and owner icon are
		/// the line's two ends turns yellow, and becomes the selection if nothing is selected yet;
		/// other action nodes turn white. Returns true if any node matched.
		/// </summary>
		protected bool OnSelectedLine(LinkLine line, TreeNodeCollection nodes)
		{
			bool bRet = false;
			for (int i = 0; i < nodes.Count; i++)
			{
				EventLinkDestAction ev = nodes[i].Tag as EventLinkDestAction;
				if (ev != null)
				{
					if (MapObject.IsSame(line.objStart, ev.LinkSource.LinkSource) 
						&& MapObject.IsSame(line.objEnd, ev.ActionOwner))
					{
						bRet = true;
						if (treeView1.SelectedNode == null) treeView1.SelectedNode = nodes[i];
						nodes[i].BackColor = System.Drawing.Color.Yellow;
					}
					else
					{
						nodes[i].BackColor = System.Drawing.Color.White;
					}
					continue;
				}

				if (OnSelectedLine(line, nodes[i].Nodes)) bRet = true;
			}
			return bRet;
		}

		/// <summary>
		/// Clears the selection first. Top-level event nodes are matched by reference against the
		/// line's entries; failing that, deeper action nodes are matched by their end icons.
		/// </summary>
		protected bool OnSelectedLine(LinkLine line)
		{
			bool bRet = false;
			treeView1.SelectedNode = null;
			if (line == null) return false;
			if (line.destList == null) return false;

			for (int i = 0; i < treeView1.Nodes.Count; i++)
			{
				EventLinkLine ev = treeView1.Nodes[i].Tag as EventLinkLine;
				if (ev != null)
				{
					for (int j = 0; j < line.destList.Count; j++)
					{
						EventLinkLine l = line.destList[j] as EventLinkLine;
						if (l == ev)
						{
							treeView1.SelectedNode = treeView1.Nodes[i];
							return true;
						}
					}
				}
				bRet = OnSelectedLine(line, treeView1.Nodes[i].Nodes);
				if (bRet) return true;
			}

			return false;
		}
		/// <summary>
		/// Adds one top-level node per event link. A handler that is a single action gets its
		/// controller text appended and uses the breakpoint key (0, action ID). A handler that is a
		/// task lists its actions beneath the node.
		/// </summary>
		protected virtual void LoadEventNodes(int pageID, int ctrlID,
			EventLinkLine dest)
		{
			System.Windows.Forms.TreeNode nodeDest = new System.Windows.Forms.TreeNode(dest.eventSource.ToString());
			nodeDest.Tag = dest;
			nodeDest.ImageIndex = IMG_EVENT;
			nodeDest.SelectedImageIndex = IMG_EVENT;
			treeView1.Nodes.Add(nodeDest);

			if (dest.eventSource.LinkedObjs == null
				|| dest.eventSource.LinkedObjs.objContainerTask == null) return;
			
			if (dest.eventSource.LinkedObjs.objContainerTask.IsAction)
			{
				nodeDest.Text += " " + dest.eventSource.LinkedObjs.objContainerTask.ControllerDisplayString;
				if (IsAtBreakPoint(0, dest.eventSource.LinkedObjs.objContainerTask.ActionID, false))
				{
					nodeDest.ImageIndex = IMG_STOP;
					nodeDest.SelectedImageIndex = IMG_STOP;
				}
			}
			else if (dest.eventSource.LinkedObjs.objContainerTask.objActions != null
				|| dest.eventSource.LinkedObjs.objContainerTask.objActions2 != null)
			{
				showItemEvents(pageID, ctrlID, dest.eventSource.LinkedObjs,
					nodeDest.Nodes);
			}
		}

		/// <summary>
		/// Every event carried by the line gets its own top-level node. The line's end icon is
		/// passed down so actions owned by that icon are highlighted. The tree is not cleared here,
		/// so repeated clicks append.
		/// </summary>
		private void showItemEvents(LinkLine line)
		{
			treeView1.SuspendLayout();
			
			int nLen = line.destList.Count;
			for (int i = 0; i < nLen; i++)
			{
				int nPageID = -1; int nCtrlID = -1;
				if (line.objEnd != null)
				{
					nPageID = line.objEnd.PageID;
					nCtrlID = line.objEnd.ControlID;
				}
				EventLinkLine dest = line.destList[i] as EventLinkLine;
				LoadEventNodes(nPageID, nCtrlID, dest);
			}

			treeView1.ResumeLayout();
		}

		
		/// <summary>
		/// Builds the icon menu. OnMouseDown passes a boxed 0, which is not a MapObject, so that
		/// menu has only the reload item. The last argument to CreateComponentMenu is 1 for this
		/// map's own page or its children and 0 otherwise. Page icons get zoom and open entries,
		/// and in design mode an in-scope icon gets an event submenu.
		/// </summary>
		public System.Windows.Forms.ContextMenu createMenu(object data)
		{
			System.Windows.Forms.ContextMenu menus = null;

			if (data != null)
			{
				MapObject obj = data as MapObject;
				if (obj != null && obj.Performer != null)
				{
					EPControl.IUIText[] txtUI = null;
					EPControl.IUIResource objRes = obj.Performer as EPControl.IUIResource;
					if (objRes != null) txtUI = objRes.GetUITexts();

					if ((obj.Performer is EPControl.EPForm && obj.Performer.ID == OwnerPageID)
						|| obj.Performer.ParentID == OwnerPageID)
					{
						menus = EPControl.clsAppGlobals.CreateComponentMenu(null, txtUI, obj.Performer, this, 1);
					}
					else
					{
						menus = EPControl.clsAppGlobals.CreateComponentMenu(null, txtUI, obj.Performer, this, 0);
					}

					EPControl.MenuItemObject mnu = new EPControl.MenuItemObject("-");
					menus.MenuItems.Add(mnu);

					EPControl.EPForm page = obj.Performer as EPControl.EPForm;
					if (page != null)
					{
						if (obj.Performer.ID != OwnerPageID)
						{
							mnu = new EPControl.MenuItemObject(frmMain.objUIText.GetText(frmMain.objUIMenu, 59));
							mnu.data = data;
							mnu.Click += new EventHandler(zoomIn);
							menus.MenuItems.Add(mnu);
						}
						
						if (!EPControl.clsAppGlobals.RunMode && !obj.InScope)
						{
							mnu = new EPControl.MenuItemObject(frmMain.objUIText.GetText(EPControl.ep.objMsg,98));
							mnu.Click += new EventHandler(openPage);
							mnu.data = data;
							menus.MenuItems.Add(mnu);
						}

						if (OwnerPageID > 0)
						{
							mnu = new EPControl.MenuItemObject(frmMain.objUIText.GetText(frmMain.objUIMenu, 65));
							mnu.data = data;
							mnu.Click += new EventHandler(zoomOut);
							menus.MenuItems.Add(mnu);
						}
					}

					if (!EPControl.clsAppGlobals.RunMode && obj.InScope)
					{
						mnu = new EPControl.MenuItemObject(frmMain.objUIText.GetText(frmMain.objUIMenu, 66));
						mnu.data = data;

						int eventCount = obj.Performer.getEventCount();
						if (eventCount > 0)
						{
							for (int i = 0; i < eventCount; i++)
							{
								EPControl.IEvent objEvent = obj.Performer.getEventByIndex(i);
								if (objEvent == null)
								{
									EPControl.clsAppGlobals.NotifyException(null, new Exception(
										"Event object not created for " + obj.Performer.InstanceName
										+ " event index:" + i));
									continue;
								}

								EPControl.clsEventMenuItem em = new EPControl.clsEventMenuItem(obj.Performer.getEventNameByID(objEvent.ID));
								em.p = obj.Performer;
								em.e = objEvent;
								em.frmCaller = this;
								em.Click += hfnLinkEventToAction;
								mnu.MenuItems.Add(em);

								if (objEvent is EPControl.clsMultiEvent)
									AddEventMenu(em, obj.Performer, (EPControl.clsMultiEvent)objEvent, this, obj);

								// Long event lists are cut off. With 40 events, items 0 to 30 are
								// listed and then one entry opens the event selection dialog; with
								// 36 or fewer, every event is listed.
								if (i != 30 || eventCount <= 36) continue;

								EPControl.MenuItemObject mnuObj = new EPControl.MenuItemObject(
									EPControl.clsAppGlobals.objUIText.GetText(
									EPControl.ep.objMenus, 2));
								mnuObj.data = obj;
								mnuObj.Click += hfnSelectEvent;
								mnu.MenuItems.Add(mnuObj);
								break;
							}
						}
						menus.MenuItems.Add(mnu);
					}
				}
			}

			System.Windows.Forms.MenuItem mnuItem = new System.Windows.Forms.MenuItem(
				frmMain.objUIText.GetText(frmMain.objUIMenu, 60));
			mnuItem.Click += new EventHandler(reLoad);

			if (menus == null) menus = new System.Windows.Forms.ContextMenu();
			menus.MenuItems.Add(mnuItem);

			return menus;
		}

		/// <summary>
		/// Lets the user pick any event of the icon's performer in a dialog, then starts the same
		/// link drag as a direct menu pick.
		/// </summary>
		protected void selectEvent(object sender, System.EventArgs e)
		{
			EPControl.MenuItemObject mnu = sender as EPControl.MenuItemObject;
			if (mnu == null) return;
			MapObject obj = mnu.data as MapObject;
			if (obj == null) return;
			if (obj.Performer == null) return;
				
			dlgSelectEvent dlg = new dlgSelectEvent();
			dlg.LoadData(obj.Performer, null);
			if (EPControl.clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
			{
				linkEventAction(obj, dlg.nRet);
			}
		}

		protected void linkEvent(object sender, System.EventArgs e)
		{
			EPControl.clsEventMenuItem mnu = sender as EPControl.clsEventMenuItem;
			if (mnu == null) return;

			MapObject obj = FindIcon(mnu.p);
			linkEventAction(obj, mnu.e.ID);
		}

		/// <summary>
		/// Starts a link drag. It remembers the event, shows the event image on the icon, and
		/// anchors both ends of the rubber-band line at the icon's centre.
		/// </summary>
		protected void linkEventAction(MapObject icon, int eventID)
		{
			nEventID = eventID;
			objEvent = icon;
			objEvent.SetActiveImage(picEvent.Image);
			objEvent.Refresh();
			xStart = objEvent.Left + objEvent.Width/2;
			yStart = objEvent.Top + objEvent.Height/2;
			xEnd = xStart;
			yEnd = yStart;
		}

		/// <summary>
		/// Completes a link started by linkEventAction, and does nothing when none is pending. An
		/// out-of-scope target page is opened first so its live performer is used. The handler
		/// chosen in dlgAssignAction becomes the event's task, and Reload rebuilds the icons and
		/// lines.
		/// </summary>
		public void LinkAction(MapObject acter)
		{
			MapObject evnter = objEvent;
			if (evnter != null)
			{
				dlgAssignAction dlg = new dlgAssignAction();
				if (!acter.InScope) openPage(acter);
				dlg.LoadData(acter.Performer, evnter.Performer, nEventID);
				if (EPControl.clsAppGlobals.ShowModule(dlg, this) == System.Windows.Forms.DialogResult.OK)
				{
					EPControl.IEvent objEvent = evnter.Performer.getEventByID(nEventID);
					objEvent.getBaseEvent().setTask(dlg.NewHandler);
					Reload();
				}
			}
		}

		public void SetActIcon(MapObject icon)
		{
			icon.SetActiveImage(picAct.Image);
		}

		public void SetEventIcon(MapObject icon)
		{
			icon.SetActiveImage(picEvent.Image);
		}
		
		/// <summary>
		/// Adds sub-events as nested items, recursing into deeper multi-events. With 35 sub-events,
		/// 31 are listed followed by the selection dialog entry, which uses the icon so the dialog
		/// offers the whole performer.
		/// </summary>
		public void AddEventMenu(EPControl.clsEventMenuItem mnuItem, EPControl.IPerformer p, EPControl.clsMultiEvent em,
			System.Windows.Forms.Form frmCaller, MapObject icon)
		{
			int nLen = em.Count;
			for (int i = 0; i < nLen; i++)
			{
				EPControl.IEvent e = em[i];
				EPControl.clsEventMenuItem subMnu = new EPControl.clsEventMenuItem(p.getEventNameByID(e.ID));
				subMnu.p = p;
				subMnu.e = e;
				subMnu.frmCaller = frmCaller;
				subMnu.Click += hfnLinkEventToAction;
				mnuItem.MenuItems.Add(subMnu);

				if (e is EPControl.clsMultiEvent)
					AddEventMenu(subMnu, p, (EPControl.clsMultiEvent)e, frmCaller, icon);

				if (i != 30 || nLen <= 31) continue;

				EPControl.MenuItemObject mnuObj = new EPControl.MenuItemObject(
					EPControl.clsAppGlobals.objUIText.GetText(
					EPControl.ep.objMenus, 2));
				mnuObj.data = icon;
				mnuObj.Click += hfnSelectEvent;
				mnuItem.MenuItems.Add(mnuObj);
				break;
			}
		}

		/// <summary>
		/// Shows a hand cursor only while the pointer is over a link line.
		/// </summary>
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseMove (e);
			
			LinkLine line = mapLinks.HitTest(e.X, e.Y);
			if (line != null) this.Cursor = System.Windows.Forms.Cursors.Hand;
			else this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// While a link drag is pending, the click only releases capture; frmMap_MouseUp ends the
		/// drag. A right click shows the reload menu plus one remove entry for each event on the
		/// line under the pointer. A left click on a line selects it.
		/// </summary>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (objEvent != null)
			{
				this.Capture = false;
				return;
			}

			LinkLine line = mapLinks.HitTest(e.X, e.Y);
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				System.Windows.Forms.ContextMenu mnu = createMenu(0);
				if (line != null && line.destList != null)
				{
					for (int i = 0; i < line.destList.Count; i++)
					{
						EventLinkLine l = line.destList[i] as EventLinkLine;
						if (l != null)
						{
							EPControl.IEvent e1= l.eventSource.EventFirer.getEventByID(l.eventSource.EventID);
							if (e1 != null)
							{
								string sHandler = l.eventSource.EventFirer.getEventNameByID(l.eventSource.EventID);
								
								EPControl.clsTask h = e1.getBaseEvent().getTask();
								if (h != null) sHandler += " - " + h.sTaskName;
								
								// The entry text is the remove label followed by the event name
								// and, when one is set, its task name in brackets.
								EPControl.MenuItemObject obj = new EPControl.MenuItemObject(
									EPControl.clsAppGlobals.objUIText.GetText(objMsg, 4) + "[" + sHandler + "]");
								obj.data = l;
								obj.Click += hfnOnRemoveEventHandler;
								mnu.MenuItems.Add(obj);
							}
						}
					}
				}
				mnu.Show(this, new System.Drawing.Point(e.X, e.Y));
			}
			else if (line != null)
			{
				onLinkItemMouseDown(line);
				return;
			}

		}

		/// <summary>
		/// Recursively adds a destination under ndParent. An action becomes a leaf; a task becomes
		/// a node with IF, ELSE and END children, and its actions are filed under IF or ELSE by
		/// their IsElse flag. Index records each node's position in its parent, which SelectNode
		/// later follows.
		/// </summary>
		public void showItemEvents(int pageID, int ctrlID, EventLinkDest LinkedObj,
			System.Windows.Forms.TreeNodeCollection ndParent)
		{
			if (LinkedObj == null) return;
			if (LinkedObj is EventLinkDestAction)
			{
				System.Windows.Forms.TreeNode tn = new System.Windows.Forms.TreeNode(LinkedObj.ToString());
				tn.Tag = LinkedObj;
				LinkedObj.Index = ndParent.Add(tn);
				if (IsAtBreakPoint(LinkedObj.TaskID, LinkedObj.ActionID, LinkedObj.IsElse))
				{
					tn.SelectedImageIndex 	= IMG_STOP;
					tn.ImageIndex			= IMG_STOP;
				}
				else
				{
					EventLinkDestAction mapAct = LinkedObj as EventLinkDestAction;
					EPControl.IPerformer objPerformer = null;
					if (mapAct.ActionOwner != null)
					{
						objPerformer = mapAct.ActionOwner.Performer;
					}
					else if (mapAct.objAction != null)
					{
						objPerformer = frmMain.objMainForm.findPerformer(mapAct.objAction.nPageID, 
							mapAct.objAction.nPerformerID ,false, false);
					}

					// A breakpoint image wins. Otherwise the owner performer's image is used, and
					// an index of 0 or less falls back to the generic action or else-action image.
					int nImgIdx = -1;
					if (objPerformer != null)
					{
						nImgIdx = GetImageIndex(objPerformer);
					}
					if (nImgIdx <= 0)
					{
						if (LinkedObj.IsElse) nImgIdx = IMG_ACTELSE;
						else nImgIdx = IMG_ACTION;
					}

					tn.SelectedImageIndex	= nImgIdx ;
					tn.ImageIndex			= nImgIdx ;
				}
				if (LinkedObj.IsElse) tn.BackColor = System.Drawing.Color.LightSkyBlue;
	
				// Actions owned by the clicked line's end icon turn yellow, which overrides the
				// light blue of else actions.
				if (pageID >= 0 && ctrlID >= 0 && ((EventLinkDestAction) LinkedObj).ActionOwner != null)
				{
					if (pageID == ((EventLinkDestAction) LinkedObj).ActionOwner.PageID
						&& ctrlID == ((EventLinkDestAction) LinkedObj).ActionOwner.ControlID)
					{
						tn.BackColor = System.Drawing.Color.Yellow;
					}
				}
			}
			else
			{
				System.Windows.Forms.TreeNode ndIf = new System.Windows.Forms.TreeNode(LinkedObj.IF);
				ndIf.Tag = LinkedObj;
				LinkedObj.Index = ndParent.Add(ndIf);

				System.Windows.Forms.TreeNode tn = new System.Windows.Forms.TreeNode("IF");
				EventLinkDestIf ifLink = new EventLinkDestIf(LinkedObj);
				tn.Tag = ifLink;
				tn.ImageIndex			= IMG_IF;
				tn.SelectedImageIndex	= IMG_IF;
				ndIf.Nodes.Add(tn);
				System.Windows.Forms.TreeNode ndIfBranch = tn;

				tn = new System.Windows.Forms.TreeNode("ELSE");
				EventLinkDestElse elseLink = new EventLinkDestElse(LinkedObj);
				tn.Tag = elseLink;
				tn.ImageIndex			= IMG_ELSE;
				tn.SelectedImageIndex	= IMG_ELSE;
				ndIf.Nodes.Add(tn);
				System.Windows.Forms.TreeNode ndElseBranch = tn;

				tn = new System.Windows.Forms.TreeNode("END");
				EventLinkDestEnd endLink = new EventLinkDestEnd(LinkedObj);
				tn.Tag = endLink;
				tn.ImageIndex			= IMG_END;
				tn.SelectedImageIndex	= IMG_END;
				ndIf.Nodes.Add(tn);

				// Nested task breakpoints use the key (parent task ID, negated task ID).
				if (IsAtBreakPoint(LinkedObj.ParentTaskID, 0 - LinkedObj.TaskID, false))
				{
					ndIf.SelectedImageIndex 	= IMG_STOP;
					ndIf.ImageIndex				= IMG_STOP;
				}
				else if (LinkedObj.IsElse)
				{
					ndIf.SelectedImageIndex 	= IMG_TASKELSE;
					ndIf.ImageIndex				= IMG_TASKELSE;
				}
				else
				{
					ndIf.SelectedImageIndex 	= IMG_TASK;
					ndIf.ImageIndex				= IMG_TASK;
				}

				if (LinkedObj.Actions != null)
				{
					for (int i = 0; i < LinkedObj.Actions.Length; i++)
					{
						if (LinkedObj.Actions[i].IsElse) showItemEvents(pageID, ctrlID, LinkedObj.Actions[i], ndElseBranch.Nodes);
						else showItemEvents(pageID, ctrlID, LinkedObj.Actions[i], ndIfBranch.Nodes);
					}
				}
			}
		}

		private void zoomOut(object sender, System.EventArgs e)
		{
			frmMain.objMainForm.showMap(sender, e);
		}
		
		private void zoomIn(object sender, System.EventArgs e)
		{
			frmMain.objMainForm.ShowPageMap(sender, e);
		}
		
		private void openPage(object sender, System.EventArgs e)
		{
			EPControl.MenuItemObject item = sender as EPControl.MenuItemObject;
			if (item == null) return;

			MapObject icon = item.data as MapObject;
			if (icon == null) return;
			openPage(icon);
		}
		
		/// <summary>
		/// Opens the page and swaps the icon's temporary page object for the live page, marking it
		/// in scope. When the page closes, the icon's OnPageClose handler is called.
		/// </summary>
		private void openPage(MapObject icon)
		{
			EPControl.EPForm f = icon.Performer as EPControl.EPForm;
			if (f != null)
			{
				EPControl.EPForm page = frmMain.objMainForm.OpenShowPage(icon.Performer.ID);
				if (page !=	null)
				{
					icon.Performer = page;
					icon.InScope = true;
					page.Closed += new EventHandler(icon.OnPageClose);
				}
			}
		}

		/// <summary>
		/// Saves the path of child indices from ndParent up to its root, rebuilds everything,
		/// reopens the root's link, then walks the saved path from the first root node, expanding
		/// each level. For example, root 0, then child 2, then child 1 is pushed as 1, 2, 0; the
		/// root index is popped first and dropped, then 2 and 1 are followed, and finally child
		/// index is selected if it exists.
		/// </summary>
		public virtual void Reload(System.Windows.Forms.TreeNode ndParent, int index)
		{
			// Save path/index of current node
			EPControl.LinkedList index_path = new EPControl.LinkedList();
			EventLinkLine linkNode = null;

			System.Windows.Forms.TreeNode n = ndParent;
			if (n != null)
			{
				index_path.PushToStack(n.Index);
				while (n.Parent != null)
				{
					n = n.Parent;
					index_path.PushToStack(n.Index);				
				}
				linkNode = n.Tag as EventLinkLine;
			}
			
			// Re-create the nodes
			Reload(); 

			if (linkNode != null)
			{
				LinkLine line = FindLinkLine(linkNode);
				if (line != null) showItemEvents(line);
			}

			if (treeView1.Nodes.Count <= 0) return;
			
			// Find index/path of parent node in the index_path
			int nNodeIndex;
			n = treeView1.Nodes[0];
			object obj = index_path.PopFromStack();
			
			while(true)
			{
				n.Expand();
				obj = index_path.PopFromStack();
				if (obj == null)
				{
					if (index >= 0 && index < n.Nodes.Count) 
						n = n.Nodes[index]; // Select the original index
					break;	// Leaving parent is selected
				}

				// An entry that is not an integer, or is out of range, ends the walk at the
				// current node.
				try
				{
					nNodeIndex = Convert.ToInt32(obj);
					if (nNodeIndex >= 0 && nNodeIndex < n.Nodes.Count) n = n.Nodes[nNodeIndex];
					else break;
				}
				catch
				{ 
					break;
				}
			}
			treeView1.SelectedNode = n;
		}

		/// <summary>
		/// Clears the tree and removes every MapObject control, rescanning until a full pass
		/// removes none. It then reloads the owner's event handlers (the application when
		/// OwnerPageID is 0) and calls loadData.
		/// </summary>
		public virtual void Reload()
		{
			treeView1.Nodes.Clear();
		
			bool bFound = true;
			int i;
			while (bFound)
			{
				i = 0;
				bFound = false;
				while (i < this.Controls.Count)
				{
					if (this.Controls[i] is MapObject)
					{
						this.Controls.RemoveAt(i);
						bFound = true;
					}
					else
					{
						i++;
					}
				}
			}
			
			EPControl.IPerformer child;
			if (OwnerPageID == 0)
				child = frmMain.objApp;
			else 
				child = frmMain.objMainForm.findPerformer(OwnerPageID, 0, false, false) as EPControl.IPerformer;
			if (child != null) frmMain.objMainForm.objPrj.LoadPageEventHandlers(child);
			loadData();
		}

		/// <summary>
		/// Fills the map: an icon for the application and one for every page (a page that is not
		/// open is out of scope and stands as its temporary page object); a page map adds its own
		/// page with all its performers instead of a page icon. Then the event links are drawn; the
		/// tree stays empty until a link is clicked.
		/// </summary>
		public void loadData()
		{
			// a reload starts from no icons (Reload removes them) and no links
			mapLinks.Clear();
			// Icon placement restarts at the left edge, at least 10 pixels below picSep and never
			// above 80.
			x0 = 10;
			y0 = System.Math.Max(80, picSep.Top + picSep.Height + 10);
			addIcon(frmMain.objApp, true);
			clsRec rc = frmMain.objMainForm.objPrj.GetAllPages();
			System.Collections.ArrayList ids = new System.Collections.ArrayList();
			while (rc.dr.Read()) ids.Add(clsADODB.safeRecInt32(rc.dr, 0));
			rc.Close();
			foreach (int id in ids)
			{
				EPControl.EPForm page = frmMain.objMainForm.objPageRing.FindPageByID(id);
				bool bInScope = (page != null);
				// A page that is not open is loaded as a temporary object and its event handlers
				// are loaded, so its events can still produce lines.
				if (page == null) page = frmMain.objMainForm.objPrj.LoadTempPageObject(id);
				if (page == null) continue;
				if (!bInScope) frmMain.objMainForm.objPrj.LoadPageEventHandlers(page);
				if (OwnerPageID > 0 && id == OwnerPageID) loadData(page, bInScope);
				else addIcon(page, bInScope);
			}
			// Links are built only after all icons exist, because findLinkedPage searches the
			// icons.
			makePageLinks();
			locateActionOwners();
			bLoaded = true;
			this.Invalidate();
		}

		/// <summary>
		/// Adds one icon: the application, or a page (ControlID 0). A page map overrides this to
		/// add its page with its performers.
		/// </summary>
		protected virtual void loadData(EPControl.IPerformer performer, bool bInScope)
		{
			addIcon(performer, bInScope);
		}

		/// <summary>
		/// The application icon gets PageID 0, and a page icon its own ID. In a page map the icon's
		/// ParentID is the map's page. The icon is placed before being added, and later moves are
		/// saved through onObjLocationChange.
		/// </summary>
		protected MapObject addIcon(EPControl.IPerformer performer, bool bInScope)
		{
			if (performer == null) return null;
			MapObject icon = new MapObject();
			icon.PageID = (performer is clsApp) ? 0 : performer.ID;
			icon.ControlID = 0;
			icon.Image = performer.ImageIcon;
			icon.ObjName = performer.InstanceName;
			if (OwnerPageID > 0) icon.ParentID = MapPageID;
			icon.InScope = bInScope;
			setObjLocation(icon);
			icon.Performer = performer;
			this.Controls.Add(icon);
			icon.Visible = true;
			icon.OnLocationChange += new EventHandler(onObjLocationChange);
			return icon;
		}

		private void reLoad(object sender, System.EventArgs e)
		{
			Reload();
		}

		/// <summary>
		/// Writes the logic editor's expression back only when it changed and is attached to a tree
		/// node. Attributes is always cleared, so the next selection starts detached.
		/// </summary>
		public void SaveController()
		{
			if (!logicExpCtrl1.Changed) return;
			if (logicExpCtrl1.Attributes == null) return;
			
			System.Windows.Forms.TreeNode ndx = logicExpCtrl1.Attributes as System.Windows.Forms.TreeNode;
			if (ndx != null)
			{
				SaveController(ndx, logicExpCtrl1.LogicExp);
				logicExpCtrl1.Changed = false;
			}
			logicExpCtrl1.Attributes = null;
		}

		/// <summary>
		/// On an action node, sets the action's controller, saves its parameters and refreshes the
		/// node text. On a task or branch node, sets the container task's enabler and stores it.
		/// For an IF branch node the new text goes on its parent task node, whose label shows the
		/// condition.
		/// </summary>
		public static void SaveController(System.Windows.Forms.TreeNode ndx, EPControl.BoolValue c)
		{
			EventLinkDest h = ndx.Tag as EventLinkDest;
			if (h == null) return;
			EventLinkDestAction act = ndx.Tag as EventLinkDestAction;
			if (act != null)
			{
				EPControl.clsAction o = act.objAction;
				if (o != null) 
				{
					o.SetController(c);
					frmMain.objMainForm.objPrj.SaveActParams(o);
					ndx.Text = act.ToString();
				}
				return;
			}
			
			EPControl.clsTask t = h.objContainerTask;
			if (t != null) 
			{
				t.SetEnabler(c);
				frmMain.objMainForm.objPrj.UpdateTaskController(t);
				if (ndx.Tag is EventLinkDestIf) ndx.Parent.Text = h.IF;
				else ndx.Text = h.IF;
			}
		}

		/// <summary>
		/// The pending edit of the previously selected node is saved before the new node is loaded.
		/// Selecting an event root clears the line selections. An open description window follows
		/// the selection.
		/// </summary>
		protected virtual void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			logicExpCtrl1.Enabled = false;
			if (!bLoaded) return;
			System.Windows.Forms.TreeNode ndx = treeView1.SelectedNode;
			this.SaveController();
			if (ndx != null)
			{
				EventLinkDest h = ndx.Tag as EventLinkDest;

				if (h == null) 
				{
					mapLinks.ClearSelections();
				}
				else
				{
					mapLinks.MakeSelections(h);
					// Display the enabler
					EventLinkDestAction act = ndx.Tag as EventLinkDestAction;
					// Action nodes edit the action's controller; task and branch nodes edit the
					// container task's controller.
					if (act != null)
						logicExpCtrl1.LogicExp = act.objAction.GetController();
					else
						logicExpCtrl1.LogicExp = h.objContainerTask.GetController();

					logicExpCtrl1.Attributes = ndx;
					logicExpCtrl1.Enabled = true;
				}
			}

			if (objDesc != null && objDesc.IsDisposed) objDesc = null;
			if (objDesc != null) loadDesc(true);
		}
		
		/// <summary>
		/// Layout stays suspended from press to release; picSepV_MouseUp resumes it after
		/// adjustWidth. dy is overwritten here with the scroll position.
		/// </summary>
		private void picSepV_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bForTask) return;
			X0 = e.X;
			dx = this.AutoScrollPosition.X;
			dy = this.AutoScrollPosition.Y;
			this.SuspendLayout();
		}

		/// <summary>
		/// After the first move takes capture, picSepV follows the pointer as long as it stays
		/// inside the client width.
		/// </summary>
		private void picSepV_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bForTask) return;
			if (e.Button != MouseButtons.Left) return;
			
			if (picSepV.Capture)
			{
				int nLeft = picSepV.Left + e.X - X0;
				if (nLeft > 0 && nLeft < this.ClientSize.Width) picSepV.Left = nLeft;
				return;
			}
			
			picSepV.Capture = true;
		}

		private void picSepV_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bForTask) return;
			picSepV.Capture = false;
			adjustWidth();
			this.ResumeLayout(false);
		}

		public System.Windows.Forms.TreeView Tree 
		{
			get	{
				return treeView1;
			}
		}

		/// <summary>
		/// Builds the node menu by node type. IF and ELSE branch nodes get only "Add action". Other
		/// nodes get breakpoint entries, hide and remove-handler entries for roots, move up and
		/// down between neighbours in the same branch, add, remove, edit and description entries.
		/// "Clear all breakpoints" appears whenever a breakpoint set exists.
		/// </summary>
		protected virtual void treeView1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{

			if (e.Button != MouseButtons.Right) return;
			System.Windows.Forms.TreeNode nd = this.treeView1.GetNodeAt(e.X, e.Y);
			if (nd != null)
			{
				System.Windows.Forms.ContextMenu ctxMenu = new System.Windows.Forms.ContextMenu();
				clsMenuItemData mnuItem = null;
				bool				bIsElse;
				if (nd.Tag is EventLinkDestIf)
				{
					if (!(nd.Tag is EventLinkDestEnd))
					{
						mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 9)
							, new EventHandler(onAddAction));
						mnuItem.Data = nd;
						ctxMenu.MenuItems.Add(mnuItem);
					}
				}
				else
				{
					// A node showing the stop image offers removal. Otherwise adding is offered
					// for any action or task node, and for an event root only when its handler is
					// a single action.
					if (nd.ImageIndex == IMG_STOP)
					{
						mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 0)
							, new EventHandler(onDelBreakPoint));
					}else
					{
					bIsElse = false;
					EventLinkLine eventLink = nd.Tag as EventLinkLine;
					if (eventLink != null)
					{
						if (eventLink.eventSource.LinkedObjs.objContainerTask != null && eventLink.eventSource.LinkedObjs.objContainerTask.IsAction) bIsElse = true;
					}
					else
					{
						bIsElse = true;
					}
					
					if (bIsElse)
					{
						mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 1)
							, new EventHandler(onAddBreakPoint));
					}
				}

				if (mnuItem != null)
				{
					mnuItem.Data = nd;
					ctxMenu.MenuItems.Add(mnuItem);
				}
					
					if (nd.Parent == null)
					{
						mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 3),
							new EventHandler(onClearNode));
						mnuItem.Data = nd;
						ctxMenu.MenuItems.Add(mnuItem);

						mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 4),
							new EventHandler(onRemoveHandler));
						mnuItem.Data = nd;
						ctxMenu.MenuItems.Add(mnuItem);
					}
					else
					{				
						EventLinkDest tsk = nd.Parent.Tag as EventLinkDest;

						if (tsk != null && tsk.objContainerTask != null)
						{
							if (nd.Index > 0)
							{
								EventLinkDest obj1 = nd.Tag as EventLinkDest;
								if (obj1 != null)
								{
									System.Windows.Forms.TreeNode preNode = nd.Parent.Nodes[nd.Index - 1];
									EventLinkDest preObj = preNode.Tag as EventLinkDest;
									// Moving is offered only when both neighbours are on the same
									// branch, since the XOR is false only when their IsElse flags
									// agree.
									if (preObj != null && !(obj1.IsElse ^ preObj.IsElse))
									{
										mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 5),
											new EventHandler(onMoveActionUp));
										mnuItem.Data = nd;
										ctxMenu.MenuItems.Add(mnuItem);
									}
								}
							}
						
							if (nd.Index < nd.Parent.Nodes.Count - 1)
							{
								EventLinkDest obj1 = nd.Tag as EventLinkDest;
								if (obj1 != null)
								{
									System.Windows.Forms.TreeNode nextNode = nd.Parent.Nodes[nd.Index + 1];
									EventLinkDest nextObj = nextNode.Tag as EventLinkDest;
									
									if (nextObj != null && !(obj1.IsElse ^ nextObj.IsElse))
									{
										mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 6),
											new EventHandler(onMoveActionDown));
										mnuItem.Data = nd;
										ctxMenu.MenuItems.Add(mnuItem);	
									}
								}
							}
						}
					}
					
					enumNodeActionType actType = nodeActionType(nd);
					if (actType != enumNodeActionType.None)
					{
						mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 9)
							, new EventHandler(onAddAction));
						mnuItem.Data = nd;
						ctxMenu.MenuItems.Add(mnuItem);
					}
					
					EventLinkDest dest2 = nd.Tag as EventLinkDest;
					if (dest2 != null)
					{
						mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 7),
							new EventHandler(onRemoveAction));
						mnuItem.Data = nd;
						ctxMenu.MenuItems.Add(mnuItem);
	
						mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 8),
							new EventHandler(onEditAction));
						mnuItem.Data = nd;
						ctxMenu.MenuItems.Add(mnuItem);

						mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 10),
							new EventHandler(onShowDesc));
						mnuItem.Data = nd;
						ctxMenu.MenuItems.Add(mnuItem);
					}
				}

				if (HasBreakPoints())
				{
					mnuItem = new clsMenuItemData(EPControl.clsAppGlobals.objUIText.GetText(objMsg, 2),
						new EventHandler(onClearBreakPoints));
					ctxMenu.MenuItems.Add(mnuItem);
				}

				if (ctxMenu.MenuItems.Count > 0)
				{
					ctxMenu.Show(treeView1, new System.Drawing.Point(e.X, e.Y));
				}
			}
		}

		/// <summary>
		/// Reports whether actions can be added at this node: on a branch node itself, or on a
		/// child of an IF or ELSE branch. Roots and END nodes give None.
		/// </summary>
		protected static enumNodeActionType nodeActionType(System.Windows.Forms.TreeNode nd)
		{
			if (nd.Tag is EventLinkDestIf) return enumNodeActionType.IF;
			if (nd.Tag is EventLinkDestElse) return enumNodeActionType.ELSE;
			if (nd.Tag is EventLinkDestEnd) return enumNodeActionType.None;
			
			System.Windows.Forms.TreeNode pnd = nd.Parent;
			if (pnd == null) return enumNodeActionType.None;
			if (pnd.Tag is EventLinkDestIf) return enumNodeActionType.IF;
			else if (pnd.Tag is EventLinkDestElse) return enumNodeActionType.ELSE;
			return enumNodeActionType.None;
		}

		/// <summary>
		/// Returns the ELSE child of a task node when bIsElse is set, otherwise its first IF-like
		/// child that is not ELSE. Falls back to the task node itself.
		/// </summary>
		protected static System.Windows.Forms.TreeNode getTaskParentNode(System.Windows.Forms.TreeNode nd, bool bIsElse)
		{
			for (int i = 0; i < nd.Nodes.Count; i++)
			{
				if (nd.Nodes[i].Tag is EventLinkDestIf)
				{
					if (bIsElse)
					{
						if (nd.Nodes[i].Tag is EventLinkDestElse) return nd.Nodes[i];
					}
					else
					{
						if (!(nd.Nodes[i].Tag is EventLinkDestElse)) return nd.Nodes[i];
					}
				}
			}

			return nd;
		}

		/// <summary>
		/// For a branch node, returns the task node above it. For an action inside a branch,
		/// returns the task two levels up. isElse reports whether the ELSE branch was involved; any
		/// other node gives null.
		/// </summary>
		protected static System.Windows.Forms.TreeNode getTaskNode(System.Windows.Forms.TreeNode nd, out bool bIsElse)
		{
			bIsElse = false;
			if (nd.Tag is EventLinkDestElse)
			{
				bIsElse = true;
				return nd.Parent;
			}

			if (nd.Tag is EventLinkDestIf)
			{
				return nd.Parent;
			}

			if (nd.Tag is EventLinkDestEnd)
			{
				return null;
			}

			System.Windows.Forms.TreeNode pnd = nd.Parent;
			if (pnd == null) return null;
			if (pnd.Tag is EventLinkDestElse)
			{
				bIsElse = true;
				return pnd.Parent;
			}
			else if (pnd.Tag is EventLinkDestIf)
			{
				return pnd.Parent;
			}

			return null;
		}


		/// <summary>
		/// Like getTaskParentNode, but it searches deeper than the direct children, depth first,
		/// and returns null when no matching branch exists.
		/// </summary>
		public static System.Windows.Forms.TreeNode FindParentNode(System.Windows.Forms.TreeNode nd, bool isElse)
		{
			for (int i = 0; i < nd.Nodes.Count; i++)
			{
				if (nd.Nodes[i].Tag is EventLinkDestIf)
				{
					if (nd.Nodes[i].Tag is EventLinkDestElse)
					{
						if (isElse) return nd.Nodes[i];
					}
					else
					{
						if (!isElse) return nd.Nodes[i];
					}
				}
			}
			for (int i = 0; i < nd.Nodes.Count; i++)
			{
				System.Windows.Forms.TreeNode n = FindParentNode(nd.Nodes[i], isElse);
				if (n != null) return n;
			}
			return null;
		}

		/// <summary>
		/// Follows dest's ancestry one level at a time. At each level it takes the ancestor for
		/// that level, finds the matching branch below the current node, expands it, and steps into
		/// the child at that ancestor's Index. It returns the node once dest's own level is
		/// reached. At level 0 the starting node must be an event root.
		/// </summary>
		public static System.Windows.Forms.TreeNode SelectNode(System.Windows.Forms.TreeNode nd, 
			EventLinkDest dest, int level)
		{
			if (level == 0)
			{
				EventLinkLine line = nd.Tag as EventLinkLine;
				if (line != null)
				{
					EventLinkDest dest1 = GetDestByLevel(dest, 0);
					if (dest1 == null) return null;

					System.Windows.Forms.TreeNode nd1 = FindParentNode(nd, dest1.IsElse);
					if (nd1 != null)
					{
						nd1.Expand();
						if (dest1.Index >= 0 && dest1.Index < nd1.Nodes.Count)
						{
							if (dest.Level == level) return nd1.Nodes[dest1.Index];
							return SelectNode(nd1, dest, 1 + level);
						}
					}
				}
			}
			else
			{
				EventLinkDest dest1 = GetDestByLevel(dest, level);
				if (dest1 == null) return null;
				System.Windows.Forms.TreeNode nd1 = FindParentNode(nd, dest1.IsElse);
				if (nd1 != null)
				{
					nd1.Expand();
					if (dest1.Index >= 0 && dest1.Index < nd1.Nodes.Count)
					{
						if (dest.Level == level) return nd1.Nodes[dest1.Index];
						return SelectNode(nd1, dest, 1 + level);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Climbs Parent links until one has Level n, and gives null if the top is reached first.
		/// </summary>
		public static EventLinkDest GetDestByLevel(EventLinkDest dest, int n)
		{
			for (;;)
			{
				if (dest.Level == n) return dest;
				if (dest.Parent == null) return null;
				dest = dest.Parent;
			}
		}

		/// <summary>
		/// Rebuilds the map, shows only the link that owns nd, and reselects by dest's path. index
		/// within range selects that child, a negative index selects the node itself, and a
		/// too-large index selects the last child, or the node if it has no children.
		/// </summary>
		public void ReloadNode(System.Windows.Forms.TreeNode nd, int index)
		{
			EventLinkDest dest = nd.Tag as EventLinkDest;
			System.Windows.Forms.TreeNode nd1;
			for (nd1 = nd; nd1.Parent != null; nd1 = nd1.Parent){}
				
			EventLinkLine line = nd1.Tag as EventLinkLine;

			EPControl.IPerformer child;
			if (OwnerPageID == 0)
				child = frmMain.objApp;
			else 
				child = frmMain.objMainForm.findPerformer(OwnerPageID, 0, false, false) as EPControl.IPerformer;
			if (child != null) 
			{
				frmMain.objMainForm.objPrj.LoadPageEventHandlers(child);
				Reload();
				this.treeView1.Nodes.Clear();
				if (line != null)
				{
					LinkLine plink = FindLinkLine(line);
					if (plink != null)
					{
						showItemEvents(plink);
						if (treeView1.Nodes.Count > 0)
						{
							if (dest == null)
							{
								treeView1.SelectedNode = treeView1.Nodes[0];
							}
							else
							{
								System.Windows.Forms.TreeNode nd2 = SelectNode(treeView1.Nodes[0], 
									dest, 0);
								if (nd2 != null) 
								{
									if (index >= 0 && index < nd2.Nodes.Count)
									{
										treeView1.SelectedNode = nd2.Nodes[index];
									}
									else if (index < 0)
									{
										treeView1.SelectedNode = nd2;
									}
									else if (nd2.Nodes.Count > 0)
									{
										treeView1.SelectedNode = nd2.Nodes[nd2.Nodes.Count - 1];
									}
									else
									{
										treeView1.SelectedNode = nd2;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the actions chosen in frmTasks to the end of the clicked node's IF or ELSE branch.
		/// Reload then selects index = the old child count, so with 3 existing actions and 2 added,
		/// the first added one, at index 3, is selected.
		/// </summary>
		protected void onAddAction(object sender, System.EventArgs e)
		{
			clsMenuItemData item = sender as clsMenuItemData;
			if (item == null) return;
			System.Windows.Forms.TreeNode nd = item.Data as System.Windows.Forms.TreeNode;
			if (nd == null) return;

			bool isElse;
			System.Windows.Forms.TreeNode nd1 = getTaskNode(nd, out isElse);
			if (nd1 == null) return;

			System.Windows.Forms.TreeNode nd2 = getTaskParentNode(nd1, isElse);
			EventLinkDest dest = nd1.Tag as EventLinkDest;
			if (dest == null) return;
			if (dest.objContainerTask == null) return;
			frmTasks dlg = new frmTasks();
			dlg.objLib = objLib;
			dlg.dlgUsage = EPControl.enumTaskSelect.ACTForMap;
			dlg.loadData();
			dlg.Start(this);
			// A single pick returned only as an ID is wrapped into a one-element array. It counts
			// as a task when the dialog switched its usage to task selection.
			if (dlg.objRets == null && dlg.nRetID != 0)
			{
				dlg.objRets = new TaskActSelect[1];
				dlg.objRets[0] = new TaskActSelect();
				dlg.objRets[0].ActID = dlg.nRetID;
				dlg.objRets[0].Name = dlg.sRetName;
				dlg.objRets[0].IsTask = dlg.dlgUsage == EPControl.enumTaskSelect.TASKForMap;
			}
			if (dlg.objRets != null)
			{
				for (int i = 0; i < dlg.objRets.Length; i++)
				{
					if (objLib != null)
					{
						objLib.AddAction2task(dest.objContainerTask.nTaskID,
							dlg.objRets[i].ActID, dlg.objRets[i].IsTask, isElse);
					}
					else
					{
						frmMain.objMainForm.objPrj.AddAction2task(dest.objContainerTask.nTaskID,
							dlg.objRets[i].ActID, dlg.objRets[i].IsTask, isElse);
					}
				}

				Reload(nd2, nd2.Nodes.Count);
			}
		}

		/// <summary>
		/// frmDesc.LoadFlag is set only while the window is being constructed and cleared right
		/// after.
		/// </summary>
		protected void onShowDesc(object sender, System.EventArgs e)
		{
			bShowDesc = true;
			if (objDesc != null && objDesc.IsDisposed) objDesc = null;
			if (objDesc == null)
			{
				frmDesc.LoadFlag = "Map";
				objDesc = new frmDesc();
				frmDesc.LoadFlag= "";
				objDesc.Owner = this;
				objDesc.Closing += new System.ComponentModel.CancelEventHandler(objDesc_Closing);
				objDesc.Show();
			}
			else
			{
				objDesc.Show();
			}
			loadDesc(false);
		}

		/// <summary>
		/// Loads the action or task description for the selected node, or hides the window for
		/// other nodes. saveCurrent is true when the call comes from a selection change.
		/// </summary>
		protected void loadDesc(bool saveCurrent)
		{
			string sDesc;

			System.Windows.Forms.TreeNode nd = treeView1.SelectedNode;
			EventLinkDestAction act = nd.Tag as EventLinkDestAction;
			if (act != null)
			{
				if (objLib != null)
					sDesc = objLib.GetActDesc(act.ActionID);
				else
					sDesc = frmMain.objMainForm.objPrj.GetActDesc(act.ActionID);
				objDesc.LoadData(act.ActionID, true, act.objAction.sName, sDesc,
					objLib, saveCurrent);
				if (bShowDesc) objDesc.Show();
				return;
			}
				
			EventLinkDest ts = nd.Tag as EventLinkDest;
			if (ts != null)
			{
				if (objLib != null)
					sDesc = objLib.GetTaskDesc(ts.TaskID);
				else
					sDesc = frmMain.objMainForm.objPrj.GetTaskDesc(ts.TaskID);		
				objDesc.LoadData(ts.TaskID, false, ts.IF, sDesc, objLib, saveCurrent);
				if (bShowDesc) objDesc.Show();
				return;
			}
			objDesc.Hide();
		}

		/// <summary>
		/// Action nodes open frmActPerformer and copy the result back, refreshing the node text;
		/// NameSet is called for existing actions (nID not 0). Task nodes open frmTask, and
		/// Reload(nd, -1) rebuilds the tree and comes back to the task's position.
		/// </summary>
		protected void onEditAction(object sender, System.EventArgs e)
		{
			clsMenuItemData item = sender as clsMenuItemData;
			if (item == null) return;
			
			System.Windows.Forms.TreeNode nd = item.Data as System.Windows.Forms.TreeNode;
			if (nd == null) return;
			
			EventLinkDestAction act = nd.Tag as EventLinkDestAction;
			if (act != null)
			{
				EPControl.clsAction act1 = act.objAction;
				frmActPerformer dlg = new frmActPerformer();
				dlg.objLib = null;
				if (act1.nID != 0) dlg.NameSet();
				if (dlg.Start(act1, null, this))
				{
					act.objAction.SimpleCopy(dlg.objAct);
					nd.Text = act.ToString();
					// UpdateActionName() is called here because
					// the name in the "Action Library" could become old
					// if the name changed here.
					frmMain.objMainForm.UpdateActionName(dlg.objAct.nID, dlg.objAct.sName, true);
				}
				return;
			}
			
			EventLinkDest ts = nd.Tag as EventLinkDest;
			if (ts != null && ts.objContainerTask != null)	// A task node
			{
				frmTask dlg = new frmTask();
				dlg.objLib = null;
				if (dlg.Start(ts.TaskID, 1, this)) // ID is positive
				{
					ts.objContainerTask.SimpleCopy(dlg.objTask);
					frmMain.objMainForm.UpdateActionName(dlg.objTask.nTaskID, dlg.objTask.sTaskName, false);
					Reload(nd, -1);
				}
			}
		}

		/// <summary>
		/// The project deletes by task, position and ID. A nested task is identified by its negated
		/// task ID. The previous sibling is then selected, or the parent when the first child was
		/// removed, since its index becomes -1.
		/// </summary>
		protected void onRemoveAction(object sender, System.EventArgs e)
		{
			clsMenuItemData item = sender as clsMenuItemData;
			if (item == null) return;
			
			System.Windows.Forms.TreeNode nd = item.Data as System.Windows.Forms.TreeNode;
			if (nd == null) return;

			EventLinkDest dest = nd.Tag as EventLinkDest;
			if (dest == null) return;
			if (nd.Parent == null) return;

			EventLinkDest tp = nd.Parent.Tag as EventLinkDest;
			if (tp == null) return;
			if (tp.objContainerTask == null) return;

			int nIndex = nd.Index - 1;
			if (nd.Tag is EventLinkDestAction )
			{
				EventLinkDestAction act1 = nd.Tag as EventLinkDestAction;
				frmMain.objMainForm.objPrj.DelActionFromtaskByIndex(tp.objContainerTask.nTaskID,
					act1.ActionID, nd.Index, act1.IsElse);
			}
			else
			{
				frmMain.objMainForm.objPrj.DelActionFromtaskByIndex(tp.objContainerTask.nTaskID,
					0 - dest.TaskID, nd.Index, dest.IsElse);
			}

			if (nIndex == nd.Parent.Nodes.Count - 1) nIndex--;
			Reload(nd.Parent, nIndex);
		}

		/// <summary>
		/// Swaps an action with its neighbour only when both are on the same branch, in memory and
		/// in the project. The tree nodes are then swapped in place without a reload. Moving index
		/// 2 up removes it and inserts it at 1; moving it down removes the node at 3 and inserts
		/// that node at 2.
		/// </summary>
		protected void switchActions(System.Windows.Forms.TreeNode nd, bool up)
		{
			System.Windows.Forms.TreeNode pn = nd.Parent;
			if (pn == null) return;

			EventLinkDest tsk = pn.Tag as EventLinkDest;
			if (tsk == null || tsk.objContainerTask == null) return;
			int nSrc = nd.Index, nTar = nSrc + 1;
			if (up) nTar = nSrc - 1;
			if (nTar < 0 || nTar >= pn.Nodes.Count) return;
			
			EventLinkDest act1 = nd.Tag as EventLinkDest;
			if (act1 == null) return;

			System.Windows.Forms.TreeNode nd2 = pn.Nodes[nTar];
			EventLinkDest act2 = nd2.Tag as EventLinkDest;
			if (act2 == null || (act1.IsElse ^ act2.IsElse)) return;
			
			tsk.objContainerTask.SwitchActions(nSrc, nTar, act1.IsElse);
			frmMain.objMainForm.objPrj.SwitchActions(tsk.objContainerTask.nTaskID, nSrc, nTar, act1.IsElse);

			if (nSrc > nTar)
			{
				pn.Nodes.RemoveAt(nSrc);
				pn.Nodes.Insert(nTar, nd);
			}
			else
			{
				pn.Nodes.RemoveAt(nTar);
				pn.Nodes.Insert(nSrc, nd2);
			}
		}
		protected void onMoveActionUp(object sender, System.EventArgs e)
		{
			clsMenuItemData item = sender as clsMenuItemData;
			if (item == null) return;
			
			System.Windows.Forms.TreeNode nd = item.Data as System.Windows.Forms.TreeNode;
			if (nd == null) return;

			switchActions(nd, true);
		}

		protected void onMoveActionDown(object sender, System.EventArgs e)
		{
			clsMenuItemData item = sender as clsMenuItemData;
			if (item == null) return;
			
			System.Windows.Forms.TreeNode nd = item.Data as System.Windows.Forms.TreeNode;
			if (nd == null) return;
			
			switchActions(nd, false);
		}

		/// <summary>
		/// Resets each node's image to the generic event, action or task image, recursing through
		/// all children, without looking at performer icons.
		/// </summary>
		protected void onClearBreakPoints(System.Windows.Forms.TreeNode nd)
		{
			EventLinkDest dest = nd.Tag as EventLinkDest;
			if (dest == null)
			{
				nd.ImageIndex = IMG_EVENT;
				nd.SelectedImageIndex = IMG_EVENT;
			}
			else
			{
				EventLinkDestAction act = dest as EventLinkDestAction;
				if (act != null)
				{
					if (dest.IsElse)
					{
						nd.ImageIndex = IMG_ACTELSE;
						nd.SelectedImageIndex = IMG_ACTELSE;
					}
					else
					{
						nd.ImageIndex = IMG_ACTION;
						nd.SelectedImageIndex = IMG_ACTION;
					}
				}
				else
				{
					if (dest.IsElse)
					{
						nd.ImageIndex = IMG_TASKELSE;
						nd.SelectedImageIndex = IMG_TASKELSE;
					}
					else
					{
						nd.ImageIndex = IMG_TASK;
						nd.SelectedImageIndex = IMG_TASK;
					}
				}
			}

			for (int i = 0; i < nd.Nodes.Count; i++) onClearBreakPoints(nd.Nodes[i]);
		}

		/// <summary>
		/// Drops the whole shared breakpoint set, then resets the images of every node in this
		/// tree.
		/// </summary>
		protected void onClearBreakPoints(object sender, System.EventArgs e)
		{
			breaks = null;
			for (int i = 0; i < this.treeView1.Nodes.Count; i++) onClearBreakPoints(this.treeView1.Nodes[i]);
		}

		protected void onRemoveHandler(object sender, System.EventArgs e)
		{
			clsMenuItemData item = sender as clsMenuItemData;
			if (item == null) return;

			System.Windows.Forms.TreeNode nd = item.Data as System.Windows.Forms.TreeNode;
			if (nd == null) return;
			if (nd.Parent != null) return;
			
			EventLinkLine line = nd.Tag as EventLinkLine;
			if (line != null) RemoveHandler(line);
		}

		protected void onRemoveEventHandler(object sender, System.EventArgs e)
		{
			EPControl.MenuItemObject item = sender as EPControl.MenuItemObject;
			if (item == null) return;

			EventLinkLine ll = item.data as EventLinkLine;
			if (ll != null) RemoveHandler(ll);
		}

		/// <summary>
		/// A page-level event firer (ParentID -1) is deleted under the key (page ID, 0, event ID);
		/// a child is deleted under (parent ID, ID, event ID). The live event's task is cleared and
		/// the map reloaded.
		/// </summary>
		public void RemoveHandler(EventLinkLine line)
		{
			if (line.eventSource == null) return;
			if (line.eventSource.EventFirer == null) return;
			if (line.eventSource.EventFirer.ParentID == -1) // Page class events
				frmMain.objMainForm.objPrj.DeleteEventHandler(line.eventSource.EventFirer.ID, 0,line.eventSource.EventID);
			else
				frmMain.objMainForm.objPrj.DeleteEventHandler(
					line.eventSource.EventFirer.ParentID,
					line.eventSource.EventFirer.ID, line.eventSource.EventID);

			EPControl.IEvent objEvent = line.eventSource.EventFirer.getEventByID(line.eventSource.EventID);
			if (objEvent != null) objEvent.getBaseEvent().setTask(null);
			Reload();			
		}

		/// <summary>
		/// Removes only the tree node; the handler data is untouched.
		/// </summary>
		protected void onClearNode(object sender, System.EventArgs e)
		{
			clsMenuItemData item = sender as clsMenuItemData;
			if (item == null) return;

			System.Windows.Forms.TreeNode nd = item.Data as System.Windows.Forms.TreeNode;
			if (nd == null) return;
			if (nd.Parent == null) this.treeView1.Nodes.RemoveAt(nd.Index);
			else nd.Parent.Nodes.RemoveAt(nd.Index);
		}

		/// <summary>
		/// Adds a breakpoint and shows the stop image. An event root counts only when its handler
		/// is a single action, keyed (0, action ID). An action is keyed (task, action, else flag);
		/// a nested task is keyed (parent task, negated task ID, else flag).
		/// </summary>
		protected void onAddBreakPoint(object sender, System.EventArgs e)
		{
			clsMenuItemData item = sender as clsMenuItemData;
			if (item == null) return;
			
			System.Windows.Forms.TreeNode nd = item.Data as System.Windows.Forms.TreeNode;
			if (nd == null) return;

			EventLinkDest dest = nd.Tag as EventLinkDest;
			if (dest == null)
			{
				EventLinkLine line = nd.Tag as EventLinkLine;
				if (line != null && line.eventSource.LinkedObjs != null &&
					line.eventSource.LinkedObjs.objContainerTask != null &&
					line.eventSource.LinkedObjs.objContainerTask.IsAction)	// Link start icon
				{
					if (breaks == null) breaks = new BreakPoints();
					breaks.AddBreakPoint(0, line.eventSource.LinkedObjs.objContainerTask.ActionID,
										false);
					nd.ImageIndex = IMG_STOP;
					nd.SelectedImageIndex = IMG_STOP;
				}
				return;
			}

			EventLinkDestAction act = dest as EventLinkDestAction;
			if (breaks == null) breaks = new BreakPoints();
			if (act != null)
				breaks.AddBreakPoint(act.TaskID, act.ActionID, act.IsElse);
			else
				breaks.AddBreakPoint(dest.ParentTaskID, 0 - dest.TaskID, dest.IsElse);
			nd.ImageIndex = IMG_STOP;
			nd.SelectedImageIndex = IMG_STOP;
		}

		/// <summary>
		/// Removes the breakpoint under the key rules that onAddBreakPoint uses and restores the
		/// node's normal image.
		/// </summary>
		protected void onDelBreakPoint(object sender, System.EventArgs e)
		{
			clsMenuItemData item = sender as clsMenuItemData;
			if (item == null) return;
			if (breaks == null) return;
			
			System.Windows.Forms.TreeNode nd = item.Data as System.Windows.Forms.TreeNode;
			if (nd == null) return;

			EventLinkDest dest = nd.Tag as EventLinkDest;
			if (dest == null)
			{
				EventLinkLine line = nd.Tag as EventLinkLine;
				if (line != null)
				{
					if (line.eventSource.LinkedObjs != null && line.eventSource.LinkedObjs.objContainerTask != null
							&& line.eventSource.LinkedObjs.objContainerTask.IsAction)
					{
						breaks.DeleteBreakPoint(0, line.eventSource.LinkedObjs.ActionID, false);
					}
					nd.ImageIndex = IMG_EVENT;
					nd.SelectedImageIndex = IMG_EVENT;
				}
				return;
			}

			EventLinkDestAction act = dest as EventLinkDestAction;
			if (act != null)
			{
				breaks.DeleteBreakPoint(act.TaskID, act.ActionID, act.IsElse);
				restoreNodeImage(nd);
			}
			else
			{
				breaks.DeleteBreakPoint(dest.ParentTaskID, 0 - dest.TaskID, dest.IsElse);
				if (dest.IsElse)
				{
					nd.ImageIndex = IMG_TASKELSE;
					nd.SelectedImageIndex = IMG_TASKELSE;
				}
				else
				{
					nd.ImageIndex = IMG_TASK;
					nd.SelectedImageIndex = IMG_TASK;
				}
			}
		}

		/// <summary>
		/// When another page opens, the icons for that page become in scope and get the live page
		/// object. When this map's own page opens, the whole map reloads.
		/// </summary>
		public void OnPageOpened(EPControl.EPForm page)
		{
			if (page.ID != OwnerPageID)
			{
				for (int i = 0; i < this.Controls.Count; i++)
				{
					MapObject o = this.Controls[i] as MapObject;
					if (o == null) continue;
					if (o.Performer == null) continue;
					if (o.Performer.ParentID != -1) continue;	// Should not be a child of a page
					if (o.Performer.ID != page.ID) continue;	// Should be the page to be opened
					o.InScope = true;
					o.Performer = page;		// Replace the temproary page object
				}
				return;
			}
			// Reload because unable to know whether 
			// the children are loaded in this page
			reLoad(null, null);
		}

		/// <summary>
		/// Clears the property list if it shows the closed page or one of its children, and marks
		/// the icons of that page and of its children as out of scope.
		/// </summary>
		public void OnPageClosed(EPControl.IPerformer Performer)
		{
			if (Performer == null) return;

			if (lstProperty.objPerformer != null)
			{
				EPControl.IPerformer child = lstProperty.objPerformer as EPControl.IPerformer;
				if (child != null)
				{
					if (child.ParentID == -1)
					{
						if (Performer.ID == child.ID)
							lstProperty.Items.Clear();
					}
					else
					{
						if (Performer.ID == child.ParentID)
							lstProperty.Items.Clear();
					}
				}
			}

			for(int i = 0; i < this.Controls.Count; i++)
			{
				MapObject obj = this.Controls[i] as MapObject;
				if (obj != null) 
				{
					if (obj.Performer != null)
					{
						if (obj.Performer.ParentID == -1)		// Map a page
						{
							if (obj.Performer.ID == Performer.ID) 
								obj.InScope = false;
						}
						else if (obj.Performer.ParentID == Performer.ID)
							obj.InScope = false;
					}
				}
			}
		}

		public void OnAppClose()
		{
			debugState = enumMapDebugState.DESIGN;
			showButtons();
			if (currentBreak != null) currentBreak.Break = false;
		}

		/// <summary>
		/// DESIGN enables play, step and step over and disables stop. PAUSE enables all four. RUN
		/// and DISABLE enable only stop.
		/// </summary>
		protected void showButtons()
		{
			switch (debugState)
			{
				case enumMapDebugState.DESIGN:
					picPlay.Visible 		= true;
					picPlayDisable.Visible	= false;
					picStep.Visible			= true;
					picStepDisable.Visible	= false;
					picStepOver.Visible		= true;
					picStepOverDisable.Visible=false;
					picStop.Visible			= false;
					picStopDisable.Visible	= true;
					break;
				case enumMapDebugState.PAUSE:
					picPlay.Visible 		= true;
					picPlayDisable.Visible	= false;
					picStep.Visible			= true;
					picStepDisable.Visible	= false;
					picStepOver.Visible		= true;
					picStepOverDisable.Visible=false;
					picStop.Visible			= true;
					picStopDisable.Visible	= false;
					break;
				case enumMapDebugState.RUN:
					picPlay.Visible 		= false;
					picPlayDisable.Visible	= true;
					picStep.Visible			= false;
					picStepDisable.Visible	= true;
					picStepOver.Visible		= false;
					picStepOverDisable.Visible=true;
					picStop.Visible			= true;
					picStopDisable.Visible	= false;
					break;
				case enumMapDebugState.DISABLE:
					picPlay.Visible 		= false;
					picPlayDisable.Visible	= true;
					picStep.Visible			= false;
					picStepDisable.Visible	= true;
					picStepOver.Visible		= false;
					picStepOverDisable.Visible=true;
					picStop.Visible			= true;
					picStopDisable.Visible	= false;
					break;
			}
		}

		/// <summary>
		/// Used by showBreakPoint on every map other than the one that shows the paused node.
		/// </summary>
		public void DisableExecute()
		{
			debugState = enumMapDebugState.DISABLE;
			showButtons();
		}

		/// <summary>
		/// Resets a subtree to its plain colours: light blue for else actions, white for everything
		/// else.
		/// </summary>
		protected void restoreNodeColor(System.Windows.Forms.TreeNode nd)
		{
			EventLinkDest dest = nd.Tag as EventLinkDest;
			if (dest != null)
			{
				if (dest.IsElse) nd.BackColor = System.Drawing.Color.LightSkyBlue;
				else nd.BackColor = System.Drawing.Color.White;
			}
			else
			{
				nd.BackColor = System.Drawing.Color.White;
			}

			for (int i = 0; i < nd.Nodes.Count; i++) restoreNodeColor(nd.Nodes[i]);
		}

		/// <summary>
		/// Finds the event root for the notification's sender and event. ActionIdx -1 means a task
		/// is starting, so its child task node is returned after colours are reset. Task ID 0
		/// returns the root itself. Otherwise the notification's parent chain is climbed to level
		/// 1, setting each parent's Child link, and findActionNode descends from the matching top
		/// task node.
		/// </summary>
		protected System.Windows.Forms.TreeNode FindActionNode(EPControl.ActionNotify notify)
		{
			System.Windows.Forms.TreeNode nd = FindEventNode(notify);
			if (nd != null)
			{
				if (notify.ActionIdx == -1)
				{
					for (int i = 0; i < nd.Nodes.Count; i++)
					{
						EventLinkDest ld = nd.Nodes[i].Tag as EventLinkDest;
						if (ld != null && ld.TaskID == notify.TaskID)
						{
							restoreNodeColor(nd);
							return nd.Nodes[i];
						}
					}
					return null;
				}
				else if (notify.TaskID == 0)	// A timer action
				{
					return nd;
				}
				else
				{
					EPControl.ActionNotify n = notify;
					while (n.Parent != null)
					{
						if (n.Level == 1) break;
						n.Parent.Child = n;
						n = n.Parent;
					}
					for (int i = 0; i < nd.Nodes.Count; i++)
					{
						EventLinkDest ld = nd.Nodes[i].Tag as EventLinkDest;
						if (ld != null && ld.TaskID == n.TaskID)
						{
							return findActionNode(nd.Nodes[i], n);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Picks the ELSE or IF branch by the notification's IsElse flag, takes the child at
		/// ActionIdx, and continues through Child links until the deepest notification is reached.
		/// </summary>
		protected System.Windows.Forms.TreeNode findActionNode(System.Windows.Forms.TreeNode parentNode, EPControl.ActionNotify notify)
		{
			System.Windows.Forms.TreeNode nd = null;
			for (int i = 0; i < parentNode.Nodes.Count; i++)
			{
				if (parentNode.Nodes[i].Tag is EventLinkDestIf)
				{
					if (parentNode.Nodes[i].Tag is EventLinkDestElse)
					{
						if (notify.IsElse)
						{
							nd = parentNode.Nodes[i];
							break;
						}
					}
					else
					{
						if (!notify.IsElse)
						{
							nd = parentNode.Nodes[i];
							break;
						}
					}
				}
			}

			if (nd != null)
			{
				if (notify.ActionIdx >= 0 && notify.ActionIdx < nd.Nodes.Count)
				{
					if (notify.Child != null) return findActionNode(nd.Nodes[notify.ActionIdx], notify.Child);
					return nd.Nodes[notify.ActionIdx];
				}
            }

			return null;
		}

		/// <summary>
		/// Matches root nodes by the event firer's ParentID and ID and by the event ID.
		/// </summary>
		protected System.Windows.Forms.TreeNode FindEventNode(EPControl.ActionNotify notify)
		{
			EPControl.IPerformer p = notify.Sender as EPControl.IPerformer;
			if (p == null) return null;

			for (int i = 0; i < treeView1.Nodes.Count; i++)
			{
				EventLinkLine line = treeView1.Nodes[i].Tag as EventLinkLine;
				if (line == null) continue;
				if (line.eventSource == null) continue;
				if (line.eventSource.EventFirer == null) continue;
				if (line.eventSource.EventFirer.ParentID == p.ParentID
					&& line.eventSource.EventFirer.ID == p.ID
					&& line.eventSource.EventID == notify.EventID)
				{
					return treeView1.Nodes[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the line that runs from the event firer's icon to the action executer's icon and
		/// carries an entry for the notified event.
		/// </summary>
		public LinkLine FindLinkLine(EPControl.ActionNotify notify)
		{
			EPControl.IPerformer a = notify.ActionExecuter;
			if (a == null) return null;
			
			if (mapLinks != null)
			{
				EPControl.IPerformer ev = notify.EventFirer;
				if (ev != null)
				{
					int nLen = mapLinks.Count;
					for (int i = 0; i < nLen; i++)
					{
						LinkLine line = mapLinks[i] as LinkLine;
						if (line == null) continue;
						if (line.objEnd == null) continue;
						if (line.objEnd.Performer == null) continue;
						if (line.objEnd.Performer.ParentID != a.ParentID) continue;
						if (line.objEnd.Performer.ID != a.ID) continue;
						if (line.objStart == null) continue;
						if (line.objStart.Performer == null) continue;
						if (line.objStart.Performer.ParentID != ev.ParentID) continue;
						if (line.objStart.Performer.ID != ev.ID) continue;
						if (line.destList == null) continue;
						int nLen2 = line.destList.Count;
						for (int j = 0; j < nLen2; j++)
						{
							EventLinkLine l = line.destList[j] as EventLinkLine;
							if (l == null) continue;
							if (l.eventSource == null) continue;
							if (l.eventSource.EventID != notify.EventID) continue;
							return line;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first icon whose performer has the same ParentID and ID as p.
		/// </summary>
		public MapObject FindIcon(EPControl.IPerformer p)
		{
			for (int i = 0; i < this.Controls.Count; i++)
			{
				MapObject obj = this.Controls[i] as MapObject;
				if (obj == null) continue;
				if (obj.Performer.ParentID != p.ParentID) continue;
				if (obj.Performer.ID != p.ID) continue;
				return obj;
			}
			return null;
		}

		/// <summary>
		/// Returns the line carrying an entry for the same event as linkNode.
		/// </summary>
		public LinkLine FindLinkLine(EventLinkLine linkNode)
		{
			if (mapLinks != null)
			{
				int nLen = mapLinks.Count;
				for (int i = 0; i < nLen; i++)
				{
					LinkLine line = mapLinks[i] as LinkLine;
					if (line == null) continue;
					if (line.destList == null) continue;

					int nLen2 = line.destList.Count;
					for (int j = 0; j < nLen2; j++)
					{
						EventLinkLine l = line.destList[j] as EventLinkLine;
						if (linkNode.IsSameEvent(l)) return line;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Colours green the node, every earlier sibling and all their descendants, leaving IF-like
		/// branch nodes uncoloured.
		/// </summary>
		protected void markFinishedNodes(System.Windows.Forms.TreeNode nd)
		{
			if (!(nd.Tag is EventLinkDestIf)) nd.BackColor = System.Drawing.Color.Green;
			if (nd.Parent != null)
			{
				for (int i = nd.Index - 1; i >= 0; i--) markFinishedNodes(nd.Parent.Nodes[i]);
			}
			for (int i = 0; i < nd.Nodes.Count; i++) markFinishedNodes2(nd.Nodes[i]);
		}

		protected void markFinishedNodes2(System.Windows.Forms.TreeNode nd)
		{
			if (!(nd.Tag is EventLinkDestIf)) nd.BackColor = System.Drawing.Color.Green;
			for (int i = 0; i < nd.Nodes.Count; i++) markFinishedNodes2(nd.Nodes[i]);
		}

		/// <summary>
		/// If the node is not in the tree, the notification's line is loaded and the search
		/// repeated. The nodes before the located node are then marked finished. The executing node
		/// turns red with the IMG_BREAKPT image, its line is flagged, and its ancestors are
		/// expanded. It relies on currentMap being this map, which showBreakPoint sets before
		/// calling it.
		/// </summary>
		public void MarkExecutingNode(EPControl.ActionNotify notify)
		{
			System.Windows.Forms.TreeNode nd = FindActionNode(notify);
			if (nd == null)
			{
				// The map may not be loaded particularly when the map
				// is linked from a wzrd step
				LinkLine line = FindLinkLine(notify);
				if (line != null) showItemEvents(line);
				nd = currentMap.FindActionNode(notify);
				if (nd != null)
				{
					if (nd.Index > 0)
					{
                        if (nd.Parent != null) markFinishedNodes(nd.Parent.Nodes[nd.Index - 1]);
					}
					else
					{
						// For a first child, the nearest ancestor with an earlier sibling is
						// found, and that sibling's subtree is marked finished.
						System.Windows.Forms.TreeNode p = nd.Parent;
						// Find a node with index > 0 as its parent while its parent has a parent
						while (p != null)
						{
							if (p.Index > 0) break;
							p = p.Parent;
						}
						if (p != null && p.Parent != null)
						{
							markFinishedNodes(p.Parent.Nodes[p.Index - 1]);
						}
					}
				}
			}
			ndExecuting = nd;
			if (ndExecuting != null)
			{
				LinkLine line = FindLinkLine(notify);
				if (line != null)
				{
					line.State = enumLineState.BreakPoint;
					line.Reset();
				}

				ndExecuting.BackColor = System.Drawing.Color.Red;
				ndExecuting.ImageIndex = IMG_BREAKPT;
				ndExecuting.SelectedImageIndex = IMG_BREAKPT;

				while (nd != null)
				{
					nd.Expand();
					nd = nd.Parent;
				}

				currentMap.ndExecuting.EnsureVisible();
			}
		}

		/// <summary>
		/// Fast path: from the executing node, a notification for the same event and task moves to
		/// the sibling at ActionIdx, and a different task moves into a later sibling task node with
		/// that ID. Otherwise it chooses the application map for page 0 or the page map for the
		/// sender's page, and searches it with FindActionNode. currentMap is updated as a side
		/// effect.
		/// </summary>
		static protected bool findCurrentAction(EPControl.ActionNotify notify)
		{
			bool bFound = false;
			if (notify.Task == null) return false;

			EPControl.IPerformer p = notify.Sender as EPControl.IPerformer;
			if (p == null) return false;
		
			if (currentMap != null && notify.ActionIdx >= 0 && currentMap.ndExecuting != null)
			{
				EventLinkDestAction a = currentMap.ndExecuting.Tag as EventLinkDestAction;
				if (a != null)
				{
					if (a.LinkSource != null && a.LinkSource.EventFirer != null &&
						a.LinkSource.EventFirer.ID == p.ID &&
						a.LinkSource.EventFirer.ParentID == p.ParentID &&
						a.LinkSource.EventID == notify.EventID)
					{
						if (a.TaskID == notify.TaskID)
						{
							if (notify.ActionIdx < currentMap.ndExecuting.Parent.Nodes.Count)
							{
								currentMap.ndExecuting = currentMap.ndExecuting.Parent.Nodes[notify.ActionIdx];
								bFound = true;
							}
						}
						else
						{
							for (int i = 1 + currentMap.ndExecuting.Index; i < currentMap.ndExecuting.Parent.Nodes.Count; i++)
							{
								EventLinkDestAction a2 = currentMap.ndExecuting.Parent.Nodes[i].Tag as EventLinkDestAction;
								if (a2 == null)
								{
									EventLinkDest d = currentMap.ndExecuting.Parent.Nodes[i].Tag as EventLinkDest;
									if (d != null)
									{
										if (d.TaskID == notify.TaskID)
										{
											if (notify.ActionIdx < currentMap.ndExecuting.Parent.Nodes[i].Nodes.Count)
											{
												currentMap.ndExecuting = currentMap.ndExecuting.Parent.Nodes[i].Nodes[notify.ActionIdx];
												bFound = true;
											}
											break;
										}
									}
								}
							}
						}
					}
				}
			}

			if (!bFound)
			{
				int nPageID = 0;
				if (p.ParentID <= 0)
					nPageID = p.ID;
				else
					nPageID = p.ParentID;
	
				if (nPageID == 0)	// Looking for ESPOP
				{
					if (frmMain.objMap != null)
					{
						currentMap = frmMain.objMap;
						bFound = true;
					}
				}
				else
				{				
					for (int i = 0; frmMain.pageMaps != null && i < frmMain.pageMaps.Length; i++)
					{
						if (frmMain.pageMaps[i] != null)
						{
							if (frmMain.pageMaps[i].MapPageID == nPageID)
							{
								currentMap = frmMain.pageMaps[i];
								bFound = true;
								break;
							}
						}
					}
				}
				
				if (bFound)
				{
					bFound = false;
					System.Windows.Forms.TreeNode nd = currentMap.FindActionNode(notify);
					if (nd != null)
					{
						currentMap.ndExecuting = nd;
						bFound = true;
					}
				}
			}

			return bFound;
		}

		/// <summary>
		/// Records the debug ID so notifications from other runs pass as SubThread. It disables
		/// every map except the one for the sender's page, opening that page map if needed, marks
		/// the node, and brings the map to the top in the paused state.
		/// </summary>
		static protected bool showBreakPoint(EPControl.ActionNotify notify)
		{
			currentDebugID = notify.DebugID;

			int nPageID = 0;
			EPControl.IPerformer p = notify.Sender as EPControl.IPerformer;
			if (p != null)
			{
				if (p.ParentID == -1)
					nPageID = p.ID;
				else
					nPageID = p.ParentID;
			}

			frmMap map = null;
			if (frmMain.objMap != null) frmMain.objMap.DisableExecute();
			for (int i = 0; frmMain.pageMaps != null && i < frmMain.pageMaps.Length; i++)
			{
				if (frmMain.pageMaps[i] != null)
					if (frmMain.pageMaps[i].OwnerPageID == nPageID) map = frmMain.pageMaps[i];
					else frmMain.pageMaps[i].DisableExecute();
			}

			if (map == null) map = frmMain.objMainForm.OpenPageMap(nPageID);

			currentMap = map;
			if (map != null) map.MarkExecutingNode(notify);

			if (currentMap != null)
			{
				debugState = enumMapDebugState.PAUSE;
				currentMap.showButtons();
				currentMap.TopMost = true;
				currentMap.Show();
				return true;
			}			
			return false;
		}

		/// <summary>
		/// Returns false when execution should pause here and true when it should continue.
		/// StepInto pauses every time. StepOver pauses when there is no earlier break, or when the
		/// notification's level is at or above the break's level: paused at level 2, a level 3
		/// notification runs on and level 2 or 1 pauses. Otherwise only breakpoints pause.
		/// </summary>
		static protected bool onNotifyExecute(object sender)
		{
			if (debugState == enumMapDebugState.DESIGN) return true;
			EPControl.ActionNotify notify = sender as EPControl.ActionNotify;
			if (notify == null) return true;
			
			if (currentDebugID != 0 && notify.DebugID != currentDebugID)
			{
				notify.SubThread = true;
				return true;
			}
		
			bool bFound = findCurrentAction(notify);
			bool bPause = false;
			if (stepType == enumStepType.StepInto)
			{
				bPause = true;
			}
			else
			{
				if (stepType == enumStepType.StepOver)
				{
					if (currentBreak == null)
					{
						bPause = true;
					}
					else
					{
						if (notify.Level <= currentBreak.Level) bPause = true;
					}
				}

				if (!bPause)
				{
					// Breakpoint keys: a task start is (0, negated task ID), an action list is
					// (task, negated action ID), and a single action is (task, action), each with
					// the else flag.
					if (notify.ActionIdx == -1) bPause = IsAtBreakPoint(0, 0 - notify.TaskID, notify.IsElse);
					else if (notify.IsActionList)
						bPause = IsAtBreakPoint(notify.TaskID, 0 - notify.ActionID, notify.IsElse);
					else bPause = IsAtBreakPoint(notify.TaskID, notify.ActionID, notify.IsElse);
				}
			}
		
			notify.Break = bPause;

			if (bPause == true)
			{
				debugState = enumMapDebugState.PAUSE;
				showBreakPoint(notify);
				currentBreak = notify;
				return false;
			}

			// When the run continues, the node that was executing is restored and turned green,
			// and its line is marked executed.
			if (bFound)
			{
				if (currentMap != null && currentMap.ndExecuting != null)
				{
					currentMap.restoreNodeImage(currentMap.ndExecuting);
					currentMap.ndExecuting.BackColor = System.Drawing.Color.Green;

					LinkLine line = currentMap.FindLinkLine(notify);
					if (line != null)
					{
						line.State = enumLineState.Executed;
						line.Reset();
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Chooses the image a node shows when no breakpoint marker is overriding it. Roots get the
		/// event image. Actions get the stop image when they have a breakpoint, otherwise their
		/// owner's icon, falling back to the generic image. Tasks get the stop, else-task or task
		/// image.
		/// </summary>
		protected void restoreNodeImage(System.Windows.Forms.TreeNode nd)
		{
			if (nd.Parent == null)	// Event
			{
				nd.ImageIndex = frmMap.IMG_EVENT;
				nd.SelectedImageIndex = frmMap.IMG_EVENT;
				return;
			}
			
			EventLinkDestAction dest = nd.Tag as EventLinkDestAction;
			if (dest != null)	// Action
			{
				if (IsAtBreakPoint(dest.TaskID, dest.ActionID, dest.IsElse))
				{
					nd.SelectedImageIndex = IMG_STOP;
					nd.ImageIndex = IMG_STOP;
					return;
				}
				
				EPControl.IPerformer p = null;
				if (dest.ActionOwner != null) p = dest.ActionOwner.Performer;
				if (p == null && dest.objAction != null) p = dest.objAction.Performer;
				if (p != null)
				{
					int nImgIdx = GetImageIndex(p);
					if (nImgIdx <= 0)
					{
						if (dest.IsElse) nImgIdx = IMG_ACTELSE;
						else nImgIdx = IMG_ACTION;
					}

					nd.SelectedImageIndex = nImgIdx ;
					nd.ImageIndex = nImgIdx ;
					return;
				}
			}
			else	// Task
			{
				EventLinkDest dest2 = nd.Tag as EventLinkDest;
				if (dest2 != null)
				{
					if (IsAtBreakPoint(dest2.ParentTaskID, 0 - dest2.TaskID, false))
					{
						nd.SelectedImageIndex = IMG_STOP;
						nd.ImageIndex = IMG_STOP;
						return;
					}
					if (dest2.IsElse)
					{
						nd.SelectedImageIndex = IMG_TASKELSE;
						nd.ImageIndex = IMG_TASKELSE;
						return;
					}
					nd.SelectedImageIndex = IMG_TASK;
					nd.ImageIndex = IMG_TASK;
				}
			}
		}

		static protected bool onNotifyTaskFinish(object sender)
		{
			// Clears the recorded thread only when the finishing task runs on that same thread.
			if (currentThreadID == GetCurrentThreadId()) currentThreadID = 0;
			return true;
		}
	
		/// <summary>
		/// Removes and returns the last call stack entry, or null when the stack is missing or
		/// empty.
		/// </summary>
		static protected CallStackNode popFromCallStack()
		{
			CallStackNode bVal = null;
			if (callStack != null && callStack.Last != null)
			{
				bVal = (CallStackNode)callStack.Last.Value;
				callStack.RemoveLast();
			}
			
			return bVal;
		}
	
		static public void ResetDebugState()
		{
			debugState = enumMapDebugState.DESIGN;
			if (currentMap != null) currentMap.ndExecuting = null;
			currentMap = null;
		}

		/// <summary>
		/// Greens the node that was paused, marks its line executed, and clears the break flag,
		/// letting the paused action continue.
		/// </summary>
		static public void ReleasePause()
		{
			if (currentMap != null && currentMap.ndExecuting != null)
			{
				currentMap.restoreNodeImage(currentMap.ndExecuting);
				currentMap.ndExecuting.BackColor = System.Drawing.Color.Green;
			}
			
			if (currentBreak != null)
			{
				if (currentMap != null)
				{
					LinkLine line = currentMap.FindLinkLine(currentBreak);
					if (line != null) 
					{
						line.State = enumLineState.Executed;
						line.Reset();
					}
				}
				currentBreak.Break = false;
			}
		}

		/// <summary>
		/// Breakpoints are saved and pending UI events processed before the run starts. The debug
		/// callbacks are installed before Run is called. Once Run returns, every map's lines that
		/// did not run are reset.
		/// </summary>
		protected void run()
		{
			showButtons();
			BreakPoints.SaveBreakPoints(breaks);
			System.Windows.Forms.Application.DoEvents();
			currentDebugID = 0;
			frmMain.bMapDebug = true;
			
			DebugState = enumMapDebugState.PAUSE; //to enable stepgo ...
			
			frmMain.objMainForm.OnDebug = new EPControl.NotifyFramework(frmMap.onNotifyExecute);
			frmMain.objMainForm.OnDebugTaskFinish = new EPControl.NotifyFramework(frmMap.onNotifyTaskFinish);
			frmMain.objMainForm.Run();
			if (frmMain.objMap != null) frmMain.objMap.ResetUnexecuted();
			if (frmMain.pageMaps != null) 
			{
				for (int i = 0; i < frmMain.pageMaps.Length; i++)
					if (frmMain.pageMaps[i] != null) frmMain.pageMaps[i].ResetUnexecuted();
			}
		}

		public void ResetUnexecuted()
		{
			if (mapLinks != null)
			{
				for (int i = 0; i < mapLinks.Count; i++)
				{
					LinkLine line = mapLinks[i] as LinkLine;
					if (line != null) line.ResetUnexecuted();
				}
			}
		}

		/// <summary>
		/// From design it starts a run; from pause it releases the pause and switches to free
		/// running.
		/// </summary>
		private void picPlay_Click(object sender, System.EventArgs e)
		{
			stepType = enumStepType.Run;

			if (debugState == enumMapDebugState.DESIGN)
			{
				debugState = enumMapDebugState.RUN;
				run();
			}
			else if (debugState == enumMapDebugState.PAUSE)
			{
				stepType = enumStepType.Run;
				debugState = enumMapDebugState.RUN;
				showButtons();
				ReleasePause();
			}
		}

		/// <summary>
		/// Clears any pause before returning the main form to design mode.
		/// </summary>
		private void picStop_Click(object sender, System.EventArgs e)
		{
			if (debugState != enumMapDebugState.DESIGN) 
			{
				debugState = enumMapDebugState.DESIGN;
				if (currentBreak != null) currentBreak.Break = false;
				System.Windows.Forms.Application.DoEvents();
				frmMain.objMainForm.EnterDesign();
				showButtons();
			}
		}

		/// <summary>
		/// Starting from design enters pause first, so the first notification stops. During a pause
		/// it releases the current break, and the next notification stops because StepInto pauses
		/// every time.
		/// </summary>
		private void picStep_Click(object sender, System.EventArgs e)
		{
			stepType = enumStepType.StepInto;
			if (debugState == enumMapDebugState.DESIGN)
			{
				frmMain.bMapDebug = true;
				debugState = enumMapDebugState.PAUSE;
				run();
				return;
			}
			ReleasePause();
		}

		/// <summary>
		/// Works like step, except that on resume only notifications at or above the paused level
		/// stop.
		/// </summary>
		private void picStepOver_Click(object sender, System.EventArgs e)
		{
			stepType = enumStepType.StepOver;
			if (debugState == enumMapDebugState.DESIGN)
			{
				frmMain.bMapDebug = true;
				debugState = enumMapDebugState.PAUSE;
				run();
				return;
			}
			ReleasePause();
		}

		[System.Runtime.InteropServices.DllImport("Gdi32")] 
		static private extern int SetROP2(IntPtr hdc, int fnDrawMode);

		[System.Runtime.InteropServices.DllImport("User32")] 
		static private extern IntPtr GetDC(IntPtr hWnd);

		[System.Runtime.InteropServices.DllImport("User32")] 
		static private extern int ReleaseDC(IntPtr hWnd , IntPtr hDC); 

		[System.Runtime.InteropServices.DllImport("Gdi32")] 
		static private extern bool MoveToEx(IntPtr hdc, int X, int Y, IntPtr lpPoint);

		[System.Runtime.InteropServices.DllImport("Gdi32")] 
		static private extern bool LineTo(IntPtr hdc, int nXEnd, int nYEnd); 

		[System.Runtime.InteropServices.DllImport("Kernel32")] 
		static private extern uint GetCurrentThreadId(); 

		/// <summary>
		/// Erases the previous rubber-band line by drawing it again in invert mode, then draws the
		/// new one to the pointer. For example, a line from (100,150) to (200,150) is redrawn to
		/// erase it, and a new one is drawn to (220,170).
		/// </summary>
		private void frmMap_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (objEvent == null) return;
			IntPtr hdc = GetDC(this.Handle); 
			SetROP2(hdc,R2_NOT);
			MoveToEx(hdc,xStart,yStart, IntPtr.Zero);
			LineTo(hdc,xEnd,yEnd);
			xEnd = e.X;
			yEnd = e.Y;
			MoveToEx(hdc,xStart,yStart, IntPtr.Zero);
			LineTo(hdc,xEnd,yEnd);
			ReleaseDC(this.Handle,hdc);
		}

		/// <summary>
		/// Erases the last rubber-band line and restores the event icon's image, ending any link
		/// drag.
		/// </summary>
		private void frmMap_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (objEvent != null)
			{
				IntPtr hdc = GetDC(this.Handle); 
				SetROP2(hdc,R2_NOT);
				MoveToEx(hdc,xStart,yStart, IntPtr.Zero);
				LineTo(hdc,xEnd,yEnd);
				ReleaseDC(this.Handle,hdc);
				objEvent.RestoreOriginImage();
			}
			objEvent = null;
			this.Capture = false;
		}

		#region IUIText Members

		/// <summary>
		/// Returns the form and its menu messages as the two text sources.
		/// </summary>
		public EPControl.IUIText[] GetAllUI()
		{
			EPControl.IUIText[] objs = new EPControl.IUIText[2];
			objs[0] = this;
			objs[1] = objMsg;
			return objs;
		}
		
		public void SetUIText(object sender, System.EventArgs e)
		{
			this.Text = EPControl.clsAppGlobals.objUIText.GetText(this, 0);
			EPControl.clsAppGlobals.objUIText.SetUIText(this);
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
				return (ushort)this.txtUI.Length;
			}
		}
		
		public ushort CategoryID
		{
			get
			{
				return 0;
			}
		}
		
		public ushort SubsetID
		{
			get
			{
				return frmMap.nSubsetID;
			}
		}
		
		public string DefaultText(ushort index)
		{
			return this.txtUI[index];
		}
		
		/// <summary>
		/// Text ID is CategoryID (0) plus index plus SubsetID, so index 2 gives SubsetID + 2.
		/// </summary>
		public ushort TextID(ushort index)
		{
			return (ushort)(this.CategoryID + index + this.SubsetID);
		}


		#endregion


		private void picSepL_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Y0 = e.Y;
		}
		
		/// <summary>
		/// picSepL moves only while it stays more than 10 pixels from the top and more than 5
		/// pixels above picSep. The logic editor takes up the difference, so picSep stays put.
		/// </summary>
		private void picSepL_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			
			int nTop = picSepL.Top + e.Y - Y0;
			if (nTop < picSep.Top - 5 && nTop > 10)
			{
				picSepL.Top = nTop;
				treeView1.Height = picSepL.Top;
				logicExpCtrl1.Top = picSepL.Top + picSepL.Height;
				logicExpCtrl1.Height = picSep.Top - logicExpCtrl1.Top;
			}
		}

		/// <summary>
		/// Image indices come from imgMan, which uses imageList1.
		/// </summary>
		public int GetImageIndex(EPControl.IPerformer p)
		{
			return imgMan.GetImageIndex(p);
		}

		public bool UseDefaultIcon
		{
			get	{
				return false;
			}
		}

		public int StandardImage(enumProjectIcons ico)
		{
			return 0;
		}
		public EPControl.LibItemData GetLibItem() { return null;}
	
		public EPControl.enumChildCreation CreationType
		{
			get	{
				return EPControl.enumChildCreation.ECC_NORMAL;
			}
		}
		
		/// <summary>
		/// Drops the reference so the next description request builds a new window.
		/// </summary>
		private void objDesc_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			objDesc = null;
		}
	
	}
}
