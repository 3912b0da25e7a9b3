/*
 * Lets a user edit a form at design time. It attaches mouse, key, move, activate, drag and paint
 * hooks to an EPForm, keeps one clsControlDesigner for each child performer control, and tracks
 * the highest child ID so that dropped or pasted performers get fresh IDs. Mouse input clears
 * selections, shows a context menu, drags the form or starts a rubber-band frame that selects
 * child designers. A separate window lists non-UI performers. SetDesigner must run before the
 * other members are used, and removeDesigner undoes everything it attached.
 */
namespace EP;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Data;
using System.Data.OleDb;
using EPControl;
using EPToolBox;
using Performer;


public class clsEPFormDesigner : clsEPDesigner
{
	///
	/// make all needed events
	///
	public EPSTDEvent frmMouseDown = null;
	public EPSTDEvent frmMouseMove = null;
	public EPSTDEvent frmMouseUp = null;
	public EPSTDEvent frmKeyDown = null;
	public EPSTDEvent frmKeyUp = null;
	public EPSTDEvent frmMove = null;

	/// <summary>
	/// Drag and paint delegates are kept in fields so that removeDesigner can detach the same
	/// delegates that SetDesigner attached.
	/// </summary>
	private DragEventHandler frmDragEnter = null;
	private DragEventHandler frmDragDrop = null;
	private PaintEventHandler frmPaint = null;
	public EPSTDEvent frmActivate = null;

	/// <summary>
	/// Raised with (new ID, old ID) each time a nested sub control is renumbered during paste, so
	/// listeners can remap references to the old ID.
	/// </summary>
	public event fnOnAdjustControlID OnSetSubControlID = null;

	/// <summary>
	/// Highest child ID seen or handed out so far. SetDesigner rebuilds it, and UseMaxID raises it.
	/// </summary>
	public int nMaxChildID = 0;

	/// <summary>
	/// Created hidden by SetDesigner and closed by removeDesigner, so it is null while no form is
	/// attached.
	/// </summary>
	public frmNonUI frmNonUIComponents = null;
	public bool bNonUIvisible = false;
	EventHandler onNonUINamechange = null;

	public clsFormGrid objFormGrid = null;

	// when clicked on one of those sub controls
	public int nSelectedNonUIChildID = -1;

	/// <summary>
	/// initialize an designer for an EPForm
	/// </summary>
	public clsEPFormDesigner() : base()
	{
		// Each delegate is built once here, so Plug in SetDesigner and Unplug in removeDesigner
		// work on the same instances.
		frmMouseDown = new EPSTDEvent(designMouseDown);
		frmMouseMove = new EPSTDEvent(designMouseMove);
		frmMouseUp = new EPSTDEvent(designMouseUp);
		frmKeyDown = new EPSTDEvent(designKeyDown);
		frmKeyUp = new EPSTDEvent(designKeyUp);
		frmMove = new EPSTDEvent(designMove);

		frmDragEnter = new DragEventHandler(designDragEnter);
		frmDragDrop = new DragEventHandler(designDragDrop);
		frmPaint = new PaintEventHandler(designPaint);

		frmActivate = new EPSTDEvent(designActivate);
	}
	/// <summary>
	/// make sure all resources are freed
	/// </summary>
	~clsEPFormDesigner()
	{
		// Runs the same teardown as an explicit removeDesigner call, detaching from the form if
		// one is still set.
		removeDesigner();
	}

	public EPForm frmOwner
	{
		get {
			// Null when no performer is set or the performer is not an EPForm, which
			// removeDesigner checks before unplugging.
			return performer as EPForm;
		}
	}
	/// <summary>
	/// bMouseDown is set by a left press and cleared on release; bSelecting blocks further
	/// rubber-band starts until release.
	/// </summary>
	bool bMouseDown = false;
	bool bSelecting = false;
	/// <summary>
	/// Mouse position from the last press or move, in the form's client coordinates;
	/// designMouseMove converts it to screen coordinates.
	/// </summary>
	private int x0 = 0;
	private int y0 = 0;
	/// <summary>
	/// The form's own KeyPreview value, saved by SetDesigner and restored by removeDesigner.
	/// </summary>
	private bool bKeyPreview = false;
	/// <summary>
	/// Rubber-band selection window; its OnFinish event routes the final rectangle to
	/// OnCycleSelect.
	/// </summary>
	private FRMSizing frmCycle = null;

	// show the NonUI window for the given performer
	public void SelectShowNonUI(IPerformer p)
	{
		// Records which non-UI child is selected before the page is reset, so the window can show
		// that selection.
		nSelectedNonUIChildID = frmOwner.GetNonUIChildID(p);
		frmNonUIComponents.ReSetPage();
		if(clsAppGlobals.OnHideAllNonUIWindow != null)
			clsAppGlobals.OnHideAllNonUIWindow(frmOwner);
		frmNonUIComponents.Show();
		bNonUIvisible = true;
	}

	private void designMove(object sender, EPSTDEventArgs e)
	{
		// The performer is marked changed only when a listener for form moves is attached.
		if(onFormMove != null) {
			((IProperties)performer).Changed = true;
			onFormMove(frmOwner);
		}
	}
	private void designPaint(object sender, PaintEventArgs e)
	{
		if(objFormGrid != null && objFormGrid.bShowGrid) {
			// The form's back color is passed so the grid dots are drawn in a color that contrasts
			// with the background.
			ControlPaint.DrawGrid(e.Graphics, e.ClipRectangle, new Size((int)objFormGrid.btGridSize, (int)objFormGrid.btGridSize), frmOwner.BackColor);
		}
	}
	public NotifyFramework onFormMove = null;
	public void designActivate(object sender, EPSTDEventArgs e)
	{
		// Becoming active makes this form the global active form and current object, and refreshes
		// the property window when it is shown.
		clsAppGlobals.frmActive = frmOwner;
		if(clsEPDesignTools.PropertyOnShow)
			ShowProperty();
		clsAppGlobals.CurrentObject = this.performer;
	}

	private void designDragEnter(object sender, DragEventArgs e)
	{
		// Every drag over the form is offered Copy; designDragDrop decides what the payload is.
		e.Effect = DragDropEffects.Copy;
	}

	public int snapToGrid(int x)
	{
		// Rounds to the nearest grid multiple, with a remainder of half a cell or more rounding
		// up. With grid size 8: 13 gives whole 1, m 8, remainder 5 >= 4, result 16; 11 gives
		// remainder 3, result 8.
		double temp = (double)x;
		double gs = (double)objFormGrid.btGridSize;
		if(x > objFormGrid.btGridSize) {
			temp = temp / gs;
			int whole = (int)temp;
			int m = whole * objFormGrid.btGridSize;
			temp = x - m;
			gs = (double)gs / 2.0;
			if(temp >= gs) {
				x = m + objFormGrid.btGridSize;
			} else {
				x = m;
			}
		} else {
			// Values up to one grid cell, including zero and negatives, snap to 0 or to one cell.
			// With grid 8, 3 gives 0, and 4 or 8 gives 8.
			gs = (double)gs / 2.0;
			if(temp >= gs) {
				x = objFormGrid.btGridSize;
			} else {
				x = 0;
			}
		}
		return x;
	}

	private void designDragDrop(object sender, DragEventArgs e)
	{
		clsControlType ct = null;
		// A toolbox payload can arrive either as a clsControlType or as a ToolBoxItem, which is
		// converted to a clsControlType from its type and small image.
		if(e.Data.GetDataPresent(clsControlType.CONTROLTYPE)) {
			object o = e.Data.GetData(clsControlType.CONTROLTYPE);
			ct = o as clsControlType;
			if(ct == null) {
				ToolBoxItem tb = o as ToolBoxItem;
				if(tb != null)
					ct = new clsControlType(tb.GetObjType(), tb.GetSmallImage());
			}
		}
		if(ct != null) {
			// find the container that is on top of
			//		that position

			clsEPDesigner cd = FindContainer(e.X, e.Y);

			// The drop point is passed on unchanged, so the container that was hit under it
			// creates the new performer there.
			cd.CreateNewPerformer(e.X, e.Y, ct);

			return;
		}
		// A library item is only checked when no control type was dropped; the main form builds
		// its objects at the drop point.
		if(e.Data.GetDataPresent("EPLibItem")) {
			DataObjectLibItem o = (DataObjectLibItem)e.Data.GetData("EPLibItem");

			LibItemData objLibItemData = o.GetPerformer(false);
			frmMain.objMainForm.CreateObjectsFromLib(this, objLibItemData, e.X, e.Y);
		}
		return;
	}
	/// <summary>
	/// find the design for the control that has the given handle
	/// </summary>
	public clsEPDesigner OnControlsFindDesignerByHandle(clsEPDesigner ctrl, int h)
	{
		clsEPDesigner ret = null;
		int i;
		// Depth-first search that only enters container designers. A non-container control's
		// handle never matches, and the method returns null when nothing matches.
		if(ctrl.ctrlDesigners != null) {
			for(i = 0; i < ctrl.ctrlDesigners.Length; i++) {
				if(ctrl.ctrlDesigners[i].IsContainer()) {
					if((int)ctrl.ctrlDesigners[i].Ctrl.Handle == h) {
						ret = ctrl.ctrlDesigners[i];
						break;
					}
					// A container whose own handle differs is searched through its nested
					// designers before the next sibling is tried.
					ret = OnControlsFindDesignerByHandle(ctrl.ctrlDesigners[i], h);
					if(ret != null)
						break;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// find the right container (whether form or a container control)
	///		at the given position
	/// </summary>
	public clsEPDesigner FindContainer(int x, int y)
	{
		clsEPDesigner cd = this;

		Point p = new Point(x, y);
		// DragEventArgs carry screen coordinates, which WindowFromPoint expects, so the window
		// under the drop point is found directly.
		int wh = clsWin32EP.WindowFromPoint(p);
		// When no window is found, or the window is the form itself, the form designer is returned
		// as the container.
		if(wh != 0 && wh != (int)frmOwner.Handle) {
			if(ctrlDesigners != null) {
				clsEPDesigner ret = null;
				for(int i = 0; i < ctrlDesigners.Length; i++) {
					if(ctrlDesigners[i].IsContainer()) {
						if((int)ctrlDesigners[i].Ctrl.Handle == wh) {
							cd = ctrlDesigners[i];
							break;
						} else if(ctrlDesigners[i].ctrlDesigners != null) {
							// find its subclsControlDesigners that are containers and find there
							ret = OnControlsFindDesignerByHandle(ctrlDesigners[i], wh);
							// Only top-level container designers and their container descendants
							// can match; otherwise the form designer stays the result.
							if(ret != null) {
								cd = ret;
								break;
							}
						}
					}
				}
			}
		}
		return cd;
	}

	/// <summary>
	/// delete a non UI performer
	/// </summary>
	public void DeleteNonUIComponent(IPerformer p)
	{
		// In the library window none of the page, property list or before-delete notifications
		// run; the child is still deleted and reported.
		if(!this.ForLibrary) {
			bool	bPropertyShown = false;

			if(clsAppGlobals.BeforePageChange != null)
				clsAppGlobals.BeforePageChange(frmOwner);

			if(clsEPDesignTools.PropertyOnShow && clsEPDesignTools.IsPerformerIn(frmOwner))
				bPropertyShown = true;

			if(bPropertyShown)
				clsEPDesignTools.removePerformerFromPropertyList(p);

			if(clsAppGlobals.BeforeDeleteChild != null)
				clsAppGlobals.BeforeDeleteChild(frmOwner, p);
		}

		// Deletion is by ID, so p only needs to carry the ID of the child performer to remove.
		frmOwner.DeleteChildPerformerByID(p.ID);

		if(clsAppGlobals.OnDeleteComponent != null)
			clsAppGlobals.OnDeleteComponent(frmOwner, p);

		frmOwner.bDirty = true;
	}

	/// <summary>
	/// delete implementes clsEPDesigo
	/// </summary>
	public override void Delete()
	{
	}

	public void clearNonUISelection()
	{
		// -1 means no non-UI child is selected, which OnSelectionChange tests.
		nSelectedNonUIChildID = -1;
		if(frmNonUIComponents != null)
			frmNonUIComponents.ClearSelection();
	}

	/// <summary>
	/// called if the mouse is clicked in non selection area
	/// </summary>
	public void designMouseDown(object sender, EPSTDEventArgs e)
	{
		if(!this.ForLibrary) {		// not in library window
			if(clsAppGlobals.frmActive != frmOwner)
				clsAppGlobals.frmActive = frmOwner;
		}

		// Parameter 0 holds the mouse button, 1 holds x and 2 holds y, all read through
		// clsProperty values.
		EPMouseEventArgs	me = (EPMouseEventArgs)e;

		clsProperty	property;
		property = me[0];
		MouseButtons mb = (MouseButtons)property.getValue();

		// Only a left press arms designMouseMove, by recording the origin and setting bMouseDown.
		if(mb == MouseButtons.Left) {
			bMouseDown = true;
			property = me.getParameterByIndex(1);
			x0 = (int)property.getValue();
			property = me.getParameterByIndex(2);
			y0 = (int)property.getValue();
		}

		bSelecting = false;

		// Any press on the empty form area clears control, current and non-UI selections before
		// the property window is refreshed.
		clearControlSelection();
		clearSelectedCurrent();
		clearNonUISelection();
		OnSelectionChange();

		// The context menu is built from the performer's UI texts when it exposes them, then gets
		// page items and global page menus, and is shown at the click point on the owner page.
		if(mb == MouseButtons.Right && !this.ForLibrary) {
			property = me.getParameterByIndex(1);
			x0 = (int)property.getValue();
			property = me.getParameterByIndex(2);
			y0 = (int)property.getValue();
			Point p = new Point(x0, y0);
			IUIText[] uitext = null;
			IUIResource uiResource = this.performer as IUIResource;
			if(uiResource != null) {
				uitext = uiResource.GetUITexts();
			}

			ContextMenu m = clsAppGlobals.CreateComponentMenu(null, uitext, this.performer, this.OwnerPage, 0);

			AddExtraPageMenu(m);
			clsAppGlobals.OnAddPageMenus(m);
			m.Show(this.OwnerPage, p);
		}
	}

	/// <summary>
	/// add specific menu commands
	/// </summary>
	public void AddExtraPageMenu(ContextMenu menu)
	{
		// Adds two commands: one shows the non-UI performers window and the other closes the page.
		// Their texts come from the UI text tables.
		MenuItem mi = new MenuItem(clsAppGlobals.objUIText.GetText(ep.objMsg, (ushort)30));
		mi.Click += new EventHandler(showExtraPerformers_Click);
		menu.MenuItems.Add(mi);

		mi = new MenuItem(clsAppGlobals.objUIText.GetText(ep.objMenus, (ushort)17));
		mi.Click += new EventHandler(closePage_Click);
		menu.MenuItems.Add(mi);
	}

	/// <summary>
	/// called if the mouse is moving in non selection area
	/// </summary>
	public void designMouseMove(object sender, EPSTDEventArgs e)
	{
		// Moves without a prior left press on the form area are ignored.
		if(!bMouseDown)
			return;
		EPMouseEventArgs	me = (EPMouseEventArgs)e;

		clsProperty	property;
		property = me[0];
		MouseButtons mb = (MouseButtons)property.getValue();

		// Control plus left drag moves the whole form control by the offset of the current mouse
		// position from the recorded press point.
		if((Control.ModifierKeys & Keys.Control) == Keys.Control && mb == MouseButtons.Left) {
			property = me.getParameterByIndex(1);
			int x = (int)property.getValue();
			property = me.getParameterByIndex(2);
			int y = (int)property.getValue();
			// move theContainer
			int left = this.Ctrl.Left + x - x0;
			int top = this.Ctrl.Top + y - y0;
			this.Ctrl.Location = new Point(left, top);
		} else {
			// Once a rubber band has started, later moves are left to the sizing window, which
			// holds the mouse capture, until mouse up.
			if(bSelecting)
				return;
			// The sizing window is created lazily in case SetDesigner's one was not created or was
			// removed.
			if(frmCycle == null) {
				frmCycle = new FRMSizing();
				frmCycle.Hide();
				frmCycle.OnFinish += new MoveSizeFinish(OnCycleSelect);
			}
			property = me.getParameterByIndex(1);
			x0 = (int)property.getValue();
			property = me.getParameterByIndex(2);
			y0 = (int)property.getValue();
			frmCycle.TopMost = true;
			Point p = new Point(x0, y0);
			p = frmOwner.PointToScreen(p);
			frmCycle.Left = p.X;
			frmCycle.Top = p.Y;
			frmCycle.Width = 1;
			frmCycle.Height = 1;
			// The band starts as a 1 by 1 window at the press point in screen coordinates. The
			// position is applied both before and after Show.
			frmCycle.setStartingPoint(p.X, p.Y);
			frmCycle.Show();
			frmCycle.Left = p.X;
			frmCycle.Top = p.Y;
			frmCycle.Width = 1;
			frmCycle.Height = 1;
			// Capturing the mouse lets the sizing window follow the drag until it reports the
			// rectangle through OnFinish.
			frmCycle.Capture = true;
			bSelecting = true;
		}
	}

	/// <summary>
	/// called if the mouse is released in non selection area
	/// </summary>
	public void designMouseUp(object sender, EPSTDEventArgs e)
	{
		// Clearing both flags lets the next left press start a new drag or rubber band.
		bMouseDown = false;
		bSelecting = false;
	}
	/// <summary>
	/// called if a control inside of frmOwner moves
	/// </summary>
	public void designFormMovingControl(object sender, EPSTDEventArgs e)
	{
	}

	/// <summary>
	/// check whether the maxid has to be increased and also recurse
	///		if pp is child perfromer parent we checking
	/// </summary>
	private void checkMaxID(IPerformerParent pp)
	{
		// A Performer reports its own MaxUsedID, and its items are not walked. Other parents have
		// each item's ID checked, with recursion into nested parents.
		Performer thePerf = pp as Performer;
		if(thePerf != null) {
			int nMax = thePerf.MaxUsedID;
			if(nMax > nMaxChildID)
				nMaxChildID = nMax;
			return;

		}
		int nItems = pp.ItemCount;
		for(int j = 0; j < nItems; j ++) {
			IPerformer p = pp.Items(j, enumChildCreation.None);
			if(p != null) {
				if(p.ID > nMaxChildID)
					nMaxChildID = p.ID;
				IPerformerParent opp = p as IPerformerParent;
				if(opp != null)
					checkMaxID(opp);
			}
		}
	}

	/// <summary>
	/// set the target performer that we work on
	/// </summary>
	public void SetDesigner(EPForm frm)
	{
		// Any previous form is detached first, so calling again does not leave old hooks or
		// designers attached.
		this.removeDesigner();
		if(frm == null)
			return;
		this.performer = frm;
		// KeyPreview is forced on so key events reach the form while designing; the original value
		// is restored on removal.
		bKeyPreview = frmOwner.KeyPreview;
		frmOwner.KeyPreview = true;
		frmOwner.AllowDrop = true;
		bMouseDown = false;

		// attach the events
		IEventPlug cEventOwner;
		IPerformer items = frmOwner;
		// Events are looked up by numeric ID on the form performer and plugged with the handlers
		// built in the constructor. removeDesigner unplugs the same IDs.
		cEventOwner = items.getEventByID(0).getBaseEvent();
		cEventOwner.Plug(this.frmMouseDown);

		cEventOwner = items.getEventByID(1).getBaseEvent();
		cEventOwner.Plug(this.frmMouseMove);

		cEventOwner = items.getEventByID(2).getBaseEvent();
		cEventOwner.Plug(this.frmMouseUp);

		cEventOwner = items.getEventByID(4).getBaseEvent();
		cEventOwner.Plug(this.frmKeyUp);

		cEventOwner = items.getEventByID(3).getBaseEvent();
		cEventOwner.Plug(this.frmKeyDown);

		cEventOwner = items.getEventByID(7).getBaseEvent();
		cEventOwner.Plug(this.frmActivate);

		cEventOwner = items.getEventByID(5).getBaseEvent();
		cEventOwner.Plug(this.frmMove);

		frmOwner.AllowDrop = true;

		frmOwner.DragEnter += new DragEventHandler(frmDragEnter);
		frmOwner.DragDrop += new DragEventHandler(frmDragDrop);
		frmOwner.Paint += new PaintEventHandler(frmPaint);

		// The max ID is rebuilt from scratch from the child controls, nested parents and Children.
		nMaxChildID = 0;
		Control ctrl;
		// we need to detect all the controls that are child performers first
		int nNewDesigns = 0;
		int i = 0;
		// First pass counts the controls that are performers or are wrapped by a child performer,
		// so the designer array can be sized exactly.
		for(i = 0; i < this.frmOwner.Controls.Count; i ++) {
			if(frmOwner.Controls[i] is IPerformer)
				nNewDesigns ++;
			else {
				if(Performer.FindPerformerByObject(frmOwner.Children, frmOwner.Controls[i]) != null) {
					nNewDesigns++;
				}
			}
		}
		int j = 0; ;

		ctrlDesigners = new clsControlDesigner[nNewDesigns];

		for(int pp = 0; pp < this.frmOwner.Controls.Count; pp++) {
			// The fill pass uses the same test as the count, so j never exceeds the array length.
			if(j >= nNewDesigns)
				break;
			try {
				ctrl = frmOwner.Controls[pp];
				items = ctrl as IPerformer;
				// A plain control is matched to the performer in Children that owns it.
				if(items == null) {
					items = Performer.FindPerformerByObject(frmOwner.Children, frmOwner.Controls[pp]);
				}
				if(items != null) {
					if(items.ID > nMaxChildID)
						nMaxChildID = items.ID;
					IPerformerParent ppo = items as IPerformerParent;
					if(ppo != null)
						checkMaxID(ppo);
					ctrlDesigners[j] = new clsControlDesigner();
					ctrlDesigners[j].SetDesigner(this, items);
					j++;
				}
			}
			catch(Exception e1) {
				// A failing control is reported and skipped without advancing j, which can leave
				// null slots at the end of the array.
				clsAppGlobals.NotifyException(this, e1);
				System.Diagnostics.Debug.WriteLine("SetDesigner():ERROR: " + e1.Message);
			}
		}
		// Children that are not controls, such as non-UI performers, still count toward the max
		// ID.
		if(frmOwner.Children != null) {
			for(i = 0; i < frmOwner.Children.Length; i ++) {
				if(frmOwner.Children[i].ID > nMaxChildID)
					nMaxChildID = frmOwner.Children[i].ID;
				IPerformerParent ppo = frmOwner.Children[i] as IPerformerParent;
				if(ppo != null)
					checkMaxID(ppo);
			}
		}
		clearSelectedCurrent();
		if(frmCycle == null) {
			frmCycle = new FRMSizing();
			frmCycle.Hide();
			frmCycle.OnFinish += new MoveSizeFinish(OnCycleSelect);
		}
		// The non-UI window is bound to this designer and starts hidden; its name-change handler
		// is kept for HookupNonUINameChange.
		frmNonUIComponents = new frmNonUI();
		frmNonUIComponents.CheckSetPage(this);
		frmNonUIComponents.Hide();
		bNonUIvisible = false;
		onNonUINamechange = new EventHandler(frmNonUIComponents.OnPerformerChange);
	}
	public void HookupNonUINameChange(clsPropertyWnd propList)
	{
		if(onNonUINamechange != null) {
			// Removing before adding keeps repeated hookups from subscribing the handler twice.
			propList.AfterNameChange -= onNonUINamechange;
			propList.AfterNameChange += onNonUINamechange;
		}
	}

	/// <summary>
	/// remove the designers for all controls
	/// </summary>
	public void removeDesigner()
	{
		// bClosing is set before Close so the non-UI window can tell that a designer-driven close
		// is happening.
		if(frmNonUIComponents != null) {
			frmNonUIComponents.bClosing = true;
			frmNonUIComponents.Close();
			frmNonUIComponents = null;
			bNonUIvisible = false;
		}
		// Each child designer detaches itself before the array is dropped.
		if(ctrlDesigners != null) {
			for(int i = 0; i < ctrlDesigners.Length; i ++) {
				if(ctrlDesigners[i] != null) {
					ctrlDesigners[i].removeDesigner();
					ctrlDesigners[i] = null;
				}
			}
			ctrlDesigners = null;
		}
		if(frmCycle != null) {
			frmCycle.Close();
			frmCycle = null;
		}

		// Without a form there are no events or handlers to detach.
		if(frmOwner == null)
			return;

		IEventPlug cEventOwner;
		IPerformer items = frmOwner;
		cEventOwner = items.getEventByID(0).getBaseEvent();
		cEventOwner.Unplug();

		cEventOwner = items.getEventByID(1).getBaseEvent();
		cEventOwner.Unplug();

		cEventOwner = items.getEventByID(2).getBaseEvent();
		cEventOwner.Unplug();

		cEventOwner = items.getEventByID(4).getBaseEvent();
		cEventOwner.Unplug();

		cEventOwner = items.getEventByID(3).getBaseEvent();
		cEventOwner.Unplug();

		cEventOwner = items.getEventByID(7).getBaseEvent();
		cEventOwner.Unplug();

		cEventOwner = items.getEventByID(5).getBaseEvent();
		cEventOwner.Unplug();

		// The removal wrappers are built from the same stored delegates that were attached, so
		// they compare equal and the handlers are removed.
		frmOwner.DragEnter -= new DragEventHandler(frmDragEnter);
		frmOwner.DragDrop -= new DragEventHandler(frmDragDrop);
		frmOwner.Paint -= new PaintEventHandler(frmPaint);
		frmOwner.KeyPreview = bKeyPreview;

		performer = null;
	}

	/// <summary>
	/// cancels the move mode to avoid a insert to wrong position
	/// </summary>
	public void CancelMove()
	{
		if(ctrlDesigners != null)
			for(int i = 0; i < ctrlDesigners.Length; i ++) {
				ctrlDesigners[i].CancelMove();
			}
	}
	/// <summary>
	/// paste controls
	/// </summary>
	public void PasteControls(PerformerSaver ps)
	{
		// Existing selections are cleared so that only the pasted visual controls end up selected.
		clearControlSelection();
		ps.RecreatePerformers();

		int i;
		bool bIsVisualControl;

		IPerformer[] perfs = ps.GetPerformers();
		IPerformer objNew;

		// Each pasted performer gets a new ID and a page-unique name from its type name and that
		// ID. Nested controls are renumbered before the performer is added.
		for(i = 0; i < perfs.Length; i ++) {
			Type t = perfs[i].GetType();
			objNew = perfs[i];

			objNew.ID = UseMaxID();
			objNew.InstanceName = this.OwnerPage.GetNewControlName(objNew.StaticTypeName, objNew.ID);

			Control obj = objNew as Control;
			if(obj != null)		// visual control?
				onSubCtrlSetID(obj);
					
			this.AddNewPerformer(objNew, out bIsVisualControl);

		}
		// Nested names are assigned only after every pasted performer has been added and given new
		// IDs.
		for(i = 0; i < perfs.Length; i ++) {
			Control obj = perfs[i] as Control;
			if(obj != null)		// visual control?
				onSubCtrlSetName(obj);
		}
		IDeserialize2 id2;
		// Deserialization runs in three phases (first, main, second), and each phase finishes for
		// every pasted performer before the next starts, so later phases can rely on all siblings.
		for(int j = 0; j < perfs.Length; j ++) {
			id2 = perfs[j] as IDeserialize2;
			if(id2 != null)
				id2.OnDeserializeFirst0();
			else {
				Control ctrl = perfs[j] as Control;
				if(ctrl != null)
					onSubCtrlDeserializeFirst0(ctrl);
			}
		}
		for(int j = 0; j < perfs.Length; j ++) {
			perfs[j].OnDeserialize();
			Control ctrl = perfs[j] as Control;
			if(ctrl != null)
				onSubCtrlDeserialize(ctrl);
		}
		for(int j = 0; j < perfs.Length; j ++) {
			id2 = perfs[j] as IDeserialize2;
			if(id2 != null)
				id2.OnDeserialize2();
			else {
				Control ctrl = perfs[j] as Control;
				if(ctrl != null) {
					onSubCtrlDeserialize2(ctrl);

					ctrl.BringToFront();
					IPerformer ce = (IPerformer)ctrl;
					// A visual control without IDeserialize2 is shifted 3 pixels right and down
					// through properties 1 and 2, then selected.
					ce.setProperty(1, null, ctrl.Left + 3);
					ce.setProperty(2, null, ctrl.Top + 3);
					this.setControlSelection(ce);
				}
			}
		}
		frmOwner.Refresh();
	}
	/// <summary>
	/// paste one control
	/// </summary>
	public void PasteControl(IPerformer newObj)
	{
		Type t = newObj.GetType();

		// Single paste follows the same ID, naming and three-phase order as PasteControls. Here
		// nested controls get the first-phase call whether or not the top performer implements
		// IDeserialize2.
		newObj.ID = UseMaxID();
		newObj.InstanceName = this.OwnerPage.GetNewControlName(newObj.StaticTypeName, newObj.ID);

		bool bIsVisualControl;
		Control ctrl2 = newObj as Control;
		if(ctrl2 != null)
			onSubCtrlSetID(ctrl2);
		this.AddNewPerformer(newObj, out bIsVisualControl);
		if(ctrl2 != null)
			onSubCtrlSetName(ctrl2);
		IDeserialize2 id2 = newObj as IDeserialize2;
		if(id2 != null) {
			id2.OnDeserializeFirst0();
		}
		if(ctrl2 != null)
			onSubCtrlDeserializeFirst0(ctrl2);
		newObj.OnDeserialize();
		if(ctrl2 != null)
			onSubCtrlDeserialize(ctrl2);

		if(id2 != null)
			id2.OnDeserialize2();
		if(ctrl2 != null) {
			onSubCtrlDeserialize2(ctrl2);
			ctrl2.BringToFront();
			this.setControlSelection(newObj);
		}
	}

	/// <summary>
	/// Walks every descendant control, including ones that are not performers, naming each
	/// performer it finds.
	/// </summary>
	private void onSubCtrlSetName(Control ctrl)
	{
		for(int i = 0; i < ctrl.Controls.Count; i ++) {
			IPerformer objNew = ctrl.Controls[i] as IPerformer;
			if(objNew != null) {
				objNew.InstanceName = this.OwnerPage.GetNewControlName(objNew.StaticTypeName, objNew.ID);
			}
			onSubCtrlSetName(ctrl.Controls[i]);
		}
	}
	private void onSubCtrlSetID(Control ctrl)
	{
		for(int i = 0; i < ctrl.Controls.Count; i ++) {
			IPerformer objNew = ctrl.Controls[i] as IPerformer;

			if(objNew != null) {
				int nID = objNew.ID;

				objNew.ID = UseMaxID();

				// The new ID is taken before the event fires, so listeners receive both the fresh
				// ID and the one it replaces.
				if(OnSetSubControlID != null)
					OnSetSubControlID(objNew.ID, nID);
			}
			onSubCtrlSetID(ctrl.Controls[i]);
		}
	}
	/// <summary>
	/// This and the next two helpers walk all descendants depth-first and call the matching
	/// deserialize phase on each one that supports it.
	/// </summary>
	private void onSubCtrlDeserialize(Control ctrl)
	{
		for(int i = 0; i < ctrl.Controls.Count; i ++) {
			IPerformer objNew = ctrl.Controls[i] as IPerformer;
			if(objNew != null)
				objNew.OnDeserialize();
			onSubCtrlDeserialize(ctrl.Controls[i]);
		}
	}
	private void onSubCtrlDeserialize2(Control ctrl)
	{
		for(int i = 0; i < ctrl.Controls.Count; i ++) {
			IDeserialize2 id2 = ctrl.Controls[i] as IDeserialize2;
			if(id2 != null)
				id2.OnDeserialize2();
			onSubCtrlDeserialize2(ctrl.Controls[i]);
		}
	}
	private void onSubCtrlDeserializeFirst0(Control ctrl)
	{
		for(int i = 0; i < ctrl.Controls.Count; i ++) {
			IDeserialize2 id2 = ctrl.Controls[i] as IDeserialize2;
			if(id2 != null)
				id2.OnDeserializeFirst0();
			onSubCtrlDeserializeFirst0(ctrl.Controls[i]);
		}
	}

	/// <summary>
	/// return the next id for a new control
	/// </summary>
	public int UseMaxID()
	{
		int nRet = 1;
		// The lock makes the read-increment-store one step for callers that lock on this designer.
		// If the max is 12, this returns 13 and nMaxChildID becomes 13.
		lock(this) {
			nRet = GetMaxID() + 1;
			nMaxChildID = nRet;
		}

		return nRet;
	}
	/// <summary>
	/// find the highest used id value
	/// </summary>
	public int GetMaxID()
	{
		// The result is the largest of the stored max, the sub-control max, each child ID and the
		// nested child IDs; nothing is stored here.
		int nRet = nMaxChildID;
		int i;
		int nSub = this.MaxSubControlID();
		if(nSub > nRet)
			nRet = nSub;

		IPerformer[] children = this.frmOwner.Children;
		int n;
		if(children != null) {
			for(i = 0; i < children.Length; i ++) {
				if(children[i].ID >= nRet)
					nRet = children[i].ID;
				IPerformerParent ipp = children[i] as IPerformerParent;
				if(ipp != null) {
          			n = GetMaxChildID(ipp);
					if(n > nRet)
						nRet = n;
                }
			}
		}
		return nRet;
	}

	/// <summary>
	/// show the properties of the selected control
	/// </summary>
	public override void OnSelectionChange()
	{
		// The count is the number of selected controls that the property window shows. It returns
		// 0 when none is selected and -1, which leaves the non-UI selection as it is.
		int nCount;
		if(this.ForLibrary)
			nCount = this.ShowPropertiesSelectedControlsLib();
		else
			nCount = this.ShowPropertiesSelectedControls();

		switch(nCount) {
			case 0: {
					// With no control selected, the property window shows the selected non-UI
					// child if one is set, and otherwise the page. The library window instead
					// raises a single-selection event.
					if(nSelectedNonUIChildID < 0) {
						if(ForLibrary) {
							FireOnSelect(this, enumDesignSelectionType.Single);
						} else {
							clsEPDesignTools.showPerformer(this.OwnerPage);
						}
					} else {
						IPerformer p = this.OwnerPage.GetNonUIChild(nSelectedNonUIChildID);
						if(p != null) {
							if(ForLibrary)
								return;
							clsEPDesignTools.showPerformer(p);
						} else {
							// A stored non-UI ID that no longer resolves to a child is reset, and
							// the page is shown instead.
							this.nSelectedNonUIChildID = -1;
							if(ForLibrary) {
								FireOnSelect(this, enumDesignSelectionType.Single);
							} else {
								clsEPDesignTools.showPerformer(this.OwnerPage);
							}
						}
					}

				}
				break;

			// Selecting any control clears the non-UI selection.
			case 1: {
					this.nSelectedNonUIChildID = -1;
				}
				break;
			case -1:
				break;
			default:				// more selected clear sub control selection
				this.nSelectedNonUIChildID = -1;
				break;
		}
	}

	private void OnCycleSelect(object sender, EventArgsSizing e)
	{
		// convert the given position
		Point p = new Point(e.X, e.Y);
		// The band rectangle arrives in screen coordinates and is converted to form client
		// coordinates to compare with child bounds.
		p = frmOwner.PointToClient(p);
		int right = p.X + e.Width;
		int bottom = p.Y + e.Height;
		int i;
		bool bInside, bRetVal;
		// Only top-level child designers are tested, and the loop stops at the first null slot
		// left by SetDesigner.
		for(i = 0; i < ctrlDesigners.Length; i ++) {
			bInside = false;
			if(ctrlDesigners[i] == null)
				break;
			if(ctrlDesigners[i].ctrl == null)
				continue;
			int panelr = ctrlDesigners[i].ctrl.Left + ctrlDesigners[i].ctrl.Width;
			int panelb = ctrlDesigners[i].ctrl.Top + ctrlDesigners[i].ctrl.Height;

			// overlaps the top line of the panel
			bRetVal = false;
			// Vertical overlap test. With a control Top 10 and Height 20 (bottom 30), a band at y
			// 25 with height 10 (bottom 35) overlaps because 25 <= 30. A band at y 0 with height 5
			// does not overlap, because 5 < 10.
			if(bottom >= panelb) {
				if(p.Y <= panelb)
					bRetVal = true;
			}
			else if(bottom >= ctrlDesigners[i].ctrl.Top) {
				bRetVal = true;
			}

			// The same test on the horizontal axis, using Left and Width, decides the overlap only
			// when the rows overlap.
			if(bRetVal) {
				if(right >= panelr) {
					if(p.X <= panelr)
						bInside = true;
				}
				else if(right >= ctrlDesigners[i].ctrl.Left) {
					bInside = true;
				}
			}

			// Every tested designer is either selected or cleared, so the band replaces the
			// previous selection.
			if(bInside) {
				ctrlDesigners[i].SetSelection();
			} else {
				ctrlDesigners[i].ClearSelection();
			}
		}
		// The property window switches to multiple selection only when it is shown and already
		// holds this form.
		if(ForLibrary)
			FireOnSelect(this, enumDesignSelectionType.Single);
		else {
			if(clsEPDesignTools.PropertyOnShow) {
				if(clsEPDesignTools.frmProperty.IsPerformerIn(frmOwner))
					clsEPDesignTools.setMultipleSelection(frmOwner);
			}
		}
	}

	private void OnControlsUseContainer(clsControlDesigner caller, clsControlDesigner theContainer, clsContainerItem parentItem, bool bSelected)
	{
		// find out whether its already there
		clsContainerItem retItem;
		// A selected container has its handles merged into the parent item; an unselected one gets
		// its own item, marked when it is the caller's parent.
		if(bSelected) {
			parentItem.AddSubWindow((int)theContainer.Ctrl.Handle);
			retItem = parentItem;
		} else {
			retItem = caller.frmSelector.frmbox.containers.AddItem(theContainer, theContainer == caller.ParentDesigner, (int)theContainer.Ctrl.Handle);
		}
		if(retItem != null) {
			// Cover windows and design windows of the form control are registered with the item,
			// as they are for each child below.
			ICoveredControl ccOW = this.Ctrl as ICoveredControl;
			if(ccOW != null) {
				Form cover = ccOW.GetCover();
				if(cover != null) {
					retItem.AddSubWindow(cover.Handle.ToInt32());
				}
			}
			IEPDesign designOW = this.Ctrl as IEPDesign;
			if(designOW != null) {
				Control cw = designOW.desiner;
				if(cw != null)
					retItem.AddSubWindow(cw.Handle.ToInt32());
			}

			// Child containers recurse with the item just built; non-container children add their
			// own window handle.
			if(theContainer.ctrlDesigners != null)
				for(int j = 0; j < theContainer.ctrlDesigners.Length; j ++) {
					if(theContainer.ctrlDesigners[j].Selected) {
						theContainer.ctrlDesigners[j].frmSelector.SaveHandles(retItem);
					}
					if(theContainer.ctrlDesigners[j].IsContainer()) {
						if(!bSelected)
							bSelected = theContainer.ctrlDesigners[j].Selected;	// parent report not selected, so enter check
						OnControlsUseContainer(caller, theContainer.ctrlDesigners[j], retItem, bSelected);
					} else {
						retItem.AddSubWindow((int)theContainer.ctrlDesigners[j].Ctrl.Handle);
					}

					ccOW = theContainer.ctrlDesigners[j].Ctrl as ICoveredControl;
					if(ccOW != null) {
						Form cover = ccOW.GetCover();
						if(cover != null) {
							retItem.AddSubWindow(cover.Handle.ToInt32());
						}
					}
					designOW = theContainer.ctrlDesigners[j].Ctrl as IEPDesign;
					if(designOW != null) {
						Control cw = designOW.desiner;
						if(cw != null)
							retItem.AddSubWindow(cw.Handle.ToInt32());
					}
				}
		}
	}
	/// <summary>
	/// check through all the given controls and insert info about its container for a given control
	/// </summary>
	public void LoadContainers(clsControlDesigner caller)
	{
		// Nothing is built without a caller selector box or child designers.
		if(caller == null || ctrlDesigners == null)
			return;
		if(caller.frmSelector == null || caller.frmSelector.frmbox == null)
			return;

		// The container list is rebuilt from scratch, starting with the form as the root item,
		// marked when it is the caller's parent.
		caller.frmSelector.frmbox.containers = new clsContainers();
		clsContainerItem item = caller.frmSelector.frmbox.containers.AddItem(this, this == caller.ParentDesigner, (int)frmOwner.Handle);
		if(item != null) {
			// When the form is the caller's parent, the caller's selector handles are saved into
			// the root item and the caller's own handle is looked up there.
			if(this == caller.ParentDesigner) {
				caller.frmSelector.SaveHandles(item);
				item.FindChild(caller.ctrl.Handle);

			}
			for(int i = 0; i < ctrlDesigners.Length; i ++) {
				if(ctrlDesigners[i] != null) {

					if(ctrlDesigners[i].Selected && ctrlDesigners[i].frmSelector != null) {
						ctrlDesigners[i].frmSelector.SaveHandles(item);
					}

					// Containers are expanded recursively, while plain controls add their handle,
					// cover window and design window to the root item.
					if(ctrlDesigners[i].IsContainer()) {
						OnControlsUseContainer(caller, ctrlDesigners[i], item, ctrlDesigners[i].Selected);
					} else {

						if(ctrlDesigners[i].Ctrl != null) {
							item.AddSubWindow((int)(ctrlDesigners[i].Ctrl.Handle));
							ICoveredControl ccOW = ctrlDesigners[i].Ctrl as ICoveredControl;
							if(ccOW != null) {
								Form cover = ccOW.GetCover();
								if(cover != null) {
									item.AddSubWindow(cover.Handle.ToInt32());
								}
							}
							IEPDesign designOW = ctrlDesigners[i].Ctrl as IEPDesign;
							if(designOW != null) {
								Control cw = designOW.desiner;
								if(cw != null)
									item.AddSubWindow(cw.Handle.ToInt32());
							}
						}
					}
				}
			}
		}
	}
	#region menu processings
	private void closePage_Click(object sender, System.EventArgs e)
	{
		// Closes the page that owns this designer, which can differ from the designed form.
		EPForm frm = this.OwnerPage;
		if(frm == null)
			return;
		frm.Close();
	}

	private void showExtraPerformers_Click(object sender, System.EventArgs e)

	{
		EPForm frm = this.OwnerPage;
		if(frm == null)
			return;
		// The command is routed to the designer of the owning page, so the non-UI window of the
		// page is shown even from a nested designer.
		clsEPFormDesigner ed = Designer.GetPageDesigner(frm);
		if(ed == null)
			return;
		ed.ShowNonUI();
	}
	/// <summary>
	/// show the non UI window over the parent form of this designer
	/// </summary>
	public void ShowNonUI()
	{
		// Designers in the library window never show the non-UI window.
		if(this.ForLibrary)		// only for main controls
			return;
		if(clsAppGlobals.OnHideAllNonUIWindow != null)
			clsAppGlobals.OnHideAllNonUIWindow(this.performer as EPForm);
		EPForm frm = this.OwnerPage;
		if(frm != null) {
			// The window is rebound to the page designer before it is shown, so it lists that
			// page's non-UI performers.
			clsEPFormDesigner ed = Designer.GetPageDesigner(frm);
			if(ed != null)
				frmNonUIComponents.CheckSetPage(ed);
		}
		frmNonUIComponents.Show();
		bNonUIvisible = true;

		if(clsAppGlobals.OnUncoverForm != null)
			clsAppGlobals.OnUncoverForm(frmNonUIComponents);
		// After showing, the window is moved so it does not cover the property window.
		UtilForm.UncoverForm(frmNonUIComponents, clsEPDesignTools.frmProperty);
	}
	#endregion
}
