// ListboxImage: a list box that shows each item with its picture (e.g. a language with its flag).
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// A list box drawing each item's picture before its text. The picture is the item's first public
	/// property of type Image (an Iepid's ImageIcon, a language's picture ...).
	/// </summary>
	public class ListboxImage : ListBox
	{
		public ListboxImage()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			ItemHeight = 18;
		}

		/// <summary>The picture of an item, or null.</summary>
		public static Image GetItemImage(object item)
		{
			if(item == null)
				return null;
			Iepid id = item as Iepid;
			if(id != null)
				return id.ImageIcon;
			PropertyInfo[] pis = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
			for(int i = 0; i < pis.Length; i++)
			{
				if(typeof(Image).IsAssignableFrom(pis[i].PropertyType) && pis[i].CanRead && pis[i].GetIndexParameters().Length == 0)
				{
					try
					{
						return pis[i].GetValue(item, null) as Image;
					}
					catch(Exception)
					{
						return null;
					}
				}
			}
			return null;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if(e.Index >= 0 && e.Index < Items.Count)
			{
				object item = Items[e.Index];
				int x = e.Bounds.Left + 2;
				Image img = GetItemImage(item);
				if(img != null)
				{
					int h = Math.Max(1, e.Bounds.Height - 2);
					int w = img.Height > 0 ? Math.Max(1, img.Width * h / img.Height) : h;
					e.Graphics.DrawImage(img, x, e.Bounds.Top + 1, w, h);
					x += w + 4;
				}
				else
					x += 20;
				using(Brush b = new SolidBrush(e.ForeColor))
				{
					e.Graphics.DrawString(item == null ? "" : item.ToString(), e.Font, b, x, e.Bounds.Top + 2);
				}
			}
			e.DrawFocusRectangle();
		}
	}
}
