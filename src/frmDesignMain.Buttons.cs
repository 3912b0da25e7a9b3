// frmDesignMain: the seven buttons of the design bar (ctrlLabel from EPDN), their
// handlers, their captions from the main menu texts, and the dock side saved last time.
using System;
using System.Drawing;
using System.Windows.Forms;
using EPDN;
using EPControl;

namespace EP
{
	public partial class frmDesignMain
	{
		/// <summary>
		/// Creates the buttons (minimize, Menu, Tools, Properties, Tasks, Explorer, Run) and
		/// hooks their handlers: a click, or for all but Run and minimize also resting the mouse
		/// on the button (its Tick). SetSizes places them for the dock side, which starts as the
		/// side saved in Config/MenuDock (the top edge when none was saved).
		/// </summary>
		private void InitializeButtons()
		{
			this.SuspendLayout();
			this.objMiniBT = newButton("objMiniBT");
			this.objMiniBT.sText = "_";
			this.objMiniBT.MouseUp += new MouseEventHandler(this.objMiniBT_MouseUp);

			this.objMenu = newButton("objMenu");
			this.objMenu.MouseUp += new MouseEventHandler(this.objMenu_MouseUp);
			this.objMenu.Tick += new EventHandler(this.objMenu_Tick);

			this.objTools = newButton("objTools");
			this.objTools.MouseUp += new MouseEventHandler(this.objTools_MouseUp);
			this.objTools.Tick += new EventHandler(this.objTools_Tick);

			this.objProperty = newButton("objProperty");
			this.objProperty.MouseUp += new MouseEventHandler(this.objProperty_MouseUp);
			this.objProperty.Tick += new EventHandler(this.objProperty_Tick);

			this.objTask = newButton("objTask");
			this.objTask.MouseUp += new MouseEventHandler(this.objTask_MouseUp);
			this.objTask.Tick += new EventHandler(this.objTask_Tick);

			this.objPrj = newButton("objPrj");
			this.objPrj.MouseUp += new MouseEventHandler(this.objPrj_MouseUp);
			this.objPrj.Tick += new EventHandler(this.objPrj_Tick);

			this.objRun = newButton("objRun");
			this.objRun.MouseUp += new MouseEventHandler(this.objRun_MouseUp);

			this.Controls.Add(this.objMiniBT);
			this.Controls.Add(this.objMenu);
			this.Controls.Add(this.objTools);
			this.Controls.Add(this.objProperty);
			this.Controls.Add(this.objTask);
			this.Controls.Add(this.objPrj);
			this.Controls.Add(this.objRun);
			this.ResumeLayout(false);

			OnSetUIText(this, EventArgs.Empty);
			if (frmMain.objUIText != null)
			{
				frmMain.objUIText.OnUILanguageChange += new EventHandler(this.OnSetUIText);
				this.Closed += new EventHandler(this.frmDesignMain_Closed);
			}

			int nDock = 0;
			try
			{
				nDock = new EPAppReg("Config").GetRegValueInt("MenuDock");
			}
			catch
			{
			}
			if (nDock >= (int)enumDockType.Left && nDock <= (int)enumDockType.Bottom)
				this.DockType = (enumDockType)nDock;
			else
				this.DockType = enumDockType.Top;
		}

		private ctrlLabel newButton(string sName)
		{
			ctrlLabel b = new ctrlLabel();
			b.Name = sName;
			b.Cursor = Cursors.Hand;
			b.BackColor = this.BackColor;
			b.ForeColor = Color.Black;
			return b;
		}

		/// <summary>The captions follow UI language changes only while the bar is open.</summary>
		private void frmDesignMain_Closed(object sender, EventArgs e)
		{
			if (frmMain.objUIText != null)
			{
				frmMain.objUIText.OnUILanguageChange -= new EventHandler(this.OnSetUIText);
			}
		}
	}
}
