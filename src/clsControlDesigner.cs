/*
 * Makes a Windows Forms control, or the object a Performer wraps, editable on a design surface. It
 * handles selection and the current item in a group, shows a frame of grab boxes (frmCtrlSelect)
 * around the control, starts drags and writes the final position and size back. SetDesigner binds
 * the designer to a parent designer and a performer. It hooks seven mouse, key, move and resize
 * events and builds child designers for contained controls, which bind the same way. Mouse down
 * updates selection and can open a component menu, mouse move past gridSize hands the drag to the
 * parent designer, and the selector's finish events apply the result. removeDesigner undoes the
 * hooks and must run before rebinding, which SetDesigner does itself.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using EPControl;
using Performer;

namespace EP
{
	public class clsControlDesigner:clsEPDesigner
	{
		/// <summary>
		/// Pixel size of each grab box; the selector frame sits this far outside the control on
		/// every side.
		/// </summary>
		const int boxSize=8;
		/// <summary>
		/// Drag threshold in pixels: the pointer must move more than this from (x0, y0) on either
		/// axis before a move starts, so with 1 a one-pixel jitter is ignored and two pixels starts
		/// a drag.
		/// </summary>
		public int gridSize=1;
		public clsEPDesigner		ParentDesigner;
		/// <summary>
		/// bSelected marks membership in the selection, while bSelectedInGroup marks the one
		/// current item, drawn with black boxes.
		/// </summary>
		private bool				bSelected=false;
		private bool				bSelectedInGroup=false;
		/// <summary>
		/// bMouseDown is armed by a left press that may move and disarmed once a drag is handed off
		/// or the button is released; bMoving is set from then on.
		/// </summary>
		public	bool				bMouseDown=false;
		public  bool				bMoving=false;		
		public	frmCtrlSelect		frmSelector;
		public int Left=0;
		public int Top=0;
		public int Width=100;
		public int Height=100;
		/// <summary>
		/// Press point in the control's client coordinates, used both as the drag origin and as the
		/// context-menu position.
		/// </summary>
		public int x0=0;
		public int y0=0;

		//control event handlers
		EPControl.EPSTDEvent		ctrlMouseDown;
		EPControl.EPSTDEvent		ctrlMouseMove;
		EPControl.EPSTDEvent		ctrlMouseUp;
		EPControl.EPSTDEvent		ctrlKeyDown;
		EPControl.EPSTDEvent		ctrlKeyUp;
		EPControl.EPSTDEvent		ctrlMove;
		EPControl.EPSTDEvent		ctrlResize;

		//event hanler objects
		EPControl.clsEPMouseEvent	eMouseDown;
		/// <summary>
		/// Own handler objects, created only for events the performer does not already expose;
		/// their base event plug then carries the design delegate.
		/// </summary>
		EPControl.clsEPMouseEvent	eMouseMove;
		EPControl.clsEPMouseEvent	eMouseUp;
		EPControl.clsEPKeyEvent		eKeyDown;
		EPControl.clsEPKeyEvent		eKeyUp;
		EPControl.clsEPEvent		eMove;
		EPControl.clsEPEvent		eResize;

		//delegate for windows events
		MouseEventHandler	epMouseDown;
		/// <summary>
		/// The exact delegates added to the control are kept so removeDesigner can detach those
		/// same instances.
		/// </summary>
		MouseEventHandler	epMouseMove;
		MouseEventHandler	epMouseUp;
		KeyEventHandler		epKeyDown;
		KeyEventHandler		epKeyUp;
		EventHandler		epMove;
		EventHandler		epResize;

		/// <summary>
		/// Binds each design delegate to its handler method and builds the selector frame hidden
		/// and non-top-level; SetDesigner later parents it to the parent designer's control.
		/// </summary>
		public clsControlDesigner():base()
		{
			//create event handler object
			ctrlMouseDown=new EPSTDEvent(designMouseDown);
			ctrlMouseMove=new EPSTDEvent(designMouseMove);
			ctrlMouseUp=new EPSTDEvent(designMouseUp);
			ctrlKeyDown=new EPSTDEvent(designKeyDown);
			ctrlKeyUp=new EPSTDEvent(designKeyUp);
			ctrlMove=new EPSTDEvent(designMove);
			ctrlResize=new EPSTDEvent(designResize);
			//create move/size rect
			frmSelector=new frmCtrlSelect();
			frmSelector.ctrlDesigner=this;
			frmSelector.Left=0;
			frmSelector.Top=0;
			frmSelector.Width=10;
			frmSelector.Height=10;
			frmSelector.TopLevel=false;
			frmSelector.boxSize=boxSize;
			frmSelector.Hide();
			frmSelector.OnMoveSizeFinish+=new MoveSizeFinish(OnCtrlMoveSizeFinish);
			frmSelector.OnResizeFinish+=new MoveSizeFinish(OnCtrlReSizeFinish);
		}

		/// <summary>
		/// Releases the hooks if the designer is collected while still bound; removeDesigner
		/// returns at once when there is no performer.
		/// </summary>
		~ clsControlDesigner()
		{
			removeDesigner();
		}

		/// <summary>
		/// Cancels a drag in progress on this selector only when it has a drag box, then does the
		/// same in every child designer.
		/// </summary>
		public void CancelMove()
		{
			if (frmSelector!=null && frmSelector.frmbox!=null)
				frmSelector.CancelMove();
			if (ctrlDesigners!=null)
			{
				for (int i=0; i<ctrlDesigners.Length; i++)
					ctrlDesigners[i].CancelMove();
			}
		}

		/// <summary>
		/// Unwraps a Performer to its underlying object; otherwise the performer itself is taken,
		/// and the result is null when neither is a Control.
		/// </summary>
		public System.Windows.Forms.Control ctrl
		{
			get
			{
				Performer.Performer p = performer as Performer.Performer;
				if ( p != null )
					return p.GetObject() as Control;
				return performer as Control;
				
			}
		}
		
		public bool Selected
		{
			get
			{
				return bSelected;
			}
			set
			{
                if (value)
                    SetSelection();
                else
                    ClearSelection();
			}
		}
		
		public bool SelectedCurrent
		{
			get
			{
				return bSelectedInGroup;
			}
			set
			{
				if (value)
					SetSelectCurrent();
				else
					ClearSelectCurrent();
			}
		}

		/// <summary>
		/// The early return keeps an already selected control from republishing itself as the
		/// current object; designMove clears bSelected first to get past it.
		/// </summary>
		public void SetSelection()
		{
			if (bSelected)
				return;
			
			bSelected=true;
			if ( !ForLibrary ) clsAppGlobals.CurrentObject=performer;
			ShowSelection();
		}

		/// <summary>
		/// The frame is the control's bounds grown by boxSize on each side, e.g. a 100x30 control
		/// at (50,40) gets a 116x46 frame at (42,32). It is then sent to the back so the control
		/// covers its middle and only the ring of boxes shows.
		/// </summary>
		public void ShowSelection()
		{
			if (bSelected )
			{
				if (frmSelector!=null)
				{
					frmSelector.Height=ctrl.Height+(boxSize*2);
					frmSelector.Width=ctrl.Width+(boxSize*2);
					frmSelector.Left=ctrl.Left-boxSize;
					frmSelector.Top=ctrl.Top-boxSize;
				}
				ctrl.Refresh();
				if (frmSelector!=null)
				{
					frmSelector.Show();
					frmSelector.SendToBack();
				}
				ctrl.Cursor = Cursors.SizeAll;
			}
		}
		
		/// <summary>
		/// The invalidated area is the frame grown by another boxSize on each side, so the removed
		/// boxes are repainted. clearControlSelection runs even when this control was not selected,
		/// which also clears its children.
		/// </summary>
		public void ClearSelection()
		{
			if (bSelected)
			{
				if (frmSelector!=null)
					frmSelector.Hide();
				ctrl.Cursor =  Cursors.Arrow;
				Form f=Findform();
				if (f != null && f.IsDisposed ==false)
				{
					if (frmSelector!=null)
						f.Invalidate(new System.Drawing.Rectangle(frmSelector.Location.X-boxSize, 
							frmSelector.Location.Y-boxSize, frmSelector.Size.Width + (boxSize*2), 
							frmSelector.Size.Height + (boxSize*2)));
					else
						f.Invalidate();
				}
				bSelected=false;
			}
			clearControlSelection();
		}

		/// <summary>
		/// Marks this control as the current item of a multiple selection with black boxes and
		/// publishes it as the current object unless designing for a library.
		/// </summary>
		public void SetSelectCurrent()
		{
			if (frmSelector!=null)
				frmSelector.setBoxBKcolor(Color.Black);
			bSelectedInGroup=true;
			if ( !ForLibrary ) clsAppGlobals.CurrentObject=performer;
		}

		/// <summary>
		/// Reverts to white boxes and clears the current mark down through every non-null child
		/// designer.
		/// </summary>
		public void ClearSelectCurrent()
		{
			if (frmSelector!=null)
				frmSelector.setBoxBKcolor(Color.White);
			bSelectedInGroup=false;
			if (ctrlDesigners!=null)
			{
				for (int i=0; i<ctrlDesigners.Length; i++)
				{
					if (ctrlDesigners[i] != null)
						ctrlDesigners[i].ClearSelectCurrent();
				}
			}
		}

		/// <summary>
		/// Clearing the current item is always done at form level, so no other control on the page
		/// keeps a current mark.
		/// </summary>
		public override void clearSelectedCurrent()
		{
			clsEPFormDesigner fd=GetFormDesigner();
			fd.clearSelectedCurrent();
		}

		public void ToggleSelection()
		{
			if (bSelected) 
				ClearSelection();
			else
				SetSelection();
		}

		private void epKeyHandler0(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		}
		
		/// <summary>
		/// Uses the same lookup as removeDesigner: the performer's own key-down plug if it has one,
		/// otherwise the local delegate is detached and the local handler object is unplugged.
		/// </summary>
		public void DisableKeyDown()
		{
			IEventPlug plug=null;
			IEvent ev=performer.getEventByID((ushort)enumControlEvents.EVENT_KEYDOWN);
			if (ev!=null)
				plug=ev.getBaseEvent();
			if (plug==null)
			{
				ctrl.KeyDown-=epKeyDown;
				plug=eKeyDown.getBaseEvent();
			}
			plug.Unplug();
			plug=null;
		}

		/// <summary>
		/// Clearing the flag first forces SetSelection past its guard, so the frame follows the
		/// moved control and the control is published again.
		/// </summary>
		public void designMove(object sender, EPSTDEventArgs e)
		{
			if (bSelected)
			{
				bSelected = false;
				SetSelection();
			}
		}

		public void designResize(object sender, EPSTDEventArgs e)
		{
			if (bSelected)
				ShowSelection();
		}

		/// <summary>
		/// Applies the same selection rules as designMouseDown but reads the Windows arguments
		/// directly, and shows the menu on the control when it is visible.
		/// </summary>
		public void designMouseDownWin(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bool bShift=clsWin32EP.ShiftKeyDown();
			EPForm ownerPage=OwnerPage;
			if (ownerPage != null )
			{
				clsEPFormDesigner pageD=clsEPDesigner.Designer.GetPageDesigner(ownerPage);
				if ( pageD != null )
					pageD.clearNonUISelection();
			}
			if (IsContainer())
				clearControlSelection();
			// Shift on a selected control removes it, and if it was current the parent picks
			// another current item first. Without shift in a multiple selection it only becomes
			// current, so the group stays selected for dragging.
			if (bSelected)
			{
				if (bShift)
				{
					ClearSelection();
					if (bSelectedInGroup)
					{
						ParentDesigner.shiftSelectedCurrent();
						ClearSelectCurrent();
					}
				}
				else if (ParentDesigner.getSelectedCount()>1)
				{
					ParentDesigner.clearSelectedCurrent();
					SetSelectCurrent();
				}
			}
			else
			{
				// Shift adds an unselected control and makes it current; a plain click clears the
				// whole form selection first. Without a form designer the click does nothing
				// further.
				if (bShift)
				{
					ParentDesigner.clearSelectedCurrent();
					SetSelectCurrent();
				}
				else
				{
					clsEPFormDesigner fd=GetFormDesigner();
					if (fd == null) return;
					fd.clearSelectedCurrent();
					fd.clearControlSelection();
				}
				SetSelection();
			}
			ParentDesigner.OnSelectionChange();
			bMoving=false;
			//add control menu
			if (e.Button == System.Windows.Forms.MouseButtons.Right && ForLibrary ==false)
			{
				x0 = e.X;
				y0 = e.Y;
				Point pEvent=new Point(x0, y0);

				IUIText[] texts=null;
				IUIResource rc = performer as IUIResource;
				if ( rc != null )
				{
					texts=rc.GetUITexts();
				}

				ContextMenu m=clsAppGlobals.CreateComponentMenu(new EventHandler(OnDelete), 
											texts, performer, Findform(), 0);
				clsEPFormDesigner f=GetFormDesigner();
				if (f != null)
					f.AddExtraPageMenu(m);
				clsAppGlobals.OnAddPageMenus(m);
				if (ParentDesigner != null && ParentDesigner.getSelectedCount()>2)
				{
					m.MenuItems.Add("-"); //add sperator
					MenuItem mItem=new MenuItem(clsAppGlobals.objUIText.GetText(ep.objMenus, (ushort)enumEPMenu.AdjustSubControlsH));
					mItem.Click+=new EventHandler(ParentDesigner.AdjustSubControlsH);
					m.MenuItems.Add(mItem);
					mItem=new MenuItem(clsAppGlobals.objUIText.GetText(ep.objMenus, (ushort)enumEPMenu.AdjustSubControlsV));
					mItem.Click+=new EventHandler(ParentDesigner.AdjustSubControlsV);
					m.MenuItems.Add(mItem);
				}
				bool ret=false;
				IEPDesign ied = performer as IEPDesign;
				if ( ied != null )
				{
					if ( ied.desiner != null )
					{
						m.Show(ied.desiner, pEvent);
						ret = true;
					}
				}
				
				if ( !ret )
				{
					if (Ctrl.Visible)
						m.Show(Ctrl, pEvent);
					else
					{
						Form form=Findform();
						if (form != null && form.Visible)
						{
							pEvent=Ctrl.PointToScreen(pEvent);
							pEvent=form.PointToClient(pEvent);
							m.Show(form, pEvent);
						}
					}
				}
			}			
		}

		/// <summary>
		/// Handler plugged into the mouse-down event with EPControl arguments: parameter 0 is the
		/// button and parameters 1 and 2 are X and Y in control coordinates.
		/// </summary>
		public void designMouseDown(object sender, EPSTDEventArgs e)
		{
			bool bShift=clsWin32EP.ShiftKeyDown();
			EPForm ownerPage=OwnerPage;
			if (ownerPage != null )
			{
				clsEPFormDesigner pageD=clsEPDesigner.Designer.GetPageDesigner(ownerPage);
				if ( pageD != null )
					pageD.clearNonUISelection();
			}
			if (IsContainer())
				clearControlSelection();
			if (bSelected)
			{
				if (bShift)
				{
					ClearSelection();
					if (bSelectedInGroup)
					{
						ParentDesigner.shiftSelectedCurrent();
						ClearSelectCurrent();
					}
				}
				else if (ParentDesigner.getSelectedCount()>1)
				{
					ParentDesigner.clearSelectedCurrent();
					SetSelectCurrent();
				}
			}
			else
			{
				if (bShift)
				{
					ParentDesigner.clearSelectedCurrent();
					SetSelectCurrent();
				}
				else
				{
					clsEPFormDesigner fd=GetFormDesigner();
					if (fd == null) return;
					fd.clearSelectedCurrent();
					fd.clearControlSelection();
				}
				SetSelection();
			}
			// A control implementing IDesignKeyControl can veto a move at the press point and
			// suppress the design menu.
			IDesignKeyControl pt = Ctrl as IDesignKeyControl;
			ParentDesigner.OnSelectionChange();
			EPMouseEventArgs ee=e as EPMouseEventArgs;
			clsProperty p=ee[0];
			MouseButtons Button=(MouseButtons)p.getValue();
			//move
			if (Button == System.Windows.Forms.MouseButtons.Left)
			{
				p=ee.getParameterByIndex(1);
				x0=(int)p.getValue();
				p=ee.getParameterByIndex(2);
				y0=(int)p.getValue();
				// Only arms the drag; designMouseMove decides whether the pointer has travelled
				// far enough to start it.
				if ( pt == null )	bMouseDown = true;
				else bMouseDown = pt.AllowMove(x0, y0);
			}
			bMoving=false;
			//add control menu
			bool	bMenu=false;
			// No design menu is shown when designing for a library.
			if (Button == System.Windows.Forms.MouseButtons.Right )
			{
				if ( ForLibrary )	bMenu = false;
				else
				{
					if ( pt == null ) bMenu =true;
					else bMenu=pt.AllowMenu;
				}
			}
			if (bMenu)
			{
				p=ee.getParameterByIndex(1);
				x0=(int)p.getValue();
				p=ee.getParameterByIndex(2);
				y0=(int)p.getValue();
				Point pEvent=new Point(x0, y0);

				IUIText[] texts=null;
				IUIResource rc = performer as IUIResource;
				if ( rc != null )
				{
					texts=rc.GetUITexts();
				}

				ContextMenu m=clsAppGlobals.CreateComponentMenu(new EventHandler(OnDelete), 
							texts, performer, Findform(), 0);
				
				clsEPFormDesigner f=GetFormDesigner();
				if (f != null)
					f.AddExtraPageMenu(m);
				clsAppGlobals.OnAddPageMenus(m);
				// The horizontal and vertical adjust entries only appear when more than two
				// controls are selected.
				if (ParentDesigner != null && ParentDesigner.getSelectedCount()>2)
				{
					m.MenuItems.Add("-"); //add sperator
					MenuItem mItem=new MenuItem(clsAppGlobals.objUIText.GetText(ep.objMenus, (ushort)enumEPMenu.AdjustSubControlsH));
					mItem.Click+=new EventHandler(ParentDesigner.AdjustSubControlsH);
					m.MenuItems.Add(mItem);
					mItem=new MenuItem(clsAppGlobals.objUIText.GetText(ep.objMenus, (ushort)enumEPMenu.AdjustSubControlsV));
					mItem.Click+=new EventHandler(ParentDesigner.AdjustSubControlsV);
					m.MenuItems.Add(mItem);
				}
				// The control's own menu (Mono gives a TextBox one) is taken away while this menu
				// shows, so the button's release does not open it over this one.
				Control ctrlOwn=Ctrl;
				ContextMenu ctrlMenu=ctrlOwn.ContextMenu;
				ctrlOwn.ContextMenu=null;
				bool ret=false;
				IEPDesign ied = performer as IEPDesign;
				if ( ied != null )
				{
					if ( ied.desiner != null )
					{
						m.Show(ied.desiner, pEvent);
						ret = true;
					}
				}
				// Without a designer surface, the point is mapped from control to form client
				// coordinates so the menu opens where the click was.
				if ( !ret )
				{
					Form form=Findform();
					if (form != null && form.Visible)
					{
						pEvent=Ctrl.PointToScreen(pEvent);
						pEvent=form.PointToClient(pEvent);
						m.Show(form, pEvent);
					}
				}
				// A Delete from the menu leaves this designer with no performer.
				if (!ctrlOwn.IsDisposed)
					ctrlOwn.ContextMenu=ctrlMenu;
			}
		}

		/// <summary>
		/// Starts a drag once the pointer is more than gridSize away from the press point. For
		/// example, with x0=10 and gridSize=1, X=12 gives 2 and starts the move, while X=11 gives 1
		/// and only then is Y tested.
		/// </summary>
		public void designMouseMove(object sender, EPSTDEventArgs e)
		{
			if ((bMouseDown==true)&&(frmSelector!=null))
			{
				bool bMove=false;
				//filter - prevent windows messages (like: caption and borders)
				EPMouseEventArgs ee=e as EPMouseEventArgs;
				clsProperty p=ee.getParameterByIndex(1);
				int nV=(int)p.getValue()-x0;
				if (nV>gridSize || nV<-gridSize)
					bMove=true;
				else
				{
					p=ee.getParameterByIndex(2);
					nV=(int)p.getValue()-y0;
					if (nV>gridSize || nV<-gridSize)
						bMove=true;
				}
				if (bMove)
				{
					// Adding boxSize converts the press point from control coordinates to
					// selector-frame coordinates, because the frame's origin lies boxSize left of
					// and above the control.
					frmSelector.setInitPos(x0+boxSize, y0+boxSize, true);
					// Disarming here means each press hands the drag to the parent designer only
					// once.
					bMouseDown=false;
					bMoving=true;
					ParentDesigner.setupMove(x0+boxSize, y0+boxSize, frmSelector.frmbox, this);
					
					//add subcontrol designers
					clsEPFormDesigner fd=GetFormDesigner();
					if (fd != null)
						fd.LoadContainers(this);
				}
			}
		}

		/// <summary>
		/// Ends any pending or active drag; the move itself finishes through the selector's finish
		/// events.
		/// </summary>
		public void designMouseUp(object sender, EPSTDEventArgs e)
		{
			bMouseDown=false;
			if (bMoving==true)
			{
				bMoving=false;
			}
		}

		/// <summary>
		/// Returns null when the control has no owner page or its page designer is not a
		/// clsEPFormDesigner.
		/// </summary>
		public clsEPFormDesigner GetFormDesigner()
		{
			EPForm ownerPage=OwnerPage;
			if (ownerPage != null)
				return clsEPDesigner.Designer.GetPageDesigner(ownerPage) as clsEPFormDesigner;
			return null;
		}

		/// <summary>
		/// Rounds to the nearest multiple of btGridSize, with halves going up. With a grid of 8, 21
		/// gives 16 plus a remainder of 5, which is at least 4, so 24; 19 gives 16; values up to 8
		/// become 0 or 8, and any negative value becomes 0.
		/// </summary>
		public int snapToGrid(int x)
		{
			double xd, xg;
			clsEPFormDesigner fd=GetFormDesigner();
			xd=x; xg=fd.objFormGrid.btGridSize;
			if (x > fd.objFormGrid.btGridSize)
			{
				xd/=xg;
				int n=(int)xd;
				int g=n*fd.objFormGrid.btGridSize;
				xd=x-g; xg/=2; 
				if (xd >= xg)
					x=g+fd.objFormGrid.btGridSize;
				else
					x=g;
			}
			else
			{
				xg/=2; 
				if (xd >= xg)
					x=fd.objFormGrid.btGridSize;
				else
					x=0;
			}
			return x;
		}

		/// <summary>
		/// Snapping is applied only to X and Y, and only with grid snapping on and a single
		/// selection. The control takes the new bounds unless this is a resetor, and the activator
		/// makes the parent finish the move for the followers and drop the move box.
		/// </summary>
		private void OnCtrlMoveSizeFinish(object sender, EventArgsSizing e)
		{
			clsEPFormDesigner fd=GetFormDesigner();
			if (fd != null && fd.objFormGrid.bSnapToGrid != false
				&& ParentDesigner.multipleSelection() == false)
			{
				e.X=snapToGrid(e.X);
				e.Y=snapToGrid(e.Y);
			}
			if (e.IsResetor == false)
			{
				//move control
				ctrl.Left=e.X;
				ctrl.Top=e.Y;
				ctrl.Width=e.Width;
				ctrl.Height=e.Height;
				for (int i=(int)  enumDesignProperties.Left;
					i<=(int)  enumDesignProperties.Height; i++)
				{
					clsProperty p;
					p=performer[i];
				}
				performer.Changed=true;
			}
			//fire property change
			if (e.IsActivator)
			{
				ParentDesigner.FinishMove(e.GetFollower());
				if (frmSelector != null)
					ParentDesigner.clearMove(frmSelector.frmbox);
				performer.Changed=true;
			}
			//notify moving/sizing done
			IEPDesign ied = performer as IEPDesign;
			if ( ied != null )
				ied.OnMoveSize();
				
			// Repositions the frame around the control's final bounds.
			ShowSelection();
		}

		/// <summary>
		/// Same as the move finish but without grid snapping, and the parent finishes sizing
		/// instead of moving.
		/// </summary>
		private void OnCtrlReSizeFinish(object sender, EventArgsSizing e)
		{
			if (e.IsResetor == false)
			{
				//resize control
				ctrl.Left=e.X;
				ctrl.Top=e.Y;
				ctrl.Width=e.Width;
				ctrl.Height=e.Height;
				for (int i=(int)  enumDesignProperties.Left;
					i<=(int)  enumDesignProperties.Height; i++)
				{
					clsProperty p;
					p=performer[i];
				}
				performer.Changed=true;
			}
			//fire property change
			if (e.IsActivator)
			{
				ParentDesigner.FinishSizing(e.GetFollower());
				if (frmSelector != null)
					ParentDesigner.clearReSizing(frmSelector);
			}
			//notify moving/sizing done
			IEPDesign ied = performer as IEPDesign;
			if ( ied != null )
				ied.OnMoveSize();
				
			ShowSelection();
		}

		/// <summary>
		/// A result of 0 means a single selection, which is sent to the library select event or to
		/// the property tools; 1 and any other value end here with nothing further shown.
		/// </summary>
		public override void OnSelectionChange()
		{
			int nRet;
			if (ForLibrary)
				nRet=ShowPropertiesSelectedControlsLib();
			else
				nRet=ShowPropertiesSelectedControls();
			switch (nRet)
			{
				case 0:
					if ( ForLibrary )
						FireOnSelect(this, enumDesignSelectionType.Single);
					else
						clsEPDesignTools.showPerformer(performer);
					break;
				case 1:
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Starts by removing the old binding, and leaves the designer unbound when there is no
		/// parent designer or no control. If parenting the selector throws, the selector is
		/// dropped, and later null checks then skip all frame drawing.
		/// </summary>
		public void SetDesigner(clsEPDesigner frmD, IPerformer px)
		{
			removeDesigner();
			Control control;
			Performer.Performer p = px as Performer.Performer;
			if ( p != null)
				control = p.GetObject() as Control;
			else
				control = px as Control;
			if (frmD==null || control == null)
				return;
			ParentDesigner=frmD;
			performer=px;
			try
			{
				frmSelector.Parent=frmD.Ctrl;
			}
			catch
			{
				frmSelector=null;
			}

			//design events
			bMouseDown=false;

			// Each of the seven events follows the same pattern: the performer's own event plug is
			// preferred; otherwise a local handler object is wired to the control and its plug is
			// used. Either way the design delegate is plugged in.
			IEventPlug plug;
			IEvent ev=performer.getEventByID((ushort)enumControlEvents.EVENT_MOUSEDOWN);
			if (ev!=null)
				plug=ev.getBaseEvent();
			else
				plug=null;
			if (plug==null)
			{
				eMouseDown=new clsEPMouseEvent((ushort)enumControlEvents.EVENT_MOUSEDOWN);
				epMouseDown=new MouseEventHandler(eMouseDown.epMouseHandler);
				ctrl.MouseDown+=epMouseDown;
				plug=eMouseDown.getBaseEvent();
			}
			plug.Plug(ctrlMouseDown);

			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_MOUSEMOVE);
			if (ev!=null)
				plug=ev.getBaseEvent();
			else
				plug=null;
			if (plug==null)
			{
				eMouseMove = new clsEPMouseEvent((ushort)enumControlEvents.EVENT_MOUSEMOVE);
				epMouseMove = new MouseEventHandler(eMouseMove.epMouseHandler);
				ctrl.MouseMove+=epMouseMove;
				plug=eMouseMove.getBaseEvent();
			}
			plug.Plug(ctrlMouseMove);

			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_MOUSEUP);
			if (ev!=null)
				plug=ev.getBaseEvent();
			else
				plug=null;
			if (plug==null)
			{
				eMouseUp=new clsEPMouseEvent((ushort)enumControlEvents.EVENT_MOUSEUP);
				epMouseUp=new MouseEventHandler(eMouseUp.epMouseHandler);
				ctrl.MouseUp+=epMouseUp;
				plug=eMouseUp.getBaseEvent();
			}
			plug.Plug(ctrlMouseUp);
		
			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_KEYDOWN);
			if (ev!=null)
				plug=ev.getBaseEvent();
			else
				plug=null;
			if (plug==null)
			{
				eKeyDown=new clsEPKeyEvent((ushort)enumControlEvents.EVENT_KEYDOWN);
				epKeyDown=new KeyEventHandler(eKeyDown.epKeyHandler);
				ctrl.KeyDown+=epKeyDown;
				plug=eKeyDown.getBaseEvent();
			}
			plug.Plug(ctrlKeyDown);

			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_KEYUP);
			if (ev!=null)
				plug=ev.getBaseEvent();
			else
				plug=null;
			if (plug==null)
			{
				eKeyUp = new clsEPKeyEvent((ushort)enumControlEvents.EVENT_KEYUP);
				epKeyUp = new KeyEventHandler(eKeyUp.epKeyHandler);
				ctrl.KeyUp+=epKeyUp;
				plug=eKeyUp.getBaseEvent();
			}
			plug.Plug(ctrlKeyUp);

			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_MOVE);
			if (ev!=null)
				plug=ev.getBaseEvent();
			else
				plug=null;
			if (plug==null)
			{
				eMove = new clsEPEvent((ushort)enumControlEvents.EVENT_MOVE);
				epMove = new EventHandler(eMove.epHandler);
				ctrl.Move+=epMove;
				plug=eMove.getBaseEvent();
			}
			plug.Plug(ctrlMove);

			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_RESIZE);
			if (ev!=null)
				plug=ev.getBaseEvent();
			else
				plug=null;
			if (plug==null)
			{
				eResize = new clsEPEvent((ushort)enumControlEvents.EVENT_RESIZE);
				epResize = new EventHandler(eResize.epHandler);
				ctrl.Resize+=epResize;
				plug=eResize.getBaseEvent();
			}
			plug.Plug(ctrlResize);
			
			
			//prepare subcontrols
			if (IsContainer())
			{
				clsEPFormDesigner fd=GetFormDesigner();
				int i, j;
				Control c;
				j=0;
				
				for (i=0; i<ctrl.Controls.Count; i++)
				{
					IPerformer ip = ctrl.Controls[i] as IPerformer;
					if ( ip==null )
						ip = Performer.Performer.FindPerformerByObject(fd.OwnerPage.Children, ctrl.Controls[i]);
					if ( ip != null )
						j++;
				}
				
				//only if we have subcontrols
				if (j>0)
				{
					int jj=0;
					ctrlDesigners = new clsControlDesigner[j];
					for (i=0; i<ctrl.Controls.Count; i++)
					{	//create designers
						try
						{
							c=ctrl.Controls[i];
							IPerformer ip = c as IPerformer;
							if ( ip==null )
								ip = Performer.Performer.FindPerformerByObject(fd.OwnerPage.Children, ctrl.Controls[i]);
							if ( ip != null )
							{
								//set stamp/id
								if ( ip.ID > fd.nMaxChildID )
									fd.nMaxChildID = ip.ID;
								ctrlDesigners[jj] =new clsControlDesigner();
								ctrlDesigners[jj].SetDesigner(this, ip);
								jj++;
							}
						}
						catch(Exception exp)
						{
							EPControl.clsAppGlobals.NotifyException(this, exp);
						}
					}
				}
                clearSelectedCurrent();
			}
		}
		
		/// <summary>
		/// Restores the control's cursor from the first cursor-description property's stored value,
		/// replacing the design-time SizeAll cursor, and ignores any failure. It then unplugs each
		/// event through the same lookup SetDesigner used.
		/// </summary>
		public void removeDesigner()
		{
			if ( performer == null ) return;
			
			//unplug events
			for (int i=0; i<performer.Count; i++)
			{
				clsPropCursorDesc desc=performer.GetDescObject(i) as clsPropCursorDesc;
				if ( desc != null )
				{
					try
					{
						ctrl.Cursor=(Cursor)desc.objProperty.getCoreValue();
					}
					catch
					{
					}
					break;
				}	
			}
			IEventPlug plug=null;
			IEvent ev=performer.getEventByID((ushort)enumControlEvents.EVENT_MOUSEDOWN);
			if (ev!=null)
				plug=ev.getBaseEvent();
			if (plug==null)
			{
				ctrl.MouseDown-=epMouseDown;
				plug=eMouseDown.getBaseEvent();
			}
			plug.Unplug();
			plug=null;

			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_MOUSEMOVE);
			if (ev!=null)
				plug=ev.getBaseEvent();
			if (plug==null)
			{
				ctrl.MouseMove-=epMouseMove;
				plug=eMouseMove.getBaseEvent();
			}
			plug.Unplug();
			plug=null;

			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_MOUSEUP);
			if (ev!=null)
				plug=ev.getBaseEvent();
			if (plug==null)
			{
				ctrl.MouseUp-=epMouseUp;
				plug=eMouseUp.getBaseEvent();
			}
			plug.Unplug();
			plug=null;

			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_KEYDOWN);
			if (ev!=null)
				plug=ev.getBaseEvent();
			if (plug==null)
			{
				ctrl.KeyDown-=epKeyDown;
				plug=eKeyDown.getBaseEvent();
			}
			plug.Unplug();
			plug=null;
			
			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_KEYUP);
			if (ev!=null)
				plug=ev.getBaseEvent();
			if (plug==null)
			{
				ctrl.KeyUp-=epKeyUp;
				plug=eKeyUp.getBaseEvent();
			}
			plug.Unplug();
			plug=null;

			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_MOVE);
			if (ev!=null)
				plug=ev.getBaseEvent();
			// The move and resize branches also tolerate a missing local handler and skip the
			// unplug when there is no plug.
			if (plug==null && epMove != null)
			{
				if (ctrl != null)
					ctrl.Move -= epMove;
				plug=eMove.getBaseEvent();
			}
			if (plug != null)
				plug.Unplug();
			plug=null;

			ev=performer.getEventByID((ushort)enumControlEvents.EVENT_RESIZE);
			if (ev!=null)
				plug=ev.getBaseEvent();
			if (plug==null && eResize != null)
			{
				ctrl.Resize-=epResize;
				plug=eResize.getBaseEvent();
			}
			if (plug != null)
			{
				plug.Unplug();
				plug=null;
			}

			//unplug property handlers
			performer=null;
			if (frmSelector!=null)
			{
				frmSelector.Close();
				frmSelector=null;
			}
		}
	}
}
