// ViewMode: how a toolbox tab shows its items.
namespace EPToolBox
{
	public enum ViewMode
	{
		/// <summary>One item a row: small image and caption.</summary>
		List = 0,
		/// <summary>Small images only, as many a row as fit.</summary>
		SmallIcon = 1,
		/// <summary>Large images with the caption below.</summary>
		LargeIcon = 2
	}
}
