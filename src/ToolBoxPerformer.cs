/*
 * Toolbox tab that lists the available performer types from clsToolList.ControlTypes, each with an
 * icon added to the parent's image list. Both remove hooks answer false for every item. Adding
 * through the tab's UI calls the main form's AddPerformers and reloads the list. A right-click
 * menu offers switching between list and small-icon views.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Web;
using EPToolBox;
using EPControl;

namespace EP
{
	public class ToolBoxPerformer : EPToolBox.ToolBoxTab 
	{
		public ToolBoxPerformer(): base() 
		{
			_caption = "Lorvaza Performers";
		}
		protected override bool OnBeforeRemoveItemUI(EPToolBox.ToolBoxItem item)
		{
			return false;
		}
		/// <summary>
		/// Compares upper-cased names, so matching ignores case. It scans from index 1, so item 0
		/// is never checked, selects and scrolls to the first match, and returns whether one was
		/// found.
		/// </summary>
		public bool SelectPerformer(string sName)
		{
			bool b = false;
			string s = sName.ToUpper();
			for(int i=1;i<this.ItemCount;i++)
			{
				ToolBoxItemPerformer item = this[i] as ToolBoxItemPerformer;
                clsControlType ctl = item.Object as clsControlType;
                if (((object)ctl != null) && ctl.obj.StaticTypeName.ToUpper() == s)
				{
					this.SelectedItemIndex = i;
					this.EnsureItemVisible(i);
					b = true;
					break;
				}
			}
			return b;
		}
		public override void LoadItems()
		{
			// The base load runs first, before this tab's items are appended.
			base.LoadItems ();
            clsControlType[] performers = clsToolList.ControlTypes;
            IChildPerformer ctl1;
            IForAppOnly ctlA;
            IInternal ctlI;
            if (performers != null)
            {
                // Index 0 of ControlTypes is skipped, as are empty slots and types implementing
                // IChildPerformer, IForAppOnly or IInternal; only the rest appear on this tab.
                for (int i = 1; i < performers.Length; i++)
                {
                    if ((performers[i] != null) && (performers[i].obj != null))
                    {
                        ctl1 = performers[i].obj as IChildPerformer;
                        if (ctl1 == null)
                        {
                            ctlA = performers[i].obj as IForAppOnly;
                            if (ctlA == null)
                            {
                                ctlI = performers[i].obj as IInternal;
                                if (ctlI == null)
                                {
                                    // One image index serves as both the small and the large icon.
                                    int imgIndex = this.Parent.AddImage(performers[i].obj.ImageIcon);
                                    this.AddItem(new ToolBoxItemPerformer(performers[i], imgIndex));
                                }
                            }
                        }
                    }
                }
            }

		}

		protected override bool CanShowRemoveItemUI(EPToolBox.ToolBoxItem item)
		{
			return false;
		}
		/// <summary>
		/// After the main form's AddPerformers runs, the list is reloaded so new types appear.
		/// </summary>
		protected override void OnAddNewItemUI(object sender, EventArgs e)
		{
			frmMain.objMainForm.AddPerformers(sender, e);
			this.LoadItems();
		}
		protected override void AddMouseUpItemMenus(ContextMenu cm)
		{
			MenuItem mi = new MenuItem("View Type");
			MenuItem subitem = new MenuItem("List");
			subitem.Click += new EventHandler(viewTypeList);
			// The submenu entry matching the current View is checked, marking the active mode.
			if(this.View == ViewMode.List)
			{
				subitem.Checked = true;
			}
			mi.MenuItems.Add(subitem);
			subitem = new MenuItem("Small Icon");
			subitem.Click += new EventHandler(viewTypeSmallIcon);
			if(this.View == ViewMode.SmallIcon)
			{
				subitem.Checked = true;
			}
			mi.MenuItems.Add(subitem);
			cm.MenuItems.Add(mi);
		}

	}
}
