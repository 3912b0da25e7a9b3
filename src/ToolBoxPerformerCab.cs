/*
 * Toolbox tab whose content is an embedded FRMToolbox0 form rather than a list of items, so
 * LoadItems adds nothing. Adding new items calls the main form's AddPerformers.
 */
using System;
using System.Windows.Forms;
using System.Web;
using EPToolBox;

namespace EP
{
	public class ToolBoxPerformerCab : EPToolBox.ToolBoxTab 
	{
		public ToolBoxPerformerCab(): base() 
		{
			// The form is made borderless and not top-level so it can sit inside the tab as a
			// child control.
			FRMToolbox0 f = new FRMToolbox0();
			f.FormBorderStyle = FormBorderStyle.None;
			f.TopLevel = false;
			_caption = "Performers by Categories";
			this.Control = f;
		}
		protected override bool OnBeforeRemoveItemUI(EPToolBox.ToolBoxItem item)
		{
			return false;
		}
		protected override bool CanShowRemoveItemUI(EPToolBox.ToolBoxItem item)
		{
			return false;
		}
		public override void LoadItems()
		{
		}
		protected override void OnAddNewItemUI(object sender, EventArgs e)
		{
			frmMain.objMainForm.AddPerformers(sender, e);
			this.LoadItems();
		}
	}
}
