/*
 * A Windows Forms dialog for translating user interface texts: a tree of categories and subsets, a
 * list of that subset's default texts, a language list, and a box where the translation for the
 * chosen text and language is typed. Selecting a subset loads its default texts and every stored
 * translation into lstUIText, and picking a text or language shows the matching translation. A
 * pending edit is saved through frmMain.objUIText before any selection moves on, using the
 * bChanged and bLoadingText flags. Categories load their subsets only when first opened, using a
 * "." placeholder child. Search walks the tree forward from the current node for a default text
 * containing a string, or for the next empty translation.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
using EPControl;

namespace EP
{
	/// <summary>
	/// Dialog for translating user interface texts.
	/// </summary>
	public class dlgUIText : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtUIText;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btFinish;
		private System.Windows.Forms.Button btAdd;
		private System.Windows.Forms.ListBox lstUIText;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblLang;
		private System.Windows.Forms.TextBox txtDefault;
		private System.Windows.Forms.Button btSearch;
		private System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.Button btFillByCopy;
		private System.Windows.Forms.Button btCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The text and language that OnSaveChanges writes to; nothing is saved unless both are
		/// set.
		/// </summary>
		private clsTextItem selectedItem = null;
		private clsLanguage selectedLang = null;
		/// <summary>
		/// Set by user edits in txtUIText and cleared after each save or reload, so only real
		/// changes reach the database.
		/// </summary>
		private bool bChanged = false;
		/// <summary>
		/// True while code fills txtUIText, so that fill does not count as an edit.
		/// </summary>
		private bool bLoadingText = false;
		/// <summary>
		/// Blocks a second fill-by-copy while one is running.
		/// </summary>
		private bool bFilling = false;

		public dlgUIText()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtUIText = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btFinish = new System.Windows.Forms.Button();
			this.btAdd = new System.Windows.Forms.Button();
			this.lstUIText = new System.Windows.Forms.ListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.lblLang = new System.Windows.Forms.Label();
			this.txtDefault = new System.Windows.Forms.TextBox();
			this.btSearch = new System.Windows.Forms.Button();
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.btFillByCopy = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.treeView1.FullRowSelect = true;
			this.treeView1.HideSelection = false;
			this.treeView1.ImageIndex = -1;
			this.treeView1.Location = new System.Drawing.Point(0, 0);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new System.Drawing.Size(160, 352);
			this.treeView1.TabIndex = 0;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
			// 
			// listBox1
			// 
			this.listBox1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.listBox1.Location = new System.Drawing.Point(376, 24);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(248, 69);
			this.listBox1.TabIndex = 1;
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(384, 120);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(232, 32);
			this.label1.TabIndex = 2;
			this.label1.Text = "User interface text: (type in translation below)";
			// 
			// txtUIText
			// 
			this.txtUIText.Location = new System.Drawing.Point(384, 152);
			this.txtUIText.Multiline = true;
			this.txtUIText.Name = "txtUIText";
			this.txtUIText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtUIText.Size = new System.Drawing.Size(248, 96);
			this.txtUIText.TabIndex = 3;
			this.txtUIText.Text = "";
			this.txtUIText.TextChanged += new System.EventHandler(this.txtUIText_TextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(384, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "Select language";
			// 
			// btFinish
			// 
			this.btFinish.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btFinish.Location = new System.Drawing.Point(560, 328);
			this.btFinish.Name = "btFinish";
			this.btFinish.TabIndex = 5;
			this.btFinish.Text = "Finish";
			this.btFinish.Click += new System.EventHandler(this.btFinish_Click);
			// 
			// btAdd
			// 
			this.btAdd.Location = new System.Drawing.Point(528, 0);
			this.btAdd.Name = "btAdd";
			this.btAdd.Size = new System.Drawing.Size(96, 23);
			this.btAdd.TabIndex = 6;
			this.btAdd.Text = "Edit languages";
			this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
			// 
			// lstUIText
			// 
			this.lstUIText.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.lstUIText.Location = new System.Drawing.Point(160, 24);
			this.lstUIText.Name = "lstUIText";
			this.lstUIText.Size = new System.Drawing.Size(216, 199);
			this.lstUIText.TabIndex = 9;
			this.lstUIText.SelectedIndexChanged += new System.EventHandler(this.lstUIText_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(168, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(200, 16);
			this.label3.TabIndex = 10;
			this.label3.Text = "Texts to be translated";
			// 
			// lblLang
			// 
			this.lblLang.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLang.Location = new System.Drawing.Point(392, 96);
			this.lblLang.Name = "lblLang";
			this.lblLang.Size = new System.Drawing.Size(224, 23);
			this.lblLang.TabIndex = 11;
			// 
			// txtDefault
			// 
			this.txtDefault.Location = new System.Drawing.Point(160, 224);
			this.txtDefault.Multiline = true;
			this.txtDefault.Name = "txtDefault";
			this.txtDefault.ReadOnly = true;
			this.txtDefault.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDefault.Size = new System.Drawing.Size(216, 128);
			this.txtDefault.TabIndex = 12;
			this.txtDefault.Text = "";
			// 
			// btSearch
			// 
			this.btSearch.Location = new System.Drawing.Point(384, 256);
			this.btSearch.Name = "btSearch";
			this.btSearch.TabIndex = 13;
			this.btSearch.Text = "Search";
			this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
			// 
			// txtSearch
			// 
			this.txtSearch.Location = new System.Drawing.Point(464, 256);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new System.Drawing.Size(168, 20);
			this.txtSearch.TabIndex = 14;
			this.txtSearch.Text = "";
			// 
			// btFillByCopy
			// 
			this.btFillByCopy.Location = new System.Drawing.Point(376, 328);
			this.btFillByCopy.Name = "btFillByCopy";
			this.btFillByCopy.Size = new System.Drawing.Size(112, 23);
			this.btFillByCopy.TabIndex = 15;
			this.btFillByCopy.Text = "Fill by copy";
			this.btFillByCopy.Click += new System.EventHandler(this.btFillByCopy_Click);
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(488, 328);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 16;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// dlgUIText
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(642, 360);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btFillByCopy);
			this.Controls.Add(this.txtSearch);
			this.Controls.Add(this.btSearch);
			this.Controls.Add(this.txtDefault);
			this.Controls.Add(this.txtUIText);
			this.Controls.Add(this.lblLang);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lstUIText);
			this.Controls.Add(this.btAdd);
			this.Controls.Add(this.btFinish);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.treeView1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgUIText";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Translation";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.dlgUIText_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Refills the language list and selects the entry whose LangID equals SelectID, which
		/// raises listBox1_SelectedIndexChanged and so sets selectedLang. If no entry matches,
		/// nothing is selected.
		/// </summary>
		private void LoadLanguages(int SelectID)
		{
			listBox1.Items.Clear();
			int idx;
			clsLanguage lang;

			// The connection handle is closed at the end, after its reader.
			int cn = frmMain.objUIText.GetNewConnect();
			OleDbDataReader r = frmMain.objUIText.LoadAllLanguages(cn);
			while(r.Read())
			{
				lang = clsUIText.readLanguage(r);
				idx = this.listBox1.Items.Add(lang);
				if (SelectID == lang.LangID)
					listBox1.SelectedIndex = idx;
			}
			r.Close();
			frmMain.objUIText.CloseConnect(cn);
		}

		/// <summary>
		/// Only objUIs[0] is read, so the array must hold at least one element.
		/// </summary>
		public void LoadAllData(IUIText[] objUIs)
		{
			int langid = frmMain.objApp.nUILangID;
			// A value of 0 means the application has no UI language set, so the machine's language
			// is used.
			if (langid == 0)
				langid = frmMain.objUIText.GetMachineUILangID();
			LoadLanguages(langid);

			treeView1.Nodes.Clear();
			TreeNode nd;
			clsUICategory cat;

			int cn = frmMain.objUIText.GetNewConnect();
			OleDbDataReader r = frmMain.objUIText.LoadCat(cn);
			while(r.Read())
			{
				cat = clsUIText.ReadCat(r);
				nd = new TreeNode(cat.CategoryName);
				nd.Tag = cat;
				treeView1.Nodes.Add(nd);
				// The category of the first object gets its subsets loaded now, and its subset is
				// selected, which runs treeView1_AfterSelect and fills the text list. Other
				// categories get a "." placeholder child so they can be expanded.
				if (objUIs[0].CategoryID == cat.CategoryID)
				{
					loadSubsets(nd, cat);
					clsSubset s;
					for(int i=0; i<nd.Nodes.Count; i++)
					{
						s = nd.Nodes[i].Tag as clsSubset;
						if (s.SubsetID == objUIs[0].SubsetID)
						{
							treeView1.SelectedNode = nd.Nodes[i];
							break;
						}
					}
				}
				else
					nd.Nodes.Add(".");
			}
			r.Close();
			frmMain.objUIText.CloseConnect(cn);
		}

		/// <summary>
		/// Writes the edit both to the in-memory item and to the database. bChanged is reset even
		/// when nothing was saved, so a stale flag cannot carry over to the next selection.
		/// </summary>
		private void OnSaveChanges()
		{
			if (selectedItem != null && selectedLang != null)
			{
				if (bChanged)
				{
					selectedItem.SetText(selectedLang.LangID, txtUIText.Text);
					frmMain.objUIText.SaveText(selectedLang.LangID, selectedItem.TextID, txtUIText.Text);
				}
			}
			bChanged = false;
		}

		private void OnSelectLanguage()
		{
			bLoadingText = true;
			if (selectedItem != null && selectedLang != null)
				txtUIText.Text = selectedItem.GetText(selectedLang.LangID);
			else
				txtUIText.Text = "";
			bLoadingText = false;
			bChanged = false;
			txtUIText.Focus();
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Saves before the list is cleared, because selectedItem still refers to an item of
			// the old list.
			OnSaveChanges();

			lstUIText.Items.Clear();
			txtUIText.Text = "";
			bChanged = false;
			if (treeView1.SelectedNode != null)
			{
				clsUICategory cat = treeView1.SelectedNode.Tag as clsUICategory;
				if (cat != null)
				{
					bool bNotLoaded = false;
					TreeNode nd = treeView1.SelectedNode;
					// A single "." child is the placeholder from LoadAllData; loadSubsets renames
					// a real subset called "." to "_" so it cannot look like this.
					if (nd.Nodes.Count == 1 && nd.Nodes[0].Text == ".")
						bNotLoaded = true;
					if (bNotLoaded)
						loadSubsets(nd, cat);
				}
				else
				{
					clsSubset subCat = treeView1.SelectedNode.Tag as clsSubset;
					if (subCat != null)
					{
						clsTextItem item = null;

						int cn = frmMain.objUIText.GetNewConnect();
						// A second connection is needed because the translation reader runs while
						// the default-text reader on cn is still open.
						int cnMore = frmMain.objUIText.GetNewConnect();

						OleDbDataReader r, rMore;
						r = frmMain.objUIText.LoadDefaultText(subCat.objCat.CategoryID, subCat.SubsetID, cn);
						while(r.Read())
						{
							item = new clsTextItem();
							item.subcat = subCat;
							// Column 0 holds the text ID and column 1 the default text; in the
							// inner reader, column 0 is the language ID and column 1 the
							// translation.
							item.TextID = (uint)r.GetInt32(0);
							item.DefaultText = r.GetString(1);
							lstUIText.Items.Add(item);

							rMore = frmMain.objUIText.LoadMultiText(item.TextID, cnMore);
							while(rMore.Read())
							{
								item.SetText(rMore.GetInt32(0), rMore.GetString(1));
							}
							rMore.Close();
						}
						r.Close();
						frmMain.objUIText.CloseConnect(cnMore);
						frmMain.objUIText.CloseConnect(cn);
					}
				}
			}
		}

		private void lstUIText_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The edit is saved before selectedItem changes, then the new item's translation is
			// shown in the current language.
			OnSaveChanges();
			int idx = lstUIText.SelectedIndex;
			if (idx >= 0)
			{
				selectedItem = lstUIText.Items[idx] as clsTextItem;
				txtDefault.Text = selectedItem.DefaultText;
			}
			else
			{
				selectedItem = null;
				txtDefault.Text = "";
			}
			bChanged = false;
			OnSelectLanguage();
		}

		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OnSaveChanges();
			int idx = listBox1.SelectedIndex;
			if (idx >= 0)
			{
				selectedLang = listBox1.Items[idx] as clsLanguage;
				lblLang.Text = selectedLang.ToString();
			}
			else
			{
				selectedLang = null;
			}
			OnSelectLanguage();
		}

		private void txtUIText_TextChanged(object sender, System.EventArgs e)
		{
			if (!bLoadingText)
				bChanged = true;
		}

		/// <summary>
		/// Remembers the current language so it can be selected again once the language editor
		/// closes.
		/// </summary>
		private void btAdd_Click(object sender, System.EventArgs e)
		{
			int id = 0;
			if (selectedLang != null)
				id = selectedLang.LangID;
			dlgUILang dlg = new dlgUILang();
			clsAppGlobals.ShowModule(dlg, this);
			LoadLanguages(id);
		}

		/// <summary>
		/// btFinish has DialogResult OK, so the dialog closes after this saves any pending edit.
		/// </summary>
		private void btFinish_Click(object sender, System.EventArgs e)
		{
			OnSaveChanges();
		}

		private void loadSubsets(TreeNode nd, clsUICategory cat)
		{
			nd.Nodes.Clear();
			TreeNode t;
			clsSubset subCat;

			int cn = frmMain.objUIText.GetNewConnect();
			OleDbDataReader r = frmMain.objUIText.LoadSubset(cat.CategoryID, cn);
			while(r.Read())
			{
				subCat = clsUIText.ReadSubset(r);
				subCat.objCat = cat;

				if (subCat.SubsetName == ".")
					subCat.SubsetName = "_";

				t = new TreeNode(subCat.SubsetName);
				t.Tag = subCat;
				nd.Nodes.Add(t);
			}
			r.Close();
			frmMain.objUIText.CloseConnect(cn);
		}

		/// <summary>
		/// Loads subsets the first time a category that still holds only the placeholder is
		/// expanded.
		/// </summary>
		private void treeView1_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			TreeNode nd = e.Node;
			if (nd != null)
			{
				clsUICategory cat = nd.Tag as clsUICategory;
				if (cat != null && nd.Nodes.Count == 1 && nd.Nodes[0].Text == ".")
					loadSubsets(nd, cat);
			}
		}

		private void dlgUIText_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			frmMain.objUIText.FireLanguageChange();
		}

		/// <summary>
		/// Empty search text means finding the next untranslated text.
		/// </summary>
		private void btSearch_Click(object sender, System.EventArgs e)
		{
			if (listBox1.SelectedIndex < 0)
			{
				clsAppGlobals.MsgBox(this, "Please select the language first");
				return;
			}

			Cursor = Cursors.WaitCursor;
			string txt = txtSearch.Text.Trim();
			if (txt.Length > 0)
				search(txt);
			else
				findUntranslated();
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Tries the selected node (or the first root) and then each following sibling. If none has
		/// a hit, it selects the parent's next sibling and starts again from there.
		/// </summary>
		private bool findUntranslated()
		{
			TreeNode nd = treeView1.SelectedNode;
			if (nd == null)
				nd = treeView1.Nodes[0];
			TreeNode ndNow = nd;
			bool b = findUntranslated(ndNow);
			while(!b)
			{
				ndNow = ndNow.NextNode;
				if (ndNow == null)
					break;
				b = findUntranslated(ndNow);
			}
			if (!b)
			{
				ndNow = nd.Parent;
				if (ndNow != null)
				{
					ndNow = ndNow.NextNode;
					if (ndNow != null)
					{
						treeView1.SelectedNode = ndNow;
						findUntranslated();
					}
				}
			}
			return b;
		}

		/// <summary>
		/// Selecting a new node runs AfterSelect, which reloads lstUIText with no selection, so the
		/// scan starts at item 0. Reselecting the same node raises no event, so the scan goes on
		/// after the current item; for example, with item 3 of 10 selected it checks items 4 to 9.
		/// Each selection loads the translation into txtUIText through the handlers, and an empty
		/// text means untranslated. Child nodes are then tried depth first.
		/// </summary>
		private bool findUntranslated(TreeNode nd)
		{
			treeView1.SelectedNode = nd;
			bool b = false;
			for(int i=lstUIText.SelectedIndex+1; i<lstUIText.Items.Count; i++)
			{
				lstUIText.SelectedIndex = i;
				if (txtUIText.Text.Length == 0)
				{
					b = true;
					break;
				}
			}
			if (!b)
			{
				for(int i=0; i<nd.Nodes.Count; i++)
				{
					b = findUntranslated(nd.Nodes[i]);
					if (b)
						break;
				}
			}
			return b;
		}

		/// <summary>
		/// Works like findUntranslated but matches the search string inside DefaultText with a
		/// case-sensitive IndexOf, and only selects the matching item.
		/// </summary>
		private bool search(string txt, TreeNode nd)
		{
			treeView1.SelectedNode = nd;
			bool b = false;
			clsTextItem item;
			for(int i=lstUIText.SelectedIndex+1; i<lstUIText.Items.Count; i++)
			{
				item = lstUIText.Items[i] as clsTextItem;
				if (item.DefaultText.IndexOf(txt) >= 0)
				{
					lstUIText.SelectedIndex = i;
					b = true;
					break;
				}
			}
			if (!b)
			{
				for(int i=0; i<nd.Nodes.Count; i++)
				{
					b = search(txt, nd.Nodes[i]);
					if (b)
						break;
				}
			}
			return b;
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			frmMain.objUIText.SetCancel();
		}

		/// <summary>
		/// Clearing the selection first saves any pending edit and clears selectedItem before the
		/// bulk copy runs for the selected language.
		/// </summary>
		private void btFillByCopy_Click(object sender, System.EventArgs e)
		{
			if (bFilling || selectedLang == null)
				return;
			bFilling = true;
			this.Cursor = Cursors.WaitCursor;
			lstUIText.SelectedIndex = -1;
			frmMain.objUIText.FillByCopy(selectedLang.LangID, txtDefault);
			bFilling = false;
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Uses the same forward walk as findUntranslated, with the sibling and parent steps.
		/// </summary>
		private bool search(string txt)
		{
			TreeNode nd = treeView1.SelectedNode;
			if (nd == null)
				nd = treeView1.Nodes[0];
			TreeNode ndNow = nd;
			bool b = search(txt, ndNow);
			while(!b)
			{
				ndNow = ndNow.NextNode;
				if (ndNow == null)
					break;
				b = search(txt, ndNow);
			}
			if (!b)
			{
				ndNow = nd.Parent;
				if (ndNow != null)
				{
					ndNow = ndNow.NextNode;
					if (ndNow != null)
					{
						treeView1.SelectedNode = ndNow;
						search(txt);
					}
				}
			}
			return b;
		}
	}
}
