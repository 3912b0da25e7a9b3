// dlgClientSettings: Runtime settings > Other configurations: the settings that each computer keeps
// for itself (client settings of performers, e.g. a file or a folder), edited for this computer.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgClientSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblGroups;
		private System.Windows.Forms.ListBox lstGroups;
		private System.Windows.Forms.ListView lvValues;
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.TextBox txtValue;
		private System.Windows.Forms.Button btSet;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Six texts, indexes 0 to 5; index 5 is a format string with three placeholders.
		/// </summary>
		private clsUIMessages objMsg = new clsUIMessages(6, 0, "System", 7400, "Other configurations");

		public dlgClientSettings()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Other configurations");
			objMsg.SetDefault(1, "Settings of:");
			objMsg.SetDefault(2, "Values kept on this computer:");
			objMsg.SetDefault(3, "Set");
			objMsg.SetDefault(4, "The application has no settings kept per computer.");
			// The placeholders are filled in OnLoad with the performer, page and property IDs of
			// each group.
			objMsg.SetDefault(5, "Performer {0}, page {1}, property {2}");
			SetUIText();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblGroups = new System.Windows.Forms.Label();
			this.lstGroups = new System.Windows.Forms.ListBox();
			this.lvValues = new System.Windows.Forms.ListView();
			this.lblValue = new System.Windows.Forms.Label();
			this.txtValue = new System.Windows.Forms.TextBox();
			this.btSet = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblGroups
			//
			this.lblGroups.Location = new System.Drawing.Point(8, 8);
			this.lblGroups.Name = "lblGroups";
			this.lblGroups.Size = new System.Drawing.Size(160, 16);
			this.lblGroups.TabIndex = 0;
			this.lblGroups.Text = "Settings of:";
			//
			// lstGroups
			//
			this.lstGroups.Location = new System.Drawing.Point(8, 26);
			this.lstGroups.Name = "lstGroups";
			this.lstGroups.Size = new System.Drawing.Size(160, 186);
			this.lstGroups.TabIndex = 1;
			this.lstGroups.SelectedIndexChanged += new System.EventHandler(this.lstGroups_SelectedIndexChanged);
			//
			// lvValues
			//
			this.lvValues.Location = new System.Drawing.Point(176, 26);
			this.lvValues.Name = "lvValues";
			this.lvValues.Size = new System.Drawing.Size(280, 154);
			this.lvValues.TabIndex = 2;
			this.lvValues.View = System.Windows.Forms.View.Details;
			this.lvValues.FullRowSelect = true;
			this.lvValues.HideSelection = false;
			this.lvValues.MultiSelect = false;
			this.lvValues.Columns.Add("Name", 110, System.Windows.Forms.HorizontalAlignment.Left);
			this.lvValues.Columns.Add("Value", 166, System.Windows.Forms.HorizontalAlignment.Left);
			this.lvValues.SelectedIndexChanged += new System.EventHandler(this.lvValues_SelectedIndexChanged);
			//
			// lblValue
			//
			this.lblValue.Location = new System.Drawing.Point(176, 8);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(280, 16);
			this.lblValue.TabIndex = 3;
			this.lblValue.Text = "Values kept on this computer:";
			//
			// txtValue
			//
			this.txtValue.Location = new System.Drawing.Point(176, 188);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(224, 20);
			this.txtValue.TabIndex = 4;
			//
			// btSet
			//
			this.btSet.Location = new System.Drawing.Point(404, 188);
			this.btSet.Name = "btSet";
			this.btSet.Size = new System.Drawing.Size(52, 20);
			this.btSet.TabIndex = 5;
			this.btSet.Text = "Set";
			this.btSet.Click += new System.EventHandler(this.btSet_Click);
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(300, 222);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 6;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// btCancel
			//
			this.btCancel.Location = new System.Drawing.Point(381, 222);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "Cancel";
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgClientSettings
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(464, 254);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btSet);
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.lblValue);
			this.Controls.Add(this.lvValues);
			this.Controls.Add(this.lstGroups);
			this.Controls.Add(this.lblGroups);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgClientSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Other configurations";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Stays null until OnLoad; its indexes match the lstGroups items one to one, and current
		/// depends on that match.
		/// </summary>
		private PropClientSettingsDesc[] objSettings = null;

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblGroups.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.lblValue.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btSet.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
		}

		/// <summary>
		/// Lists the performers whose settings each computer keeps for itself (the application's
		/// client settings), with the values of this computer.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Without a main form or project, nothing is loaded and objSettings stays null, so the
			// empty branch below runs.
			if (frmMain.objMainForm != null && frmMain.objMainForm.objPrj != null)
				objSettings = frmMain.objMainForm.objPrj.GetClientSettings();
			lstGroups.Items.Clear();
			if (objSettings == null || objSettings.Length == 0)
			{
				// The message is added as an ordinary list item, so selecting it reaches current,
				// which returns null because objSettings is null or empty.
				lvValues.Enabled = txtValue.Enabled = btSet.Enabled = false;
				lstGroups.Items.Add(clsAppGlobals.objUIText.GetText(objMsg, 4));
				return;
			}
			for (int i = 0; i < objSettings.Length; i++)
			{
				clsPerformerProp id = objSettings[i].objID;
				lstGroups.Items.Add(string.Format(clsAppGlobals.objUIText.GetText(objMsg, 5), id.PerformerID, id.PageID, id.PropertyID));
			}
			// Setting the index raises SelectedIndexChanged, and that handler fills lvValues for
			// the first group.
			lstGroups.SelectedIndex = 0;
		}

		private PropClientSettingsDesc current
		{
			get
			{
				// Guards against no selection and against an index past the array, as with the
				// message item at index 0 when there are no settings.
				if (objSettings == null || lstGroups.SelectedIndex < 0 || lstGroups.SelectedIndex >= objSettings.Length)
					return null;
				return objSettings[lstGroups.SelectedIndex];
			}
		}

		private void lstGroups_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			lvValues.Items.Clear();
			txtValue.Text = "";
			PropClientSettingsDesc p = current;
			if (p == null)
				return;
			// Settings is enumerated as DictionaryEntry pairs. Each key is shown as text, and the
			// raw key is kept in Tag.
			foreach (System.Collections.DictionaryEntry de in p.Settings)
			{
				ListViewItem item = new ListViewItem(clsProperty.ToString(de.Key));
				item.SubItems.Add(clsProperty.ToString(de.Value));
				// btSet_Click writes back under Tag, the original key, not under the displayed
				// text.
				item.Tag = de.Key;
				lvValues.Items.Add(item);
			}
		}

		private void lvValues_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Removing the selection leaves txtValue as it was.
			if (lvValues.SelectedItems.Count > 0)
				txtValue.Text = lvValues.SelectedItems[0].SubItems[1].Text;
		}

		private void btSet_Click(object sender, System.EventArgs e)
		{
			PropClientSettingsDesc p = current;
			if (p == null || lvValues.SelectedItems.Count == 0)
				return;
			ListViewItem item = lvValues.SelectedItems[0];
			// Only the settings object in memory changes here, and nothing is stored until OK
			// calls SaveSettings.
			p.Settings[item.Tag] = txtValue.Text;
			item.SubItems[1].Text = txtValue.Text;
		}

		/// <summary>Keeps the values as this computer's own.</summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			// Every group is saved, whether it was edited or not. Cancel closes through its
			// DialogResult and never calls SaveSettings.
			if (objSettings != null)
			{
				for (int i = 0; i < objSettings.Length; i++)
				{
					objSettings[i].SaveSettings();
				}
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
