// ToolBoxItem: one item of a toolbox tab: a caption, image indexes into the toolbox's images, and
// the object it stands for (a type, or what a derived item holds). Dragging the item gives GetData.
using System;
using System.Drawing;

namespace EPToolBox
{
	public class ToolBoxItem
	{
		protected object _object = null;
		private string sCaption = "";
		private int nSmallImage = -1;
		private int nLargeImage = -1;
		internal ToolBoxTab tab = null;

		public ToolBoxItem()
		{
		}

		/// <summary>An item standing for o (e.g. a Type) with its caption and image.</summary>
		public ToolBoxItem(object o, string caption, int imageIndex)
		{
			_object = o;
			Caption = caption;
			nSmallImage = imageIndex;
			nLargeImage = imageIndex;
		}

		public string Caption
		{
			get { return sCaption; }
			set
			{
				sCaption = value == null ? "" : value;
				if (tab != null)
					tab.Refresh();
			}
		}
		public int SmallImageIndex
		{
			get { return nSmallImage; }
			set { nSmallImage = value; }
		}
		public int LargeImageIndex
		{
			get { return nLargeImage; }
			set { nLargeImage = value; }
		}
		/// <summary>What the item stands for.</summary>
		public object Object
		{
			get { return _object; }
		}
		/// <summary>The tab holding the item.</summary>
		public ToolBoxTab Tab
		{
			get { return tab; }
		}

		/// <summary>
		/// The data a drag of the item carries: the item itself (a derived item may give what it holds).
		/// </summary>
		public virtual object GetData(Type format)
		{
			return this;
		}

		/// <summary>The type the item creates: the Type it holds, else the type of its object.</summary>
		public Type GetObjType()
		{
			Type t = _object as Type;
			if (t != null)
				return t;
			return _object == null ? null : _object.GetType();
		}

		public Image GetSmallImage()
		{
			if (tab == null || tab.Parent == null)
				return null;
			return tab.Parent.GetImage(nSmallImage);
		}

		public override string ToString()
		{
			return sCaption;
		}
	}
}
