/*
 * Toolbox entry wrapping one clsControlType, captioned with its StaticTypeName and handing that
 * same object back from GetData whatever format is asked for.
 */
using System;
using System.Windows.Forms;
using System.Web;
using EPControl;
namespace EP
{
	public class ToolBoxItemPerformer: EPToolBox.ToolBoxItem
	{
		public ToolBoxItemPerformer(clsControlType tp, int imgIndex): base()
		{
			_object = tp;
			Caption = tp.obj.StaticTypeName;
			SmallImageIndex = imgIndex;
			LargeImageIndex = imgIndex;
		}

		public override object GetData(Type format)
		{
			return _object;
		}
	}
}
