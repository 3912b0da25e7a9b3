/*
 * Borderless map form that shows one task's actions as a tree instead of page icons. The
 * constructor hides the playback, stepping, property and name controls. OnResize stacks the tree,
 * a separator and the logic expression control at full width, and the logic control's height is
 * saved to and restored from the "MapTask" registry key. LoadTask selects an existing root node
 * for the task, or else loads it. loadTask builds an EventLinkMap with an EventLinkDest root,
 * expands it through LoadActionOwner and fills treeView1 through showItemEvents.
 */
using System;
using EPControl;
using WindowsUtility;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Map of link against events of Task
	/// </summary>
	public class frmMapTask : frmMap
	{
		protected clsTask objTask = null;

		public frmMapTask()
		{
			this.FormBorderStyle = FormBorderStyle.None;

			this.picPlay.Visible = false;
			this.picPlayDisable.Visible = false;
			this.picStepDisable.Visible = false;
			this.picStep.Visible = false;
			this.picStepOverDisable.Visible = false;
			this.picStepOver.Visible = false;
			this.lstProperty.Visible = false;
			this.picStopDisable.Visible = false;
			this.picStop.Visible = false;
			this.lblName.Visible = false;

			this.bForTask = true;
			// The page id argument is not used by this override.
			this.RestoreSize(0);
		}

		#region Event Procedures
		protected override void OnResize(EventArgs e)
		{
			// picSep sits at the bottom edge and picSepV at the right edge. The logic control sits
			// just above, the picSepL separator above it, and the tree fills the space from the
			// top down to picSepL.
			this.picSep.Top = this.ClientSize.Height;
			this.logicExpCtrl1.Top = this.picSep.Top - this.picSep.Height - this.logicExpCtrl1.Height;
			this.picSepL.Top = this.logicExpCtrl1.Top - this.picSepL.Height;
			this.treeView1.Top = 0;
			if (this.picSepL.Top > 0)
				this.treeView1.Height = this.picSepL.Top;

			this.picSep.Left = 0;
			this.picSepL.Left = 0;
			this.treeView1.Left = 0;
			this.logicExpCtrl1.Left = 0;

			this.treeView1.Width = this.ClientSize.Width;
			this.picSepL.Width = this.treeView1.Width;
			this.picSepV.Left = this.ClientSize.Width;
			this.logicExpCtrl1.Width = this.ClientSize.Width;
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			key = "MapTask";
			// The controller is saved before the height is stored.
			this.SaveController();
			clsAppReg reg = new clsAppReg(key);
			reg.SetRegValue("HeightL", logicExpCtrl1.Height);
		}

		public override void RestoreSize(int nPageID)
		{
			key = "MapTask";
			clsAppReg reg = new clsAppReg(key);
			int nHeightOfL = reg.GetRegValueInt("HeightL");
			// A stored height that is missing (0 or less) or not smaller than the client height
			// falls back to a third, so 600 gives 200.
			if (nHeightOfL <= 0 || nHeightOfL >= this.ClientSize.Height)
				nHeightOfL = this.ClientSize.Height / 3;

			logicExpCtrl1.Height = nHeightOfL;
		}

		/// <summary>
		/// The empty overrides leave all layout to OnResize.
		/// </summary>
		protected override void adjustHeight() { }
		protected override void adjustWidth() { }

		public override void ForceAdjustSize() { }
		#endregion

		public override void Reload()
		{
			if (objTask != null)
			{
				// Reloads the task by id from the project. If it no longer loads, objTask becomes
				// null and the tree is left as it was.
				objTask = frmMain.objMainForm.objPrj.LoadTask(null, objTask.nTaskID);
				if (objTask != null)
					loadTask();
			}
		}

		protected void loadTask()
		{
			treeView1.Nodes.Clear();
			EventLinkMap map = new EventLinkMap();
			map.ActionID = objTask.nTaskID;
			map.IsAction = false;
			map.LinkedObjs = new EventLinkDest(map, objTask);
			map.sEventName = "One action list can be assigned to many events";
			map.LoadActionOwner();

			EventLinkLine line = new EventLinkLine(map, null);
			this.showItemEvents(-1, -1, map.LinkedObjs, treeView1.Nodes);
			bLoaded = true;
			if (treeView1.Nodes.Count > 0)
				treeView1.SelectedNode = treeView1.Nodes[0];
		}

		public void LoadTask(clsTask task)
		{
			bLoaded = false;
			for (int i = 0; i < treeView1.Nodes.Count; i++)
			{
				// Only root nodes are compared, so a task shown deeper in the tree is not matched
				// and is loaded as a new root.
				EventLinkDest dest = treeView1.Nodes[i].Tag as EventLinkDest;
				if (dest.objContainerTask.nTaskID == task.nTaskID)
				{
					bLoaded = true;
					treeView1.SelectedNode = treeView1.Nodes[i];
					break;
				}
			}

			if(!bLoaded)
			{
				this.objTask = task;
				loadTask();
			}
		}
	}
}
