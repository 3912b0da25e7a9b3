// dlgAskDistFiles: asked before the files a performer names (IFileDistribute: client settings and
// the like) are copied into a distribution: the files are listed, all chosen, and the ones the user
// clears are left out (their entry is emptied, so the copier passes over them).
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	public class dlgAskDistFiles : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.CheckedListBox lstFiles;
		private System.Windows.Forms.Button btOK;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(3, 0, "System", 7640, "Distribute files");

		private ListDictionary objFiles = null;
		private ArrayList keys = new ArrayList();

		public dlgAskDistFiles()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Distribute files");
			objMsg.SetDefault(1, "These files are used by {0}. Clear the ones not to distribute:");
			objMsg.SetDefault(2, "OK");
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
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
			this.lblInfo = new System.Windows.Forms.Label();
			this.lstFiles = new System.Windows.Forms.CheckedListBox();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblInfo
			//
			this.lblInfo.Location = new System.Drawing.Point(8, 8);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(400, 32);
			this.lblInfo.TabIndex = 0;
			//
			// lstFiles
			//
			this.lstFiles.CheckOnClick = true;
			this.lstFiles.HorizontalScrollbar = true;
			this.lstFiles.Location = new System.Drawing.Point(8, 42);
			this.lstFiles.Name = "lstFiles";
			this.lstFiles.Size = new System.Drawing.Size(400, 124);
			this.lstFiles.TabIndex = 1;
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(333, 174);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// dlgAskDistFiles
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 206);
			this.ControlBox = false;
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lstFiles);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgAskDistFiles";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Distribute files";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// files: the owner's files (key: as the owner knows it; value: the file); owner: what they
		/// belong to. True when there is a file to ask about, and the dialog is then to be shown.
		/// </summary>
		public bool LoadData(ListDictionary files, object owner)
		{
			objFiles = files;
			keys.Clear();
			lstFiles.Items.Clear();
			string sOwner = owner == null ? "" : owner.ToString();
			IPerformer p = owner as IPerformer;
			if (p != null)
				sOwner = p.InstanceName;
			lblInfo.Text = string.Format(clsAppGlobals.objUIText.GetText(objMsg, 1), sOwner);
			if (files == null)
				return false;
			foreach (DictionaryEntry de in files)
			{
				string s = de.Value == null ? "" : de.Value.ToString();
				if (s.Length == 0)
					continue;
				keys.Add(de.Key);
				lstFiles.Items.Add(s, true);
			}
			return keys.Count > 0;
		}

		/// <summary>A cleared file's entry is emptied, so it is not copied.</summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < keys.Count; i++)
			{
				if (!lstFiles.GetItemChecked(i))
					objFiles[keys[i]] = "";
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
