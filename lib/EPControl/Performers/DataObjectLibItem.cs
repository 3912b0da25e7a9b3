// DataObjectLibItem: what is dragged from the library window ("EPLibItem" data): a library item that is loaded
// from its library when it is dropped.
using System;

namespace EPControl
{
	/// <summary>
	/// A dragged library item. The program's subclass knows the library file and loads the item from it.
	/// </summary>
	public abstract class DataObjectLibItem
	{
		/// <summary>The drag and drop data format of a library item.</summary>
		public const string DATAFORMAT = "EPLibItem";

		protected DataObjectLibItem()
		{
		}

		/// <summary>The library item with its performers (loaded from the library); null when it cannot be read.</summary>
		public abstract LibItemData GetPerformer(bool bShowError);
	}
}
