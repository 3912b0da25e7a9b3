/*
 * Provides a borderless, topmost tool bar that the user drags around the screen and that snaps to
 * a screen edge when released near it. Mouse-down records the grab point, mouse-move drags the
 * form and marks it floating, and mouse-up picks a side and calls SetSizes to lay the labels out
 * along that side. Clicks and ticks on the labels forward to methods on frmMain.objMainForm, so
 * that form must exist while this bar is in use. The last docked side is kept in dockSave and
 * written under the Config registry key when the bar closes. A second form, FRMdialogOwner, sits
 * alongside as a fully transparent 1x1 window.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EPDN;
using EPControl;

namespace EP
{
	public partial class frmDesignMain : System.Windows.Forms.Form
	{
		public bool bShowHomeMenu = false;
		/// <summary>
		/// Values 1 to 4 are the docked sides and are the only ones that reach dockSave; Float (5)
		/// marks a bar dragged away from an edge.
		/// </summary>
		public enum enumDockType { Left = 1, Top = 2, Right = 3, Bottom = 4, Float = 5 };
		private enumDockType dockType;
		public enumDockType DockType
		{
			get { 
				return dockType;
			}
			set
			{
				// Setting Float leaves dockSave at the last docked side, so a bar closed while
				// floating still records the side it was last docked to.
				dockType = value;
				if(dockType != enumDockType.Float)
				{
					dockSave = (int)dockType;
				}
			}
		}

		/// <summary>
		/// Writes dockSave as MenuDock under Config on closing; if the bar was never docked the
		/// value is still 0, which matches no enumDockType member.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			EPAppReg areg = new EPAppReg("Config");
			areg.SetRegValue("MenuDock", dockSave);
		}
		/// <summary>
		/// Last non-floating side as an int, written only by the DockType setter and read only by
		/// OnClosing.
		/// </summary>
		int dockSave = 0;
		private System.ComponentModel.Container components = null;
		private ctrlLabel objRun;
		private ctrlLabel objPrj;
		private ctrlLabel objTask;
		private ctrlLabel objProperty;
		private ctrlLabel objTools;
		private ctrlLabel objMenu;
		private ctrlLabel objMiniBT;

		public frmDesignMain()
		{
			InitializeComponent();
			InitializeButtons();
		}

		/// <summary>
		/// Looks up each label's caption in frmMain.objUIText by its UIMenu.ProcText id, then
		/// repaints; objMiniBT gets no text here.
		/// </summary>
		private void OnSetUIText(object sender,EventArgs e)
		{
			this.objRun.sText = frmMain.objUIText.GetText(frmMain.objUIMenu,(ushort)UIMenu.ProcText.RunStop); 
			this.objPrj.sText = frmMain.objUIText.GetText(frmMain.objUIMenu,(ushort)UIMenu.ProcText.Explorer); 
			this.objProperty.sText = frmMain.objUIText.GetText(frmMain.objUIMenu,(ushort)UIMenu.ProcText.Properties); 
			this.objTask.sText = frmMain.objUIText.GetText(frmMain.objUIMenu,(ushort)UIMenu.ProcText.Tasks); 
			this.objTools.sText = frmMain.objUIText.GetText(frmMain.objUIMenu,(ushort)UIMenu.ProcText.Tools); 
			this.objMenu.sText = frmMain.objUIText.GetText(frmMain.objUIMenu,(ushort)UIMenu.ProcText.Menu); 
			this.Refresh(); 
		}


        /// <summary>
        /// The flag is raised before resumeRun and lowered afterward only when the main form is
        /// still non-null and not disposed; if resumeRun throws, it stays raised.
        /// </summary>
        private void objRun_MouseUp(object sender,System.Windows.Forms.MouseEventArgs e)
		{
            frmMain.objMainForm.bChangingRunDesignState = true;
            frmMain.objMainForm.resumeRun(); 
            if (frmMain.objMainForm != null && !frmMain.objMainForm.IsDisposed)
            { 
                frmMain.objMainForm.bChangingRunDesignState = false;
            }
		}


		/// <summary>
		/// Tick handlers reuse the MouseUp handler with a null MouseEventArgs, so showTasks
		/// receives e as null on this path.
		/// </summary>
		private void objTask_Tick(object sender, System.EventArgs e)
		{
			this.objTask_MouseUp(sender,null);	
		}

		private void objTask_MouseUp(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			frmMain.objMainForm.showTasks(sender,e); 
		}


		/// <summary>
		/// As with Tasks, ShowPrjExplorer gets a null MouseEventArgs when reached from the tick.
		/// </summary>
		private void objPrj_Tick(object sender, System.EventArgs e)
		{
			this.objPrj_MouseUp(sender,null);	
		}

		private void objPrj_MouseUp(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			frmMain.objMainForm.ShowPrjExplorer(sender,e); 
		}

		private void objProperty_Tick(object sender, System.EventArgs e)
		{
			this.objProperty_MouseUp(sender,null);	
		}


		/// <summary>
		/// Public and callable from elsewhere; it calls disableTimer on the label before opening
		/// properties with null sender and arguments.
		/// </summary>
		public void objProperty_MouseUp(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			objProperty.disableTimer(); 
			frmMain.objMainForm.OpenProperties(null,null);
		}

		/// <summary>
		/// Tick and MouseUp run the same two steps here rather than one forwarding to the other.
		/// </summary>
		public void objTools_Tick(object sender, System.EventArgs e)
		{
			objTools.disableTimer(); 
			frmMain.objMainForm.OpenToolBox();
		}

		private void objTools_MouseUp(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			objTools.disableTimer(); 
			frmMain.objMainForm.OpenToolBox();
		}

		/// <summary>
		/// Non-null only while menu.Show is running, which is how showMenu spots a nested call.
		/// </summary>
		private ContextMenu menu;
		private void showMenu()
		{
			// Still showing: Mono hands the button a click while its menu runs, and the
			// button's capture takes the menu's; give it back so a click elsewhere closes it.
			if (menu != null)
			{
				objMenu.Capture=false;
				this.Capture=true;
				return;
			}
			objMenu.disableTimer(); 
			menu = frmMain.objMainForm.createMainMenu(null);
			// Shown 20 pixels right of and below the menu label's top-left corner, in this form's
			// client coordinates; menu stays set until Show returns.
			menu.Show(this,new Point(objMenu.Left+20,objMenu.Top+20)); 
			menu = null;
		}

		private void objMenu_Tick(object sender, System.EventArgs e)
		{
			this.showMenu();
		}

		private void objMenu_MouseUp(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			this.showMenu(); 
		}

		/// <summary>
		/// Minimizes the main application form, not this bar.
		/// </summary>
		public void MinimizeApp()
		{
			frmMain.objMainForm.WindowState = FormWindowState.Minimized;
		}

		private void objMiniBT_MouseUp(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			this.MinimizeApp();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a managed dispose releases components; base.Dispose runs in both cases.
			if( disposing )
			{
				if(components != null)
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
			// 
			// frmDesignMain
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Ivory;
			this.ClientSize = new System.Drawing.Size(163, 228);
			this.ControlBox = false;
			this.Cursor = System.Windows.Forms.Cursors.SizeAll;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "frmDesignMain";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Lorvaza Design";
			this.TopMost = true;
		}
		#endregion
		#region dock/undock
		/// <summary>
		/// Places the form and its labels for the current DockType; Float has no case, so a
		/// floating bar keeps its current size and layout. Vertical bars are 30 pixels wide,
		/// horizontal bars 30 pixels high and full screen width.
		/// </summary>
		public void SetSizes()
		{
			// Vertical bars stop this far short of full height: on a 1080-pixel screen, 1080*0.03
			// = 32.4 truncates to 32, giving a 1048-pixel bar.
			int vScr = (int)(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height*0.03);
			switch(this.DockType)
			{
				case enumDockType.Left:
					this.Width = 30;
					this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height-vScr;
					this.Left = 0;
					this.Top = 0; 
					this.objMiniBT.Left = 3;
					this.objMiniBT.Width = this.Width-2;
					this.objMiniBT.Height = 26;
					this.objMiniBT.xPic = 1;
					this.objMiniBT.yPic = 1;
					this.objMiniBT.Top = 3; 
					// Labels stack downward, each Top one pixel below the previous bottom:
					// objMiniBT spans 3 to 29, so objMenu starts at 30 (height 80), objTools at
					// 111 (112), objProperty at 224 (96), objTask at 321 and objPrj at 418.
					this.objMenu.SetTextDir(true); 
					this.objMenu.Left = 1;
					this.objMenu.Width = this.Width-2;
					this.objMenu.Height = 5*16; 
					this.objMenu.Top = this.objMiniBT.Top+this.objMiniBT.Height+1;
					this.objMenu.x = 1;
					this.objMenu.y = 30;

					this.objTools.SetTextDir(true); 
					this.objTools.Left = 1;
					this.objTools.Width = this.Width-2;
					this.objTools.Height = 7*16; 
					this.objTools.Top = this.objMenu.Top+this.objMenu.Height+1;
					this.objTools.x = 1;
					this.objTools.y = 30;

					this.objProperty.SetTextDir(true); 
					this.objProperty.Left = 1;
					this.objProperty.Width = this.Width-2;
					this.objProperty.Height = 6*16; 
					this.objProperty.Top = this.objTools.Top+this.objTools.Height+1;
					this.objProperty.x = 1;
					this.objProperty.y = 30;

					this.objTask.SetTextDir(true); 
					this.objTask.Left = 1;
					this.objTask.Width = this.Width-2;
					this.objTask.Height = 6*16; 
					this.objTask.Top = this.objProperty.Top+this.objProperty.Height+1;
					this.objTask.x = 1;
					this.objTask.y = 30;

					this.objPrj.SetTextDir(true); 
					this.objPrj.Left = 1;
					this.objPrj.Width = this.Width-2;
					this.objPrj.Height = 6*16; 
					this.objPrj.Top = this.objTask.Top+this.objTask.Height+1;
					this.objPrj.x = 1;
					this.objPrj.y = 30;

					this.objRun.SetTextDir(true); 
					this.objRun.Left = 1;
					this.objRun.Width = this.Width-2;
					this.objRun.Height = 4*16; 
					// objRun is pinned to the bottom instead; with a 1048-pixel bar, Top =
					// 1048-64-2 = 982.
					this.objRun.Top = this.Height-this.objRun.Height-2;
					break; 
				// Horizontal layout keeps the same order left to right, widths in multiples of 16,
				// each Left one pixel past the previous right edge, starting at 3+26+1 = 30 after
				// objMiniBT.
				case enumDockType.Top:
					this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
					this.Height = 30;
					this.Left = 0;
					this.Top = 0;
					this.objMiniBT.Left = 3;
					this.objMiniBT.Width = 26 ;
					this.objMiniBT.Height = this.Height-2;
					this.objMiniBT.xPic = 1;
					this.objMiniBT.yPic = 1;
					this.objMiniBT.Top = 3;
					this.objMenu.SetTextDir(false); 
					this.objMenu.Left = this.objMiniBT.Left+this.objMiniBT.Width+1;
					this.objMenu.Width = 5*16; 
					this.objMenu.Height = this.Height-2; 
					this.objMenu.Top = 1;
					this.objMenu.x = 30;
					this.objMenu.y = 1;

					this.objTools.SetTextDir(false); 
					this.objTools.Left = this.objMenu.Left+this.objMenu.Width+1;
					this.objTools.Width = 7*16; 
					this.objTools.Height = this.Height-2; 
					this.objTools.Top = 1;
					this.objTools.x = 30;
					this.objTools.y = 1;

					this.objProperty.SetTextDir(false); 
					this.objProperty.Left = this.objTools.Left+this.objTools.Width+1;
					this.objProperty.Width = 6*16; 
					this.objProperty.Height = this.Height-2; 
					this.objProperty.Top = 1;
					this.objProperty.x = 30;
					this.objProperty.y = 1;

					this.objTask.SetTextDir(false); 
					this.objTask.Left = this.objProperty.Left+this.objProperty.Width+1;
					this.objTask.Width = 6*16; 
					this.objTask.Height = this.Height-2; 
					this.objTask.Top = 1;
					this.objTask.x = 30;
					this.objTask.y = 1;

					this.objPrj.SetTextDir(false); 
					this.objPrj.Left = this.objTask.Left+this.objTask.Width+1;
					this.objPrj.Width = 6*16; 
					this.objPrj.Height =this.Height-2; 
					this.objPrj.Top = 1;
					this.objPrj.x = 30;
					this.objPrj.y = 1;

					this.objRun.SetTextDir(false); 
					this.objRun.Width = 4*16; 
					// objRun sits at the right end: on a 1920-wide screen, Left = 1920-64-2 =
					// 1854.
					this.objRun.Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width-this.objRun.Width-2;
					this.objRun.Height =this.Height-2; 
					this.objRun.Top = 1;
					break; 
				// Same layout as Left, with the bar placed against the right screen edge.
				case enumDockType.Right:
					this.Width = 30;
					this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height-vScr;
					this.Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width-this.Width;
					this.Top = 0;
					this.objMiniBT.Left = 3;
					this.objMiniBT.Width = this.Width-2;
					this.objMiniBT.Height = 26;
					this.objMiniBT.xPic = 1;
					this.objMiniBT.yPic = 1;
					this.objMiniBT.Top = 3;
					this.objMenu.SetTextDir(true); 
					this.objMenu.Left = 1;
					this.objMenu.Width = this.Width-2;
					this.objMenu.Height = 5*16; 
					this.objMenu.Top = this.objMiniBT.Top+this.objMiniBT.Height+1;
					this.objMenu.x = 1;
					this.objMenu.y = 30;

					this.objTools.SetTextDir(true); 
					this.objTools.Left = 1;
					this.objTools.Width = this.Width-2;
					this.objTools.Height = 7*16; 
					this.objTools.Top = this.objMenu.Top+this.objMenu.Height+1;
					this.objTools.x = 1;
					this.objTools.y = 30;

					this.objProperty.SetTextDir(true); 
					this.objProperty.Left = 1;
					this.objProperty.Width = this.Width-2;
					this.objProperty.Height = 6*16; 
					this.objProperty.Top = this.objTools.Top+this.objTools.Height+1;
					this.objProperty.x = 1;
					this.objProperty.y = 30;

					this.objTask.SetTextDir(true); 
					this.objTask.Left = 1;
					this.objTask.Width = this.Width-2;
					this.objTask.Height = 6*16; 
					this.objTask.Top = this.objProperty.Top+this.objProperty.Height+1;
					this.objTask.x = 1;
					this.objTask.y = 30;

					this.objPrj.SetTextDir(true); 
					this.objPrj.Left = 1;
					this.objPrj.Width = this.Width-2;
					this.objPrj.Height = 6*16; 
					this.objPrj.Top = this.objTask.Top+this.objTask.Height+1;
					this.objPrj.x = 1;
					this.objPrj.y = 30;

					this.objRun.SetTextDir(true); 
					this.objRun.Left = 1;
					this.objRun.Width = this.Width-2;
					this.objRun.Height = 4*16; 
					this.objRun.Top = this.Height-this.objRun.Height-2;
					break; 
				// Same layout as Top, with the bar against the bottom edge; unlike the vertical
				// cases, no margin is subtracted from the screen height.
				case enumDockType.Bottom:
					this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
					this.Height = 30;
					this.Left = 0;
					this.Top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height-this.Height;
					this.objMiniBT.Left = 3;
					this.objMiniBT.Width = 26 ;
					this.objMiniBT.Height = this.Height-2;
					this.objMiniBT.xPic = 1;
					this.objMiniBT.yPic = 1;
					this.objMiniBT.Top = 3;
					this.objMenu.SetTextDir(false); 
					this.objMenu.Left = this.objMiniBT.Left+this.objMiniBT.Width+1;
					this.objMenu.Width = 5*16; 
					this.objMenu.Height = this.Height-2; 
					this.objMenu.Top = 1;
					this.objMenu.x = 30;
					this.objMenu.y = 1;

					this.objTools.SetTextDir(false); 
					this.objTools.Left = this.objMenu.Left+this.objMenu.Width+1;
					this.objTools.Width = 7*16; 
					this.objTools.Height = this.Height-2; 
					this.objTools.Top = 1;
					this.objTools.x = 30;
					this.objTools.y = 1;

					this.objProperty.SetTextDir(false); 
					this.objProperty.Left = this.objTools.Left+this.objTools.Width+1;
					this.objProperty.Width = 6*16; 
					this.objProperty.Height = this.Height-2; 
					this.objProperty.Top = 1;
					this.objProperty.x = 30;
					this.objProperty.y = 1;

					this.objTask.SetTextDir(false); 
					this.objTask.Left = this.objProperty.Left+this.objProperty.Width+1;
					this.objTask.Width = 6*16; 
					this.objTask.Height = this.Height-2; 
					this.objTask.Top = 1;
					this.objTask.x = 30;
					this.objTask.y = 1;

					this.objPrj.SetTextDir(false); 
					this.objPrj.Left = this.objTask.Left+this.objTask.Width+1;
					this.objPrj.Width = 6*16; 
					this.objPrj.Height =this.Height-2; 
					this.objPrj.Top = 1;
					this.objPrj.x = 30;
					this.objPrj.y = 1;

					this.objRun.SetTextDir(false); 
					this.objRun.Width = 4*16; 
					this.objRun.Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width-this.objRun.Width-2;
					this.objRun.Height =this.Height-2; 
					this.objRun.Top = 1;
					break; 
			}
		}
		/// <summary>
		/// x0,y0 hold the grab point in client coordinates from the last mouse-down; x,y hold the
		/// new screen position computed while dragging.
		/// </summary>
		int x0,y0;
		int x,y;
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				// Keeps the grabbed point under the cursor: a form at Left 100 grabbed at X 10 and
				// moved to client X 25 goes to 100+25-10 = 115.
				x = this.Left+e.X-x0;
				y = this.Top+e.Y-y0;
				this.Location = new Point(x,y);
				// Any drag marks the bar Float, which leaves dockSave unchanged.
				this.DockType = enumDockType.Float; 
			}
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			x0 = e.X;
			y0 = e.Y;
		}
		/// <summary>
		/// Edges are tested left, top, right, bottom against a 30-pixel band, so a release at
		/// screen point (10,10) docks Left. A release away from every edge leaves DockType as it
		/// is, which after a drag is Float, so SetSizes then changes nothing.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			Point p = new Point(e.X,e.Y);
			p = this.PointToScreen(p);
			if(p.X < 30)
			{
				this.DockType = enumDockType.Left; 
			}
			else if(p.Y < 30)
			{
				this.DockType = enumDockType.Top; 
			}
			else if(p.X > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width-30)
			{
				this.DockType = enumDockType.Right; 
			}
			else if(p.Y > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height-30)
			{
				this.DockType = enumDockType.Bottom; 
			}
			this.SetSizes(); 
		}
		#endregion dock/undock
	}
	/// <summary>
	/// Summary description for FRMdialogOwner.
	/// </summary>
	public class FRMdialogOwner : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Shrinks the form to 1x1 at (1,1) after InitializeComponent, replacing its 115x26 client
		/// size; with Opacity 0 and no taskbar entry it does not show.
		/// </summary>
		public FRMdialogOwner()
		{
			InitializeComponent();
			this.Width = 1;
			this.Height = 1;
			this.Left = 1;
			this.Top = 1;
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

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(115, 26);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FRMdialogOwner";
			this.Opacity = 0;
			this.ShowInTaskbar = false;
			this.Text = "Owner";
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FRMdialogOwner_Closing);

		}
		#endregion

		/// <summary>
		/// Wired to Closing in InitializeComponent; the empty body leaves the close to go ahead.
		/// </summary>
		private void FRMdialogOwner_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		
		}
	}
}
