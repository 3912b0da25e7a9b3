// ToolBoxTab: one tab of the toolbox: a caption, a list of items (or a hosted control that fills
// the tab instead), the selected item and the view. Derived tabs fill it in LoadItems and decide
// about removing and adding items and about the extra entries of the item menu.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

namespace EPToolBox
{
	public class ToolBoxTab
	{
		protected string _caption = "";
		private ArrayList items = new ArrayList();
		private int nSelected = -1;
		private ViewMode eView = ViewMode.List;
		private Control ctrl = null;
		internal ToolBox parent = null;
		internal int nScroll = 0;

		public ToolBoxTab()
		{
		}

		public string Caption
		{
			get { return _caption; }
		}

		/// <summary>The toolbox holding the tab (its images are shared by all tabs).</summary>
		public ToolBox Parent
		{
			get { return parent; }
		}

		public int ItemCount
		{
			get { return items.Count; }
		}

		public ToolBoxItem this[int i]
		{
			get { return (i >= 0 && i < items.Count) ? (ToolBoxItem)items[i] : null; }
		}

		public void AddItem(ToolBoxItem item)
		{
			if (item == null)
				return;
			item.tab = this;
			items.Add(item);
			Refresh();
		}

		/// <summary>Removes an item; the selection moves to a remaining one.</summary>
		public void RemoveItem(ToolBoxItem item)
		{
			int i = items.IndexOf(item);
			if (i < 0)
				return;
			items.RemoveAt(i);
			item.tab = null;
			if (nSelected >= items.Count)
				nSelected = items.Count - 1;
			Refresh();
		}

		/// <summary>Exchanges the places of two items.</summary>
		internal void SwapItems(int i, int j)
		{
			if (i < 0 || j < 0 || i >= items.Count || j >= items.Count || i == j)
				return;
			object o = items[i];
			items[i] = items[j];
			items[j] = o;
			if (nSelected == i)
				nSelected = j;
			else if (nSelected == j)
				nSelected = i;
			Refresh();
		}

		public int SelectedItemIndex
		{
			get { return nSelected; }
			set
			{
				nSelected = (value >= 0 && value < items.Count) ? value : -1;
				Refresh();
			}
		}

		public ToolBoxItem SelectedItem
		{
			get { return this[nSelected]; }
		}

		/// <summary>Scrolls the tab so the item is in view.</summary>
		public void EnsureItemVisible(int i)
		{
			if (parent != null)
				parent.EnsureVisible(this, i);
		}

		public ViewMode View
		{
			get { return eView; }
			set
			{
				eView = value;
				nScroll = 0;
				Refresh();
			}
		}

		/// <summary>
		/// A control shown in place of the items while the tab is selected (a form must have
		/// TopLevel false).
		/// </summary>
		public Control Control
		{
			get { return ctrl; }
			set
			{
				if (ctrl != null && parent != null)
					parent.Controls.Remove(ctrl);
				ctrl = value;
				if (parent != null)
					parent.PlaceTabControls();
			}
		}

		internal void Refresh()
		{
			if (parent != null)
				parent.Invalidate();
		}

		/// <summary>
		/// Fills the tab. The base empties it; a derived tab calls it first and then adds its items.
		/// </summary>
		public virtual void LoadItems()
		{
			items.Clear();
			nSelected = -1;
			nScroll = 0;
			// Every tab starts with the pointer (item 0), which places nothing; the tabs' own items
			// follow it.
			AddItem(new ToolBoxItem(null, "Pointer", -1));
		}

		/// <summary>
		/// The files that must be distributed with an application using type t when this tab offers
		/// it: the file of its assembly; null when none of the tab's items is of type t.
		/// </summary>
		public virtual string[] GetDistributionFiles(Type t)
		{
			if (t == null)
				return null;
			for (int i = 0; i < items.Count; i++)
			{
				if (t.Equals(((ToolBoxItem)items[i]).GetObjType()))
				{
					string f = t.Assembly.Location;
					if (string.IsNullOrEmpty(f) || t.Assembly.GlobalAssemblyCache)
						return new string[0];
					return new string[] { f };
				}
			}
			return null;
		}

		#region item user interface
		/// <summary>Asked before an item is removed through the item menu; false keeps it.</summary>
		protected virtual bool OnBeforeRemoveItemUI(ToolBoxItem item)
		{
			return true;
		}

		/// <summary>Whether the item menu offers to remove the item.</summary>
		protected virtual bool CanShowRemoveItemUI(ToolBoxItem item)
		{
			return true;
		}

		/// <summary>
		/// "Add items...": the user picks an assembly and its public components with a default
		/// constructor become items of the tab.
		/// </summary>
		protected virtual void OnAddNewItemUI(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Assemblies (*.dll;*.exe)|*.dll;*.exe|All files|*.*";
			if (dlg.ShowDialog(parent) != DialogResult.OK)
				return;
			try
			{
				AddTypesOfAssembly(Assembly.LoadFrom(dlg.FileName));
			}
			catch (Exception ex)
			{
				MessageBox.Show(parent, ex.Message, _caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>Adds the public components of an assembly that have a default constructor.</summary>
		protected void AddTypesOfAssembly(Assembly a)
		{
			Type[] ts;
			try
			{
				ts = a.GetExportedTypes();
			}
			catch (ReflectionTypeLoadException rtle)
			{
				ts = rtle.Types;
			}
			ArrayList list = new ArrayList();
			foreach (Type t in ts)
			{
				if (IsToolType(t))
					list.Add(t);
			}
			list.Sort(new typeOrder());
			foreach (Type t in list)
			{
				bool bHas = false;
				for (int i = 0; i < items.Count && !bHas; i++)
					bHas = t.Equals(((ToolBoxItem)items[i]).GetObjType());
				if (!bHas)
					AddItem(new ToolBoxItem(t, t.Name, parent == null ? -1 : parent.AddImage(ToolImage(t))));
			}
		}

		private class typeOrder : IComparer
		{
			public int Compare(object x, object y)
			{
				return string.CompareOrdinal(((Type)x).Name, ((Type)y).Name);
			}
		}

		/// <summary>A public, creatable component type the toolbox can offer.</summary>
		public static bool IsToolType(Type t)
		{
			if (t == null || !t.IsPublic || t.IsAbstract || t.IsGenericTypeDefinition || !typeof(Component).IsAssignableFrom(t))
				return false;
			if (typeof(Form).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null)
				return false;
			object[] a = t.GetCustomAttributes(typeof(ToolboxItemAttribute), true);
			if (a.Length > 0 && ((ToolboxItemAttribute)a[0]).ToolboxItemTypeName.Length == 0)
				return false;
			a = t.GetCustomAttributes(typeof(BrowsableAttribute), true);
			if (a.Length > 0 && !((BrowsableAttribute)a[0]).Browsable)
				return false;
			return true;
		}

		/// <summary>The toolbox image of a type, or null.</summary>
		public static Image ToolImage(Type t)
		{
			try
			{
				object[] a = t.GetCustomAttributes(typeof(ToolboxBitmapAttribute), true);
				if (a.Length > 0)
					return ((ToolboxBitmapAttribute)a[0]).GetImage(t, false);
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>Adds the tab's own entries to the item menu: the view choices.</summary>
		protected virtual void AddMouseUpItemMenus(ContextMenu cm)
		{
			MenuItem mi = new MenuItem("View Type");
			MenuItem sub = new MenuItem("List", new EventHandler(viewTypeList));
			sub.Checked = eView == ViewMode.List;
			mi.MenuItems.Add(sub);
			sub = new MenuItem("Small Icon", new EventHandler(viewTypeSmallIcon));
			sub.Checked = eView == ViewMode.SmallIcon;
			mi.MenuItems.Add(sub);
			cm.MenuItems.Add(mi);
		}

		protected void viewTypeList(object sender, EventArgs e)
		{
			View = ViewMode.List;
		}

		protected void viewTypeSmallIcon(object sender, EventArgs e)
		{
			View = ViewMode.SmallIcon;
		}

		/// <summary>
		/// The menu shown when the mouse button is released over the tab (item is the item under the
		/// mouse, or null): the tab's entries, adding items, and removing the item when allowed.
		/// </summary>
		internal ContextMenu CreateItemMenu(ToolBoxItem item)
		{
			ContextMenu cm = new ContextMenu();
			AddMouseUpItemMenus(cm);
			cm.MenuItems.Add(new MenuItem("Add items...", new EventHandler(OnAddNewItemUI)));
			if (item != null && CanShowRemoveItemUI(item))
			{
				MenuItem mi = new MenuItem("Remove " + item.Caption);
				mi.Click += delegate (object s, EventArgs ev)
				{
					if (OnBeforeRemoveItemUI(item))
						RemoveItem(item);
				};
				cm.MenuItems.Add(mi);
			}
			return cm;
		}
		#endregion

		public override string ToString()
		{
			return _caption;
		}
	}
}
