/*
 * Lets the user sort the project's languages into a used and a not-used list, and create, edit and
 * delete languages, with each change sent straight to frmMain.objMainForm.objPrj. LoadData fills
 * both lists from the project, and Start shows the form through clsAppGlobals.ShowModule.
 * Selecting in one list clears the other, so the Use and Not use buttons follow whichever list
 * holds the selection. New and edited languages go through dlgEditLang, which receives the
 * project's check, add and update methods as delegates.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Summary description for dlgLanguage.
	/// </summary>
	public partial class dlgLanguage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private EPControl.ListboxImage lstNotUsed;
		private EPControl.ListboxImage lstUsed;
		private System.Windows.Forms.Button btUse;
		private System.Windows.Forms.Button btNotUse;
		private System.Windows.Forms.Button btNew;
		private System.Windows.Forms.Button btDelete;
		private System.Windows.Forms.Button btEdit;

		private System.Exception excp = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public dlgLanguage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Caption and labels come from the shared UI text store, entries 50 to 53 of
			// ep.objUIForms.
			Text = frmMain.objUIText.GetText(ep.objUIForms,50);
			label1.Text = frmMain.objUIText.GetText(ep.objUIForms,51);
			label2.Text = frmMain.objUIText.GetText(ep.objUIForms,52);
			label3.Text = frmMain.objUIText.GetText(ep.objUIForms,53);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public void LoadData()
		{
			lstNotUsed.Items.Clear();
			clsLanguage	zObj;
			clsRec		zr = frmMain.objMainForm.objPrj.getLanguagesNotUsed();
			// Each Read moves to the next record; readLanguage builds a clsLanguage from the
			// current row, and the loop ends when no rows remain.
			while( zr.dr.Read() )
			{
				zObj = frmMain.objMainForm.objPrj.readLanguage(zr);
				lstNotUsed.Items.Add(zObj);
			}
			// The reader is closed before zr is reused for the second query.
			zr.Close();

			lstUsed.Items.Clear();
			zr = frmMain.objMainForm.objPrj.getLanguagesUsed();
			while( zr.dr.Read() )
			{
				zObj = frmMain.objMainForm.objPrj.readLanguage(zr);
				lstUsed.Items.Add(zObj);
			}
			zr.Close();
		}

		public void Start(Form owner)
		{
			clsAppGlobals.ShowModule(this, owner);

			if( excp != null )
			{
				throw excp;
			}
		}

		private void btUse_Click(object sender, System.EventArgs e)
		{
			// Guards against no selection (-1) and an index past the end of the list.
			if( lstNotUsed.SelectedIndex >= 0 && lstNotUsed.SelectedIndex < lstNotUsed.Items.Count )
			{
				clsLanguage		zObj = (clsLanguage)lstNotUsed.Items[lstNotUsed.SelectedIndex];
				lstNotUsed.Items.RemoveAt(lstNotUsed.SelectedIndex);

				frmMain.objMainForm.objPrj.useLanguage(zObj.LangID);

				// Add returns the new item's index; selecting it fires
				// lstUsed_SelectedIndexChanged, which clears lstNotUsed's selection and swaps the
				// button states.
				lstUsed.SelectedIndex = lstUsed.Items.Add(zObj);
			}
		}

		private void btNotUse_Click(object sender, System.EventArgs e)
		{
			if( lstUsed.SelectedIndex >= 0 && lstUsed.SelectedIndex < lstUsed.Items.Count )
			{
				clsLanguage		zObj = (clsLanguage)lstUsed.Items[lstUsed.SelectedIndex];
				lstUsed.Items.RemoveAt(lstUsed.SelectedIndex);

				frmMain.objMainForm.objPrj.notUseLanguage(zObj.LangID);

				// Mirrors btUse_Click: selecting the moved item fires
				// lstNotUsed_SelectedIndexChanged.
				lstNotUsed.SelectedIndex = lstNotUsed.Items.Add(zObj);
			}
		}

		private void btNew_Click(object sender, System.EventArgs e)
		{
			dlgEditLang	zdlg = new dlgEditLang();
			// The editor starts with no existing language; when bRet is true the returned objRet
			// is added to lstUsed and selected.
			zdlg.setLanguage(null);
			try
			{
				zdlg.Start(this,new fnCheckEditLanguage(frmMain.objMainForm.objPrj.checkEditLanguage),new fnAddLanguage(frmMain.objMainForm.objPrj.addLanguage),
					new fnUpdateLanguage(frmMain.objMainForm.objPrj.updateLanguage));
				if( zdlg.bRet == true )
				{
					lstUsed.SelectedIndex = lstUsed.Items.Add(zdlg.objRet);
				}
			}
			catch(System.Exception exc)
			{
				clsAppGlobals.NotifyException(this, exc);
			}
		}

		private void btDelete_Click(object sender, System.EventArgs e)
		{
			ListBox	zlstBox = null;
			int		znIndex = -1;
			// lstUsed wins if both lists had a selection, though the selection handlers keep at
			// most one set.
			if( lstUsed.SelectedIndex >= 0 )
			{
				zlstBox = lstUsed;
				znIndex = lstUsed.SelectedIndex;
			}
			else if( lstNotUsed.SelectedIndex >= 0 )
			{
				zlstBox = lstNotUsed;
				znIndex = lstNotUsed.SelectedIndex;
			}
			if( zlstBox != null )
			{
				clsLanguage	zObj = (clsLanguage)zlstBox.Items[znIndex];

				// Nothing is deleted unless the user answers Yes.
				if( clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objUIForms,54),frmMain.objUIText.GetText(ep.objUIForms,30), MessageBoxButtons.YesNo) == DialogResult.Yes )
				{
					frmMain.objMainForm.objPrj.deleteLanguage(zObj.LangID);
					zlstBox.Items.RemoveAt(znIndex);

					// After RemoveAt neither list has a selected item to move, so both move
					// buttons are turned off.
					btNotUse.Enabled = false;
					btUse.Enabled = false;
				}
			}
		}

		private void btEdit_Click(object sender, System.EventArgs e)
		{
			ListBox	zlstBox = null;
			int		znIndex = -1;
			if( lstUsed.SelectedIndex >= 0 )
			{
				zlstBox = lstUsed;
				znIndex = lstUsed.SelectedIndex;
			}
			else if( lstNotUsed.SelectedIndex >= 0 )
			{
				zlstBox = lstNotUsed;
				znIndex = lstNotUsed.SelectedIndex;
			}
			if( zlstBox != null )
			{
				clsLanguage	zObj = (clsLanguage)zlstBox.Items[znIndex];

				dlgEditLang	zdlg = new dlgEditLang();
				zdlg.setLanguage(zObj);
				try
				{
					zdlg.Start(this, new fnCheckEditLanguage(frmMain.objMainForm.objPrj.checkEditLanguage),new fnAddLanguage(frmMain.objMainForm.objPrj.addLanguage),
						new fnUpdateLanguage(frmMain.objMainForm.objPrj.updateLanguage));
					if( zdlg.bRet == true )
					{
						// The edited object replaces the old one at the same position; Invalidate
						// repaints the list so the new entry shows.
						zlstBox.Items[znIndex] = zdlg.objRet;
						zlstBox.Invalidate();
					}
				}
				catch(System.Exception exc)
				{
					clsAppGlobals.NotifyException(this, exc);
				}
			}
		}

		private void lstNotUsed_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( lstNotUsed.SelectedIndex >= 0 )
			{
				// Setting the other list to -1 fires its handler too, but that handler's >= 0
				// guard keeps it from undoing these button states.
				lstUsed.SelectedIndex = -1;
				btNotUse.Enabled = false;
				btUse.Enabled = true;
			}
		}

		private void lstUsed_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( lstUsed.SelectedIndex >= 0 )
			{
				lstNotUsed.SelectedIndex = -1;
				btUse.Enabled = false;
				btNotUse.Enabled = true;
			}
		}
	}
}
