/*
 * Draws a see-through selection frame with eight resize handles around a designed control, and
 * turns mouse gestures on it into move and resize results for the designer. The form itself is
 * white and white is its TransparencyKey, so only the hatched band, the handles and any drawings
 * the control supplies can be seen. Pressing on the band hands the event to ctrlDesigner;
 * setInitPos then shows a separate FRMbox rubber-band window that follows the drag, and its finish
 * event comes back through OnCtrlMoveSizeFinish as OnMoveSizeFinish. Handle drags raise OnSizeBox
 * with signed deltas, the sizeXX methods apply them to frmbox, and mouse-up raises OnResizeFinish
 * with frmbox's final bounds in parent client coordinates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;
namespace EP
{
	public class frmCtrlSelect : Form
	{
		/// <summary>
		/// Must be set before any mouse handler runs, because they call into it and its
		/// ParentDesigner without a null check; only the paint handler and cancelMove test it for
		/// null.
		/// </summary>
		public clsControlDesigner ctrlDesigner;

		/// <summary>
		/// Shared start of a handle drag. It records the press point in the handle's own
		/// coordinates as the origin that every handle MouseMove measures its delta from.
		/// </summary>
		private void lblMouseDown(Label sender,MouseEventArgs e)
		{
			bMouseDown		= true;
			x0				= e.X; 
			y0				= e.Y;
			// Capturing the mouse on the 7x7 label keeps MouseMove and MouseUp coming to this
			// handle once the pointer leaves it.
			sender.Capture = true;

			// A handle drag resizes a single control, so a selection of several controls is first
			// cut down to this one.
			if(ctrlDesigner.ParentDesigner.getSelectedCount()>1)
			{
				ctrlDesigner.ParentDesigner.clearSelectedCurrent();
				ctrlDesigner.SetSelectCurrent();
			}
		}

		#region VS 产生的代码

		private System.Windows.Forms.Label lblLT;
		private System.Windows.Forms.Label lblCT;
		private System.Windows.Forms.Label lblRT;
		private System.Windows.Forms.Label lblLC;
		private System.Windows.Forms.Label lblLB;
		private System.Windows.Forms.Label lblCB;
		private System.Windows.Forms.Label lblRB;

		private System.Windows.Forms.Label lblRC;
		public event MoveSizeFinish OnMoveSizeFinish;

		public event MoveSizeFinish		OnResizeFinish;	// 重新定位
		/// <summary>
		/// Rubber-band window that shows the pending move or size; it is replaced by a new instance
		/// whenever CancelMove runs.
		/// </summary>
		public FRMbox					frmbox;

	

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Raised by the handle MouseMove handlers with (dx, dy), signed so that a positive value
		/// always means the box grows on that axis.
		/// </summary>
		public event SizeBox  OnSizeBox; 
		public SizeBox HandlerSize	   = null;
		/// <summary>
		/// Width of the frame band and the offset from this form's corner to the control's area;
		/// the rubber band is this much smaller on each side.
		/// </summary>
		public int boxSize = 8;
		private bool bMouseDown		   = false;


		public frmCtrlSelect()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			// Showing and then hiding the box creates its window at once while leaving it
			// invisible until startBox shows it.
			frmbox = new FRMbox();
			frmbox.Show();
			frmbox.Hide();
			frmbox.Owner  = this;
			frmbox.OnFinish += new MoveSizeFinish(this.OnCtrlMoveSizeFinish);
			frmbox.onCancelMove = new EventHandler(this.cancelMove);
			// The form's background color becomes the transparent color, so every unpainted area
			// shows the parent underneath.
			this.TransparencyKey = this.BackColor;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.lblLB = new System.Windows.Forms.Label();
			this.lblLC = new System.Windows.Forms.Label();
			this.lblCT = new System.Windows.Forms.Label();
			this.lblRB = new System.Windows.Forms.Label();
			this.lblRC = new System.Windows.Forms.Label();
			this.lblCB = new System.Windows.Forms.Label();
			this.lblRT = new System.Windows.Forms.Label();
			this.lblLT = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblLB
			// 
			this.lblLB.BackColor = System.Drawing.Color.DodgerBlue;
			this.lblLB.Cursor = System.Windows.Forms.Cursors.SizeNESW;
			this.lblLB.Location = new System.Drawing.Point(0, 112);
			this.lblLB.Name = "lblLB";
			this.lblLB.Size = new System.Drawing.Size(7, 7);
			this.lblLB.TabIndex = 0;
			this.lblLB.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPaint);
			this.lblLB.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblMouseUp);
			this.lblLB.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblLB_MouseMove);
			this.lblLB.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblLB_MouseDown);
			// 
			// lblLC
			// 
			this.lblLC.BackColor = System.Drawing.Color.DodgerBlue;
			this.lblLC.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.lblLC.Location = new System.Drawing.Point(0, 64);
			this.lblLC.Name = "lblLC";
			this.lblLC.Size = new System.Drawing.Size(7, 7);
			this.lblLC.TabIndex = 0;
			this.lblLC.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPaint);
			this.lblLC.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblMouseUp);
			this.lblLC.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblLC_MouseMove);
			this.lblLC.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblLC_MouseDown);
			// 
			// lblCT
			// 
			this.lblCT.BackColor = System.Drawing.Color.DodgerBlue;
			this.lblCT.Cursor = System.Windows.Forms.Cursors.SizeNS;
			this.lblCT.Location = new System.Drawing.Point(112, 0);
			this.lblCT.Name = "lblCT";
			this.lblCT.Size = new System.Drawing.Size(7, 7);
			this.lblCT.TabIndex = 0;
			this.lblCT.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPaint);
			this.lblCT.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblMouseUp);
			this.lblCT.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblCT_MouseMove);
			this.lblCT.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblCT_MouseDown);
			// 
			// lblRB
			// 
			this.lblRB.BackColor = System.Drawing.Color.DodgerBlue;
			this.lblRB.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
			this.lblRB.Location = new System.Drawing.Point(232, 112);
			this.lblRB.Name = "lblRB";
			this.lblRB.Size = new System.Drawing.Size(7, 7);
			this.lblRB.TabIndex = 0;
			this.lblRB.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPaint);
			this.lblRB.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblMouseUp);
			this.lblRB.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblRB_MouseMove);
			this.lblRB.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblRB_MouseDown);
			// 
			// lblRC
			// 
			this.lblRC.BackColor = System.Drawing.Color.DodgerBlue;
			this.lblRC.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.lblRC.Location = new System.Drawing.Point(232, 64);
			this.lblRC.Name = "lblRC";
			this.lblRC.Size = new System.Drawing.Size(7, 7);
			this.lblRC.TabIndex = 0;
			this.lblRC.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPaint);
			this.lblRC.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblMouseUp);
			this.lblRC.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblRC_MouseMove);
			this.lblRC.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblRC_MouseDown);
			// 
			// lblCB
			// 
			this.lblCB.BackColor = System.Drawing.Color.DodgerBlue;
			this.lblCB.Cursor = System.Windows.Forms.Cursors.SizeNS;
			this.lblCB.Location = new System.Drawing.Point(112, 112);
			this.lblCB.Name = "lblCB";
			this.lblCB.Size = new System.Drawing.Size(7, 7);
			this.lblCB.TabIndex = 0;
			this.lblCB.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPaint);
			this.lblCB.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblMouseUp);
			this.lblCB.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblCB_MouseMove);
			this.lblCB.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblCB_MouseDown);
			// 
			// lblRT
			// 
			this.lblRT.BackColor = System.Drawing.Color.DodgerBlue;
			this.lblRT.Cursor = System.Windows.Forms.Cursors.SizeNESW;
			this.lblRT.Location = new System.Drawing.Point(232, 0);
			this.lblRT.Name = "lblRT";
			this.lblRT.Size = new System.Drawing.Size(7, 7);
			this.lblRT.TabIndex = 0;
			this.lblRT.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPaint);
			this.lblRT.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblMouseUp);
			this.lblRT.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblRT_MouseMove);
			this.lblRT.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblRT_MouseDown);
			// 
			// lblLT
			// 
			this.lblLT.BackColor = System.Drawing.Color.DodgerBlue;
			this.lblLT.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
			this.lblLT.Location = new System.Drawing.Point(0, 0);
			this.lblLT.Name = "lblLT";
			this.lblLT.Size = new System.Drawing.Size(7, 7);
			this.lblLT.TabIndex = 0;
			this.lblLT.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPaint);
			this.lblLT.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblMouseUp);
			this.lblLT.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblLT_MouseMove);
			this.lblLT.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblLT_MouseDown);
			// 
			// frmCtrlSelect
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(16, 21);
			this.ControlBox = false;
			this.Controls.Add(this.lblRC);
			this.Controls.Add(this.lblRB);
			this.Controls.Add(this.lblCB);
			this.Controls.Add(this.lblLB);
			this.Controls.Add(this.lblLC);
			this.Controls.Add(this.lblRT);
			this.Controls.Add(this.lblCT);
			this.Controls.Add(this.lblLT);
			this.Cursor = System.Windows.Forms.Cursors.SizeAll;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCtrlSelect";
			this.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.ShowInTaskbar = false;
			this.TransparencyKey = System.Drawing.Color.White;
			this.Resize += new System.EventHandler(this.frmCtrlSelect_Resize);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmCtrlSelect_MouseDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.frmCtrlSelect_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmCtrlSelect_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmCtrlSelect_MouseMove);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Registers the window handle of the form and of each of the eight handle labels with the
		/// container item through AddSubWindow.
		/// </summary>
		public void SaveHandles(clsContainerItem item)
		{
			item.AddSubWindow((int)this.Handle);

			item.AddSubWindow((int)this.lblLT.Handle);
			item.AddSubWindow((int)this.lblCT.Handle);
			item.AddSubWindow((int)this.lblRT.Handle);
			item.AddSubWindow((int)this.lblLC.Handle);
			item.AddSubWindow((int)this.lblLB.Handle);
			item.AddSubWindow((int)this.lblCB.Handle);
			item.AddSubWindow((int)this.lblRB.Handle);
			item.AddSubWindow((int)this.lblRC.Handle);
		}
		#endregion

		#region	移动控制
		/// <summary>
		/// Press point from the latest MouseDown; it is in the form's coordinates after a press on
		/// the band and in the handle's coordinates after a press on a handle.
		/// </summary>
		private int x0;					// 鼠标位置
		private int y0;
		/// <summary>
		/// Frame bounds captured at the end of startBox; the sizeXX methods apply each delta to
		/// these values rather than to the current bounds, so deltas never build up.
		/// </summary>
		private int boxLeft0;			// FormBox 的Location & Size
		private int boxTop0;
		private int boxWidth0;
		private int boxHeight0;

		/// <summary>
		/// Does nothing without a Parent, because every bound it computes goes through
		/// Parent.PointToScreen.
		/// </summary>
		public void startBox(int x,int y)
		{
			if(this.Parent == null)
				return;
			x0			= x;
			y0			= y;
			// Top-left of the control's area, inside the band, turned into screen coordinates
			// because frmbox is a top-level window.
			Point anchor = new Point(this.Left + boxSize,this.Top + boxSize);
			anchor			= this.Parent.PointToScreen(anchor);


			this.Refresh();

			frmbox.Parent = null;
			frmbox.TopLevel = true;
			frmbox.Owner  = this;
			frmbox.Show();
			frmbox.TopMost = true;
			frmbox.Left			= anchor.X;
			frmbox.Top			= anchor.Y;
			// For example, a selection 116 wide with boxSize 8 gives a rubber band 100 wide, the
			// size of the control.
			frmbox.Width		= this.Width -2 * boxSize;	// 方框尺寸
			frmbox.Height		= this.Height -2 * boxSize;
			// Converts the press point into an offset from the box's corner, so the box keeps the
			// same grip on the pointer while it follows the drag.
			frmbox.setInitPos(x0 - boxSize,y0- boxSize);// 鼠标距离方框左上角的距离

			anchor.X		= 0;
			anchor.Y		= 0;
			anchor			= this.Parent.PointToScreen(anchor);

			// The box is kept within the parent's client area: its origin here, and its
			// bottom-right corner below, are both converted to screen coordinates.
			frmbox.setUpBounds(anchor.X,anchor.Y);// 方框移动限定区域
			anchor.X		= Parent.ClientRectangle.Size.Width;
			anchor.Y		= Parent.ClientRectangle.Size.Height;
			anchor			= Parent.PointToScreen(anchor);
			frmbox.setLowBounds(anchor.X,anchor.Y);// 方框移动限定区域

			// The snapshot is taken after every frmbox setting above, so it matches the box as it
			// first appears.
			boxLeft0	= frmbox.Left;
			boxTop0		= frmbox.Top;
			boxWidth0	= frmbox.Width;
			boxHeight0	= frmbox.Height;

		}

		/// <summary>
		/// Always hides the box first. With mouseDown true it starts a new drag and hands the mouse
		/// capture to frmbox, which from then on receives the moves; otherwise it only repaints the
		/// frame.
		/// </summary>
		public void setInitPos(int x,int y,bool mouseDown)
		{
			bMouseDown = mouseDown;
			frmbox.Hide();

			if(bMouseDown)
			{
				startBox(x,y);
				frmbox.bCancelMove = false;
				frmbox.Capture = true;
			}
			else this.Refresh();
		}


		/// <summary>
		/// Puts the handles at the corners, the edge midpoints and the centre of each side. For
		/// example, Width 100 and boxSize 8 give MidHorz (100-8-1)/2 = 45 and RightMid 92.
		/// </summary>
		private void frmCtrlSelect_Resize(object sender, System.EventArgs e)
		{
			int MidHorz		= (this.Width - boxSize -1)/2;
			int MidVert		= (this.Height - boxSize -1)/2;
			int RightMid	= this.Width - boxSize;
			int BottomMid	= this.Height - boxSize;

			// A form smaller than a handle would give negative positions; these are clamped so the
			// handles stay inside the form.
			if(MidHorz <0) MidHorz = 0;
			if(MidVert <0) MidVert = 0;
			if(RightMid <0) RightMid= 0;
			if(BottomMid <0) BottomMid= 0;

			this.lblLT.Left	= 1;
			this.lblLT.Top	= 1;

			this.lblCT.Left	= MidHorz;
			this.lblCT.Top	= 1;

			this.lblRT.Left	= RightMid;
			this.lblRT.Top	= 1;

			this.lblLC.Left	= 1;
			this.lblLC.Top	= MidVert;

			this.lblRC.Left	= RightMid;
			this.lblRC.Top	= MidVert;

			this.lblLB.Left	= 1;
			this.lblLB.Top	= BottomMid;

			this.lblCB.Left	= MidHorz;
			this.lblCB.Top	= BottomMid;

			this.lblRB.Left	= RightMid;
			this.lblRB.Top	= BottomMid;


		}

		/// <summary>
		/// Paints the hatched band and then lets the control, if it implements IDesignSelectDraw,
		/// draw its own items over the frame.
		/// </summary>
		private void frmCtrlSelect_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

			Graphics g = e.Graphics;
			Brush HatchBrush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DashedDownwardDiagonal,Color.LightGray, Color.LightBlue);
			// The pen is 2*boxSize wide and centered on each line, so on the top and left edges,
			// where the line lies on the border, a band boxSize wide shows.
			Pen pen = new Pen(HatchBrush,boxSize * 2);

			g.DrawLine(pen,new Point(0,0),new Point(this.Width,0));
			g.DrawLine(pen,new Point(0,this.Height - boxSize),new Point(this.Width,this.Height - boxSize));
			g.DrawLine(pen,new Point(this.Width - boxSize,0),new Point(this.Width - boxSize,this.Height));
			g.DrawLine(pen,new Point(0,0),new Point(0,this.Height - boxSize));
			if(ctrlDesigner != null)
			{
				IDesignSelectDraw drawing = ctrlDesigner.Ctrl as IDesignSelectDraw;
				if(drawing != null)
				{
					clsDrawingList DL = drawing.Drawings();
					if(DL != null)
					{
						clsDrawing d =  DL.First as clsDrawing;
						if(d !=null)
						{
							// Moves the origin to the control's corner so that items given in
							// control coordinates line up with the control under the frame.
							g.TranslateTransform(boxSize,boxSize);
							while(d!= null)
							{
								d.Draw(g);
								d = DL.Next as clsDrawing;
							}
					
						}
					}
				}
			}
		}

		/// <summary>
		/// Subtracts boxSize so the designer receives the position relative to the control and not
		/// to the frame; slot 0 holds the button and slots 1 and 2 the x and y.
		/// </summary>
		private void frmCtrlSelect_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bMouseDown		= true;
			x0				= e.X; 
			y0				= e.Y;
			EPMouseEventArgs mea = new EPMouseEventArgs();
			mea[0].setProperty(e.Button);
			mea[1].setProperty(x0 - boxSize);
			mea[2].setProperty(y0 - boxSize);
			ctrlDesigner.designMouseDown(this,mea);
		}


		private void frmCtrlSelect_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			EPMouseEventArgs mea = new EPMouseEventArgs();
			mea[0].setProperty(e.Button);
			mea[1].setProperty(e.X - boxSize);
			mea[2].setProperty(e.Y - boxSize);
			ctrlDesigner.designMouseMove(this,mea); 
		}
		/// <summary>
		/// Ends a move: releases the capture and replaces frmbox with a new box wired the same way
		/// as in the constructor.
		/// </summary>
		public void CancelMove()
		{
			bMouseDown		= false;
			this.Capture	= false;
			frmbox.Close();
			frmbox			= new FRMbox();
			frmbox.Show();
			frmbox.Hide();
			frmbox.Owner	= this;
			frmbox.OnFinish += new MoveSizeFinish(this.OnCtrlMoveSizeFinish);
			frmbox.onCancelMove = new EventHandler(this.cancelMove);
		}

		/// <summary>
		/// Called by frmbox through onCancelMove. It reaches the page designer of the form that
		/// holds the control and asks it to cancel the move; if any link in that chain is missing,
		/// it does nothing.
		/// </summary>
		private void cancelMove(object sender,EventArgs e)
		{
			if(ctrlDesigner!= null)
			{
				EPForm form = ctrlDesigner.Findform();
				if(form != null)
				{
					clsEPFormDesigner d = clsEPDesigner.Designer.GetPageDesigner(form);
					if(d != null)
					{
						d.CancelMove();
					}
				}
			}
		}
		/// <summary>
		/// Passing false hides the rubber band and repaints, ending any drag that was under way.
		/// </summary>
		private void frmCtrlSelect_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bMouseDown = false;
			this.Capture =false;
			setInitPos(x0,y0,bMouseDown);
		}

		/// <summary>
		/// Receives the result from frmbox, resets the drag state, and raises OnMoveSizeFinish only
		/// when it has subscribers.
		/// </summary>
		public void OnCtrlMoveSizeFinish(object sender, EventArgsSizing e) 
		{ 
			bMouseDown = false;
			setInitPos(x0,y0,bMouseDown);
			if(OnMoveSizeFinish != null)
			{
				Point p ;
				// When IsResetor is set, the control's current Location is reported; otherwise the
				// screen point from the box is turned into parent client coordinates.
				if(e.IsResetor)
					p = ctrlDesigner.Ctrl.Location; 
				else
					p = this.Parent.PointToClient(new Point(e.X,e.Y));
				OnMoveSizeFinish(this,new EventArgsSizing(p.X,p.Y,e.Width,e.Height,e.moveType,e.ContainerChange)); 
				// The control is told about a container change only inside the subscriber check,
				// so with no subscriber it is not told.
				if(e.ContainerChange)
				{
					IEPDesign Iep = ctrlDesigner.Ctrl as IEPDesign;
					if(Iep!=null) Iep.OnChangeContainer();
				}
			}

		}

		/// <summary>
		/// Same conversion as the move case, always from a screen point, for results coming from a
		/// handle drag.
		/// </summary>
		public void OnCtrlReSizeFinish(object sender, EventArgsSizing e) 
		{ 
			bMouseDown = false;
			setInitPos(x0,y0,bMouseDown);
			if(this.OnResizeFinish != null)
			{
				Point p = this.Parent.PointToClient(new Point(e.X,e.Y));
				OnResizeFinish(this,new EventArgsSizing(p.X,p.Y,e.Width,e.Height,e.moveType,e.ContainerChange)); 
			}
		}
		#endregion

		#region	端点


		/// <summary>
		/// Outlines each handle with a one-pixel border that stands out against its fill: black on
		/// white, white on any other color.
		/// </summary>
		private void lblPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Label s = (Label)sender;
			Brush brush ;
			if(s.BackColor == Color.White)
				brush = new SolidBrush(Color.Black);
			else
				brush = new SolidBrush(Color.White);
			Pen pen = new Pen(brush,1);
			e.Graphics.DrawLine(pen,new Point(0,0),new Point(s.Width,0));
			e.Graphics.DrawLine(pen,new Point(0,s.Height - 1),new Point(s.Width,s.Height - 1));
			e.Graphics.DrawLine(pen,new Point(s.Width - 1,0),new Point(s.Width -1,s.Height));
			e.Graphics.DrawLine(pen,new Point(0,0),new Point(0,s.Height));
		}

		public void setBoxBKcolor(Color c)
		{
			this.lblLT.BackColor = c;
			this.lblCT.BackColor = c;
			this.lblRT.BackColor = c;
			this.lblLC.BackColor = c;
			this.lblLB.BackColor = c;
			this.lblCB.BackColor = c;
			this.lblRB.BackColor = c;
			this.lblRC.BackColor = c;

		}

		/// <summary>
		/// Grows the box up and to the left. For example, boxLeft0 200, boxWidth0 100 and dx 20
		/// give Left 180 and Width 120, so the right edge stays put.
		/// </summary>
		public void	sizeLT(object sender ,EventArgsReSizing e )
		{
			if(e.dx !=0)
			{
				int width =  boxWidth0 + e.dx;
				// An axis whose new size would be zero or less is left as it is for this event,
				// and the other axis is still processed.
				if(width>0)
				{
					frmbox.Left = boxLeft0 - e.dx;
					frmbox.Width = width;
				}

			}
			if(e.dy !=0)
			{
				int height =  boxHeight0 + e.dy;
				if(height >0) 
				{
					frmbox.Top  = boxTop0 - e.dy;
					frmbox.Height =height;
				}
			}

		}
		
		/// <summary>
		/// Dragging left or up reduces e.X or e.Y below the press point, which gives a positive
		/// delta and a larger box.
		/// </summary>
		private void lblLT_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left && OnSizeBox !=null)
			{
				OnSizeBox(this,new EventArgsReSizing(x0 - e.X,y0 - e.Y));
			}
		}

		/// <summary>
		/// Grows to the right and downwards, changing only the size, so the top-left corner stays
		/// fixed.
		/// </summary>
		public void	sizeRB(object sender ,EventArgsReSizing e )
		{
			if(e.dx !=0)
			{
				int width =  e.dx + boxWidth0;
				if(width>0)
				{
					frmbox.Width = width;
				}

			}
			if(e.dy !=0)
			{
				int height =  e.dy + boxHeight0;
				if(height >0) 
				{
					frmbox.Height =height;
				}
			}

		}


		/// <summary>
		/// Moving right or down from the press point gives positive deltas, which sizeRB adds to
		/// the width and height.
		/// </summary>
		private void lblRB_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left && OnSizeBox !=null)
			{
				OnSizeBox(this,new EventArgsReSizing(e.X - x0,e.Y - y0));
			}
		}
		/// <summary>
		/// Hides the box first; frmbox keeps its bounds while hidden, and those bounds are read
		/// below as the final size.
		/// </summary>
		private void lblMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bMouseDown = false;
			setInitPos(x0,y0,bMouseDown);
			((Label)sender).Capture= false;
			
			ctrlDesigner.ParentDesigner.clearReSizing(this);
			// frmbox bounds are screen coordinates; OnCtrlReSizeFinish changes them to the
			// parent's client coordinates.
			this.OnCtrlReSizeFinish(this,new EventArgsSizing(frmbox.Left,frmbox.Top,frmbox.Width,frmbox.Height,enumMoveType.Activator,false)); 
		}

		/// <summary>
		/// Width grows to the right, while growth in height moves the top up so the bottom edge
		/// stays put.
		/// </summary>
		public void	sizeRT(object sender ,EventArgsReSizing e )
		{
			if(e.dx !=0)
			{
				int width =  e.dx + boxWidth0;
				if(width>0)
				{
					frmbox.Width = width;
				}

			}
			if(e.dy !=0)
			{
				int height =  boxHeight0 + e.dy;
				if(height >0) 
				{
					frmbox.Top = boxTop0 - e.dy;
					frmbox.Height =height;
				}
			}

		}

		/// <summary>
		/// x grows to the right and y grows upwards, matching the edges that sizeRT moves.
		/// </summary>
		private void lblRT_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left && OnSizeBox !=null)
			{
				OnSizeBox(this,new EventArgsReSizing(e.X - x0,y0 - e.Y));
			}

		}

		/// <summary>
		/// Width grows to the left, moving Left by dx, while height grows downwards from a fixed
		/// top.
		/// </summary>
		public void	sizeLB(object sender ,EventArgsReSizing e )
		{
			if(e.dx !=0)
			{
				int width =  e.dx + boxWidth0;
				if(width>0)
				{
					frmbox.Left = boxLeft0 - e.dx;
					frmbox.Width = width;
				}

			}
			if(e.dy !=0)
			{
				int height =  e.dy + boxHeight0;
				if(height >0) 
				{
					frmbox.Height =height;
				}
			}

		}

		private void lblLB_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left && OnSizeBox !=null)
			{
				OnSizeBox(this,new EventArgsReSizing(x0 - e.X,e.Y - y0));
			}
		}

		/// <summary>
		/// The x delta is 0, so any of the sizeXX methods given this event skips the width branch
		/// and changes only the height.
		/// </summary>
		private void lblCT_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left && OnSizeBox !=null)
			{
				OnSizeBox(this,new EventArgsReSizing(0 ,y0 - e.Y));
			}

		}

		private void lblRC_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left && OnSizeBox !=null)
			{
				OnSizeBox(this,new EventArgsReSizing(e.X - x0,0));
			}
		}

		private void lblCB_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left && OnSizeBox !=null)
			{
				OnSizeBox(this,new EventArgsReSizing(0 ,e.Y - y0));
			}
		}

		private void lblLC_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left && OnSizeBox !=null)
			{
				OnSizeBox(this,new EventArgsReSizing(x0 - e.X,0));
			}
		}

		private void lblLT_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			lblMouseDown(lblLT,e);
			ctrlDesigner.ParentDesigner.setupReSizing(EPSIZINGTYPE.UPLEFT,this);
		}

		private void lblRT_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			lblMouseDown(lblRT,e);
			ctrlDesigner.ParentDesigner.setupReSizing(EPSIZINGTYPE.UPRIGHT,this);
		}

		private void lblRB_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			lblMouseDown(lblRB,e);
			ctrlDesigner.ParentDesigner.setupReSizing(EPSIZINGTYPE.LOWRIGHT,this);
		}

		private void lblLB_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			lblMouseDown(lblLB,e);
			ctrlDesigner.ParentDesigner.setupReSizing(EPSIZINGTYPE.LOWLEFT,this);
		}

		/// <summary>
		/// The middle handles register corner sizing types; since their MouseMove handlers always
		/// send 0 for one axis, only the other axis changes.
		/// </summary>
		private void lblCT_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			lblMouseDown(lblCT,e);
			ctrlDesigner.ParentDesigner.setupReSizing(EPSIZINGTYPE.UPRIGHT,this);
		}

		private void lblRC_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			lblMouseDown(lblRC,e);
			ctrlDesigner.ParentDesigner.setupReSizing(EPSIZINGTYPE.LOWRIGHT,this);
		}

		private void lblCB_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			lblMouseDown(lblCB,e);
			ctrlDesigner.ParentDesigner.setupReSizing(EPSIZINGTYPE.LOWRIGHT,this);
		}

		private void lblLC_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			lblMouseDown(lblLC,e);
			ctrlDesigner.ParentDesigner.setupReSizing(EPSIZINGTYPE.LOWLEFT,this);
		}
		
		#endregion
	}
}
