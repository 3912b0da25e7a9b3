// clsDrawing, clsDrawingList: shapes drawn on a page or a performer (not controls), and the list that walks them.
using System;
using System.Collections;
using System.Drawing;

namespace EPControl
{
	/// <summary>
	/// A shape drawn on a page or on a performer, in the coordinates of its owner.
	/// </summary>
	[Serializable]
	public abstract class clsDrawing
	{
		protected clsDrawing()
		{
		}
		/// <summary>Draws the shape.</summary>
		public abstract void Draw(Graphics g);
	}

	/// <summary>
	/// The drawings of a page or performer, walked with First and then Next until null.
	/// </summary>
	public class clsDrawingList
	{
		private ArrayList list = new ArrayList();
		private int nCurrent = -1;

		public clsDrawingList()
		{
		}
		public void Add(object drawing)
		{
			if(drawing != null)
				list.Add(drawing);
		}
		public int Count
		{
			get{return list.Count;}
		}
		/// <summary>The first drawing (null when there is none); Next continues from it.</summary>
		public object First
		{
			get
			{
				nCurrent = 0;
				return list.Count > 0 ? list[0] : null;
			}
		}
		/// <summary>The drawing after the last one returned, or null at the end.</summary>
		public object Next
		{
			get
			{
				if(nCurrent < 0)
					return null;
				nCurrent++;
				if(nCurrent >= list.Count)
				{
					nCurrent = -1;
					return null;
				}
				return list[nCurrent];
			}
		}
		/// <summary>Draws every drawing of the list.</summary>
		public void DrawAll(Graphics g)
		{
			for(int i = 0; i < list.Count; i++)
			{
				clsDrawing d = list[i] as clsDrawing;
				if(d != null)
					d.Draw(g);
			}
		}
	}
}
