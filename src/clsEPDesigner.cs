/*
 * Keeps a design-time tree of designers over performers. Each clsEPDesigner wraps one performer
 * and holds an array of clsControlDesigner children, which are themselves designers. New items go
 * through CreateNewPerformer, then createNewPerformer, then AddNewPerformer. That path grows the
 * child array, parents the WinForms control under this designer's control and registers non-UI
 * items with the owning EPForm. Selection lives as Selected and SelectedCurrent flags on child
 * designers. Delete, move, resize, spacing and property display act on the flagged children of one
 * container. The static Designer manager maps pages to their page designers, and every instance
 * shares it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using EPControl;


namespace EP
{
	/// <summary>
	/// Base node of the designer tree. clsControlDesigner is assignable to this type, since child
	/// entries are returned and searched as clsEPDesigner, and FindContainer casts this to
	/// clsControlDesigner to reach its ParentDesigner.
	/// </summary>
	public class clsEPDesigner
	{
		/// <summary>
		/// Must be set before FindDesigner, DeleteSelectedControls, FinishMove or FinishSizing are
		/// called, because those read it without a null check.
		/// </summary>
		public IPerformer performer = null;						//The EPControl performer this designer corresponds to
		/// <summary>
		/// Null means no children. AddSubControl and AddNewPerformer grow the array by one through
		/// a copy, so entries keep the order in which they were added. DeleteSelectedControls can
		/// leave a zero-length array, while ShiftContainer can set it back to null.
		/// </summary>
		public clsControlDesigner[] ctrlDesigners = null;			//An array of sub designers for this (if there are any)
		public ToolSelectChangeEvent ehToolbox;						//A method for notifying the designer of the currently selected control in the toolbox

		/// <summary>
		/// Set by SetForLib and copied onto each new child in CreateNewPerformer. When true,
		/// AddNewPerformer does not select a new non-UI component in the page editor.
		/// </summary>
		public bool ForLibrary = false;								//Is the designer being used to design a library control (otherwise its being used to build a page). 

		#region event OnDesignerSelected
		/// <summary>
		/// Backing delegate for OnDesignerSelected. It is invoked by
		/// ShowPropertiesSelectedControlsLib and FireOnSelect, and SetForLib adds to it directly.
		/// </summary>
		private fnNotifySelection FNSelectionHandle = null;
		public event fnNotifySelection OnDesignerSelected
		{
			add { FNSelectionHandle += value; }
			remove { FNSelectionHandle -= value; }
		}
		#endregion

		//In page class we will store a page wide designer
		//It is this objects managed DesGroup to which we will add clsControlDesigner objects 
		//In a clsControlDesigner we need to store a performer for the visible control 

		/// <summary>
		/// This method will be called once when a child control has been deleted
		/// it is here that a Page can remove any reference it may have to that child
		/// to allow garbage collection to work and release resources
		/// </summary>
		/// <param name="item">The child that was just deleted</param>
		public static void onDesign_DeleteControl(EPForm page, IPerformer item)
		{
			// Finds the page's designer, then searches its whole tree for the designer holding
			// item. The container that owns the item gets its selection replaced by that single
			// item, so that DeleteSelectedControls removes only it. Nothing happens when the page
			// has no designer or the item is not found.
			clsEPFormDesigner d = Designer.GetPageDesigner(page);
			if(d != null)
			{
				clsEPDesigner container = null;
				clsControlDesigner designer = null;
				if(d.FindControlDesigner(item, ref container, ref designer) == true)
				{
					clsEPDesignTools.closePropertyWindow();
					// Clearing before setting matters: any other children already selected in this
					// container would otherwise be deleted along with the item.
					container.clearControlSelection();
					container.setControlSelection(item);
					container.DeleteSelectedControls();
				}
			}
		}
		/// <summary>
		/// Shared by every designer instance. GetPageDesigner may return null, and callers check
		/// for that.
		/// </summary>
		public static DesignerManager Designer = new DesignerManager();

		
		#region event OnAddPerformer
		/// <summary>
		/// Static, so a handler hears about performers created by any designer. CreateNewPerformer
		/// raises it after selection is updated, passing the creating designer and the new
		/// performer.
		/// </summary>
		private static fnNotify FNAddPerformerEvent = null;
		public static event fnNotify OnAddPerformer
		{
			add { FNAddPerformerEvent += value; }
			remove { FNAddPerformerEvent -= value; }
		}
		#endregion
		
		#region default constructor
		public clsEPDesigner()
		{
		}
		#endregion
		#region AddSubControl
		/// <summary>
		/// Wraps ctrl in a new clsControlDesigner and appends it. The cast to IPerformer throws if
		/// ctrl does not implement it. Unlike AddNewPerformer, this neither adds ctrl to this
		/// designer's Controls nor calls SetDesigner. Example: with 3 children a 4-slot array is
		/// built and the new designer lands at index 3.
		/// </summary>
		public clsControlDesigner AddSubControl(System.Windows.Forms.Control ctrl)
		{
			int nCount;
				
			clsControlDesigner objControlDesigner = new clsControlDesigner();
		
			objControlDesigner.performer = (IPerformer)ctrl;
		
			if(ctrlDesigners == null)
			{
				nCount = 0;
				ctrlDesigners = new clsControlDesigner[1];
			}
			else
			{
				nCount = ctrlDesigners.Length;

				clsControlDesigner[] temp = new clsControlDesigner[nCount + 1];
				for(int i=0; i<nCount; i++)
				{
					temp[i] = ctrlDesigners[i];
				}
				ctrlDesigners = temp;
			}

			ctrlDesigners[nCount] = objControlDesigner;
			return objControlDesigner;
		}
		#endregion
		#region MoveSelectedChildrenLeft
		/// <summary>
		/// For each selected child that has a control, reads property index 1, subtracts d and
		/// clamps the result at 0, then writes it back through setProperty. Example: a value of 5
		/// with d = 1 becomes 4, and a value of 0 stays 0.
		/// </summary>
		public void MoveSelectedChildrenLeft(int d)
		{
			if(ctrlDesigners != null)
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i].Selected == true &&(ctrlDesigners[i].Ctrl != null))
					{
						// Entries are not null-checked here, so the array must have no null slots.
						int newVal = clsProperty.ToInt(ctrlDesigners[i].performer[1].objProperty.getCoreValue()) - d;
						if(newVal < 0)
							newVal = 0;
						
						((IProperties)ctrlDesigners[i].performer).setProperty(1, null,  newVal);
					}
				}
		}
		#endregion
		#region Ctrl property
		/// <summary>
		/// Performer.Performer wrappers expose their control through GetObject. Otherwise the
		/// performer may itself be a Control. The result is null when neither holds.
		/// </summary>
		public System.Windows.Forms.Control Ctrl
		{
			get
			{
				Performer.Performer p = performer as Performer.Performer;
				if(p != null)
				{
					return p.GetObject() as System.Windows.Forms.Control;
				}
				
				return performer as System.Windows.Forms.Control;
			}
		}
        #endregion
        #region OwnerPage property
        /// <summary>
        /// This walks the designer tree to find the form this control
        /// is part of and returns it.
        /// </summary>
        public EPForm OwnerPage
        {
            // The page designer's performer is the EPForm itself. Any other designer goes through
            // Findform, which returns null when the control is not under an EPForm.
            get
            {
                if (performer is EPForm)
                    return (performer as EPForm);
                else
                    return Findform();
            }
        }
		#endregion
		#region IsContainer
		/// <summary>
		/// An IEPUIDesigner decides for itself whether it is a container. An EPForm always counts
		/// as one, and any other performer does not. Recursive searches only descend into children
		/// for which this returns true.
		/// </summary>
		public virtual bool IsContainer()
		{
			IEPUIDesigner uid = performer as IEPUIDesigner;
			if(uid != null)
				return uid.IsContainer;
			
			if(performer is EPControl.EPForm)
				return true;
			
			return false;
		}
		#endregion
		#region New Performer
		/// <summary>
		/// x and y are screen coordinates, which PointToClient converts to this container's client
		/// area before optional grid snapping. Returns null when the page has no designer or
		/// creation fails. For a control, the new child designer is selected. For a non-UI
		/// component, the returned index points into the page's Children list, and its ID is
		/// remembered as the selected non-UI child.
		/// </summary>
		public IPerformer CreateNewPerformer(int x, int y, EPControl.clsControlType objData)
		{
			// determine the Page designer and return if null
			clsEPFormDesigner pageDesigner = clsEPDesigner.Designer.GetPageDesigner(OwnerPage);
			if(pageDesigner == null)
				return null;

			IPerformer np = null;
			
			//Deselect all the controls
			pageDesigner.clearControlSelection();
		
			//Set the point..
			Point pt = Ctrl.PointToClient(new Point(x,y));
			
			if(pageDesigner.objFormGrid.bSnapToGrid == true)
			{
				pt.X = pageDesigner.snapToGrid(pt.X);
				pt.Y = pageDesigner.snapToGrid(pt.Y);
			}

			bool bIsControl;
			// nko is an index into ctrlDesigners when bIsControl is true, and an index into the
			// page's child list otherwise, because AddNewPerformer returns a different index for
			// each case.
			int nko = createNewPerformer(objData.AssemblyIndex, objData.ControlType, objData.ObjectType, pt, out bIsControl);
			// A failed createNewPerformer returns -1, and then no performer is returned.
			if(nko < 0)
				return null;
			if(bIsControl == true)
			{
				ctrlDesigners[nko].SetSelection();
				ctrlDesigners[nko].ForLibrary = ForLibrary;
				// Reads each property from index 1 upward and discards the value, so only what the
				// indexer does on access has any effect.
				for(int i=1,d=ctrlDesigners[nko].performer.Count; i< d; i++)
				{
					object oo = ctrlDesigners[nko].performer[i];
				}

				np = ctrlDesigners[nko].performer;
			}
			else
			{
				np = pageDesigner.OwnerPage.Children[nko];
				pageDesigner.nSelectedNonUIChildID = np.ID;
			}

			System.Drawing.Image img = (System.Drawing.Image)objData.ObjectIcon;
			if(img != null)
			{
				np.ImageIcon = img;
			}
			// This method is empty in this class, so only overrides react to the change.
			OnSelectionChange();
		
			// Raised last, after selection and icon are set, so handlers see the finished
			// performer.
			if(FNAddPerformerEvent != null)
				FNAddPerformerEvent(this, np);

			return np;
		}
        #endregion
        #region createNewPerformer
        /// <summary>
        /// Takes a fresh ID from the page designer via UseMaxID. It then builds the performer,
        /// names it, positions its control and adds it to the tree, and only after that applies
        /// defaults and provider overrides. Any exception is reported through NotifyException,
        /// leaving bIsControl as it stood when the exception was thrown, and -1 is returned. The ID
        /// is consumed even when a later step fails.
        /// </summary>
        public int createNewPerformer(int nAssembly, int nType, System.Type tp, Point pt, out bool bIsControl)
        {
            bIsControl = false;
            try
            {
                //First we need the owning designer! (and if we got that the OwningPage)
                clsEPFormDesigner pageDesigner = clsEPDesigner.Designer.GetPageDesigner(OwnerPage);
                int id = pageDesigner.UseMaxID(); // next id to use for this page..!

                IPerformer np = null;// the new performer object

                System.Windows.Forms.Control ctrl = null;

                // A missing, void or clsControlType type means the factory builds the object by
                // assembly and type index. Any other type is wrapped by Performer.CreatePerformer
                // with the page designer's performer as its parent.
                if (tp == null || typeof(void).Equals(tp) ||
                    typeof(clsControlType).Equals(tp) )
                {
                    np = clsAppGlobals.PerformerFactory.MakeObject(nAssembly, nType) as IPerformer;
                    np.ID = id;
                    ctrl = np as System.Windows.Forms.Control;
                }
                else
                {
                    np = Performer.Performer.CreatePerformer(id, pageDesigner.performer, tp);
                    ctrl = ((Performer.Performer)np).GetObject() as System.Windows.Forms.Control;
                }

                // The page builds the instance name from the static type name and the new ID.
                np.InstanceName = OwnerPage.GetNewControlName(np.StaticTypeName, np.ID);
                if (ctrl != null)
                    ctrl.Location = new Point(pt.X, pt.Y);

                // Defaults are applied after this call, so they land on a performer already
                // registered in the tree and, for controls, already parented.
                int childIndex = AddNewPerformer(np, out bIsControl);

                //Set default values for properties
                np.setDefault();

                //allow over-ride of defaults using defaults provider
                if (clsAppGlobals.DefaultsProvider != null)
                {
                    PropertyDesignValue pdv = clsAppGlobals.DefaultsProvider.GetDefaults(np.GetType());
                    if (pdv != null && pdv.UseDefaults != null && pdv.Properties != null)
                    {
                        bool bChange = false;
                        // Index 0 is skipped, and the loop stops at the shorter of UseDefaults and
                        // Properties. Example: with UseDefaults of length 10 and Count 6, only
                        // indexes 1 to 5 are considered.
                        for (int i = 1; i < pdv.UseDefaults.Length; i++)
                        {
                            if (i >= pdv.Properties.Count)
                                break;

                            if (pdv.UseDefaults[i] == true)
                            {
                                // The provider's value is copied in first, and then
                                // OnPropertyChange is raised with that same value. A single
                                // bChange flag is shared across all indexes.
                                np.GetDescObject(i).objProperty.setTypeAndValue(pdv.Properties.GetDescObject(i).objProperty.getValue());
                                np.OnPropertyChange(i, pdv.Properties.GetDescObject(i).objProperty.getValue(), ref bChange);
                            }
                        }
                    }
                }


                // For a UI child, the containing IEPUIDesigner is told through OnAddItem, and the
                // child's selection frame is drawn. childIndex is then the last slot of
                // ctrlDesigners.
                if (bIsControl == true)
                {
                    IEPUIDesigner uid = Ctrl as IEPUIDesigner;
                    if (uid != null)
                    {
                        for (int i = 0; i < np.Count; i++)
                        {
                            object oo = np[i];
                        }

                        uid.OnAddItem(np);
                    }
                    ctrlDesigners[childIndex].ShowSelection();
                }

                return childIndex;
            }
            catch (Exception e)
            {
                clsAppGlobals.NotifyException(this, e);
            }
            return -1;
        }

        #endregion
        #region AddNewPerformer
        /// <summary>
        /// Handles three cases. A performer that is itself a Control only gets a child designer. A
        /// Performer.Performer wrapping a control gets a child designer and is also registered in
        /// the page's child list. A performer with no control is only registered with the page, and
        /// the page index is returned. ParentID is always the page's ID, even when the container is
        /// a nested control.
        /// </summary>
        public int AddNewPerformer(IPerformer newObj, out bool bIsControl)
		{
			bIsControl = false;
			int i;
			int nCount = 0;

			if(ctrlDesigners == null)
				nCount = 0;
			else
				nCount = ctrlDesigners.Length;

			Performer.Performer p = newObj as Performer.Performer;
			
			newObj.ParentID = OwnerPage.ID;

			System.Windows.Forms.Control c = null;
			if(p != null)
				c = p.GetObject() as System.Windows.Forms.Control;
			else
				c = newObj as System.Windows.Forms.Control;

			if(c != null)
			{
				bIsControl = true;
				
				clsControlDesigner[] controls = new clsControlDesigner[nCount + 1];
				for(i=0; i < nCount; i++)
					controls[i] = ctrlDesigners[i];

				ctrlDesigners = controls;

				ctrlDesigners[nCount] = new clsControlDesigner();

				// The control is parented before SetDesigner runs, and design events are hooked
				// only for wrappers.
				Ctrl.Controls.Add(c);
				if(p != null)
					p.hookDesignEvents();

				ctrlDesigners[nCount].SetDesigner(this, newObj);
			}

			// True for non-UI performers and for wrapped controls, so both are added to the page's
			// child list.
			if((c == null) || (c != null && p != null))	// a non-UI component
			{
				EPForm f = OwnerPage;
				int index = f.AddChildPerformer(newObj);
				if(c == null)
				{
					// For non-UI items the return value becomes the page child index rather than a
					// designer index.
					nCount = index;

					if(ForLibrary == false)// normal pages only we select the component in the page editor
					{
						clsEPFormDesigner pd = clsEPDesigner.Designer.GetPageDesigner(f);
						if(pd != null)
							pd.SelectShowNonUI(newObj);
					}
				}
			}
            // Marks this container's performer as changed and registers the new performer with the
            // design tools, whichever case applied.
            performer.Changed = true;
            clsEPDesignTools.addPerformer(newObj);
            // For controls this is the new designer's slot. Example: with 2 existing children it
            // returns 2.
            return nCount;
		}
		#endregion
		#region onClosing
		/// <summary>
		/// Depth-first over the WinForms control tree. OnClosing is called on each control that is
		/// an IPerformer, before its own children are visited.
		/// </summary>
		private void onClosing(System.Windows.Forms.Control ctrl)
		{
			IPerformer op = ctrl as IPerformer;
			if(op != null)
				op.OnClosing();

			for(int i=0; i<ctrl.Controls.Count; i++)
				onClosing(ctrl.Controls[i]);
		}
		#endregion
		#region DeleteControl
		/// <summary>
		/// This is to allow a predessor to be able to delete itself
		/// 
		/// </summary>
		/// <param name="designer"></param>
		public void DeleteControl(clsControlDesigner designer, bool bPropertyOn)
		{
			// Stops without side effects when the designer is null, has no owning form, or has no
			// performer. The page is captured now, because Findform walks the control's parent
			// chain, and that chain is cut once the control is removed further down.
			if(designer == null)
				return;
		
			EPForm page= designer.Findform();
			if(page == null)
				return;
		
			IPerformer item = designer.performer;
			if(item != null)
			{
				IEPUIDesigner uid = item as IEPUIDesigner;
				if(uid != null)
				{
					// BeforeDeleted runs before OnClosing, so the item can still reach its
					// container.
					uid.BeforeDeleted();
				}

                try
                {
                    // An exception from OnClosing is reported, and the deletion carries on.
                    item.OnClosing();
                }
                catch (Exception e)
                {
                    clsAppGlobals.NotifyException(this, e);
                }
			} 
			else return;

			// call on closing on all child elements
			// this will mean all clean-up actions are performed on children of those items
			if(designer.ctrl != null)
			{
				// Child controls are closed after the item itself.
				for(int i=0; i<designer.ctrl.Controls.Count; i++)
					onClosing(designer.ctrl.Controls[i]);
			}

			// A performer that is not a Control, such as a wrapper, is also removed from the
			// page's non-UI component list.
			if(designer.performer.GetType().IsSubclassOf(typeof(System.Windows.Forms.Control)) == false)
			{
				//performer is not a control..then see if its a encapsulation of a form?
				clsEPFormDesigner fd = clsEPDesigner.Designer.GetPageDesigner(OwnerPage);
				if(fd != null)
				{
					fd.DeleteNonUIComponent(designer.performer);
				}
			}

			// Assumes the designer is a direct child of this container, since the control is
			// removed from this container's Controls.
			Ctrl.Controls.Remove(designer.ctrl);

			if(bPropertyOn == true)
				clsEPDesignTools.removePerformerFromPropertyList(item);

			// The performer is cleared here, and the local item is kept so the final callback can
			// still receive it.
			designer.performer = null;

			// Selector windows are closed if they are still alive. Already disposed ones just have
			// their reference dropped, and both fields end up null.
			if(designer.frmSelector != null)
			{
				if(designer.frmSelector.IsDisposed == true)
					designer.frmSelector = null;
				else
				{
					if(designer.frmSelector.frmbox != null)
					{
						if(designer.frmSelector.frmbox.IsDisposed == true)
							designer.frmSelector.frmbox = null;
						else
							designer.frmSelector.frmbox.Close();

						designer.frmSelector.frmbox = null;
					}
					designer.frmSelector.Close();
					designer.frmSelector = null;
				}
			}

			// callback to inform the control Manager that the control has been deleted
			// a control or page.. this may need to do diffrent things
			if(clsAppGlobals.OnDeleteComponent != null)
				clsAppGlobals.OnDeleteComponent(page, item);
		}
		#endregion
		#region FindDesigner
		/// <summary>
		/// Checks this designer's own performer first, then searches each child subtree in array
		/// order. Returns the first designer whose performer ID matches, or null.
		/// </summary>
		public clsEPDesigner FindDesigner(int id)
		{
			clsEPDesigner de = null;
			if(performer.ID == id)
			{
				de = this;
			}
			else if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					de = ctrlDesigners[i].FindDesigner(id);
					if(de != null)
						break;
				}
			}
			return de;
		}
		#endregion
		#region FindControlDesigner
		/// <summary>
		/// Matches by ID, not by reference. It skips children with a null performer and only
		/// descends into children that are containers. On success, container is the direct parent
		/// designer of the match. This designer's own performer is never compared.
		/// </summary>
		public bool FindControlDesigner(IPerformer p, ref clsEPDesigner container, ref clsControlDesigner designer)
		{
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i].performer != null)
					{
						if(ctrlDesigners[i].performer.ID == p.ID)
						{
							container = this;
							designer = ctrlDesigners[i];
							return true;
						}
						else if(ctrlDesigners[i].IsContainer() == true)
						{
							if(ctrlDesigners[i].FindControlDesigner(p, ref container, ref designer) == true)
								return true;
						}
					}
				}
			}
			return false;
		}
		#endregion
		#region clearControlSelection
		/// <summary>
		/// Clears only direct children; nested selections are left as they are.
		/// </summary>
		public void clearControlSelection()
		{
			if(ctrlDesigners != null)
				for(int i=0; i<ctrlDesigners.Length; i++)
					if(ctrlDesigners[i] != null)
						ctrlDesigners[i].ClearSelection();
		}
		#endregion
		#region onSetControlSelection
		/// <summary>
		/// Recursive helper for setControlSelection. It matches by reference and sets Selected on
		/// the first match only, searching into nested containers.
		/// </summary>
		private bool onSetControlSelection(clsControlDesigner ctrlContainer, IPerformer p)
		{
			bool selected = false;
			if(ctrlContainer.ctrlDesigners != null)
			{
				for(int l=0; l<ctrlContainer.ctrlDesigners.Length; l++)
				{
					if(ctrlContainer.ctrlDesigners[l].performer == p)
					{
						ctrlContainer.ctrlDesigners[l].Selected = true;
						selected = true;
						break;
					}
					else if(ctrlContainer.ctrlDesigners[l].IsContainer() == true)
					{
						selected = onSetControlSelection(ctrlContainer.ctrlDesigners[l], p);
						if(selected == true)
							break;
					}
				}
			}
			return selected;
		}
		#endregion
		#region setControlSelection
		/// <summary>
		/// Adds p to the selection without clearing any other selection. The search stops at the
		/// first null slot, and returns at the first match among direct children or inside nested
		/// containers.
		/// </summary>
		public void setControlSelection(IPerformer p)
		{
			if(ctrlDesigners != null)
			{
				bool found = false;
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i] == null)
						return;
					else if(ctrlDesigners[i].performer == p)
					{
						ctrlDesigners[i].Selected = true;
						return;
					}
					else if(ctrlDesigners[i].IsContainer() == true)
					{
						found = onSetControlSelection(ctrlDesigners[i], p);
						if(found == true)
							return;
					}
				}
			}
		}
		#endregion
		#region shiftSelectedCurrent
		/// <summary>
		/// Moves the current marker to the first selected child that is not yet current; the
		/// existing comment notes this order drives property collection. OnSelectionChange runs
		/// even when no child qualifies, but not when a null slot ends the loop early.
		/// </summary>
		public void shiftSelectedCurrent()
		{
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i] == null)
						return;

					//If current is not the first one then
					//shift it along the list.
					//This affects the order the properties widow collects the properties from
					//the controls 
					if(ctrlDesigners[i].Selected == true && ctrlDesigners[i].SelectedCurrent == false)
					{
						ctrlDesigners[i].SetSelectCurrent();
						break;
					}
				}
				OnSelectionChange();
			}
		}
		#endregion
		#region designKeyDown
		/// <summary>
		/// The event must be an EPKeyEventArgs, and the cast throws otherwise. Parameter 0 holds
		/// the key, and parameters 1 and 2 are read as booleans. X needs both of them true. C and V
		/// need only parameter 2 and are handled only when this designer's performer is the page.
		/// </summary>
		public void designKeyDown(object sender, EPSTDEventArgs e)
		{
			EPKeyEventArgs ee = (EPKeyEventArgs)e;
			clsProperty param = ee.getParameterByIndex(0);
			Keys keys = (Keys)param.getValue();
			if(keys == Keys.Left)
			{
				// Left arrow nudges the selected children of the nearest unselected container by
				// one.
				clsEPDesigner d = FindContainer();
				if(d != null)
					d.MoveSelectedChildrenLeft(1);
			}
			else if(keys == Keys.X)
			{
				param = ee.getParameterByIndex(1);
				if((bool)param.getValue())
				{
					param = ee.getParameterByIndex(2);
					if((bool)param.getValue())
					{
						if(clsEPDesignTools.onShowToolBox != null)
							clsEPDesignTools.onShowToolBox(null, null);
					}
				}
			}
			else if(this.performer is EPControl.EPForm)
			{
				if(keys == Keys.C)
				{
					param = ee.getParameterByIndex(2);
					if((bool)param.getValue())
					{
						if(clsAppGlobals.DoCopy != null)
							clsAppGlobals.DoCopy(null, null);
					}
				}
				else if(keys == Keys.V)
				{
					param = ee.getParameterByIndex(2);
					if((bool)param.getValue())
					{
						if(clsAppGlobals.DoPaste != null)
							clsAppGlobals.DoPaste(null, null);
					}
				}
			}
		}
		#endregion
		#region DeleteSelectedControls
		/// <summary>
		/// The first pass counts unselected children. Deletion proceeds when at least one child is
		/// selected, including when all are. Example: with 5 children and 2 selected, nCount is 3,
		/// so a 3-slot array receives the survivors. A null slot in either pass ends the method.
		/// </summary>
		public void DeleteSelectedControls()
		{
			if(ctrlDesigners != null)
			{
				int nCount = 0;
			
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i] == null)
						return;
					if(ctrlDesigners[i].Selected == false)
						nCount++;

				}

				if(nCount < ctrlDesigners.Length) // cannot delete all children
				{
					if(clsAppGlobals.BeforePageChange != null)
						clsAppGlobals.BeforePageChange(OwnerPage);

					performer.Changed = true;

					clsControlDesigner[] temp = new clsControlDesigner[nCount];
					int count = 0;

					bool showPropertyOn = false;

					// The performers are removed from the property list only when the property
					// window is shown and already holds this page.
					if(clsEPDesignTools.PropertyOnShow == true)
					{				
						if(clsEPDesignTools.IsPerformerIn(OwnerPage)
							== true)
							showPropertyOn = true;
					}
					
					count = 0;
					for(int i=0; i<ctrlDesigners.Length; i++)
					{
						if(ctrlDesigners[i] == null)
							return;

						if(ctrlDesigners[i].Selected == true)
						{
							// BeforeDeleteChild is raised before each deletion, while the
							// performer is still attached.
							if(clsAppGlobals.BeforeDeleteChild != null)
								clsAppGlobals.BeforeDeleteChild(OwnerPage, ctrlDesigners[i].performer);

							DeleteControl(ctrlDesigners[i], showPropertyOn);
							// The slot is nulled so that no surviving reference to the deleted
							// designer remains in the array.
							ctrlDesigners[i] = null;
						}
						else
						{
							temp[count] = ctrlDesigners[i];
							count++;
						}
					}

					// now collapse the array - if this turns into a performance issue we could maybe produce something  a littel nicer?!

					nCount = 0;
					// A second compaction drops survivors whose Ctrl is null. If none remain, the
					// result is a zero-length array, not null.
					for(int i=0; i<temp.Length; i++)
					{
						if(temp[i].Ctrl != null)
							nCount++;
					}
					if(nCount > 0)
					{
						ctrlDesigners = new clsControlDesigner[nCount];
						nCount = 0;
						for(int i=0; i<temp.Length; i++)
						{
							if(temp[i].Ctrl != null)
							{
								ctrlDesigners[nCount] = temp[i];
								nCount ++;
							}
						}
					}
					else
						ctrlDesigners = new clsControlDesigner[0];

					// Remaining children are deselected and lose the current marker before
					// listeners are told of the change.
					clearControlSelection();
					clearSelectedCurrent();
					OnSelectionChange();
				}
			}
		}
		#endregion
		#region onFindContainerWithChildSelection
		/// <summary>
		/// Depth-first helper. It returns the first container child that has a selected direct
		/// child, searching deeper only through containers. The caller must ensure that
		/// designParent.ctrlDesigners is not null.
		/// </summary>
		private clsEPDesigner onFindContainerWithChildSelection(clsEPDesigner designParent)
		{
			clsEPDesigner cd = null;
			for(int i=0; i<designParent.ctrlDesigners.Length; i++)
			{
				if(designParent.ctrlDesigners[i].IsContainer() == true)
				{
					if(designParent.ctrlDesigners[i].hasSelection() == true)
						return designParent.ctrlDesigners[i];

					if(designParent.ctrlDesigners[i].ctrlDesigners != null)
					{
						cd =  onFindContainerWithChildSelection(designParent.ctrlDesigners[i]);
						if(cd != null)
							return cd;
					}
				}
			}
			return null;
		}
		#endregion
		#region FindContainerWithChildSelection
		/// <summary>
		/// Checks this designer first, then its container children and their descendants. Returns
		/// null when nothing in the tree is selected.
		/// </summary>
		public clsEPDesigner FindContainerWithChildSelection()
		{
			if(hasSelection() == true)
				return this;

			if(ctrlDesigners != null)
			{
				clsEPDesigner cd = null; 
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i].IsContainer() == true)
					{
						if(ctrlDesigners[i].hasSelection() == true)
							return ctrlDesigners[i];

						if(ctrlDesigners[i].ctrlDesigners != null)
						{
							cd = onFindContainerWithChildSelection(ctrlDesigners[i]);
							if(cd != null)
								return cd;
						}
					}
				}
			}
			return null;
		}
		#endregion
		#region FindContainer
		/// <summary>
		/// Climbs upward through ParentDesigner, despite the wording of the comment above. A
		/// container qualifies only if it is not itself selected, so keys acting on a selected
		/// panel apply to the panel's parent. Any non-container reached must be a
		/// clsControlDesigner for the cast to succeed.
		/// </summary>
		public clsEPDesigner FindContainer()
		{
			// look down the chain untill a parent can accept controls,
			// or we reach the end.

			if(IsContainer() == true)
			{
				if(this is clsControlDesigner)
				{
					if(((clsControlDesigner)this).Selected == false)
						return this;
				}
				else
					return this;
			}
			return ((clsControlDesigner)this).ParentDesigner.FindContainer();
		}
		#endregion
		#region Findform
		/// <summary>
		/// This walks the control hierarchy to find the parent form
		/// which generally should be the parent page
		/// </summary>
		/// <returns></returns>
		public EPForm Findform()
		{
			// FindForm gives the nearest form. When that is not an EPForm, each parent is tested
			// in turn, either for being an EPForm itself or for having one as its form. The loop
			// ends with null at the top of the chain.
			if(Ctrl == null)
				return null;
			EPForm f = Ctrl.FindForm() as EPForm;

			if(f == null)
			{
				Control pp = Ctrl.Parent;
				while(f == null && pp != null)
				{
					if(pp is EPForm)
					{
						f = pp as EPForm;
					}
					else
					{
						f = pp.FindForm() as EPForm;
						if(f == null)
						{
							pp = pp.Parent;
						}
					}
				}
			}
			return f;
		}
		#endregion
		#region OnDelete
		/// <summary>
		/// Event-handler adapter for Delete.
		/// </summary>
		public void OnDelete(object sender, System.EventArgs e)
		{
			Delete();
		}

		/// <summary>
		/// Captures the performer first, because DeleteControl nulls the performer of each deleted
		/// designer. The nearest unselected container then deletes its selected children, and its
		/// IEPUIDesigner is told which item was deleted.
		/// </summary>
		public virtual void Delete()
		{
			IPerformer p = this.performer;
			clsEPDesigner de = FindContainer();

			de.DeleteSelectedControls();

			IEPUIDesigner uid = de.performer as IEPUIDesigner;
			if(uid != null)
				uid.OnItemDeleted(p);
		}
		#endregion
		#region designKeyUp
		/// <summary>
		/// Only handles keys whose sender is this designer's control. If the sender is a form with
		/// an active control, the key is ignored. Delete asks for confirmation, and an
		/// IDesignKeyControl can refuse it. Arrow and Tab keys move the selection to the page's
		/// active control. F4 shows the property window.
		/// </summary>
		public void designKeyUp(object sender, EPSTDEventArgs e)
		{
			if(e != null)
			{
				if(sender == this.Ctrl)
				{
					bool bProcessQ = true;
					System.Windows.Forms.Form sf = sender as System.Windows.Forms.Form;
					if(sf != null)
					{
						if(sf.ActiveControl != null)
							bProcessQ = false;
					}
					if(bProcessQ == true)
					{
						clsProperty param = e.getParameterByIndex(0);
						object wObject = param.getValue();

						Keys k = (Keys)wObject;
						if(k == Keys.Delete)
						{
							if(clsAppGlobals.MsgBox(null, "Do you want to delete it?", 
								"UI Designer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
								return;
							
							IDesignKeyControl iDKC = performer as IDesignKeyControl;
							if(iDKC != null)
							{
								// When the performer implements IDesignKeyControl, AllowDelete
								// must be true; any other performer is always deleted.
								if(iDKC.AllowDelete == true)
									Delete();
							}
							else
								Delete();
						}
						else if(k == Keys.Tab || k == Keys.Down || 
							k == Keys.Right || k == Keys.Left ||
							k == Keys.Up)
						{
							// Existing selection and current marker are dropped before the child
							// matching the active control is selected.
							clearControlSelection();
							clearSelectedCurrent();

							if(ctrlDesigners != null)
							{
								for(int i=0; i<ctrlDesigners.Length; i++)
								{
									// Requires the page to be a ContainerControl, since the cast
									// result is dereferenced.
									if(ctrlDesigners[i].ctrl == (this.OwnerPage as ContainerControl).ActiveControl)
									{
										ctrlDesigners[i].SetSelection();
										OnSelectionChange();
										break;
									}
									else if(ctrlDesigners[i].IsContainer() == true && ctrlDesigners[i].ctrlDesigners != null)
									{
										// child nodes
										if(OnSelectActiveControl(ctrlDesigners[i]) == true)
											break;
									}
								}
							}
						}
						else if(k == Keys.F4)
						{
							//Editor Only we want the *local* form to be showing when this key is pressed
							if(clsEPDesignTools.IsPerformerIn(performer) == false)
								ShowProperty();
							else
								clsEPDesignTools.showPropertyWindow();
							OnSelectionChange();
						}

					}
				}
			}
		}
		/// <summary>
		/// Recursive helper for designKeyUp. It selects the child whose control is the page's
		/// active control and notifies that child's container, searching into nested containers
		/// until a nested call returns true.
		/// </summary>
		private bool OnSelectActiveControl(clsEPDesigner de)
		{
			bool bSelected = false;
			for(int i=0; i<de.ctrlDesigners.Length; i++)
			{
				if(de.ctrlDesigners[i].Ctrl == (this.OwnerPage as ContainerControl).ActiveControl)
				{
					de.ctrlDesigners[i].SetSelection();
					de.OnSelectionChange();
					break;
				}
				else if(de.ctrlDesigners[i].IsContainer() == true && de.ctrlDesigners[i].ctrlDesigners != null)
				{
					// child nodes
					bSelected = OnSelectActiveControl(de.ctrlDesigners[i]);
					if(bSelected == true)
						break;
				}
			}
			return bSelected;
		}

		/// <summary>
		/// Empty hook that runs after selection changes; subclasses override it to react.
		/// </summary>
		public virtual void OnSelectionChange()
		{
		
		}
		#endregion
		#region designSelectChange
		/// <summary>
		/// Callback registered by ShowProperty. Multi-selection in the property window is dropped
		/// first. Among direct children, the one whose control is e.Performer is selected and all
		/// the others are cleared.
		/// </summary>
		public void designSelectChange(object sender,
			SelectChangeEventArgs e)
		{
			if(clsEPDesignTools.PropertyOnShow == true)
				clsEPDesignTools.removeMultiSelection();

			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if((object)ctrlDesigners[i].ctrl == (object)e.Performer)
						ctrlDesigners[i].SetSelection();
					else
						ctrlDesigners[i].ClearSelection();
				}
			}
		}
		/// <summary>
		/// Redraws the selection frames of selected direct children.
		/// </summary>
		public void OnRequestRefreshSelect(object sender, System.EventArgs e)
		{
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
					if(ctrlDesigners[i].Selected)
						ctrlDesigners[i].ShowSelection();
			}
		}
		/// <summary>
		/// Binds the property window to this page, registers the selection callbacks, shows it, and
		/// records the page as the property owner.
		/// </summary>
		public void ShowProperty()
		{

			clsEPDesignTools.setPropertyWindow(this.OwnerPage, true);
			clsEPDesignTools.setCallback(
				new EPSelectChangeEvent(this.designSelectChange), 
				new System.EventHandler(this.OnRequestRefreshSelect)
				);

			clsEPDesignTools.showPropertyWindow();

			clsEPDesignTools.objPropertyOwner = (IPerformer) OwnerPage;
		}
		/// <summary>
		/// Returns -1 when the property window is hidden, otherwise the number of selected direct
		/// children. With 0, the remembered non-UI child is shown, or the page when none is
		/// remembered or it no longer exists, in which case the ID is reset to -1. With 1, that
		/// child is shown and added first if the tools lack it. With more, collection starts from
		/// the current child, adds the rest, then finishes.
		/// </summary>
		public int ShowPropertiesSelectedControls()
		{
			int nSelectedCount = -1;				
			if(clsEPDesignTools.PropertyOnShow == true)
			{
				clsEPDesignTools.removeMultiSelection();
						
				// check if local form is there or not
				if(clsEPDesignTools.IsPerformerIn(this.OwnerPage)==false)
					ShowProperty();
				
				nSelectedCount = getSelectedCount();

				if(nSelectedCount == 0)
				{
					// want to show the page
					clsEPFormDesigner d = Designer.GetPageDesigner(this.OwnerPage);
					if(d != null)
					{
						if(d.nSelectedNonUIChildID < 0)
							clsEPDesignTools.showPerformer(OwnerPage);
						else
						{
							EPControl.IPerformer p = OwnerPage.GetNonUIChild(
								d.nSelectedNonUIChildID);
							if(p != null)
							{
								clsEPDesignTools.showPerformer(p);
							}
							else
							{
								d.nSelectedNonUIChildID = -1;
								clsEPDesignTools.showPerformer(OwnerPage);
							}
						}
					}
				}
				else if(nSelectedCount == 1)	// only one selected
				{
					clsEPFormDesigner d = Designer.GetPageDesigner(this.OwnerPage);
					if(d != null)
						d.nSelectedNonUIChildID = -1;

					for(int i=0; i<ctrlDesigners.Length; i++)
					{
						if(ctrlDesigners[i].Selected == true)
						{
							IPerformer p = ctrlDesigners[i].performer;
							
							if(clsEPDesignTools.showPerformer(p) == false)
							{
								clsEPDesignTools.addPerformer(p);
								clsEPDesignTools.showPerformer(p);
							}
							
							break;
						}					
					}
				}
				else if(nSelectedCount > 1)	// more than one selected
				{
					clsEPFormDesigner d = Designer.GetPageDesigner(this.OwnerPage);
					if(d != null)
						d.nSelectedNonUIChildID = -1;
					




					int i, no = -1;
					for(i=0; i<ctrlDesigners.Length; i++)
					{
						// this is current selection
						if(ctrlDesigners[i].SelectedCurrent == true)
						{
							clsEPDesignTools.beginSetAPcollect(ctrlDesigners[i].performer);
							no = i;
							break;
						}
					}
					// With no current child among the selection, nothing is collected.
					if(no >= 0)
					{
						for(i=0; i<ctrlDesigners.Length; i++)
						{
							if(i != no && ctrlDesigners[i].Selected == true)
							{
								clsEPDesignTools.addToAPcollect(ctrlDesigners[i].performer);
							}
						}
						clsEPDesignTools.finishSetAPcollect();
					}
				}
			}
			return nSelectedCount;
		}
		/// <summary>
		/// Library variant of the method above. It reports through FNSelectionHandle instead of the
		/// property window: one Single call, or MultiPleStart for the current child, Multiple for
		/// each other selected child, and a closing MultipleEnd with null. Zero selected raises
		/// nothing. The count is returned even when no handler is attached.
		/// </summary>
		public int ShowPropertiesSelectedControlsLib()
		{
			int nSelectedCount = -1;
			nSelectedCount = getSelectedCount();

			if(FNSelectionHandle != null)
			{
				if(nSelectedCount == 0)
				{
				}
				else if(nSelectedCount == 1)	// only one selected
				{
					for(int i=0; i<ctrlDesigners.Length; i++)
					{
						if(ctrlDesigners[i].Selected == true)
						{
							FNSelectionHandle(ctrlDesigners[i], enumDesignSelectionType.Single);
							break;
						}					
					}
				}
				else if(nSelectedCount > 1)	// more than one selected
				{
					int i, no = -1;
					for(i=0; i<ctrlDesigners.Length; i++)
					{
						// this is current selection
						if(ctrlDesigners[i].SelectedCurrent == true)
						{
							FNSelectionHandle(ctrlDesigners[i], enumDesignSelectionType.MultiPleStart);
							no = i;
							break;
						}
					}
					if(no >= 0)
					{
						for(i=0; i<ctrlDesigners.Length; i++)
						{
							if(i != no && ctrlDesigners[i].Selected == true)
							{
								FNSelectionHandle(ctrlDesigners[i], enumDesignSelectionType.Multiple);
							}
						}
						FNSelectionHandle(null, enumDesignSelectionType.MultipleEnd);
					}
				}
			}

			return nSelectedCount;
		}
		/// <summary>
		/// Raises the selection event only when a handler is attached.
		/// </summary>
		public void FireOnSelect(clsEPDesigner designer, enumDesignSelectionType tp)
		{
			if(FNSelectionHandle != null)
			{
				FNSelectionHandle(designer, tp);
			}
		}
		/// <summary>
		/// Applies to the whole subtree. Each call adds the handler again, so calling it twice
		/// makes every selection raise it twice.
		/// </summary>
		public void SetForLib(fnNotifySelection eh)
		{
			FNSelectionHandle += eh;
			ForLibrary = true;
			if(ctrlDesigners != null)
				for(int i=0; i<ctrlDesigners.Length; i++)
					ctrlDesigners[i].SetForLib(eh);
		}
		/// <summary>
		/// Counts direct children only; nested selections are not included.
		/// </summary>
		public int getSelectedCount()
		{
			int nCount = 0;
			
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i].Selected == true)
						nCount++;
				}
			}
			return nCount;
		}
		/// <summary>
		/// Returns null, not an empty array, when nothing is selected. Each entry is the child's
		/// control cast to IPerformer, so a child whose control is not an IPerformer yields a null
		/// entry.
		/// </summary>
		public IPerformer[] getSelectedControls()
		{
			IPerformer[] sctrls = null;
			
			lock(this)
			{
				int nCount = getSelectedCount();
				if(nCount > 0)
				{
					sctrls = new IPerformer[nCount];

					int k = 0;
					for(int i=0; i<ctrlDesigners.Length; i++)
					{
						if(ctrlDesigners[i].Selected)
						{
							sctrls[k] = ctrlDesigners[i].ctrl as IPerformer;
							k++;
						}
					}
				}
			}
			return sctrls;
		}
		/// <summary>
		/// Returns the performers of selected direct children. If there are none, it returns the
		/// first non-null result found by recursing through the children in order, which is the
		/// selection of the first descendant that has one.
		/// </summary>
		public IPerformer[] getSelectedControlsWithSub()
		{
			IPerformer[] sctrls = null;

			lock(this)
			{
				int nCount = getSelectedCount();
			
				if(nCount > 0)
				{
					sctrls = new IPerformer[nCount];

					int k = 0;
					for(int i=0; i<ctrlDesigners.Length; i++)
					{
						if(ctrlDesigners[i].Selected)
						{
							sctrls[k] = ctrlDesigners[i].performer;
							k++;
						}
					}
				}
				else if(ctrlDesigners != null)
				{
					for(int j=0; j<ctrlDesigners.Length; j++)
					{
						sctrls = ctrlDesigners[j].getSelectedControlsWithSub();
						if(sctrls != null)
							break;
					}
				}
			}
			return sctrls;
		}
		#endregion
		#region clearSelectedCurrent
		/// <summary>
		/// Clears the current marker on direct children only, skipping null slots.
		/// </summary>
		public virtual void clearSelectedCurrent()
		{
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i] != null)
					{
						ctrlDesigners[i].ClearSelectCurrent();
					}
				}
			}
		}
		#endregion
		#region hasSelection
		/// <summary>
		/// Looks at direct children only; hasSelectionWithSub also searches nested children.
		/// </summary>
		public bool hasSelection()
		{
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i] != null)
					{
						if(ctrlDesigners[i].Selected == true)			
							return true;
					}
				}
			}
			return false;
		}
		#endregion
		#region GetMaxID
		/// <summary>
		/// Starts from a wrapper's GetMaximumUsedID, or from 0, then takes the maximum over all
		/// items and, recursively, their own items. Example: items with IDs 3 and 7, where item 7
		/// holds a child with ID 9, give 9.
		/// </summary>
		public static int GetMaxChildID(IPerformerParent pp)
		{
			int b = 0;
			// special check if this is a page..need all controls
			Performer.Performer pfc = pp as Performer.Performer;
			if(pfc != null)
			{
				b = pfc.GetMaximumUsedID();
			}

			int cnt = pp.ItemCount;
			for(int i=0; i<cnt; i++)
			{
				IPerformer prf = pp.Items(i, enumChildCreation.eNew);
				if(prf != null)
				{
					if(prf.ID > b)
						b = prf.ID;

					IPerformerParent ip = prf as IPerformerParent;
					if(ip != null)
					{
						int childMax = GetMaxChildID(ip);
						if(childMax > b)
							b = childMax;
					}
				}
			}
			return b;
		}
		/// <summary>
		/// Combines two trees: the designer tree below each child, and the performer-parent tree
		/// reached through GetMaxChildID. Returns 0 with no children. A null designer or performer
		/// only shows a message box, and the scan continues.
		/// </summary>
		public int MaxSubControlID()
		{
			int maxID = 0;
			
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i] != null)
					{
						if(ctrlDesigners[i].performer != null)
						{
							if(ctrlDesigners[i].performer.ID > maxID)
								maxID = ctrlDesigners[i].performer.ID;

							int childMax;
							if(ctrlDesigners[i].ctrlDesigners != null)
							{
								childMax = ctrlDesigners[i].MaxSubControlID();
								if(childMax > maxID)
									maxID = childMax;
							}

							IPerformerParent pp = ctrlDesigners[i].performer as IPerformerParent;
							if(pp != null)
							{
								childMax = GetMaxChildID(pp);
								if(childMax > maxID)
									maxID = childMax;
							}
						}
						else
							System.Windows.Forms.MessageBox.Show("Performer in Designer is null");
					}
					else
						System.Windows.Forms.MessageBox.Show("Designer is null");
				}
			}
			return maxID;
		
		}
		#endregion
		#region hasSelectionWithSub
		/// <summary>
		/// Depth-first; returns true on the first selected designer at any depth.
		/// </summary>
		public bool hasSelectionWithSub()
		{
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i] != null)
					{
						if(ctrlDesigners[i].Selected == true)
							return true;

						if(ctrlDesigners[i].ctrlDesigners != null)
						{
							if(ctrlDesigners[i].hasSelectionWithSub() == true)
								return true;
						}
					}
				}
			}
			return false;
		}
		#endregion
		#region multipleSelection
		/// <summary>
		/// Returns as soon as a second selected direct child is seen.
		/// </summary>
		public bool multipleSelection()
		{
			int nCount = 0;
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i] != null)
					{
						if(ctrlDesigners[i].Selected == true)
						{
							nCount += 1;
							if(nCount > 1)
								return true;
						}
					}
				}
			}
			return false;
		}
		#endregion
		#region AdjustSubControlsH
		/// <summary>
		/// Spreads lefts evenly, and only with at least 3 selected. The span runs from the smallest
		/// left to the largest right edge, divided by the count, and children are placed in array
		/// order rather than by position. Example: lefts 10, 50 and 100, each width 20, give a span
		/// of 10 to 120, a spacer of 36.67 rounded to 37, and lefts 10, 47 and 84.
		/// </summary>
		public void AdjustSubControlsH(object sender, System.EventArgs e)
		{
			if(ctrlDesigners != null)
			{
				
				int selectedCount = getSelectedCount();
				
				if(selectedCount > 2)
				{
					int left = 6800;
					int right = 0;
					
					for(int i=0; i<ctrlDesigners.Length; i++)
					{
						if(ctrlDesigners[i] != null)
						{
							if(ctrlDesigners[i].Selected == true)
							{
								if(left > ctrlDesigners[i].Ctrl.Left)
									left = ctrlDesigners[i].Ctrl.Left;
								if(right < (ctrlDesigners[i].Ctrl.Left + ctrlDesigners[i].Ctrl.Width))
									right = ctrlDesigners[i].Ctrl.Left + ctrlDesigners[i].Ctrl.Width;
							}
						}
					}

					if(right > left)
					{
						double spacer = selectedCount;
						spacer = (right - left) / spacer;

						// A step of 2 pixels or less leaves the controls unchanged.
						if(spacer > 2)
						{
							int cur = left;
							int conv = Convert.ToInt32(spacer);
							for(int i=0; i<ctrlDesigners.Length; i++)
							{
								if(ctrlDesigners[i] != null)
								{
									if(ctrlDesigners[i].Selected == true)
									{
										ctrlDesigners[i].Ctrl.Left = cur;
										cur += conv;
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#region AdjustSubControlsV
		/// <summary>
		/// Vertical counterpart of AdjustSubControlsH. Example: tops 0, 40 and 90, each height 30,
		/// give a span of 0 to 120, a step of 40, and tops 0, 40 and 80.
		/// </summary>
		public void AdjustSubControlsV(object sender, System.EventArgs e)
		{
			if(ctrlDesigners != null)
			{
				
				int selectedCount = getSelectedCount();
				if(selectedCount > 2)
				{
					int top = 6800;
					int bottom = 0;
					
					for(int i=0; i<ctrlDesigners.Length; i++)
					{
						if(ctrlDesigners[i] != null)
						{
							if(ctrlDesigners[i].Selected == true)
							{
								if(top > ctrlDesigners[i].Ctrl.Top)
									top = ctrlDesigners[i].Ctrl.Top;

								if(bottom < (ctrlDesigners[i].Ctrl.Top + ctrlDesigners[i].Ctrl.Height))
									bottom = ctrlDesigners[i].Ctrl.Top + ctrlDesigners[i].Ctrl.Height;
							}
						}
					}

					if(bottom > top)
					{
						double spacer = selectedCount;
						spacer = (bottom - top) / spacer;

						if(spacer > 2)
						{
							int cur = top;
							int conv = Convert.ToInt32(spacer);
							for(int i=0; i<ctrlDesigners.Length; i++)
							{
								if(ctrlDesigners[i] != null)
								{
									if(ctrlDesigners[i].Selected == true)
									{
										ctrlDesigners[i].Ctrl.Top = cur;
										cur += conv;
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#region ShiftContainer
		/// <summary>
		/// Moves every selected child, both control and designer, into newContainer. It reparents
		/// the control and its selector window, updates ParentDesigner, and appends the designers
		/// in their original order. Example: moving 2 of 4 children into a container holding 3
		/// gives arrays of 5 and 2. If every child moves, ctrlDesigners becomes null. The lock
		/// order is this, then newContainer.
		/// </summary>
		public void ShiftContainer(clsEPDesigner newContainer)
		{
			clsEPDesigner ori = this;

			lock(ori)
			{
				lock(newContainer)
				{
					Control parent1 = this.Ctrl;
					Control parent2 = newContainer.Ctrl;


					int nCount = 0;
					for(int i=0; i<ctrlDesigners.Length; i++)
					{
						if(ctrlDesigners[i].Selected == true)
						{
							// unparent to parent.
							Control ct = ctrlDesigners[i].Ctrl;

							parent1.Controls.Remove(ct);
							parent2.Controls.Add(ct);
							// Each moved child must already have a selector window, since its
							// parent is set here.
							ctrlDesigners[i].frmSelector.Parent = parent2;

							ctrlDesigners[i].ParentDesigner = newContainer;
							nCount ++;
						}
					}
					int maxCount = 0;
					if(newContainer.ctrlDesigners == null)
						maxCount = (0 + nCount);
					else
						maxCount = (newContainer.ctrlDesigners.Length) + nCount;

					clsControlDesigner[] newDesigners = new clsControlDesigner[maxCount];


					if(newContainer.ctrlDesigners != null)
						for(int i=0; i<newContainer.ctrlDesigners.Length; i++)
						{
							newDesigners[i] = newContainer.ctrlDesigners[i];
						}

					int st = 0;
					if(newContainer.ctrlDesigners != null)
						st = newContainer.ctrlDesigners.Length;

					for(int i=0; i<ctrlDesigners.Length; i++)
					{
						if(ctrlDesigners[i].Selected == true)
						{
							newDesigners[st] = ctrlDesigners[i];
							st++;
						}
					}

					newContainer.ctrlDesigners = newDesigners;

					//now clear the selected controls from ctrlDesigners

					if(nCount >= ctrlDesigners.Length)
						ctrlDesigners = null;
					else
					{
						st = 0;
						maxCount = ctrlDesigners.Length - nCount;
						newDesigners = new clsControlDesigner[maxCount];
						for(int i=0; i<ctrlDesigners.Length; i++)
						{
							if(ctrlDesigners[i].Selected == true)
							{
								ctrlDesigners[i] = null;
							}
							else
							{
								newDesigners[st] = ctrlDesigners[i];
								st ++;
							}
						}
						ctrlDesigners = newDesigners;
					}
				}
			}
		}
		#endregion
		#region setupMove
		/// <summary>
		/// Each selected child's box subscribes to fbox's move event, so every selected box follows
		/// the dragged one. The caller's own box is not started. clearMove removes these
		/// subscriptions through the stored HandlerMove, so every setupMove call needs a matching
		/// clearMove.
		/// </summary>
		public void setupMove(int x, int y, FRMbox fbox, clsEPDesigner caller)
		{
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i].Selected == true)
					{
						ctrlDesigners[i].frmSelector.frmbox.HandlerMove = 
							new MoveBox(ctrlDesigners[i].frmSelector.frmbox.OnMove);

						fbox.OnMoveBox += ctrlDesigners[i].frmSelector.frmbox.HandlerMove;
						if(caller != ctrlDesigners[i])
							ctrlDesigners[i].frmSelector.startBox(x, y);
					}
				}
			}
		}
		#endregion
		#region FinishMove
		/// <summary>
		/// Reads properties 1 to 4 of this performer first. Then each selected child that is not
		/// current takes its box's bounds through OnCtrlMoveSizeFinish with the given move type.
		/// Both the container's and the child's IEPUIDesigner are told, and the page is repainted.
		/// </summary>
		public void FinishMove(enumMoveType moveType)
		{
			for(int i=1; i<5;i++)
			{
				// walk for side effects on changing values..
				object oo = performer[i];
			}

			IEPUIDesigner uid = performer as IEPUIDesigner;

			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if((ctrlDesigners[i] != null) 
						&& ctrlDesigners[i].Selected && 
						ctrlDesigners[i].SelectedCurrent == false)
					{
						int l = ctrlDesigners[i].frmSelector.frmbox.Left;
						int t = ctrlDesigners[i].frmSelector.frmbox.Top;
						int w = ctrlDesigners[i].frmSelector.frmbox.Width;
						int h = ctrlDesigners[i].frmSelector.frmbox.Height;
					
						ctrlDesigners[i].frmSelector.OnCtrlMoveSizeFinish(this, new EventArgsSizing(l,t,w,h,moveType, false));
						if(uid != null)
							uid.OnMoved(ctrlDesigners[i].performer);

						IEPUIDesigner u = ctrlDesigners[i].performer as IEPUIDesigner;
						if(u != null)
							u.OnMoved(null);
					}
				}

				(OwnerPage as Control).Refresh();
			}
		}
		#endregion
		#region clearMove
		/// <summary>
		/// Unsubscribes only where the selector, its box and the stored handler all still exist and
		/// are not disposed, then clears the handler.
		/// </summary>
		public void clearMove(FRMbox fbox)
		{
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if((ctrlDesigners[i] != null))
						if(ctrlDesigners[i].Selected == true 
							&& ctrlDesigners[i].frmSelector != null 
							&& ctrlDesigners[i].frmSelector.IsDisposed == false 
							&& ctrlDesigners[i].frmSelector.frmbox != null
							&& ctrlDesigners[i].frmSelector.frmbox.IsDisposed == false 
							&& ctrlDesigners[i].frmSelector.frmbox.HandlerMove != null)
					{
						fbox.OnMoveBox -= ctrlDesigners[i].frmSelector.frmbox.HandlerMove;
						ctrlDesigners[i].frmSelector.frmbox.HandlerMove = null;
					}
				}
			}
		}
		#endregion
		#region FinishSizing
		/// <summary>
		/// Works like FinishMove, but with OnCtrlReSizeFinish and OnResized. Each child is finished
		/// as enumMoveType.Follower, and no repaint follows.
		/// </summary>
		public void FinishSizing(enumMoveType moveType)
		{
			for(int i=1; i<5;i++)
			{
				// walk for side effects on changing values..
				object oo = performer[i];
			}
			
			IEPUIDesigner uid = performer as IEPUIDesigner;

			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if((ctrlDesigners[i] != null) 
						&& ctrlDesigners[i].Selected 
						&& ctrlDesigners[i].SelectedCurrent == false)
					{
						int l = ctrlDesigners[i].frmSelector.frmbox.Left;
						int t = ctrlDesigners[i].frmSelector.frmbox.Top;
						int w = ctrlDesigners[i].frmSelector.frmbox.Width;
						int h = ctrlDesigners[i].frmSelector.frmbox.Height;
					
						ctrlDesigners[i].frmSelector.OnCtrlReSizeFinish(this, new EventArgsSizing(l,t,w,h,enumMoveType.Follower, false));
						if(uid != null)
							uid.OnResized(ctrlDesigners[i].performer);

						IEPUIDesigner u = ctrlDesigners[i].performer as IEPUIDesigner;
						if(u != null)
							u.OnResized(null);
					}
				}
			}
		}
		#endregion
		#region clearReSizing
		/// <summary>
		/// Reverses setupReSizing for selected children that still hold a size handler; those
		/// children must have a selector window.
		/// </summary>
		public void clearReSizing(frmCtrlSelect frm)
		{
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i].Selected == true 
							&& ctrlDesigners[i].frmSelector.HandlerSize != null)
					{
						frm.OnSizeBox -= ctrlDesigners[i].frmSelector.HandlerSize;
						ctrlDesigners[i].frmSelector.HandlerSize = null;
					}
				}
			}
		}
		#endregion
		#region setupReSizing
		/// <summary>
		/// Picks each selected child's corner sizing method according to tp and subscribes it to
		/// frm's size event. Any other tp stores null and subscribes nothing, yet startBox(0, 0)
		/// still runs for every selected child.
		/// </summary>
		public void setupReSizing(EPSIZINGTYPE tp, frmCtrlSelect frm)
		{
			if(ctrlDesigners != null)
			{
				for(int i=0; i<ctrlDesigners.Length; i++)
				{
					if(ctrlDesigners[i].Selected == true)
					{
						switch(tp)
						{
							case EPSIZINGTYPE.UPLEFT:
								ctrlDesigners[i].frmSelector.HandlerSize = 
									new SizeBox(ctrlDesigners[i].frmSelector.sizeLT);
								break;
							case EPSIZINGTYPE.UPRIGHT:
								ctrlDesigners[i].frmSelector.HandlerSize = 
									new SizeBox(ctrlDesigners[i].frmSelector.sizeRT);
								break;
							case EPSIZINGTYPE.LOWRIGHT:
								ctrlDesigners[i].frmSelector.HandlerSize = 
									new SizeBox(ctrlDesigners[i].frmSelector.sizeRB);
								break;
							case EPSIZINGTYPE.LOWLEFT:
								ctrlDesigners[i].frmSelector.HandlerSize = 
									new SizeBox(ctrlDesigners[i].frmSelector.sizeLB);
								break;
							default:
								ctrlDesigners[i].frmSelector.HandlerSize = null;
								break;
						}
						if(ctrlDesigners[i].frmSelector.HandlerSize != null)
						{
							frm.OnSizeBox += ctrlDesigners[i].frmSelector.HandlerSize;
						}
						ctrlDesigners[i].frmSelector.startBox(0, 0);
					}
				}
			}
		}
		#endregion
	}
}
