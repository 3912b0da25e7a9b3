// DragLibItem: an item dragged out of the library window (frmLib) onto a design page or the main
// window. It carries the library (Cat), the category and the item's ID, offers itself as the
// "EPLibItem" drag data, and loads the item from its library file when it is dropped.
using System;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class DragLibItem : EPControl.DataObjectLibItem, IDataObject
	{
		/// <summary>The library or category node the item was dragged from.</summary>
		public LibItem Cat = null;
		/// <summary>0 when dragged from a library root.</summary>
		public int CatID = 0;
		public int ItemID = 0;
		private int nItemType = -1;

		public DragLibItem()
		{
		}

		/// <summary>
		/// The stored item type: 0 performers, 1 a page, 2 several pages. Read once from the library.
		/// </summary>
		public int ItemType
		{
			get
			{
				if (nItemType < 0)
				{
					nItemType = 0;
					if (Cat != null)
					{
						try
						{
							ADODB db = new ADODB(Cat.DBFile);
							nItemType = db.Get1Int32("SELECT ItemType FROM Library WHERE ItemID=" + ItemID.ToString());
						}
						catch
						{
							nItemType = 0;
						}
					}
				}
				return nItemType;
			}
		}

		/// <summary>
		/// Loads the item with its performers, actions and events from the library file.
		/// </summary>
		public override LibItemData GetPerformer(bool bShowError)
		{
			LibItemData item = null;
			if (Cat != null)
			{
				try
				{
					item = LibDist.GetLibItemData(ItemID, Cat.DBFile);
					if (item != null)
						nItemType = item.ItemType;
				}
				catch (Exception e)
				{
					item = null;
					if (bShowError)
						clsAppGlobals.NotifyException(null, e);
				}
			}
			return item;
		}

		#region IDataObject: the drag data is this object under the "EPLibItem" format
		private bool isMyFormat(string format)
		{
			return format == DataObjectLibItem.DATAFORMAT || format == typeof(DragLibItem).FullName
				|| format == typeof(DataObjectLibItem).FullName;
		}

		public object GetData(string format, bool autoConvert)
		{
			return isMyFormat(format) ? this : null;
		}

		public object GetData(string format)
		{
			return GetData(format, true);
		}

		public object GetData(Type format)
		{
			return (format != null && format.IsInstanceOfType(this)) ? this : null;
		}

		public bool GetDataPresent(string format, bool autoConvert)
		{
			return isMyFormat(format);
		}

		public bool GetDataPresent(string format)
		{
			return isMyFormat(format);
		}

		public bool GetDataPresent(Type format)
		{
			return format != null && format.IsInstanceOfType(this);
		}

		public string[] GetFormats(bool autoConvert)
		{
			return new string[] { DataObjectLibItem.DATAFORMAT };
		}

		public string[] GetFormats()
		{
			return GetFormats(true);
		}

		public void SetData(string format, bool autoConvert, object data)
		{
		}

		public void SetData(string format, object data)
		{
		}

		public void SetData(Type format, object data)
		{
		}

		public void SetData(object data)
		{
		}
		#endregion
	}
}
