using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// clsPageHeader - header object used in every node branch as TreeNode.Tag.
	/// contains: Page template header, Page ID, Page Name, PI, EPForm
	/// </summary>
	public class clsPageHeader : INodeType, ICloneable
	{
		/// <summary>
		/// Starts as a fresh template header, so OwnerPerformer is null only when objTemplate is
		/// cleared or its page is unset.
		/// </summary>
		public clsPageTemplateHeader objTemplate = new clsPageTemplateHeader();
		public int pageID = 0;
		public string pageName = "";
		public IImageListMan imgMan = null;
		public enumChildCreation creationType = enumChildCreation.CREATION;
		public bool includeEvent = false;
		public clsPageHeader()
		{
		}

		public IPerformer OwnerPerformer
		{
			get
			{
				if(objTemplate != null)
					return objTemplate.page;
				return null;
			}
		}
		/// <summary>
		/// imgMan is shared and objTemplate is cloned. The template's Clone shares its EPForm, so
		/// the page itself is never copied.
		/// </summary>
		public Object Clone ()
		{
			clsPageHeader	obj = new clsPageHeader ();
			obj.pageID = pageID;
			obj.pageName = pageName;
			obj.imgMan = imgMan;
			obj.creationType = creationType;
			obj.includeEvent = includeEvent;
			
			if (objTemplate != null)
				obj.objTemplate = (clsPageTemplateHeader) objTemplate.Clone ();

			return obj;
		}

	}

	/// <summary>
	/// clsControlHeader - header object used in every node branch as TreeNode.Tag.
	/// contains: Page header, Control ID, type, name, class, owner IPerformer
	/// </summary>
	public class clsControlHeader : INodeType, ICloneable
	{
		public clsPageHeader objPageHeader = null;
		public int ControlID = 0;
		public string sType = "";
		public string sName = "";
		public string sClassName = "";
		public IPerformer owner = null;
		public clsPropheader objPropHeader = null;

		public clsControlHeader()
		{
		}

		public IPerformer OwnerPerformer
		{
			get
			{
				return owner;
			}
		}
		/// <summary>
		/// owner is shared, but objPageHeader is cloned, so each control header clone carries its
		/// own page header and template header.
		/// </summary>
		public Object Clone ()
		{
			clsControlHeader	obj = new clsControlHeader ();
			obj.ControlID = ControlID;
			obj.sType = sType;
			obj.sName = sName;
			obj.sClassName = sClassName;
			obj.owner = owner;

			if (objPageHeader != null)
				obj.objPageHeader = (clsPageHeader) objPageHeader.Clone ();

			return obj;
		}

	}

	/// <summary>
	/// clsPropHeader - header object used in every node branch as TreeNode.Tag.
	/// contains: Control Header, PI, owner IPropertyIndexer, property index, property/value name and description, flags.
	/// </summary>
	public class clsPropheader : INodeType, ICloneable
	{
		public clsControlHeader			objControl = null;
		public int	propIndex = 0;
		public Object AdditionalID = null;				// Additional ID - as for hash tables, e.g. single or double dimension arrays
		public clsPropheader parent = null;				// In the case we are in the next level of a hash table in a referenced PI
		public IPropertyIndexer owner = null;			// Current PI
		public	String	sName = "";
		public String	sDesc = "";
		public bool		IsFinal = false;				// The reference can not be modified anymore
		public bool		IsProp = true;					// The reference is not to a value ( we shall check further into this case or consider ignoring )
		public bool		ReadOnly = false;
		public	clsPropheader()
		{
		}

		public IPerformer OwnerPerformer
		{
			get
			{
				if(objControl != null)
					return objControl.owner;
				return null;
			}
		}
		/// <summary>
		/// owner and AdditionalID are shared, while objControl is cloned down the whole chain:
		/// control, page header, template header.
		/// </summary>
		public Object Clone ()
		{
			clsPropheader	obj = new clsPropheader ();
			obj.propIndex = propIndex;
			obj.AdditionalID = AdditionalID;
			obj.sName = sName;
			obj.sDesc = sDesc;
			obj.IsFinal = IsFinal;
			obj.IsProp = IsProp;
			obj.parent = parent;
			obj.owner = owner;
			obj.ReadOnly = ReadOnly;

			if (objControl != null)
				obj.objControl = (clsControlHeader) objControl.Clone ();

			return obj;
		}
	}

	/// <summary>
	/// EventHeader - header object used in every node branch as TreeNode.Tag.
	/// contains: Control Header, owner IEvent, event index, EventName and action device with parameters
	/// </summary>
	public class EventHeader: INodeType
	{
		public clsControlHeader			objControl = null;
		public int	eventIndex = 0;
		public IEvent Event = null;
		public	String	sName = "";
		public String	sDesc = "";
		public	EventHeader()
		{
		}

		/// <summary>
		/// Gives the name alone when no event is bound, otherwise "name - handler", e.g. "Click -
		/// OnClick".
		/// </summary>
		public override string ToString()
		{
			string retVal = sName;
			if(Event != null)
				retVal += " - " + Event.handlerName();
			return retVal;
		}
		public IPerformer OwnerPerformer
		{
			get
			{
				if(objControl != null)
					return objControl.owner;
				return null;
			}
		}
	}
	/// <summary>
	/// MethodHeader - header object used in every node branch as TreeNode.Tag.
	/// contains: Control Header, method name, method description
	/// </summary>
	public class MethodHeader: INodeType
	{
		public clsControlHeader			objControl = null;
		public int	methodIndex = 0;
		public	clsMethod method = null;
		public	String	sName = "";
		public String	sDesc = "";
		public	MethodHeader()
		{
		}

		/// <summary>
		/// Always joins with " - ", so an empty sDesc still leaves the separator, e.g. "Run - ".
		/// </summary>
		public override string ToString()
		{
			string retVal;
			retVal = sName + " - " + sDesc;
			return retVal;
		}
		public IPerformer OwnerPerformer
		{
			get
			{
				if(objControl != null)
					return objControl.owner;
				return null;
			}
		}
	}
	/// <summary>
	/// ActionHeader - header object used in every node branch as TreeNode.Tag and referenced from the 
	///	user selection contained in the Call Menu.
	/// contains: (Parent) Method Header and clsAction
	/// </summary>
	public class ActionHeader: INodeType
	{
		public MethodHeader methodHeader = null;
		public clsAction objAct = null;
		public	ActionHeader()
		{
		}

		/// <summary>
		/// An empty string when no action is attached, so such a node shows no text.
		/// </summary>
		public override string ToString()
		{
			if(objAct != null)
				return objAct.ToString();
			return "";
		}
		public IPerformer OwnerPerformer
		{
			get
			{
				if(methodHeader != null)
					return methodHeader.OwnerPerformer;
				return null;
			}
		}
	}
	/// <summary>
	/// ActionEventListHeader - header object used in every node branch as TreeNode.Tag and referenced from the 
	///	user selection contained in the List Menu.
	/// contains: (Parent) Action Header
	/// </summary>
	public class ActionEventListHeader: INodeType
	{
		public ActionHeader ah = null;
		public ActionEventListHeader()
		{
		}
		/// <summary>
		/// 0 when ah or its action is missing. TaskEventListHeader overrides this with TaskID and
		/// does not consult ah.
		/// </summary>
		public virtual int ActionID
		{
			get
			{
				if(ah != null && ah.objAct != null)
					return ah.objAct.nID;
				return 0;
			}
		}
		public virtual bool IsTask
		{
			get
			{
				return false;
			}
		}
		public IPerformer OwnerPerformer
		{
			get
			{
				if(ah != null)
					return ah.OwnerPerformer;
				return null;
			}
		}
	}
	/// <summary>
	/// TaskEventListHeader - header object used in every node branch as TreeNode.Tag and referenced from the 
	///	user selection contained in the List Menu.
	/// contains: (Parent) Action Header and task id
	/// </summary>
	public class TaskEventListHeader: ActionEventListHeader
	{
		public	int TaskID = 0;
		public TaskEventListHeader()
		{
		}
		public override int ActionID
		{
			get
			{
				return TaskID;
			}
		}
		/// <summary>
		/// Lets list handlers tell task entries from action entries without type checks.
		/// </summary>
		public override bool IsTask
		{
			get
			{
				return true;
			}
		}
	}
	/// <summary>
	/// ActionTaskListHeader - header object used in every node branch as TreeNode.Tag and referenced from the 
	///	user selection contained in the List Menu.
	/// contains: (Parent) Action Header
	/// </summary>
	public class ActionTaskListHeader
	{
		public ActionHeader ah = null;
		public ActionTaskListHeader()
		{
		}
		public virtual int ActionID
		{
			get
			{
				if(ah != null && ah.objAct != null)
					return ah.objAct.nID;
				return 0;
			}
		}
		public virtual bool IsTask
		{
			get
			{
				return false;
			}
		}
	}
	/// <summary>
	/// TaskTaskListHeader - header object used in every node branch as TreeNode.Tag and referenced from the 
	///	user selection contained in the List Menu
	/// contains: (Parent) TaskEventListHeader
	/// </summary>
	public class TaskTaskListHeader: ActionTaskListHeader
	{
		public	int TaskID = 0;
		public TaskTaskListHeader()
		{
		}
		public override int ActionID
		{
			get
			{
				return TaskID;
			}
		}
		public override bool IsTask
		{
			get
			{
				return true;
			}
		}
	}

	/// <summary>
	/// clsPageTemplateHeader - header object used in every node branch as TreeNode.Tag and in Page Template list.
	/// contains: Page Template ID, Project ID, Page Name, EPForm
	/// </summary>
	public class clsPageTemplateHeader : INodeType, ICloneable
	{
		public int		pageTemplateID = 0;
		public int		PrjID = 0;
		public string	pageName = "";
		public EPForm	page = null;
		public clsPageTemplateHeader ()
		{
		}

		public IPerformer OwnerPerformer
		{
			get
			{
				return page;
			}
		}
		public Object Clone ()
		{
			clsPageTemplateHeader	obj = new clsPageTemplateHeader ();
			obj.pageTemplateID = pageTemplateID;
			obj.PrjID = PrjID;
			obj.pageName = pageName;
			obj.page = page;

			return obj;
		}

	}
	/// <summary>
	/// clsPageMem.
	/// contains: Page Template ID, Page ID, Project ID, Page Name
	///           displayed Name, Page Template Name, throughput buffer
	///	This class is used to pass the EPForm between connecting threads.
	///	The main conception was that static functions cannot be used for the EP executable, 
	/// so delegates are an easy way to replace them. Each thread has the allocated callbacks
	///	to process the flow control being requested by the GUI.
	///	So, when a callback detects a redundant ( reloaded ) page, it should request the
	///	page from the object being "left on hold" up to the moment the UI window is closed.
	/// </summary>
	public class clsPageMem
	{
		private int		PageTemplateID = 0;
		private int		PrjID = 0;
		private int		pageID = 0;
		private string	sName = "";
		private string	PageTemplate = "";
		private byte[]	bs = null;

		/// <summary>
		/// Snapshots the form as bytes plus the identity values GetPage needs to rebuild it. The
		/// template string is read from the form's property at index 0.
		/// </summary>
		public clsPageMem ( EPForm frm )
		{
			bs = frm.CopyToMem ();
			PageTemplateID = frm.PageTemplateID;
			PrjID = frm.PrjID;
			pageID = frm.ID;
			sName = frm.InstanceName;
			PageTemplate = clsProperty.ToString (frm.getProperty ( 0, null ));
		}
		/// <summary>
		/// Be sure to call this function before destroying the memory holder object.
		/// </summary>
		public EPForm GetPage ()
		{
			// The form is rebuilt before pageID is removed from the global load buffer. If
			// RemovePage reports the page absent, this throws and OnDeserialize never runs on the
			// rebuilt form.
			EPForm loaded = EPForm.GetFromMem ( bs, PageTemplateID, PrjID, pageID, sName, PageTemplate );
			if(clsAppGlobals.pageLoadBuffer.RemovePage ( pageID ) == false)
				throw new Exception ( "page not found in the load buffer" );
			
			loaded.OnDeserialize ();
			return loaded;
		}

	}
	/// <summary>
	/// Used for page templates menus to send information for the template specific event handler 
	/// in the right list box - it's owner has to be told to display the right template after page
	/// realisation
	/// </summary>
	public class clsPageTemplateMenuItem : MenuItem
	{
		public clsPageTemplateHeader objPageTemplateHeader = null;
		public Form frmCaller = null;
		public clsPageTemplateMenuItem(string text) : base (text)
		{
		}
	}
	/// <summary>
	/// Performer Combo - used only for the Page / Performer display index. Can be populated with any performer,
	/// so that the extra ( not intended for display ) can be selected and viewed
	/// </summary>
	public class clsPerformerCombo : System.Windows.Forms.ComboBox
	{
		/// <summary>
		/// To display all performers in a nice fint table
		/// </summary>
		private System.Drawing.Font m_font;			// Regular text font
		private System.Drawing.Font m_fontBold;		// Bold text font
		private	System.Drawing.SolidBrush	m_brushBlack;		// Black color brush for the text
		private	System.Drawing.SolidBrush	m_brushWhite;		// White color brush for the text
		private	System.Drawing.SolidBrush	m_brushBKSelected;	// Background color when selected
		private System.Drawing.Pen	m_penBlack;
		private int	nIconSize = 12;

		/// <summary>
		/// This one should not be added in the list, yet still selectable. It's used to pass the
		/// "element" performer being used in data member cases
		/// </summary>
		public IPerformer ExtraPerformer = null;


		public clsPerformerCombo()
			: base ()
		{
			// Perform drawing ourselfs - can handle an icon drawing now
			DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;

			// Font is readonly - have to build one
			DropDownStyle = ComboBoxStyle.DropDownList;
			// Brushes, pen and fonts are created once here and reused by every OnDrawItem call.
			m_brushBlack = new SolidBrush ( System.Drawing.Color.Black );
			m_brushWhite = new SolidBrush ( System.Drawing.Color.White );
			m_brushBKSelected = new SolidBrush ( System.Drawing.Color.DarkBlue );
			m_penBlack = new System.Drawing.Pen ( m_brushBlack, 1 );
			m_font = new System.Drawing.Font ( "Times New Roman", 8 );
			m_fontBold = new System.Drawing.Font ( m_font, System.Drawing.FontStyle.Bold );
			// Row height is the truncated font height plus 3 px, e.g. a 12.5 px font gives 15 px
			// rows.
			ItemHeight = (int) m_font.GetHeight() + 3;
			nIconSize = (int) m_font.GetHeight ();
		}
		/// <summary>
		/// Add a performer - it will be checked whenever the Performer cahnges
		/// </summary>
		/// <param name="performer"></param>
		public void addPerformer(IPerformer performer, bool select)
		{
			// Items.Add returns the new item's position, which is then used to select it.
			int index = this.Items.Add ( performer );
			if ( select )
				SelectedIndex = index;
		}
		
		/// <summary>
		/// Remove all performers
		/// </summary>
		public void removeAllPerformers()
		{
			this.Items.Clear();
		}

		
		/// <summary>
		/// Show performer in the combo box
		/// </summary>
		/// <param name="performer"></param>
		/// <returns></returns>
		public bool showPerformer(IPerformer performer)
		{
			// The selection is cleared first, so a performer not in the list leaves nothing
			// selected. Matching is by reference.
			SelectedIndex = -1;
			for(int count = 0; count < this.Items.Count; count ++)
			{
				if(((IPerformer)this.Items[count]) == performer)
				{
					SelectedIndex = count;
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Unlike showPerformer, this keeps the current selection when the performer is absent, and
		/// assigns SelectedIndex only when it differs.
		/// </summary>
		public bool CheckShowPerformer ( IPerformer performer )
		{
			for(int count = 0; count < this.Items.Count; count ++)
			{
				if(((IPerformer)this.Items[count]) == performer)
				{
					if ( this.SelectedIndex != count )
						this.SelectedIndex = count;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// If our page combo has the ownerDraw property, we need
		/// to draw each item manually.
		/// </summary>
		protected override void OnDrawItem ( DrawItemEventArgs e )
		{
			// e.Index is -1 when no list item is being drawn. ExtraPerformer is then drawn, so a
			// performer kept out of Items can still be shown.
			IPerformer ipObj = ExtraPerformer;		// Try the extra performer if index was not passed in
			if ( e.Index >= 0 )
				ipObj = (IPerformer)base.Items[e.Index];

			// Only draw item if the performer exists
			if ( ipObj != null )
			{
				SizeF	strSize = new SizeF();
				// Get the width of the string
				strSize = e.Graphics.MeasureString ( ipObj.InstanceName, m_fontBold );
					
				// Calculate the bound for the string to be drawn
				System.Drawing.Rectangle	rectString = new System.Drawing.Rectangle ( e.Bounds.X, e.Bounds.Y, (int)strSize.Width+3, e.Bounds.Height );
				
				// Highlight the selected item
				if( ( e.State & DrawItemState.Selected ) != 0 )
				{
					e.Graphics.FillRectangle( m_brushBKSelected, e.Bounds );
					e.Graphics.DrawString( ipObj.InstanceName, m_fontBold, m_brushWhite, rectString );

					// Draw the element name at the next position
					rectString.X += rectString.Width;
					// The width here is still the name box width. For example, a 200 px row with a
					// 150 px name box gives the type name 50 px starting 150 px in. Nothing is
					// drawn when the name fills the row.
					rectString.Width = e.Bounds.Width - rectString.Width;
					if ( rectString.Width > 0 )
						e.Graphics.DrawString ( ipObj.StaticTypeName, m_font, this.m_brushWhite, rectString );
				}
				else
				{
					e.Graphics.FillRectangle( m_brushWhite, e.Bounds );
					e.Graphics.DrawString( ipObj.InstanceName, m_fontBold, m_brushBlack, rectString );

					// Draw the element name at the next position
					rectString.X += rectString.Width;
					rectString.Width = e.Bounds.Width - rectString.Width;
					if ( rectString.Width > 0 )
						e.Graphics.DrawString ( ipObj.StaticTypeName, m_font, this.m_brushBlack, rectString );
				}
			}
		}
	}

}
