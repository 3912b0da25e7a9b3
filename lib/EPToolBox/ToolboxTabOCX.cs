// ToolboxTabOCX: the toolbox tab of ActiveX controls. Stand-in: ActiveX (COM) controls do not exist
// under Mono on Linux, so the tab stays empty and offers no types; it keeps its place in the tab order.
using System;

namespace EPToolBox
{
	public class ToolboxTabOCX : ToolBoxTab
	{
		public ToolboxTabOCX() : base()
		{
			_caption = "ActiveX Controls";
		}

		/// <summary>No ActiveX type is offered, so none of its files are distributed.</summary>
		public override string[] GetDistributionFiles(Type t)
		{
			return null;
		}

		protected override bool CanShowRemoveItemUI(ToolBoxItem item)
		{
			return false;
		}

		/// <summary>ActiveX controls cannot be added here; the user is told so.</summary>
		protected override void OnAddNewItemUI(object sender, EventArgs e)
		{
			System.Windows.Forms.MessageBox.Show(Parent, "ActiveX controls are not available on this system.", _caption);
		}
	}
}
