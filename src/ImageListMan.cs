using System.Windows.Forms;
using System.Collections;
using EPControl;

namespace EP
{
	/// <summary>
	/// ImageIndexMap is a class representing the mapping between a performer type 
	/// and an index in an ImageList
	/// PerformerType - the name of the performer type
	/// ImageIndex - the index in the ImageList
	/// </summary>
	public class ImageIndexMap
	{
		public string		PerformerType = "";
		public int			ImageIndex = 0;

		public ImageIndexMap ( string tp, int idx )
		{
			PerformerType = tp;
			ImageIndex = idx;
		}
	}

	/// <summary>
	/// ImageListMan - is a performer type - to ImageStation internal index mapper
	/// the class is used in order to map performer types to an ImageList mapping.
	/// </summary>
	public class ImageListMan
	{
		public ImageList		ImgList = null;
		protected ArrayList		Map = new ArrayList ();

		public ImageListMan ()
		{
		}

		/// <summary>
		/// Returns the cached image index for the performer's StaticTypeName. The first call for a
		/// type adds that performer's icon to ImgList, so ImgList must be set before any lookup.
		/// </summary>
		public int GetImageIndex ( IPerformer p )
		{
			int count = Map.Count;
			int j;
			for ( j = 0; j < count; j ++ )
			{
				ImageIndexMap idx = Map[j] as ImageIndexMap;
				if ( idx != null && idx.PerformerType == p.StaticTypeName )
					return idx.ImageIndex;
			}

			// Not found. Create new; a performer without an icon gets the list's first image
			if ( p.ImageIcon == null )
				return 0;
			j = ImgList.Images.Add ( p.ImageIcon, System.Drawing.Color.White );

			// The index from Images.Add is cached, so later performers of the same type reuse one
			// image rather than adding another.
			ImageIndexMap map = new ImageIndexMap ( p.StaticTypeName, j );
			Map.Add ( map );

			return j;
		}
	}
}
