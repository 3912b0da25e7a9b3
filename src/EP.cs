/*
 * Provides three editor windows and two event-argument classes. frmAds is a borderless, topmost
 * picture window; timers make it show itself, hide or close, and a click opens a web address.
 * FRMbox is a transparent outline window dragged over the designer: on each left-button mouse move
 * it judges the drop target under the cursor and sets the cursor to match, and on release it moves
 * the dragged control into the accepted container and raises OnFinish with an EventArgsSizing.
 * frmChangePass checks its inputs, logs in with the current password and sets the new one. It
 * keeps any exception and rethrows it from Start once the dialog has returned.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using EPControl;

namespace EP {
/// <summary>
/// Summary description for frmAds.
/// </summary>
internal class frmAds : System.Windows.Forms.Form {
	/// <summary>
	/// Shared by every instance. When above zero, the constructor starts timer1, and timer1_Tick
	/// closes the window once nCnt passes this value.
	/// </summary>
	internal static int nMax = -1;
	/// <summary>
	/// A shared tick counter that starts at -1. For example, with nMax=3 the constructor raises it
	/// to 0, and ticks take it to 1, 2, 3 and 4; the window closes on the fourth one-minute tick,
	/// because only 4 &gt; 3.
	/// </summary>
	internal static int nCnt = -1;
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.PictureBox pictureBox3;
	private System.Windows.Forms.Timer timer1;
	private System.Windows.Forms.Button btClose;
	private System.Windows.Forms.Button button1;
	private System.Windows.Forms.Timer timer2;
	private string sWeb = "http://www.vendor.example";

	public frmAds() {
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
		// Takes the core value of objApp[37] as a file path. If the path is empty or the file is
		// missing, the image embedded by the designer stays. A failed load is ignored, so the
		// window still opens.
		string sFile = (string)EPControl.clsProperty.ToString(frmMain.objApp[37].objProperty.getCoreValue());

		sFile = EPControl.clsPropFile.GetFilePath(sFile);
		if (sFile.Length > 0) {
			if (System.IO.File.Exists(sFile)) {
				try {
					pictureBox3.Image = Image.FromFile(sFile);
				}
				catch {
				}
			}
		}
		// Replaces the field initializer; pictureBox3_Click opens whatever address this returns.
		sWeb = dlgRegDesc.WebSite();
		// timer1 ticks every 60000 ms only when this holds. timer2 is already enabled by the
		// designer and ticks every 120000 ms in every case.
		if (nMax > 0) {
			timer1.Enabled = true;
			nCnt++;
		}
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing) {
			if(components != null) {
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAds));
		this.pictureBox3 = new System.Windows.Forms.PictureBox();
		this.timer1 = new System.Windows.Forms.Timer(this.components);
		this.btClose = new System.Windows.Forms.Button();
		this.button1 = new System.Windows.Forms.Button();
		this.timer2 = new System.Windows.Forms.Timer(this.components);
		this.SuspendLayout();
		// 
		// pictureBox3
		// 
		this.pictureBox3.Cursor = System.Windows.Forms.Cursors.Hand;
		this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
		this.pictureBox3.Location = new System.Drawing.Point(0, 0);
		this.pictureBox3.Name = "pictureBox3";
		this.pictureBox3.Size = new System.Drawing.Size(304, 208);
		this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		this.pictureBox3.TabIndex = 6;
		this.pictureBox3.TabStop = false;
		this.pictureBox3.Click += new System.EventHandler(this.pictureBox3_Click);
		this.pictureBox3.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox3_MouseMove);
		this.pictureBox3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox3_MouseDown);
		// 
		// timer1
		// 
		this.timer1.Interval = 60000;
		this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
		// 
		// btClose
		// 
		this.btClose.BackColor = System.Drawing.Color.DodgerBlue;
		this.btClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.btClose.ForeColor = System.Drawing.Color.Lime;
		this.btClose.Location = new System.Drawing.Point(264, 176);
		this.btClose.Name = "btClose";
		this.btClose.Size = new System.Drawing.Size(32, 24);
		this.btClose.TabIndex = 7;
		this.btClose.Text = "OK";
		this.btClose.Click += new System.EventHandler(this.btClose_Click);
		// 
		// button1
		// 
		this.button1.Location = new System.Drawing.Point(32, 64);
		this.button1.Name = "button1";
		this.button1.Size = new System.Drawing.Size(264, 23);
		this.button1.TabIndex = 8;
		this.button1.Text = "Purchase online";
		this.button1.Visible = false;
		this.button1.Click += new System.EventHandler(this.button1_Click);
		// 
		// timer2
		// 
		this.timer2.Enabled = true;
		this.timer2.Interval = 120000;
		this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
		// 
		// frmAds
		// 
		this.AutoScale = false;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(304, 208);
		this.ControlBox = false;
		this.Controls.Add(this.button1);
		this.Controls.Add(this.btClose);
		this.Controls.Add(this.pictureBox3);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "frmAds";
		this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
		this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
		this.TopMost = true;
		this.Click += new System.EventHandler(this.frmAds_Click);
		this.Closing += new System.ComponentModel.CancelEventHandler(this.frmAds_Closing);
		this.Load += new System.EventHandler(this.frmAds_Load);
		this.ResumeLayout(false);

	}
	#endregion


	private void frmAds_Click(object sender, System.EventArgs e) {}
	private void label2_Click(object sender, System.EventArgs e) {}
	private void label1_Click(object sender, System.EventArgs e) {}

	/// <summary>
	/// Every Close path (the timer, a mouse-down on the picture, timer2) calls ResetAds here.
	/// </summary>
	private void frmAds_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
		frmMain.ResetAds();
	}
	private void btDetails_Click(object sender, System.EventArgs e) {}
	/// <summary>
	/// Hides instead of closing, so ResetAds is not called and timer2 can show the window again in
	/// run mode.
	/// </summary>
	private void btClose_Click(object sender, System.EventArgs e) {
		Hide();
	}
	private void label3_Click(object sender, System.EventArgs e) {
	}
	private void frmAds_Load(object sender, System.EventArgs e) {
	}

	private void pictureBox2_Click(object sender, System.EventArgs e)
	{
		Close();
	}

	private void pictureBox1_Click(object sender, System.EventArgs e)
	{
	
	}

	private void pictureBox3_Click(object sender, System.EventArgs e) {
		WindowsUtility.WinUtil.spawn(this.Handle,sWeb,"","");
	}

	private void timer1_Tick(object sender, System.EventArgs e) {
		nCnt++;
		if(nCnt > nMax) {
			timer1.Enabled = false;
			Close();
			frmMain.objMainForm.toggleDesignRun();
		}
	}

	/// <summary>
	/// Only the second rectangle (X 32–576, Y 104–136) switches to the hand cursor. The first and
	/// third leave the cursor as it was, and a point outside all three restores the default.
	/// </summary>
	private void pictureBox3_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
		if(e.X >= 104 && e.X <= 472 && e.Y >= 152 && e.Y <= 184) {
		}
		else if(e.X >= 32 && e.X <= 576 && e.Y >= 104 && e.Y <= 136) {
			pictureBox3.Cursor = Cursors.Hand;
		}
		else if(e.X >= 184 && e.X <= 384 && e.Y >= 208 && e.Y <= 240) {
		}
		else {
			pictureBox3.Cursor = Cursors.Default;
		}
		if(e.Button == System.Windows.Forms.MouseButtons.Left) {
		}
	}

	/// <summary>
	/// A press inside the second rectangle closes the window; presses inside the other two do
	/// nothing.
	/// </summary>
	private void pictureBox3_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
		if(e.X >= 104 && e.X <= 472 && e.Y >= 152 && e.Y <= 184) {
			
		}
		else if(e.X >= 32 && e.X <= 576 && e.Y >= 104 && e.Y <= 136) {
			Close();
		}
		else if(e.X >= 184 && e.X <= 384 && e.Y >= 208 && e.Y <= 240) {
			
		}
	}

	private void button1_Click(object sender, System.EventArgs e) {
		WindowsUtility.WinUtil.spawn(this.Handle,"https://www.regnow.com/softsell/nph-softsell.cgi?item=ITEM_ID&affiliate=AFFILIATE_ID","","");
	}

	/// <summary>
	/// Every two minutes the window is shown again in run mode; outside run mode it closes.
	/// </summary>
	private void timer2_Tick(object sender, System.EventArgs e) {
		if(EPControl.clsAppGlobals.RunMode) {
			Show();
		}
		else {
			Close();
		}
	}

}

public class FRMbox : System.Windows.Forms.Form  {
	private System.Windows.Forms.Cursor curQMark;
	public event		MoveSizeFinish	OnFinish;
	public event		MoveBox			OnMoveBox;
	/// <summary>
	/// Grab offset set by setInitPos. It is subtracted from the mouse position before OnMoveBox is
	/// raised.
	/// </summary>
	private int		x0=0;
	private int		y0=0;
	private int			Left0=100;
	private int			Top0=100;
	private int			Right0=120;
	private int			Bottom0=120;
	public clsContainers containers=null;
	/// <summary>
	/// The drop target chosen during the drag. It is null whenever the item under the cursor cannot
	/// take the control; FRMbox_MouseUp acts on it.
	/// </summary>
	public clsContainerItem moveToItem=null;
	private static Pen m_pen=new Pen(System.Drawing.Brushes.Black,1);
	public System.EventHandler onCancelMove=null;
	public MoveBox	HandlerMove=null;
	/// <summary>
	/// When true, FRMbox_MouseUp only releases capture and hides, raising no event.
	/// </summary>
	public bool		bCancelMove=false;
	private System.ComponentModel.Container components = null;

	public FRMbox() {
		InitializeComponent();
		try {
		// Loads the cursor from a file relative to the working directory. Any failure falls back
		// to the hand cursor.
		curQMark = new Cursor("curQMark.cur");
		}
		catch{}
		if(curQMark == null) {
			curQMark = Cursors.Hand;
		}
		// Making the background the transparency key leaves only the border lines drawn in
		// FRMbox_Paint visible.
		this.TransparencyKey = this.BackColor;
	}

	protected override void Dispose( bool disposing ) {
		if( disposing ) {
			if (components != null) {
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	private void InitializeComponent()
	{
		// 
		// FRMbox
		// 
		this.AutoScale = false;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(31, 29);
		this.ControlBox = false;
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "FRMbox";
		this.ShowInTaskbar = false;
		this.Text = "FRMbox";
		this.TopMost = true;
		this.TransparencyKey = System.Drawing.SystemColors.Control;
		this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FRMbox_MouseUp);
		this.Paint += new System.Windows.Forms.PaintEventHandler(this.FRMbox_Paint);
		this.MouseMove += new MouseEventHandler(this.FRMbox_MouseMove);

	}

	/// <summary>
	/// Escape raises onCancelMove with null event args, so handlers must not read them.
	/// </summary>
	protected override void OnKeyDown(KeyEventArgs e) {
		if(e.KeyCode == Keys.Escape) {
			if(onCancelMove != null) {
				onCancelMove(this,null);
			}
		}
	}
	/// <summary>
	/// Converts the client point in e to screen coordinates and moves the window there. For
	/// example, if client (0,0) is at screen (200,100), then e=(10,5) places the window at
	/// (210,105).
	/// </summary>
	public void OnMove(object sender,EventArgsMoving e) {
		Point pt=PointToScreen(new Point(e.X,e.Y));
		this.Location=pt;	
	}
	public void setInitPos(int x, int y)
	{
		x0=x;
		y0=y;
	}
	public void setUpBounds(int w, int h)
	{
		Left0=w;
		Top0=h;
	}
	public void setLowBounds(int w, int h)
	{
		Right0=w;
		Bottom0=h;
	}

	/// <summary>
	/// The right and bottom lines are drawn at Width-1 and Height-1 so they stay inside the client
	/// area.
	/// </summary>
	private void FRMbox_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
		e.Graphics.DrawLine(m_pen,0,0,this.Width,0);
		e.Graphics.DrawLine(m_pen,0,this.Height-1,this.Width,this.Height-1);
		e.Graphics.DrawLine(m_pen,this.Width-1,0,this.Width-1,this.Height);
		e.Graphics.DrawLine(m_pen,0,0,0,this.Height-1);
	}

	private void FRMbox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
		if(e.Button == System.Windows.Forms.MouseButtons.Left)
		{
			Point newPos = PointToScreen(new Point(e.X - x0 , e.Y - x0));

			Point pt2=PointToScreen(new Point(e.X,e.Y));

			// Outcomes: no item gives No. The current item gives Arrow and is kept. A form
			// designer without IEPUIDesigner gives the question-mark cursor. Any other designer
			// without it is rejected. A container that is a group is accepted unless it shares the
			// dragged control's GroupID. A non-group container needs CanDropInPerformer. A
			// non-container is rejected.
			if(containers != null) {
				moveToItem = containers.GetItemFromPoint(new Point(pt2.X,pt2.Y));
				if(moveToItem == null) {
					Cursor = Cursors.No;
				}
				else {
					if(moveToItem.bCurrent) {
						Cursor = Cursors.Arrow;
					}
					else {
						IEPUIDesigner ep = moveToItem.designer.Ctrl as IEPUIDesigner;
						if(ep == null) {
							if(moveToItem.designer is clsEPFormDesigner) {
								Cursor = curQMark;
							}
							else {
								moveToItem = null;
								Cursor = Cursors.No;
							}
						}
						else {
							if(ep.IsContainer) {
								if(ep.IsGroup) {
									// user does not want to drag a control to its parent
									frmCtrlSelect f = Owner as frmCtrlSelect;
									IEPUIDesigner epCurrent = f.ctrlDesigner.Ctrl as IEPUIDesigner;
									if(epCurrent != null) {
										if(epCurrent.GroupID == ep.GroupID) {
											moveToItem = null;
											Cursor = Cursors.No;
										}
									}
									if(moveToItem != null) {
										Cursor = curQMark;
									}
								}
								else {
									if(ep.CanDropInPerformer) {
										Cursor = curQMark;
									}
									else {
										moveToItem = null;
										Cursor = Cursors.No;
									}
								}
							}
							else {
								moveToItem = null;
								Cursor = Cursors.No;
							}
						}
					}
				}
			}
			// Raised after the target check on every left-button move, even when containers is
			// null.
			if(OnMoveBox != null) {
				OnMoveBox(this,new EventArgsMoving(e.X-x0,e.Y-y0));
			}
		}
	}

	private void FRMbox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
		bool bSelectionChanged=false;
		Capture = false;
		// Hiding comes before the cancel check, so a cancelled drag also removes the outline.
		Hide();
		if(bCancelMove) return;
		// Exactly one OnFinish is raised. A new target gives Activator with ContainerChange true,
		// the current item gives Activator with false, and no target gives ResetActivator. Nothing
		// is raised if OnFinish has no handlers.
		if(OnFinish != null) {
			if(moveToItem != null) {
				bSelectionChanged = true;
				if(!moveToItem.bCurrent) {
					clsContainerItem tCurrent=containers.curItem;
					if(tCurrent == null) {
						clsAppGlobals.NotifyException(this,new System.Exception("original control not set"));
					}
					else {
						// The shift runs first; then the IEPUIDesigner controls of tCurrent and of
						// the target get OnItemDeleted and OnAddItem, each passed its own
						// designer's performer.
						tCurrent.designer.ShiftContainer(moveToItem.designer);
					
						IEPUIDesigner ep=tCurrent.designer.Ctrl as IEPUIDesigner;
						if(ep != null) {
							ep.OnItemDeleted(tCurrent.designer.performer);
						}
						ep = moveToItem.designer.Ctrl as IEPUIDesigner;
						if(ep != null) {
							ep.OnAddItem(moveToItem.designer.performer);
						}
					}
					// Raised with ContainerChange true even when tCurrent was null and only the
					// exception was reported.
					OnFinish(this,new EventArgsSizing(Left,Top,Width,Height,enumMoveType.Activator,true));
				}
				else {
					OnFinish(this,new EventArgsSizing(Left,Top,Width,Height,enumMoveType.Activator,false));
				}
			}
			if(!bSelectionChanged) {
				OnFinish(this,new EventArgsSizing(Left,Top,Width,Height,enumMoveType.ResetActivator,false));
			}
		}
	}
}

public class EventArgsSizing : System.EventArgs {
	public int X;
	public int Y;
	public int Width;
	public int Height;
	public enumMoveType moveType;
	public bool ContainerChange=false;
	public EventArgsSizing(int x0,int y0,int w0,int h0,enumMoveType tp,bool bContainerChanged) {
		X=x0;		Y=y0;
		Width=w0;	Height=h0;
		moveType=tp;
		ContainerChange=bContainerChanged;
	}
	/// <summary>
	/// Only Activator maps to Follower. Every other type, Follower included, maps to ResetFollower.
	/// </summary>
	public enumMoveType GetFollower() {
		if(moveType == enumMoveType.Activator) return enumMoveType.Follower;
		else return enumMoveType.ResetFollower;
	}
	/// <summary>
	/// ResetActivator counts as both a resetter and an activator; Follower counts as neither.
	/// </summary>
	public bool IsResetor {
		get {
			return moveType == enumMoveType.ResetActivator || moveType == enumMoveType.ResetFollower;
		}
	}
	public bool IsActivator {
		get {
			return (moveType == enumMoveType.ResetActivator || moveType == enumMoveType.Activator);
		}
	}
}
public class EventArgsMoving : System.EventArgs {
	public int X;
	public int Y;
	public EventArgsMoving(int x0,int y0) {
		X = x0;
		Y = y0;
	}
} // EventArgsMoving

/// <summary>
/// Dialog for changing a user's log in password.
/// </summary>
public class frmChangePass : System.Windows.Forms.Form, IUIText {
	// exception thrown during execution
	System.Exception excp=null;
	private System.Windows.Forms.Label lblPass;
	private System.Windows.Forms.Button btOK;
	private System.Windows.Forms.TextBox txtPassword;
	private System.Windows.Forms.Button btCancel;
	private System.Windows.Forms.Label lbLogin;
	private System.Windows.Forms.TextBox txtLogin;
	private System.Windows.Forms.GroupBox groupBox1;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.TextBox txtNewPass;
	private System.Windows.Forms.TextBox txtNewPass2;
	private System.ComponentModel.Container components = null;
	/// <summary>
	/// Returned by SubsetID and added into every TextID.
	/// </summary>
	private const ushort nSubsetID=1060;
	private string[] txtUI=null;
	clsUIMessages objMsg=new clsUIMessages(7,0,"System",1068,"Change password Messages");

	public frmChangePass()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
		//
		// initialize message
		objMsg.SetDefault(0,"Change password");
		objMsg.SetDefault(1,"Please enter both log in name, current password, and the new password");
		objMsg.SetDefault(2,"The new password you entered twice do not match");
		objMsg.SetDefault(3,"The new password you entered is too long");
		objMsg.SetDefault(4,"User log in");
		objMsg.SetDefault(5,"Log in failed. Would you like to try again?");
		objMsg.SetDefault(6,"Password changed. Please remember your new password.");
		// Fills txtUI by reference. The IUIText members index into it, so they depend on this
		// call.
		frmMain.objUIText.SetupMultiUI(this,ref txtUI);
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
		this.lblPass = new System.Windows.Forms.Label();
		this.txtPassword = new System.Windows.Forms.TextBox();
		this.txtLogin = new System.Windows.Forms.TextBox();
		this.txtNewPass2 = new System.Windows.Forms.TextBox();
		this.btCancel = new System.Windows.Forms.Button();
		this.txtNewPass = new System.Windows.Forms.TextBox();
		this.lbLogin = new System.Windows.Forms.Label();
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.label1 = new System.Windows.Forms.Label();
		this.btOK = new System.Windows.Forms.Button();
		this.groupBox1.SuspendLayout();
		this.SuspendLayout();
		// 
		// lblPass
		// 
		this.lblPass.AutoSize = true;
		this.lblPass.Location = new System.Drawing.Point(32, 64);
		this.lblPass.Name = "lblPass";
		this.lblPass.Size = new System.Drawing.Size(57, 16);
		this.lblPass.TabIndex = 2;
		this.lblPass.Tag = "2";
		this.lblPass.Text = "Password:";
		// 
		// txtPassword
		// 
		this.txtPassword.Location = new System.Drawing.Point(104, 64);
		this.txtPassword.Name = "txtPassword";
		this.txtPassword.PasswordChar = '*';
		this.txtPassword.Size = new System.Drawing.Size(136, 20);
		this.txtPassword.TabIndex = 1;
		this.txtPassword.Text = "";
		// 
		// txtLogin
		// 
		this.txtLogin.Location = new System.Drawing.Point(104, 24);
		this.txtLogin.Name = "txtLogin";
		this.txtLogin.Size = new System.Drawing.Size(136, 20);
		this.txtLogin.TabIndex = 0;
		this.txtLogin.Text = "";
		// 
		// txtNewPass2
		// 
		this.txtNewPass2.Location = new System.Drawing.Point(48, 56);
		this.txtNewPass2.Name = "txtNewPass2";
		this.txtNewPass2.PasswordChar = '*';
		this.txtNewPass2.Size = new System.Drawing.Size(136, 20);
		this.txtNewPass2.TabIndex = 3;
		this.txtNewPass2.Text = "";
		// 
		// btCancel
		// 
		this.btCancel.Location = new System.Drawing.Point(184, 256);
		this.btCancel.Name = "btCancel";
		this.btCancel.Size = new System.Drawing.Size(64, 24);
		this.btCancel.TabIndex = 5;
		this.btCancel.Text = "Cancel";
		this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
		// 
		// txtNewPass
		// 
		this.txtNewPass.Location = new System.Drawing.Point(48, 32);
		this.txtNewPass.Name = "txtNewPass";
		this.txtNewPass.PasswordChar = '*';
		this.txtNewPass.Size = new System.Drawing.Size(136, 20);
		this.txtNewPass.TabIndex = 2;
		this.txtNewPass.Text = "";
		// 
		// lbLogin
		// 
		this.lbLogin.AutoSize = true;
		this.lbLogin.Location = new System.Drawing.Point(32, 24);
		this.lbLogin.Name = "lbLogin";
		this.lbLogin.Size = new System.Drawing.Size(69, 16);
		this.lbLogin.TabIndex = 2;
		this.lbLogin.Tag = "1";
		this.lbLogin.Text = "Log in name:";
		// 
		// groupBox1
		// 
		this.groupBox1.Controls.Add(this.label1);
		this.groupBox1.Controls.Add(this.txtNewPass);
		this.groupBox1.Controls.Add(this.txtNewPass2);
		this.groupBox1.Location = new System.Drawing.Point(24, 96);
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.Size = new System.Drawing.Size(224, 144);
		this.groupBox1.TabIndex = 2;
		this.groupBox1.TabStop = false;
		this.groupBox1.Tag = "3";
		this.groupBox1.Text = "New password";
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(24, 88);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(184, 40);
		this.label1.TabIndex = 2;
		this.label1.Tag = "4";
		this.label1.Text = "Type the password of your choice twice into the above two text boxes.";
		// 
		// btOK
		// 
		this.btOK.Location = new System.Drawing.Point(104, 256);
		this.btOK.Name = "btOK";
		this.btOK.Size = new System.Drawing.Size(64, 24);
		this.btOK.TabIndex = 4;
		this.btOK.Tag = "";
		this.btOK.Text = "OK";
		this.btOK.Click += new System.EventHandler(this.btOK_Click);
		// 
		// frmChangePass
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(272, 294);
		this.Controls.Add(this.groupBox1);
		this.Controls.Add(this.lblPass);
		this.Controls.Add(this.lbLogin);
		this.Controls.Add(this.btOK);
		this.Controls.Add(this.txtPassword);
		this.Controls.Add(this.btCancel);
		this.Controls.Add(this.txtLogin);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "frmChangePass";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Change password";
		this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmChangePass_MouseDown);
		this.groupBox1.ResumeLayout(false);
		this.ResumeLayout(false);

	}
	#endregion

	private void btCancel_Click(object sender, System.EventArgs e)
	{
		Close();
	}

	private void btOK_Click(object sender, System.EventArgs e) {
		try {
			// Both buttons stay disabled during the checks and the login. Every early return
			// enables them again.
			btOK.Enabled=false;
			btCancel.Enabled=false;
			if(txtLogin.Text.Length == 0
				|| txtPassword.Text.Length == 0
				|| txtNewPass.Text.Length == 0
				|| txtNewPass2.Text.Length == 0) {
				clsAppGlobals.MsgBox(this,
					frmMain.objUIText.GetText(objMsg,1),
					frmMain.objUIText.GetText(objMsg,0)
					);
				btOK.Enabled=true;
				btCancel.Enabled=true;
				return;
			}
			if(txtNewPass.Text.CompareTo(txtNewPass2.Text) != 0) {
				clsAppGlobals.MsgBox(this,
					frmMain.objUIText.GetText(objMsg,2),
					frmMain.objUIText.GetText(objMsg,0)
					);
				btOK.Enabled=true;
				btCancel.Enabled=true;
				return;
			}
			// The limit applies to the trimmed text, so a 19-character entry is rejected with
			// message 3.
			if(txtNewPass.Text.Trim().Length > 18) {
				clsAppGlobals.MsgBox(this,
					frmMain.objUIText.GetText(objMsg,3),
					frmMain.objUIText.GetText(objMsg,0)
					);
				btOK.Enabled=true;
				btCancel.Enabled=true;
				return;
			}

			this.Cursor = Cursors.WaitCursor;
			// Logs in with the current name and password. The cursor is reset only if login
			// returns; an exception skips to the catch.
			clsUser u=frmMain.objMainForm.objPrj.login(txtLogin.Text,txtPassword.Text);
			this.Cursor=Cursors.Default;
			if(u == null)
			{
				// Yes enables the buttons again for another attempt; No closes the dialog.
				if(clsAppGlobals.MsgBox(this,
					frmMain.objUIText.GetText(objMsg,5),
					frmMain.objUIText.GetText(objMsg,4),
					MessageBoxButtons.YesNo) == DialogResult.Yes) {
					btOK.Enabled=true;
					btCancel.Enabled=true;
				}
				else {
					Close();
				}
			}
			else {
				// Sets the new password on the account that just logged in, then confirms and
				// closes.
				frmMain.objMainForm.objPrj.ChangePassword(u.AccID,txtNewPass.Text);
				clsAppGlobals.MsgBox(this,
					frmMain.objUIText.GetText(objMsg,6),
					frmMain.objUIText.GetText(objMsg,0)
					);
				Close();
			}
		}
		catch(Exception err) {
			// Keeps the message and stack trace, behind a separator line, in excp and closes the
			// form, so Start can rethrow the exception to its caller.
			string s = "\r\n***********************************\r\n";
			s = s+ err.Message +"\r\n"+ err.StackTrace;
			excp=new Exception(s);
			Close();
		}
	}

	public void Start(Form owner) {
		// Any exception caught in btOK_Click surfaces here, after ShowModule returns.
		clsAppGlobals.ShowModule(this,owner);
		if(excp != null) {
			throw excp;
		}
	}

	private void frmChangePass_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
		// The text-editing menu appears only on a right-click outside run mode while UI text is
		// editable. It covers both the form's labels and objMsg.
		if(!clsAppGlobals.RunMode && e.Button == System.Windows.Forms.MouseButtons.Right
			&& !frmMain.objUIText.ReadOnly) {
			IUIText[] infs={this,this.objMsg};
			ContextMenu cMenu=frmMain.objUIText.CreateUIMenu(infs,this);
			cMenu.Show(this,new Point(e.X,e.Y));
		}
	}

	public IUIText[] GetAllUI() {
		IUIText[] infs=new IUIText[2];
		infs[0]=this;
		infs[1]=this.objMsg;
		return infs;
	}
	public void SetUIText(object sender,System.EventArgs e) {
		// Skips disposed forms. The title comes from text index 0.
		if(!this.IsDisposed) {
			this.Text=frmMain.objUIText.GetText(this,0);
			frmMain.objUIText.SetUIText(this);
		}
	}
	#region IUIText Members
	public string SubsetName {
		get {
			return txtUI[0];
		}
	}

	public string CategoryName {
		get {
			return "System";
		}
	}

	public ushort Count {
		get {
			return (ushort)txtUI.Length;
		}
	}

	public ushort CategoryID {
		get {
			return 0;
		}
	}

	public ushort SubsetID {
		get {
			return nSubsetID;
		}
	}

	public string DefaultText(ushort index) {
		return txtUI[index];
	}

	/// <summary>
	/// CategoryID is 0, so index 2 gives 0 + 2 + 1060 = 1062.
	/// </summary>
	public ushort TextID(ushort index) {
		return (ushort)(CategoryID + index + SubsetID);
	}

	#endregion
}
} // EP
