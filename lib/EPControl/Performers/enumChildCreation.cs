// Enumerations of child performers: how a child is reached or created, the kind of child, the kind of library item.
namespace EPControl
{
	/// <summary>
	/// How IPerformerParent.Items reaches a child performer.
	/// </summary>
	public enum enumChildCreation
	{
		/// <summary>Only an existing child is returned.</summary>
		None = 0,
		/// <summary>A new child is always created.</summary>
		eNew,
		/// <summary>The normal way: an existing child, or a new one when there is none.</summary>
		Normal,
		/// <summary>The child is addressed by index.</summary>
		Indexed,
		/// <summary>The child is created only when it does not exist yet.</summary>
		createIfNeeded,
		/// <summary>Like Normal, used by the map.</summary>
		ECC_NORMAL,
		/// <summary>A child of the application.</summary>
		APPCHILD,
		/// <summary>The children of the child are reached too.</summary>
		Recursively,
		/// <summary>The default for tree nodes: as the node's creation says.</summary>
		CREATION
	}

	/// <summary>
	/// The kind of a child performer (flags: a kind and what it is for can be combined).
	/// </summary>
	[System.Flags]
	public enum enumChildType
	{
		/// <summary>A control placed on its parent.</summary>
		Control = 1,
		/// <summary>The value of a property of its parent.</summary>
		Property = 2,
		/// <summary>The value a method of its parent returns.</summary>
		MethodReturn = 4,
		/// <summary>The parameters of an event of its parent.</summary>
		EventParams = 8,
		/// <summary>Created while the application runs.</summary>
		ForRuntime = 16,
		/// <summary>Created to be shown as a property.</summary>
		ForProperty = 32
	}

	/// <summary>
	/// The kinds of a library item, the values LibItemData.ItemType holds (an int, as the library
	/// database stores it; so the kinds are int constants).
	/// </summary>
	public static class enumLibItemType
	{
		/// <summary>Performers pasted onto a page (PerformerSaver).</summary>
		public const int PerformerLibraryItem = 0;
		/// <summary>A single page (PageData).</summary>
		public const int PageLibraryItem = 1;
		/// <summary>Several pages: a whole application (PageCollection).</summary>
		public const int ApplicationLibraryItem = 2;
	}

	/// <summary>Called when a performer pasted from a library gets a new ID (new ID, old ID).</summary>
	public delegate void fnOnAdjustControlID(int nNewID, int nOldID);
}
