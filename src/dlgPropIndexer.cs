// dlgPropIndexer: asks which element of a multi-valued property is meant. With a selector (the
// property's IPropertyIndexer) the existing indexes are listed (key, shown as the value's text);
// otherwise, or for a new index, the index is typed. propIndex holds the answer (unchanged after
// Cancel).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgPropIndexer : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set by LoadData to the current index. OK replaces it with a listed key (keeping that
		/// key's own type), an int or a string. Cancel leaves the LoadData value.
		/// </summary>
		public object propIndex = null;
		private System.Windows.Forms.Label lbProp;
		private System.Windows.Forms.ListBox lstIndex;
		private System.Windows.Forms.Label lbIndex;
		private System.Windows.Forms.TextBox txtIndex;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Three texts with indexes 0 to 2, read back through frmMain.objUIText.
		/// </summary>
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(3, 0, "System", 7280, "Property index");

		/// <summary>
		/// One listed index: the key goes back as propIndex, the text is what the list shows.
		/// </summary>
		private class IndexItem
		{
			public object Key;
			public string Text;
			/// <summary>
			/// The ListBox shows each item through ToString, so the list shows Text rather than the
			/// class name.
			/// </summary>
			public override string ToString()
			{
				return Text;
			}
		}

		public dlgPropIndexer()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Property index");
			objMsg.SetDefault(1, "Index");
			objMsg.SetDefault(2, "Please choose or enter an index");
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			lbIndex.Text = frmMain.objUIText.GetText(objMsg, 1);
			btOK.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 2);
			btCancel.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 3);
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
			this.lbProp = new System.Windows.Forms.Label();
			this.lstIndex = new System.Windows.Forms.ListBox();
			this.lbIndex = new System.Windows.Forms.Label();
			this.txtIndex = new System.Windows.Forms.TextBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lbProp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lbProp.Location = new System.Drawing.Point(12, 10);
			this.lbProp.Size = new System.Drawing.Size(260, 18);
			this.lstIndex.Location = new System.Drawing.Point(12, 32);
			this.lstIndex.Size = new System.Drawing.Size(260, 134);
			this.lstIndex.TabIndex = 0;
			this.lstIndex.SelectedIndexChanged += new System.EventHandler(this.lstIndex_SelectedIndexChanged);
			this.lstIndex.DoubleClick += new System.EventHandler(this.btOK_Click);
			this.lbIndex.Location = new System.Drawing.Point(12, 176);
			this.lbIndex.Size = new System.Drawing.Size(60, 18);
			this.txtIndex.Location = new System.Drawing.Point(76, 174);
			this.txtIndex.Size = new System.Drawing.Size(196, 20);
			this.txtIndex.TabIndex = 1;
			this.btOK.Location = new System.Drawing.Point(136, 206);
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(208, 206);
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(284, 242);
			this.Controls.Add(this.lbProp);
			this.Controls.Add(this.lstIndex);
			this.Controls.Add(this.lbIndex);
			this.Controls.Add(this.txtIndex);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgPropIndexer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Call this before SetSelector, because the preselection there compares keys with the
		/// propIndex set here.
		/// </summary>
		public void LoadData(string propName, object additionalID)
		{
			lbProp.Text = propName;
			propIndex = additionalID;
			txtIndex.Text = (additionalID == null) ? "" : additionalID.ToString();
		}

		/// <summary>
		/// Lists the indexes the property holds now; the current index is preselected.
		/// </summary>
		public void SetSelector(IPropertyIndexer indexer)
		{
			indexer.OnLoad();
			Hashtable values = indexer.ValueCollection;
			lstIndex.Items.Clear();
			// With no collection the list stays empty, and only a typed index can be given.
			if (values == null)
				return;
			// Hashtable enumeration order is unspecified, so the list is not sorted by key.
			IDictionaryEnumerator en = values.GetEnumerator();
			while (en.MoveNext())
			{
				IndexItem it = new IndexItem();
				it.Key = en.Key;
				// Example: key 2 with value "Red" is shown as "2 - Red"; with a null value it is
				// shown as "2".
				it.Text = en.Key.ToString();
				if (en.Value != null)
					it.Text += " - " + en.Value.ToString();
				int n = lstIndex.Items.Add(it);
				// Equals compares types too, so an int key 2 does not match a propIndex of the
				// string "2".
				if (propIndex != null && en.Key.Equals(propIndex))
					lstIndex.SelectedIndex = n;
			}
		}

		private void lstIndex_SelectedIndexChanged(object sender, EventArgs e)
		{
			IndexItem it = lstIndex.SelectedItem as IndexItem;
			if (it != null)
				txtIndex.Text = it.Key.ToString();
		}

		/// <summary>
		/// Also handles a double-click on the list.
		/// </summary>
		private void btOK_Click(object sender, EventArgs e)
		{
			IndexItem it = lstIndex.SelectedItem as IndexItem;
			string s = txtIndex.Text.Trim();
			// A selected item counts only while the text still equals its key text; an edited text
			// wins and is parsed below.
			if (it != null && it.Key.ToString() == s)
			{
				propIndex = it.Key;
			}
			else if (s.Length > 0)
			{
				// A typed index is a number when it reads as one, else a key text.
				int n;
				// Example: "03" and "3" both give the int 3, and "abc" stays a string.
				if (int.TryParse(s, out n))
					propIndex = n;
				else
					propIndex = s;
			}
			else
			{
				// With no text and no matching item, the dialog shows a message and stays open.
				EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 2), this.Text);
				return;
			}
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
