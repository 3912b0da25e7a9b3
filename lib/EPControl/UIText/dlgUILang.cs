// dlgUILang: the languages of the UI text database: a language is added by picking it from the
// languages the system knows, or deleted together with its translations.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// The constructor builds the controls first, then fills the culture choices, then reads the
	/// stored languages, which needs the UI text database.
	/// </summary>
	public class dlgUILang : Form
	{
		private ListBox lstLang;
		private ComboBox cbCulture;
		private Button btAdd;
		private Button btDelete;
		private Button btClose;
		private Label label1;
		private Label label2;

		public dlgUILang()
		{
			InitializeComponent();
			fillCultures();
			loadLanguages();
		}

		private void InitializeComponent()
		{
			label1 = new Label();
			lstLang = new ListBox();
			label2 = new Label();
			cbCulture = new ComboBox();
			btAdd = new Button();
			btDelete = new Button();
			btClose = new Button();
			SuspendLayout();
			label1.Location = new Point(12, 9);
			label1.Size = new Size(260, 18);
			label1.Text = "Languages of the UI texts:";
			lstLang.Location = new Point(12, 30);
			lstLang.Size = new Size(260, 160);
			lstLang.SelectedIndexChanged += new EventHandler(lstLang_SelectedIndexChanged);
			label2.Location = new Point(12, 198);
			label2.Size = new Size(260, 18);
			label2.Text = "Add a language:";
			cbCulture.DropDownStyle = ComboBoxStyle.DropDownList;
			cbCulture.Location = new Point(12, 219);
			cbCulture.Size = new Size(260, 21);
			cbCulture.Sorted = true;
			btAdd.Location = new Point(284, 217);
			btAdd.Size = new Size(80, 24);
			btAdd.Text = "Add";
			btAdd.Click += new EventHandler(btAdd_Click);
			btDelete.Enabled = false;
			btDelete.Location = new Point(284, 30);
			btDelete.Size = new Size(80, 24);
			btDelete.Text = "Delete";
			btDelete.Click += new EventHandler(btDelete_Click);
			btClose.DialogResult = DialogResult.OK;
			btClose.Location = new Point(284, 258);
			btClose.Size = new Size(80, 24);
			btClose.Text = "Close";
			AcceptButton = btClose;
			CancelButton = btClose;
			ClientSize = new Size(376, 294);
			Controls.AddRange(new Control[] { label1, lstLang, label2, cbCulture, btAdd, btDelete, btClose });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "UI languages";
			ResumeLayout(false);
		}

		/// <summary>A language the system knows, shown by its name.</summary>
		private class CultureItem
		{
			public CultureInfo Culture;
			public CultureItem(CultureInfo c)
			{
				Culture = c;
			}
			public override string ToString()
			{
				return Culture.EnglishName;
			}
		}

		private void fillCultures()
		{
			foreach(CultureInfo c in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
			{
				// A culture is offered only if its LCID is positive and is neither the invariant
				// culture's nor 0x1000, because btAdd_Click saves the LCID as the language's
				// LangID.
				if(c.LCID > 0 && c.LCID != CultureInfo.InvariantCulture.LCID && c.LCID != 0x1000)
					cbCulture.Items.Add(new CultureItem(c));
			}
			if(cbCulture.Items.Count > 0)
				cbCulture.SelectedIndex = 0;
		}

		private void loadLanguages()
		{
			lstLang.Items.Clear();
			clsUIText ui = clsAppGlobals.objUIText;
			// Without an open database the list stays empty.
			if(!ui.DBOK)
				return;
			int cn = ui.GetNewConnect();
			try
			{
				System.Data.OleDb.OleDbDataReader r = ui.LoadAllLanguages(cn);
				while(r.Read())
					lstLang.Items.Add(clsUIText.readLanguage(r));
				r.Close();
			}
			finally
			{
				// The connection is closed in finally, even when reading throws.
				ui.CloseConnect(cn);
			}
			// A read-only database allows no additions.
			btAdd.Enabled = !ui.ReadOnly;
		}

		private void lstLang_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Delete needs a selection and a writable database.
			btDelete.Enabled = lstLang.SelectedIndex >= 0 && !clsAppGlobals.objUIText.ReadOnly;
		}

		private void btAdd_Click(object sender, EventArgs e)
		{
			CultureItem item = cbCulture.SelectedItem as CultureItem;
			if(item == null)
				return;
			// If a language with the same LCID is already stored, it is selected and nothing is
			// saved, so each LCID is stored once.
			foreach(clsLanguage l in lstLang.Items)
			{
				if(l.LangID == item.Culture.LCID)
				{
					lstLang.SelectedItem = l;
					return;
				}
			}
			clsLanguage lang = new clsLanguage();
			lang.LangID = item.Culture.LCID;
			// Cultures of one language, such as en-US and en-GB, get the same two-letter code but
			// different LangIDs.
			lang.LangCode = item.Culture.TwoLetterISOLanguageName;
			lang.LangName = item.Culture.EnglishName;
			clsAppGlobals.objUIText.SaveLanguage(lang);
			// Reloading shows the saved row in the order the database returns.
			loadLanguages();
		}

		private void btDelete_Click(object sender, EventArgs e)
		{
			clsLanguage lang = lstLang.SelectedItem as clsLanguage;
			if(lang == null)
				return;
			if(clsAppGlobals.MsgBox(this, "Do you want to delete the language " + lang.LangName + " and its texts?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			clsAppGlobals.objUIText.DeleteLanguage(lang.LangID);
			loadLanguages();
			// Reloading clears the selection, so Delete is disabled until the user selects again.
			btDelete.Enabled = false;
		}
	}
}
