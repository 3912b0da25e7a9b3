// clsPropertyWnd: the property list of the property window (and of the action-parameter and
// default-value dialogs): one row a property with its name and value. A row is edited in place
// (a text box, or a drop-down list for choices) or through its descriptor's dialog; the new value
// is stored in the property object and the owner is told through IProperties.OnPropertyChange.
// A change of the name (property 0 of a performer) is first offered to OnBeforeNameChange.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	public class clsPropertyWnd : ListBox
	{
		protected IProperties objProps = null;
		protected bool bNoReDraw = false;
		protected TextBox txtEdit = null;
		protected ComboBox cbxEdit = null;
		protected Button btnEdit = null;
		protected int nEditIndex = -1;

		public event EventHandler AfterNameChange;
		public event fnBeforeNamechange OnBeforeNameChange;
		public event EventHandler OnReloadPerformer;

		public clsPropertyWnd()
		{
			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.IntegralHeight = false;
		}

		#region performer
		/// <summary>The object whose properties are listed.</summary>
		public IProperties objPerformer
		{
			get { return objProps; }
		}
		public void setPerformer(IProperties p)
		{
			EndEdit(true);
			objProps = p;
			LoadItems();
		}
		public void removePerformer()
		{
			EndEdit(false);
			objProps = null;
			Items.Clear();
		}
		/// <summary>Reads the values again and redraws.</summary>
		public void ForceRefresh()
		{
			EndEdit(false);
			int n = SelectedIndex;
			LoadItems();
			if (n >= 0 && n < Items.Count) SelectedIndex = n;
			Invalidate();
		}
		/// <summary>Drawing is held back while true (e.g. while the window is resized).</summary>
		public bool NoReDraw
		{
			get { return bNoReDraw; }
			set
			{
				bNoReDraw = value;
				if (!bNoReDraw) Invalidate();
			}
		}
		protected void LoadItems()
		{
			BeginUpdate();
			try
			{
				Items.Clear();
				if (objProps == null) return;
				int n = objProps.Count;
				for (int i = 0; i < n; i++)
				{
					Items.Add(objProps.GetPropertyName(i));
				}
			}
			finally
			{
				EndUpdate();
			}
		}
		#endregion

		#region values
		/// <summary>The descriptor of row i refreshed from the owner.</summary>
		protected clsPropertyDesc GetDesc(int i)
		{
			if (objProps == null || i < 0 || i >= objProps.Count) return null;
			return objProps[i];
		}
		protected bool IsReadOnly(clsPropertyDesc d)
		{
			if (d == null) return true;
			return clsAppGlobals.RunMode ? d.bRuntimeReadOnly : d.bReadOnly;
		}
		/// <summary>The text row i shows as value.</summary>
		public string GetValueText(int i)
		{
			clsPropertyDesc d = GetDesc(i);
			if (d == null || d.objProperty == null) return "";
			try
			{
				return d.objProperty.ToDispString();
			}
			catch
			{
				return "";
			}
		}
		/// <summary>
		/// Stores a new value of row i and tells the owner. A new name (row 0 of a performer) is
		/// first offered to OnBeforeNameChange, which may refuse it. Returns false when refused.
		/// </summary>
		public bool SetValue(int i, object rawData)
		{
			clsPropertyDesc d = GetDesc(i);
			if (d == null || d.objProperty == null || IsReadOnly(d)) return false;
			bool bName = i == 0 && objProps is Iepid && (rawData is string);
			if (bName)
			{
				string sNew = ((string)rawData).Trim();
				if (sNew.Length == 0) return false;
				if (string.Compare(sNew, ((Iepid)objProps).InstanceName) == 0) return true;
				if (OnBeforeNameChange != null)
				{
					NameEventArgs e = new NameEventArgs(sNew);
					OnBeforeNameChange(objProps, e, FindForm());
					if (e.bCancel) return false;
				}
				rawData = sNew;
			}
			d.objProperty.setProperty(rawData);
			ApplyChange(i, rawData);
			if (bName)
			{
				if (AfterNameChange != null) AfterNameChange(objProps, EventArgs.Empty);
				if (clsAppGlobals.onPerformerNameChange != null) clsAppGlobals.onPerformerNameChange(objProps);
			}
			return true;
		}
		/// <summary>Tells the owner that row i changed (the value is already in its property object).</summary>
		protected void ApplyChange(int i, object rawData)
		{
			bool bReload = false;
			try
			{
				objProps.OnPropertyChange(i, rawData, ref bReload);
				objProps.Changed = true;
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
			if (bReload)
			{
				if (OnReloadPerformer != null) OnReloadPerformer(objProps, EventArgs.Empty);
				else ForceRefresh();
			}
			else
			{
				Invalidate();
			}
		}
		/// <summary>Opens the dialog of row i's descriptor (page, performer, file, font, colour ...).</summary>
		public bool EditWithDialog(int i)
		{
			clsPropertyDesc d = GetDesc(i);
			if (d == null || d.objProperty == null || IsReadOnly(d)) return false;
			Form owner = FindForm();
			if (d.HasEditor)
			{
				if (d.EditValue(owner))
				{
					ApplyChange(i, d.objProperty.getValue());
					return true;
				}
				return false;
			}
			object v = d.objProperty.getCoreValue();
			if (v is Color)
			{
				using (ColorDialog dlg = new ColorDialog())
				{
					dlg.Color = (Color)v;
					if (dlg.ShowDialog(owner) == DialogResult.OK) return SetValue(i, dlg.Color);
				}
				return false;
			}
			if (v is Font)
			{
				using (FontDialog dlg = new FontDialog())
				{
					dlg.Font = (Font)v;
					if (dlg.ShowDialog(owner) == DialogResult.OK) return SetValue(i, dlg.Font);
				}
				return false;
			}
			return false;
		}
		protected bool HasDialog(clsPropertyDesc d)
		{
			if (d == null || d.objProperty == null) return false;
			if (d.HasEditor) return true;
			object v = d.objProperty.getCoreValue();
			return v is Color || v is Font;
		}
		#endregion

		#region in-place editing
		protected Rectangle ValueRect(int i)
		{
			Rectangle r = GetItemRectangle(i);
			int w = r.Width / 2;
			return new Rectangle(r.Left + w, r.Top, r.Width - w, r.Height);
		}
		/// <summary>Starts editing row i: a drop-down list for choices, a button for a dialog, else a text box.</summary>
		public void BeginEdit(int i)
		{
			EndEdit(true);
			clsPropertyDesc d = GetDesc(i);
			if (d == null || IsReadOnly(d)) return;
			nEditIndex = i;
			Rectangle r = ValueRect(i);
			if (HasDialog(d))
			{
				btnEdit = new Button();
				btnEdit.Text = "...";
				btnEdit.Bounds = new Rectangle(r.Right - r.Height - 2, r.Top, r.Height + 2, r.Height);
				btnEdit.Click += new EventHandler(btnEdit_Click);
				Controls.Add(btnEdit);
				return;
			}
			object[] choices = d.GetChoices();
			if (choices != null)
			{
				cbxEdit = new ComboBox();
				cbxEdit.DropDownStyle = ComboBoxStyle.DropDownList;
				cbxEdit.Items.AddRange(choices);
				object v = d.objProperty.getCoreValue();
				for (int k = 0; k < choices.Length; k++)
				{
					if (object.Equals(choices[k], v)) cbxEdit.SelectedIndex = k;
				}
				cbxEdit.Bounds = r;
				cbxEdit.SelectionChangeCommitted += new EventHandler(cbxEdit_Commit);
				cbxEdit.KeyDown += new KeyEventHandler(edit_KeyDown);
				Controls.Add(cbxEdit);
				cbxEdit.Focus();
				return;
			}
			txtEdit = new TextBox();
			txtEdit.BorderStyle = BorderStyle.None;
			txtEdit.Bounds = r;
			txtEdit.Text = GetValueText(i);
			txtEdit.KeyDown += new KeyEventHandler(edit_KeyDown);
			txtEdit.Leave += new EventHandler(txtEdit_Leave);
			Controls.Add(txtEdit);
			txtEdit.Focus();
			txtEdit.SelectAll();
		}
		/// <summary>Ends editing; with bCommit the text typed is stored.</summary>
		public void EndEdit(bool bCommit)
		{
			int i = nEditIndex;
			nEditIndex = -1;
			if (txtEdit != null)
			{
				TextBox t = txtEdit;
				txtEdit = null;
				string s = t.Text;
				Controls.Remove(t);
				t.Dispose();
				if (bCommit && i >= 0 && s != GetValueText(i)) SetValue(i, s);
			}
			if (cbxEdit != null)
			{
				ComboBox c = cbxEdit;
				cbxEdit = null;
				Controls.Remove(c);
				c.Dispose();
			}
			if (btnEdit != null)
			{
				Button b = btnEdit;
				btnEdit = null;
				Controls.Remove(b);
				b.Dispose();
			}
		}
		private void btnEdit_Click(object sender, EventArgs e)
		{
			int i = nEditIndex;
			EditWithDialog(i);
		}
		private void cbxEdit_Commit(object sender, EventArgs e)
		{
			int i = nEditIndex;
			ComboBox c = cbxEdit;
			if (c != null && i >= 0 && c.SelectedIndex >= 0)
			{
				object v = c.Items[c.SelectedIndex];
				EndEdit(false);
				SetValue(i, v);
			}
		}
		private void txtEdit_Leave(object sender, EventArgs e)
		{
			EndEdit(true);
		}
		private void edit_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				EndEdit(true);
				e.Handled = true;
				Focus();
			}
			else if (e.KeyCode == Keys.Escape)
			{
				EndEdit(false);
				e.Handled = true;
				Focus();
			}
		}
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			EndEdit(true);
			base.OnSelectedIndexChanged(e);
			if (SelectedIndex >= 0) BeginEdit(SelectedIndex);
		}
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (SelectedIndex >= 0)
			{
				clsPropertyDesc d = GetDesc(SelectedIndex);
				if (HasDialog(d)) EditWithDialog(SelectedIndex);
			}
		}
		#endregion

		#region drawing
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (bNoReDraw || e.Index < 0 || e.Index >= Items.Count) return;
			e.DrawBackground();
			Rectangle r = e.Bounds;
			int w = r.Width / 2;
			clsPropertyDesc d = GetDesc(e.Index);
			bool bSel = (e.State & DrawItemState.Selected) != 0;
			Color cName = bSel ? SystemColors.HighlightText : (IsReadOnly(d) ? SystemColors.GrayText : ForeColor);
			using (Brush b = new SolidBrush(cName))
			{
				e.Graphics.DrawString(Items[e.Index].ToString(), Font, b, new RectangleF(r.Left + 2, r.Top, w - 4, r.Height));
			}
			using (Pen p = new Pen(SystemColors.ControlDark))
			{
				e.Graphics.DrawLine(p, r.Left + w, r.Top, r.Left + w, r.Bottom);
				e.Graphics.DrawLine(p, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
			}
			object v = d == null || d.objProperty == null ? null : d.objProperty.getCoreValue();
			int x = r.Left + w + 2;
			if (v is Color)
			{
				using (Brush b = new SolidBrush((Color)v))
				{
					e.Graphics.FillRectangle(b, x, r.Top + 2, r.Height, r.Height - 4);
				}
				x += r.Height + 2;
			}
			using (Brush b = new SolidBrush(bSel ? SystemColors.HighlightText : ForeColor))
			{
				e.Graphics.DrawString(GetValueText(e.Index), Font, b, new RectangleF(x, r.Top, r.Right - x, r.Height));
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!bNoReDraw) base.OnPaint(e);
		}
		#endregion
	}
}
