// clsToolList: the list box of performer types (the toolbox's list and the type lists of dialogs), filled from
// the performer factory; a type can be dragged from it onto a page.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// A list of performer types. Item 0 is the pointer (no type); the others are clsControlType
	/// entries of the performer factory.
	/// </summary>
	public class clsToolList : ListBox
	{
		private static clsControlType[] controlTypes = null;
		/// <summary>A window that reports the progress of loading the types; cleared when loading ends.</summary>
		public static Form dlgReport = null;
		/// <summary>True when types may be dragged from the list.</summary>
		public bool bCanDrop = true;
		private int nDragIndex = -1;
		private Point ptDown;

		public clsToolList()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			ItemHeight = 18;
		}

		/// <summary>Entry 0 is the pointer; then every type of the performer factory.</summary>
		public static clsControlType[] ControlTypes
		{
			get
			{
				if(controlTypes == null)
					AddTypes();
				return controlTypes;
			}
		}

		/// <summary>Rebuilds ControlTypes from the performer factory (after DLLs were loaded, added or removed).</summary>
		public static void AddTypes()
		{
			ArrayList list = new ArrayList();
			list.Add(new clsControlType());
			clsIPerformerTypes f = clsAppGlobals.PerformerFactory;
			if(f != null)
			{
				for(int i = 0; i < f.Count; i++)
				{
					for(int j = 0; j < f[i].Count; j++)
					{
						try
						{
							clsControlType ct = new clsControlType(i, j);
							if(ct.obj != null)
								list.Add(ct);
						}
						catch(Exception ex)
						{
							clsAppGlobals.NotifyException(null, ex);
						}
					}
				}
			}
			controlTypes = (clsControlType[])list.ToArray(typeof(clsControlType));
		}

		/// <summary>
		/// Fills the list with the pointer and the types of category sCategory ("" for all). Types that only
		/// exist as children of other performers, and internal ones, are not listed.
		/// </summary>
		public void LoadTypes(string sCategory)
		{
			BeginUpdate();
			Items.Clear();
			clsControlType[] types = ControlTypes;
			if(types != null)
			{
				Items.Add(types[0]);
				for(int i = 1; i < types.Length; i++)
				{
					Iepid o = types[i].obj;
					if(o == null || o is IChildPerformer || o is IInternal)
						continue;
					if(sCategory == null || sCategory.Length == 0 || o.StaticCategory == sCategory)
						Items.Add(new clsControlType(types[i].AssemblyIndex, types[i].ControlType));
				}
			}
			EndUpdate();
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if(e.Index >= 0 && e.Index < Items.Count)
			{
				clsControlType ct = Items[e.Index] as clsControlType;
				int x = e.Bounds.Left + 2;
				Image img = ct == null ? null : ct.ObjectIcon;
				if(img != null)
					e.Graphics.DrawImage(img, x, e.Bounds.Top + 1, 16, 16);
				x += 20;
				string s;
				if(ct == null)
					s = Items[e.Index].ToString();
				else if(ct.obj == null && ct.ObjectType == null)
					s = "Pointer";
				else
					s = ct.ToString();
				using(Brush b = new SolidBrush(e.ForeColor))
				{
					e.Graphics.DrawString(s, e.Font, b, x, e.Bounds.Top + 2);
				}
			}
			e.DrawFocusRectangle();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			nDragIndex = IndexFromPoint(e.X, e.Y);
			ptDown = new Point(e.X, e.Y);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if(!bCanDrop || e.Button != MouseButtons.Left || nDragIndex < 1 || nDragIndex >= Items.Count)
				return;
			if(Math.Abs(e.X - ptDown.X) < SystemInformation.DragSize.Width && Math.Abs(e.Y - ptDown.Y) < SystemInformation.DragSize.Height)
				return;
			clsControlType ct = Items[nDragIndex] as clsControlType;
			nDragIndex = -1;
			if(ct != null && ct.obj != null)
			{
				DataObject d = new DataObject();
				d.SetData(clsControlType.CONTROLTYPE, ct);
				DoDragDrop(d, DragDropEffects.Copy);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			nDragIndex = -1;
		}
	}
}
