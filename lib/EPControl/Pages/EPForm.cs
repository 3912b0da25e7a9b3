// EPForm: a page of an application. A window that is itself a performer (properties, methods, events), holds
// the performers placed on it (controls) and its other performers (Children), saves itself to bytes and is made
// again from them, and works in design mode (the page designer plugs into its events) and in run mode.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// A page: a Form that implements IPerformer. Its performers are the IPerformer controls placed on it
	/// (nested in containers as controls) and its Children (components, wrapped plain objects, drawings).
	/// </summary>
	public class EPForm : Form, IPerformer
	{
		#region Constants
		private const short VERSION = 1;
		/// <summary>Property indexes of a page.</summary>
		public const int ID_Name = 0;
		public const int ID_Left = 1;
		public const int ID_Top = 2;
		public const int ID_Width = 3;
		public const int ID_Height = 4;
		public const int ID_Visible = 5;
		public const int ID_Title = 6;
		public const int ID_BackColor = 7;
		public const int ID_TransparentColor = 8;
		public const int ID_BorderStyle = 9;
		public const int ID_TopMost = 10;
		public const int ID_WindowState = 11;
		public const int ID_BackgroundImage = 12;
		private const int PropertyCount = 13;

		/// <summary>Event IDs of a page.</summary>
		public const int EV_MouseDown = 0;
		public const int EV_MouseMove = 1;
		public const int EV_MouseUp = 2;
		public const int EV_KeyDown = 3;
		public const int EV_KeyUp = 4;
		public const int EV_Move = 5;
		public const int EV_Click = 6;
		public const int EV_Activate = 7;
		public const int EV_Resize = 8;
		public const int EV_DoubleClick = 9;
		public const int EV_Closing = 10;
		public const int EV_Show = 11;
		private const int EventCount = 12;

		/// <summary>Method IDs of a page.</summary>
		public const int M_Show = 0;
		public const int M_Hide = 1;
		public const int M_Close = 2;
		public const int M_BringToFront = 3;
		public const int M_Maximize = 4;
		public const int M_Minimize = 5;
		public const int M_Restore = 6;
		private const int MethodCount = 7;

		private static readonly string[] propNames = new string[]{
			"Name", "Left", "Top", "Width", "Height", "Visible", "Title", "BackColor",
			"TransparentColor", "BorderStyle", "TopMost", "WindowState", "BackgroundImage"};
		private static readonly string[] propDescTexts = new string[]{
			"The name of the page",
			"The distance of the page from the left of the screen",
			"The distance of the page from the top of the screen",
			"The width of the page's client area",
			"The height of the page's client area",
			"Whether the page is shown when it is opened",
			"The text in the page's title bar",
			"The background color of the page",
			"The color that is shown transparent while the application runs",
			"The border of the page",
			"Whether the page stays above other windows",
			"Whether the page opens normal, maximized or minimized",
			"The picture behind the page"};
		private static readonly string[] eventNames = new string[]{
			"MouseDown", "MouseMove", "MouseUp", "KeyDown", "KeyUp", "Move", "Click", "Activate",
			"Resize", "DoubleClick", "Closing", "Show"};
		private static readonly string[] eventDescs = new string[]{
			"A mouse button is pressed on the page",
			"The mouse moves over the page",
			"A mouse button is released on the page",
			"A key is pressed while the page has the focus",
			"A key is released while the page has the focus",
			"The page moved",
			"The page is clicked",
			"The page becomes the active window",
			"The page changed its size",
			"The page is double-clicked",
			"The page is closing",
			"The page is shown"};
		private static readonly string[] methodNames = new string[]{
			"Show", "Hide", "Close", "BringToFront", "Maximize", "Minimize", "Restore"};
		private static readonly string[] methodDescs = new string[]{
			"Shows the page",
			"Hides the page",
			"Closes the page",
			"Brings the page in front of the other windows",
			"Maximizes the page",
			"Minimizes the page",
			"Restores the page to its normal size"};
		#endregion

		#region fields
		private int nID = 0;
		/// <summary>A page has no parent: -1 marks a page (frmMap, frmPrjExplorer); 0 is an application child.</summary>
		private int nParentID = -1;
		private int nPrjID = 0;
		private int nPageTemplateID = 0;
		private string sInstanceName = "Page";
		private IEPUIDesigner grpOwner = null;
		private Image instImg = null;
		private static Image defImg = null;
		private ArrayList children = new ArrayList();
		private clsPropertyDesc[] propDescs;
		private IEvent[] events;
		private clsMethod[] methods;
		private Hashtable runData = new Hashtable();
		private bool bDeserialized2 = false;
		private bool bPropReadOnly = false;
		/// <summary>Set once the page is closing: hiding it then is not a run-time hide.</summary>
		private bool bClosingPage = false;
		private FormWindowState lastWindowState = FormWindowState.Normal;
		private clsPageContent objContent = new clsPageContent();

		/// <summary>True once the page is laid out after loading: changes from then on are user edits.</summary>
		public bool bLoaded = false;
		/// <summary>The page changed since it was last saved.</summary>
		public bool bDirty = false;
		/// <summary>The page was opened in design mode.</summary>
		public bool bOpenForDesign = false;
		/// <summary>Set while the page is being made from its bytes.</summary>
		internal bool bLoading = false;
		/// <summary>The security setting of the page.</summary>
		public enumSecurityTypes security = enumSecurityTypes.UseApps;
		/// <summary>Called when the page becomes the active window.</summary>
		public NotifyFramework OnEPFormActivate = null;
		/// <summary>Called when the page has closed.</summary>
		public NotifyFramework OnEPFormClose = null;
		#endregion

		#region construction
		public EPForm()
		{
			StartPosition = FormStartPosition.Manual;
			KeyPreview = false;
			propDescs = new clsPropertyDesc[PropertyCount];
			propDescs[ID_Name] = new clsPropertyDesc(ID_Name, false, "");
			propDescs[ID_Left] = new clsPropertyDesc(ID_Left, false, 100);
			propDescs[ID_Top] = new clsPropertyDesc(ID_Top, false, 100);
			propDescs[ID_Width] = new clsPropertyDesc(ID_Width, false, 400);
			propDescs[ID_Height] = new clsPropertyDesc(ID_Height, false, 300);
			propDescs[ID_Visible] = new clsPropertyDesc(ID_Visible, false, true);
			propDescs[ID_Title] = new clsPropertyDesc(ID_Title, false, "");
			propDescs[ID_BackColor] = new clsPropertyDesc(ID_BackColor, false, SystemColors.Control);
			propDescs[ID_TransparentColor] = new clsPropertyDesc(ID_TransparentColor, false, Color.Empty);
			propDescs[ID_BorderStyle] = new clsPropertyDesc(ID_BorderStyle, false, FormBorderStyle.Sizable);
			propDescs[ID_TopMost] = new clsPropertyDesc(ID_TopMost, false, false);
			propDescs[ID_WindowState] = new clsPropertyDesc(ID_WindowState, false, FormWindowState.Normal);
			propDescs[ID_BackgroundImage] = new clsPropertyDesc(ID_BackgroundImage, false, null);
			for(int i = 0; i < PropertyCount; i++)
				propDescs[i].SetOwner(this);

			events = new IEvent[EventCount];
			events[EV_MouseDown] = new clsEPMouseEvent(EV_MouseDown);
			events[EV_MouseMove] = new clsEPMouseEvent(EV_MouseMove);
			events[EV_MouseUp] = new clsEPMouseEvent(EV_MouseUp);
			events[EV_KeyDown] = new clsEPKeyEvent(EV_KeyDown);
			events[EV_KeyUp] = new clsEPKeyEvent(EV_KeyUp);
			events[EV_Move] = new clsEPEvent(EV_Move);
			events[EV_Click] = new clsEPEvent(EV_Click);
			events[EV_Activate] = new clsEPEvent(EV_Activate);
			events[EV_Resize] = new clsEPEvent(EV_Resize);
			events[EV_DoubleClick] = new clsEPEvent(EV_DoubleClick);
			events[EV_Closing] = new clsEPEvent(EV_Closing);
			events[EV_Show] = new clsEPEvent(EV_Show);
			MouseDown += new MouseEventHandler(((clsEPMouseEvent)events[EV_MouseDown]).epMouseHandler);
			MouseMove += new MouseEventHandler(((clsEPMouseEvent)events[EV_MouseMove]).epMouseHandler);
			MouseUp += new MouseEventHandler(((clsEPMouseEvent)events[EV_MouseUp]).epMouseHandler);
			KeyDown += new KeyEventHandler(((clsEPKeyEvent)events[EV_KeyDown]).epKeyHandler);
			KeyUp += new KeyEventHandler(((clsEPKeyEvent)events[EV_KeyUp]).epKeyHandler);
			Move += new EventHandler(((clsEPEvent)events[EV_Move]).epHandler);
			Click += new EventHandler(((clsEPEvent)events[EV_Click]).epHandler);
			DoubleClick += new EventHandler(((clsEPEvent)events[EV_DoubleClick]).epHandler);

			methods = new clsMethod[MethodCount];
			for(int i = 0; i < MethodCount; i++)
				methods[i] = new clsMethod(i, methodNames[i], methodDescs[i]);

			applyAll();
		}
		#endregion

		#region identity (Iepid)
		public int ID
		{
			get{return nID;}
			set{nID = value;}
		}
		public string InstanceName
		{
			get{return sInstanceName;}
			set{sInstanceName = value == null ? "" : value;}
		}
		/// <summary>The name of the page template: property 0.</summary>
		public string PageTemplateName
		{
			get{return clsProperty.ToString(propDescs[ID_Name].objProperty.getCoreValue());}
			set{propDescs[ID_Name].objProperty.setProperty(value == null ? "" : value);}
		}
		public int PageTemplateID
		{
			get{return nPageTemplateID;}
			set{nPageTemplateID = value;}
		}
		/// <summary>The project the page belongs to.</summary>
		public int PrjID
		{
			get{return nPrjID;}
		}
		internal void setPrjID(int n)
		{
			nPrjID = n;
		}
		string Iepid.StaticTypeName
		{
			get{return "Page";}
			set{}
		}
		string Iepid.StaticParentCategory
		{
			get{return "";}
		}
		string Iepid.StaticCategory
		{
			get{return "Page";}
		}
		string Iepid.StaticDescription
		{
			get{return "A page of the application";}
			set{}
		}
		Image Iepid.ImageIcon
		{
			get
			{
				if(instImg != null)
					return instImg;
				if(defImg == null)
					defImg = makeDefaultIcon();
				return defImg;
			}
			set{instImg = value;}
		}
		private static Image makeDefaultIcon()
		{
			Bitmap bmp = new Bitmap(16, 16);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.Transparent);
				g.FillRectangle(Brushes.White, 1, 2, 14, 12);
				g.FillRectangle(Brushes.Navy, 1, 2, 14, 3);
				g.DrawRectangle(Pens.Black, 1, 2, 13, 11);
			}
			return bmp;
		}
		/// <summary>The title of the page (cntPage.sPageTitle).</summary>
		public clsPageContent cntPage
		{
			get
			{
				objContent.sPageTitle = Text;
				return objContent;
			}
		}
		#endregion

		#region stored position and size
		/// <summary>The stored left of the page (property 1).</summary>
		public int nLeft
		{
			get{return clsProperty.ToInt(propDescs[ID_Left].objProperty.getCoreValue());}
		}
		public int nTop
		{
			get{return clsProperty.ToInt(propDescs[ID_Top].objProperty.getCoreValue());}
		}
		/// <summary>The stored width of the client area (property 3).</summary>
		public int nWidth
		{
			get{return clsProperty.ToInt(propDescs[ID_Width].objProperty.getCoreValue());}
		}
		public int nHeight
		{
			get{return clsProperty.ToInt(propDescs[ID_Height].objProperty.getCoreValue());}
		}
		/// <summary>Stores where the page is now as its position (design mode, normal window state).</summary>
		public void SaveDesignLocation()
		{
			if(clsAppGlobals.RunMode || WindowState != FormWindowState.Normal || !bLoaded)
				return;
			if(Left != nLeft || Top != nTop)
			{
				propDescs[ID_Left].objProperty.setProperty(Left);
				propDescs[ID_Top].objProperty.setProperty(Top);
				Changed = true;
			}
		}
		#endregion

		#region children
		/// <summary>The page's performers that are not controls placed on it (components, wrapped objects, drawings).</summary>
		public IPerformer[] Children
		{
			get
			{
				lock(children)
				{
					return (IPerformer[])children.ToArray(typeof(IPerformer));
				}
			}
		}
		/// <summary>Adds a performer to the Children; returns its index there.</summary>
		public int AddChildPerformer(IPerformer newObj)
		{
			if(newObj == null)
				return -1;
			int n;
			lock(children)
			{
				n = children.IndexOf(newObj);
				if(n < 0)
					n = children.Add(newObj);
			}
			if(newObj.ParentID <= 0)
				newObj.ParentID = nID;
			if(!bLoading)
				Changed = true;
			notifyControlChange(newObj, true);
			return n;
		}
		/// <summary>Removes the child of that ID (its control, if it wraps one, leaves the page).</summary>
		public void DeleteChildPerformerByID(int nChildID)
		{
			IPerformer p = GetNonUIChild(nChildID);
			if(p == null)
				return;
			lock(children)
			{
				children.Remove(p);
			}
			Control c = PerformerWrapper.WrappedObject(p) as Control;
			if(c != null && c.Parent != null)
				c.Parent.Controls.Remove(c);
			notifyControlChange(p, false);
			Changed = true;
		}
		/// <summary>The child of that ID, or null.</summary>
		public IPerformer GetNonUIChild(int nChildID)
		{
			lock(children)
			{
				for(int i = 0; i < children.Count; i++)
				{
					IPerformer p = (IPerformer)children[i];
					if(p.ID == nChildID)
						return p;
				}
			}
			return null;
		}
		/// <summary>The ID of a child (-1 when it is not a child of the page).</summary>
		public int GetNonUIChildID(IPerformer p)
		{
			if(p == null)
				return -1;
			lock(children)
			{
				if(!children.Contains(p))
					return -1;
			}
			return p.ID;
		}
		/// <summary>The drawings among the children.</summary>
		public clsDrawingList GetDrawings()
		{
			clsDrawingList list = new clsDrawingList();
			lock(children)
			{
				for(int i = 0; i < children.Count; i++)
				{
					if(children[i] is clsDrawing)
						list.Add(children[i]);
				}
			}
			return list;
		}
		/// <summary>The performer of that ID on the page: a child, or a control at any depth.</summary>
		public IPerformer FindComponentByID(int ControlID)
		{
			IPerformer p = GetNonUIChild(ControlID);
			if(p != null)
				return p;
			return OnFindControlByID(this, ControlID);
		}
		/// <summary>The performer control of that ID inside ctrl (depth first, in control order).</summary>
		public IPerformer OnFindControlByID(Control ctrl, int ControlID)
		{
			if(ctrl == null)
				return null;
			for(int i = 0; i < ctrl.Controls.Count; i++)
			{
				IPerformer p = ctrl.Controls[i] as IPerformer;
				if(p != null && p.ID == ControlID)
					return p;
				p = OnFindControlByID(ctrl.Controls[i], ControlID);
				if(p != null)
					return p;
			}
			return null;
		}
		/// <summary>Every performer of the page: the controls at any depth, then the children.</summary>
		public IPerformer[] GetAllPerformers()
		{
			ArrayList list = new ArrayList();
			collectControls(this, list);
			lock(children)
			{
				list.AddRange(children);
			}
			return (IPerformer[])list.ToArray(typeof(IPerformer));
		}
		private static void collectControls(Control ctrl, ArrayList list)
		{
			for(int i = 0; i < ctrl.Controls.Count; i++)
			{
				IPerformer p = ctrl.Controls[i] as IPerformer;
				if(p != null)
					list.Add(p);
				collectControls(ctrl.Controls[i], list);
			}
		}
		/// <summary>True when a performer of the page other than except is named sName (case ignored).</summary>
		private bool nameUsed(string sName, IPerformer except)
		{
			IPerformer[] ps = GetAllPerformers();
			for(int i = 0; i < ps.Length; i++)
			{
				if(ps[i] != except && string.Compare(ps[i].InstanceName, sName, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}
		/// <summary>A name no performer of the page has: the type name and the ID (e.g. "Button3").</summary>
		public string GetNewControlName(string StaticTypeName, int nNewID)
		{
			return NewPerformerName(StaticTypeName, nNewID, delegate(string s){ return nameUsed(s, null); });
		}
		/// <summary>Type name (no spaces) and ID, with _1, _2 ... added while the name is used.</summary>
		public static string NewPerformerName(string StaticTypeName, int nNewID, Predicate<string> used)
		{
			string sBase = StaticTypeName == null ? "Performer" : StaticTypeName.Replace(" ", "");
			if(sBase.Length == 0)
				sBase = "Performer";
			string s = sBase + nNewID.ToString();
			int k = 1;
			while(used(s))
			{
				s = sBase + nNewID.ToString() + "_" + k.ToString();
				k++;
			}
			return s;
		}
		/// <summary>True when objChild may be named sNewName: not empty and no other performer of the page has it.</summary>
		public bool CheckNewChildName(IPerformer objChild, string sNewName)
		{
			if(sNewName == null || sNewName.Trim().Length == 0)
				return false;
			return !nameUsed(sNewName.Trim(), objChild);
		}
		/// <summary>Gives every performer of the page the page's ID as ParentID.</summary>
		public static void SetControlParentID(EPForm form)
		{
			if(form == null)
				return;
			IPerformer[] ps = form.GetAllPerformers();
			for(int i = 0; i < ps.Length; i++)
				ps[i].ParentID = form.ID;
		}
		/// <summary>
		/// Pushes the stored position and size (properties 1 to 4) of a performer control, and of the
		/// performers nested in it, to the control, without marking them changed.
		/// </summary>
		public static void setControlSize(Control c)
		{
			if(c == null)
				return;
			IPerformer p = c as IPerformer;
			if(p != null)
			{
				bool bCh = p.Changed;
				bool bReload = false;
				for(int i = 1; i <= 4 && i < p.Count; i++)
				{
					try
					{
						p.OnPropertyChange(i, null, ref bReload);
					}
					catch(Exception)
					{
					}
				}
				p.Changed = bCh;
				IEPDesign d = c as IEPDesign;
				if(d != null)
					d.OnMoveSize();
			}
			for(int i = 0; i < c.Controls.Count; i++)
				setControlSize(c.Controls[i]);
		}
		#endregion

		#region saving and loading
		/// <summary>The page as bytes (its properties and every performer).</summary>
		public byte[] CopyToMem()
		{
			return new PageData(this).Data;
		}
		/// <summary>
		/// Makes a page from the bytes CopyToMem gave. The page is in clsAppGlobals.pageLoadBuffer
		/// under pageID while its performers are made, and stays there: the caller takes it out.
		/// </summary>
		public static EPForm GetFromMem(byte[] page, int pageTemplateId, int PrjID, int pageID, string sName, string sPageTemplateName)
		{
			PageData pd = new PageData();
			pd.Data = page;
			clsPageRecord rec = PerformerSaver.Deserialize(pd.Data) as clsPageRecord;
			if(rec == null)
			{
				// An empty page record: a new page.
				EPForm frm = new EPForm();
				frm.ID = pageID;
				frm.PageTemplateID = pageTemplateId;
				frm.nPrjID = PrjID;
				frm.InstanceName = sName;
				frm.PageTemplateName = sPageTemplateName;
				frm.setDefault();
				clsAppGlobals.pageLoadBuffer.AddPage(pageID, frm);
				return frm;
			}
			return rec.CreatePage(pageID, pageTemplateId, PrjID, sName, sPageTemplateName == null ? "" : sPageTemplateName, true);
		}
		/// <summary>Tells every performer of the page that it was loaded (first steps, then OnDeserialize).</summary>
		public void OnDeserialize()
		{
			IPerformer[] ps = GetAllPerformers();
			for(int i = 0; i < ps.Length; i++)
			{
				IDeserialize2 d = ps[i] as IDeserialize2;
				if(d != null)
				{
					try
					{
						d.OnDeserializeFirst0();
					}
					catch(Exception ex)
					{
						clsAppGlobals.NotifyException(this, ex);
					}
				}
			}
			for(int i = 0; i < ps.Length; i++)
			{
				try
				{
					ps[i].OnDeserialize();
				}
				catch(Exception ex)
				{
					clsAppGlobals.NotifyException(this, ex);
				}
			}
			bDeserialized2 = false;
			applyAll();
		}
		/// <summary>The performers' step after the page is shown and sized (once, until ResetDeserialize2).</summary>
		public void OnDeserialize2()
		{
			if(bDeserialized2)
				return;
			bDeserialized2 = true;
			IPerformer[] ps = GetAllPerformers();
			for(int i = 0; i < ps.Length; i++)
			{
				IDeserialize2 d = ps[i] as IDeserialize2;
				if(d != null)
				{
					try
					{
						d.OnDeserialize2();
					}
					catch(Exception ex)
					{
						clsAppGlobals.NotifyException(this, ex);
					}
				}
			}
		}
		public void ResetDeserialize2()
		{
			bDeserialized2 = false;
		}
		/// <summary>The event handlers of the page are loaded: the framework is told the page is complete.</summary>
		public void OnLoadEvents()
		{
			if(clsAppGlobals.OnPageLoadCompleted != null)
				clsAppGlobals.OnPageLoadCompleted(this, EventArgs.Empty);
		}
		#endregion

		#region showing
		/// <summary>Applies the transparent color (run mode only: in design mode the page stays solid).</summary>
		public void SetRansColor()
		{
			Color c = (Color)propValue(ID_TransparentColor, Color.Empty);
			if(clsAppGlobals.RunMode && !c.IsEmpty && c != Color.Transparent)
				TransparencyKey = c;
			else if(!clsAppGlobals.RunMode)
				TransparencyKey = Color.Empty;
		}
		/// <summary>Run mode: puts the page at its place and into its starting window state before it is shown.</summary>
		public void OnBeforeShow()
		{
			FormWindowState ws = (FormWindowState)propValue(ID_WindowState, FormWindowState.Normal);
			TopMost = clsProperty.ToBool(propValue(ID_TopMost, false));
			if(ws == FormWindowState.Normal)
				Location = new Point(nLeft, nTop);
			if(WindowState != ws)
				WindowState = ws;
		}
		/// <summary>Run mode: the page starts: its Show event fires.</summary>
		public void StartOnShow()
		{
			((clsEPEvent)events[EV_Show]).Fire(this, new EPSTDEventArgs());
		}
		/// <summary>Tells the designer that the page was shown (true) or hidden (false).</summary>
		public void FireOnPageWindowStateChange(bool bShow)
		{
			if(clsAppGlobals.RunMode)
				return;
			if(bShow)
			{
				if(clsAppGlobals.OnDesignPageStateChange != null)
					clsAppGlobals.OnDesignPageStateChange(this, EventArgs.Empty);
			}
			else
			{
				// Hidden: no non-visual window of this page stays on the screen.
				if(clsAppGlobals.OnHideAllNonUIWindow != null)
					clsAppGlobals.OnHideAllNonUIWindow(null);
			}
		}
		/// <summary>Makes every property of the page (and of its performers) read-only, or editable again.</summary>
		public void setPropertyReadOnly(bool bReadOnly)
		{
			bPropReadOnly = bReadOnly;
			for(int i = 0; i < propDescs.Length; i++)
				propDescs[i].bReadOnly = bReadOnly;
		}
		#endregion

		#region Form events
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			clsAppGlobals.frmActive = this;
			if(OnEPFormActivate != null)
				OnEPFormActivate(this);
			((clsEPEvent)events[EV_Activate]).Fire(this, new EPSTDEventArgs());
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if(WindowState != lastWindowState)
			{
				FormWindowState prev = lastWindowState;
				lastWindowState = WindowState;
				if(clsAppGlobals.OnEPFormResize != null)
					clsAppGlobals.OnEPFormResize(this, prev);
			}
			if(!clsAppGlobals.RunMode && bLoaded && !bLoading && WindowState == FormWindowState.Normal && Visible && Left > -Width)
			{
				if(ClientSize.Width != nWidth || ClientSize.Height != nHeight)
				{
					propDescs[ID_Width].objProperty.setProperty(ClientSize.Width);
					propDescs[ID_Height].objProperty.setProperty(ClientSize.Height);
					Changed = true;
				}
			}
			if(events != null)
				((clsEPEvent)events[EV_Resize]).Fire(this, new EPSTDEventArgs());
		}
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if(Visible)
			{
				if(clsAppGlobals.OnPageShow != null)
					clsAppGlobals.OnPageShow(this);
			}
			else if(clsAppGlobals.RunMode && !bClosingPage && !IsDisposed && !Disposing)
			{
				if(clsAppGlobals.OnHidePage != null)
					clsAppGlobals.OnHidePage(this);
			}
		}
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if(e.Cancel)
				return;
			bClosingPage = true;
			((clsEPEvent)events[EV_Closing]).Fire(this, new EPSTDEventArgs());
			if(!clsAppGlobals.RunMode && clsAppGlobals.OnDesignPageClosing != null)
				clsAppGlobals.OnDesignPageClosing(this);
		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			bClosingPage = true;
			if(clsAppGlobals.frmActive == this)
				clsAppGlobals.frmActive = null;
			// The program saves a changed page here, before its performers close.
			if(OnEPFormClose != null)
				OnEPFormClose(this);
			((IPerformer)this).OnClosing();
			if(!clsAppGlobals.RunMode && clsAppGlobals.OnDesignPageStateChange != null)
				clsAppGlobals.OnDesignPageStateChange(this, null);
		}
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			onSubControlAdded(this, e);
		}
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			onSubControlRemoved(this, e);
		}
		/// <summary>A control was placed on the page or in a performer on it: its performer type is linked to the page.</summary>
		private void onSubControlAdded(object sender, ControlEventArgs e)
		{
			Control c = e.Control;
			if(c == null)
				return;
			c.ControlAdded += new ControlEventHandler(onSubControlAdded);
			c.ControlRemoved += new ControlEventHandler(onSubControlRemoved);
			IPerformer p = c as IPerformer;
			if(p != null)
				notifyControlChange(p, true);
			for(int i = 0; i < c.Controls.Count; i++)
				onSubControlAdded(c, new ControlEventArgs(c.Controls[i]));
		}
		private void onSubControlRemoved(object sender, ControlEventArgs e)
		{
			Control c = e.Control;
			if(c == null)
				return;
			c.ControlAdded -= new ControlEventHandler(onSubControlAdded);
			c.ControlRemoved -= new ControlEventHandler(onSubControlRemoved);
			IPerformer p = c as IPerformer;
			if(p != null)
				notifyControlChange(p, false);
		}
		/// <summary>
		/// Design mode: tells the program (clsAppGlobals.OnControlChange) that a performer of a type from
		/// the performer factory was added to or deleted from the page.
		/// </summary>
		private void notifyControlChange(IPerformer p, bool bAdding)
		{
			if(clsAppGlobals.RunMode || bLoading || clsAppGlobals.OnControlChange == null || clsAppGlobals.PerformerFactory == null)
				return;
			int nAssembly, nType;
			if(clsAppGlobals.PerformerFactory.FindType(p.GetType(), out nAssembly, out nType))
			{
				try
				{
					clsAppGlobals.OnControlChange(this, nAssembly, nType, bAdding);
				}
				catch(Exception ex)
				{
					clsAppGlobals.NotifyException(this, ex);
				}
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			GetDrawings().DrawAll(e.Graphics);
		}
		#endregion

		#region IPerformer
		short IPerformer.Version
		{
			get{return VERSION;}
		}
		IEPUIDesigner IPerformer.GroupOwner
		{
			get{return grpOwner;}
			set{grpOwner = value;}
		}
		int IPerformer.ParentID
		{
			get{return nParentID;}
			set{nParentID = value;}
		}
		void IPerformer.OnClosing()
		{
			IPerformer[] ps = GetAllPerformers();
			for(int i = 0; i < ps.Length; i++)
			{
				try
				{
					ps[i].OnClosing();
				}
				catch(Exception)
				{
				}
			}
		}
		void IPerformer.OnRebindData()
		{
			IPerformer[] ps = GetAllPerformers();
			for(int i = 0; i < ps.Length; i++)
				ps[i].OnRebindData();
		}
		void IPerformer.OnLanguageChange()
		{
			IPerformer[] ps = GetAllPerformers();
			for(int i = 0; i < ps.Length; i++)
				ps[i].OnLanguageChange();
		}
		/// <summary>The default look of a new page: its name as title, default size and place.</summary>
		public void setDefault()
		{
			string sName = PageTemplateName;
			if(sName.Length == 0)
				sName = sInstanceName;
			propDescs[ID_Title].objProperty.setProperty(sName);
			propDescs[ID_Left].objProperty.setProperty(100);
			propDescs[ID_Top].objProperty.setProperty(100);
			propDescs[ID_Width].objProperty.setProperty(400);
			propDescs[ID_Height].objProperty.setProperty(300);
			propDescs[ID_Visible].objProperty.setProperty(true);
			propDescs[ID_BackColor].objProperty.setProperty(SystemColors.Control);
			applyAll();
			Changed = true;
		}
		void IPerformer.OnModeChange(bool bRun)
		{
			IPerformer[] ps = GetAllPerformers();
			for(int i = 0; i < ps.Length; i++)
				ps[i].OnModeChange(bRun);
			SetRansColor();
		}
		void IPerformer.setRunData(string dataName, object data)
		{
			if(dataName != null)
				runData[dataName] = data;
		}
		object IPerformer.getRunData(string dataName)
		{
			return dataName == null ? null : runData[dataName];
		}
		int IPerformer.getMethodCount()
		{
			return MethodCount;
		}
		clsMethod IPerformer.getMethod(int index)
		{
			return (index >= 0 && index < MethodCount) ? methods[index] : null;
		}
		void IPerformer.OnSetMethodParameter(clsMethod Method)
		{
		}
		DialogResult IPerformer.SetActionParameters(clsMethod Method, clsAction objAct)
		{
			// The page's methods take no parameters: nothing to set.
			return DialogResult.OK;
		}
		void IPerformer.DO(clsAction objAction, object sender, EPSTDEventArgs e)
		{
			if(objAction == null)
				return;
			switch(objAction.nMethodID)
			{
				case M_Show:
					if(clsAppGlobals.ShowNonModule(this))
						BringToFront();
					break;
				case M_Hide:
					Hide();
					break;
				case M_Close:
					Close();
					break;
				case M_BringToFront:
					BringToFront();
					Activate();
					break;
				case M_Maximize:
					WindowState = FormWindowState.Maximized;
					break;
				case M_Minimize:
					WindowState = FormWindowState.Minimized;
					break;
				case M_Restore:
					WindowState = FormWindowState.Normal;
					break;
			}
		}
		int IPerformer.getEventCount()
		{
			return EventCount;
		}
		IEvent IPerformer.getEventByIndex(int Index)
		{
			return (Index >= 0 && Index < EventCount) ? events[Index] : null;
		}
		IEvent IPerformer.getEventByID(int eventID)
		{
			for(int i = 0; i < EventCount; i++)
			{
				if(events[i].ID == eventID)
					return events[i];
			}
			return null;
		}
		string IPerformer.getEventNameByID(int eventID)
		{
			return (eventID >= 0 && eventID < EventCount) ? eventNames[eventID] : "";
		}
		string IPerformer.getEventDescByID(int eventID)
		{
			return (eventID >= 0 && eventID < EventCount) ? eventDescs[eventID] : "";
		}
		#endregion

		#region IProperties
		/// <summary>The page changed since it was saved (only set in design mode).</summary>
		public bool Changed
		{
			get{return bDirty;}
			set
			{
				if(!clsAppGlobals.RunMode)
					bDirty = value;
			}
		}
		int IProperties.Count
		{
			get{return PropertyCount;}
		}
		string IProperties.GetPropertyName(int index)
		{
			return (index >= 0 && index < PropertyCount) ? propNames[index] : "";
		}
		string IProperties.GetPropertyDesc(int index)
		{
			return (index >= 0 && index < PropertyCount) ? propDescTexts[index] : "";
		}
		public clsPropertyDesc GetDescObject(int index)
		{
			return (index >= 0 && index < PropertyCount) ? propDescs[index] : null;
		}
		clsPropertyDesc IProperties.this[int index]
		{
			get
			{
				if(index < 0 || index >= PropertyCount)
					return null;
				// The place and size show where the page is now while it is designed.
				if(!clsAppGlobals.RunMode && bLoaded && WindowState == FormWindowState.Normal && Visible && Left > -Width)
				{
					switch(index)
					{
						case ID_Left: propDescs[index].objProperty.setProperty(Left); break;
						case ID_Top: propDescs[index].objProperty.setProperty(Top); break;
						case ID_Width: propDescs[index].objProperty.setProperty(ClientSize.Width); break;
						case ID_Height: propDescs[index].objProperty.setProperty(ClientSize.Height); break;
					}
				}
				return propDescs[index];
			}
		}
		/// <summary>Stores a property value and applies it to the page.</summary>
		public void setProperty(int index, object key, object oValue)
		{
			if(index < 0 || index >= PropertyCount)
				return;
			propDescs[index].objProperty.setProperty(oValue);
			applyProperty(index);
		}
		public object getProperty(int index, object key)
		{
			if(index < 0 || index >= PropertyCount)
				return null;
			return propDescs[index].objProperty.getCoreValue(key);
		}
		void IProperties.OnPropertyChange(int index, object rawData, ref bool bReload)
		{
			if(index < 0 || index >= PropertyCount)
				return;
			if(rawData != null)
				propDescs[index].objProperty.setProperty(rawData);
			applyProperty(index);
			if(index == ID_Name && clsAppGlobals.onPerformerNameChange != null)
				clsAppGlobals.onPerformerNameChange(this);
			if(bLoaded && !bLoading)
				Changed = true;
		}
		#endregion

		#region applying properties
		private object propValue(int index, object def)
		{
			object v = propDescs[index].objProperty.getCoreValue();
			if(v == null)
				return def;
			return v;
		}
		private void applyAll()
		{
			for(int i = 0; i < PropertyCount; i++)
				applyProperty(i);
		}
		private void applyProperty(int index)
		{
			try
			{
				switch(index)
				{
					case ID_Left:
					case ID_Top:
						if(WindowState == FormWindowState.Normal && !(Visible && Left <= -Width))
							Location = new Point(nLeft, nTop);
						break;
					case ID_Width:
					case ID_Height:
						if(WindowState == FormWindowState.Normal && nWidth > 0 && nHeight > 0)
							ClientSize = new Size(nWidth, nHeight);
						break;
					case ID_Title:
						Text = clsProperty.ToString(propValue(ID_Title, ""));
						break;
					case ID_BackColor:
						Color c = (Color)propValue(ID_BackColor, SystemColors.Control);
						if(!c.IsEmpty)
							BackColor = c;
						break;
					case ID_TransparentColor:
						SetRansColor();
						break;
					case ID_BorderStyle:
						FormBorderStyle = (FormBorderStyle)propValue(ID_BorderStyle, FormBorderStyle.Sizable);
						break;
					case ID_TopMost:
						if(clsAppGlobals.RunMode)
							TopMost = clsProperty.ToBool(propValue(ID_TopMost, false));
						break;
					case ID_BackgroundImage:
						BackgroundImage = propValue(ID_BackgroundImage, null) as Image;
						break;
				}
			}
			catch(Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}
		#endregion
	}

	/// <summary>What a page shows (its title).</summary>
	public class clsPageContent
	{
		public string sPageTitle = "";
	}
}
