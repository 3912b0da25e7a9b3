// LogicExpCtrl, dlgLogicExp: the condition (BoolValue) of a task or an action as the task, action,
// map and debugger windows show it: one line with the condition's text and a button that opens
// the editor, a list of comparisons and one edit row (AND/OR, left value, operator, right value).
// A value is typed as a constant or picked as a performer property through the program's chooser.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// The shown text always follows objValue: the constructor, the LogicExp setter and an accepted
	/// edit each replace or fill objValue and then call showText, so a new path that changes
	/// objValue must call showText too.
	/// </summary>
	public class LogicExpCtrl : UserControl
	{
		#region declarations
		private TextBox txtCondition;
		private Button btEdit;
		/// <summary>The condition shown (never shared with the caller).</summary>
		protected BoolValue objValue = new BoolValue();
		/// <summary>
		/// Only an accepted edit that differs sets this to true; the LogicExp setter and
		/// ResetChanged clear it, and the Changed setter can force either value.
		/// </summary>
		protected bool bChanged = false;
		protected TreeNode ndAttributes = null;

		public LogicExpCtrl()
		{
			this.txtCondition = new TextBox();
			this.btEdit = new Button();
			this.SuspendLayout();
			this.txtCondition.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.txtCondition.Multiline = true;
			this.txtCondition.ReadOnly = true;
			this.txtCondition.ScrollBars = ScrollBars.Vertical;
			this.txtCondition.Location = new Point(0, 0);
			this.txtCondition.Name = "txtCondition";
			this.txtCondition.Size = new Size(268, 32);
			this.txtCondition.TabIndex = 0;
			// The text box is read-only, so a double click on it opens the same editor as the
			// button.
			this.txtCondition.DoubleClick += new EventHandler(this.btEdit_Click);
			this.btEdit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btEdit.Location = new Point(270, 0);
			this.btEdit.Name = "btEdit";
			this.btEdit.Size = new Size(30, 22);
			this.btEdit.TabIndex = 1;
			this.btEdit.Text = "If...";
			this.btEdit.Click += new EventHandler(this.btEdit_Click);
			this.Controls.Add(this.txtCondition);
			this.Controls.Add(this.btEdit);
			this.Name = "LogicExpCtrl";
			this.Size = new Size(300, 32);
			this.ResumeLayout(false);
			// objValue starts with no comparisons, so a new control shows "(always)".
			showText();
		}
		#endregion

		#region properties
		/// <summary>
		/// The condition: a copy of the shown one, null when it has no comparisons. Setting it shows
		/// a copy and clears Changed.
		/// </summary>
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BoolValue LogicExp
		{
			get
			{
				// An empty condition comes back as null rather than an empty BoolValue, and
				// setting null builds an empty one, so null and empty both show "(always)".
				if (objValue.Count == 0) return null;
				return (BoolValue)objValue.Clone();
			}
			set
			{
				// Storing a clone means later changes to the caller's object do not reach the
				// control, and edits reach the caller only when it reads LogicExp again.
				objValue = value == null ? new BoolValue() : (BoolValue)value.Clone();
				bChanged = false;
				showText();
			}
		}
		/// <summary>True once the user changed the condition.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Changed
		{
			get { return bChanged; }
			set { bChanged = value; }
		}
		/// <summary>The tree node whose condition is shown (kept for the caller).</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeNode Attributes
		{
			get { return ndAttributes; }
			set { ndAttributes = value; }
		}
		public void ResetChanged()
		{
			bChanged = false;
		}
		#endregion

		private void showText()
		{
			txtCondition.Text = objValue.Count == 0 ? "(always)" : objValue.ToString();
		}
		/// <summary>Opens the editor; an OK with a different condition marks the control changed.</summary>
		private void btEdit_Click(object sender, EventArgs e)
		{
			// This keeps a disabled control from opening the editor through either the button or
			// the text box handler.
			if (!Enabled) return;
			using (dlgLogicExp dlg = new dlgLogicExp())
			{
				// LoadData clones objValue, so Cancel, or an OK with no difference, leaves the
				// shown condition untouched.
				dlg.LoadData(objValue);
				if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
				{
					BoolValue b = dlg.Result;
					// Difference is judged by text and count only. For example, adding a
					// comparison to one raises Count from 1 to 2 and marks the control changed. A
					// result with the same text and the same count keeps the old object, and
					// Changed keeps its earlier value.
					if (b.ToString() != objValue.ToString() || b.Count != objValue.Count)
					{
						// The dialog's Result is adopted without copying; it is the clone LoadData
						// made, so it is not shared with the caller.
						objValue = b;
						bChanged = true;
						showText();
					}
				}
			}
		}
	}

	/// <summary>The editor of a condition: its comparisons and one edit row.</summary>
	internal class dlgLogicExp : Form
	{
		#region declarations
		private ListBox lstConditions;
		private ComboBox cmbJoin;
		private TextBox txtLeft;
		private Button btLeft;
		private ComboBox cmbOperator;
		private TextBox txtRight;
		private Button btRight;
		private Button btAdd;
		private Button btUpdate;
		private Button btDelete;
		private Button btOK;
		private Button btCancel;

		/// <summary>The condition being edited.</summary>
		protected BoolValue objValue = new BoolValue();
		/// <summary>Operands picked as properties for the edit row; null when the text is a constant.</summary>
		protected clsPropPerformerProp propLeft = null;
		protected clsPropPerformerProp propRight = null;
		/// <summary>
		/// True while fillList rebuilds the list, so selection changes raised by the rebuild do not
		/// load a row.
		/// </summary>
		private bool bFilling = false;

		public dlgLogicExp()
		{
			InitializeComponent();
			// Index 0 is AND and index 1 is OR; rowCondition and loadRow map between the index and
			// enumLogicJoin by these positions.
			cmbJoin.Items.AddRange(new object[] { "AND", "OR" });
			cmbJoin.SelectedIndex = 0;
			// The operator list keeps the order of Enum.GetValues, because rowCondition, loadRow
			// and showButtons convert between combo index and enumLogicType2 with plain casts.
			foreach (enumLogicType2 op in Enum.GetValues(typeof(enumLogicType2)))
				cmbOperator.Items.Add(EPControl.LogicExp.OperatorText(op));
			cmbOperator.SelectedIndex = 0;
			// Nothing is selected and there are no comparisons yet, so Change, Delete and the join
			// box start disabled.
			showButtons();
		}
		#endregion

		/// <summary>Loads a copy of condition b.</summary>
		public void LoadData(BoolValue b)
		{
			objValue = b == null ? new BoolValue() : (BoolValue)b.Clone();
			// fillList runs before clearRow so the list and the button states match the loaded
			// copy before the edit row is reset.
			fillList();
			clearRow();
		}
		/// <summary>The edited condition.</summary>
		public BoolValue Result
		{
			get { return objValue; }
		}

		#region editing
		private void fillList()
		{
			bFilling = true;
			lstConditions.Items.Clear();
			for (int i = 0; i < objValue.Count; i++)
			{
				LogicCondition c = objValue[i];
				string s = c.ToString();
				// The first comparison's join has nothing before it and is not shown; joins And,
				// Or, And show as "a", "OR b", "AND c".
				if (i > 0) s = (c.Join == enumLogicJoin.Or ? "OR " : "AND ") + s;
				lstConditions.Items.Add(s);
			}
			bFilling = false;
			showButtons();
		}
		private void clearRow()
		{
			propLeft = null;
			propRight = null;
			txtLeft.Text = "";
			txtRight.Text = "";
			txtLeft.ReadOnly = false;
			txtRight.ReadOnly = false;
			cmbJoin.SelectedIndex = 0;
			cmbOperator.SelectedIndex = 0;
		}
		private void showButtons()
		{
			bool bSel = lstConditions.SelectedIndex >= 0;
			btUpdate.Enabled = bSel;
			btDelete.Enabled = bSel;
			// The join box is enabled only when the row would join an earlier comparison. With two
			// comparisons: nothing selected gives enabled, because Add appends; item 1 selected
			// gives enabled; item 0 selected gives disabled; an empty list gives disabled.
			cmbJoin.Enabled = objValue.Count > 0 && (!bSel || lstConditions.SelectedIndex > 0);
			// Math.Max maps an index of -1 (no selection) to the first operator.
			enumLogicType2 op = (enumLogicType2)Math.Max(0, cmbOperator.SelectedIndex);
			// eEmpty and eNotEmpty take no right value, so the right box and its button are
			// disabled.
			bool bRight = op != enumLogicType2.eEmpty && op != enumLogicType2.eNotEmpty;
			txtRight.Enabled = bRight;
			btRight.Enabled = bRight;
		}
		/// <summary>The comparison of the edit row: a picked property, or the typed text as a constant.</summary>
		private LogicCondition rowCondition()
		{
			LogicCondition c = new LogicCondition();
			c.Join = cmbJoin.SelectedIndex == 1 ? enumLogicJoin.Or : enumLogicJoin.And;
			c.Operator = (enumLogicType2)Math.Max(0, cmbOperator.SelectedIndex);
			// A picked property is cloned into the comparison, so later picks on the row do not
			// change stored comparisons; otherwise the typed text is stored as a string.
			c.Left = propLeft != null ? (object)propLeft.Clone() : txtLeft.Text;
			// A unary operator stores a null right value, even if text was typed.
			if (c.Operator == enumLogicType2.eEmpty || c.Operator == enumLogicType2.eNotEmpty)
				c.Right = null;
			else
				c.Right = propRight != null ? (object)propRight.Clone() : txtRight.Text;
			return c;
		}
		private void loadRow(LogicCondition c)
		{
			cmbJoin.SelectedIndex = c.Join == enumLogicJoin.Or ? 1 : 0;
			cmbOperator.SelectedIndex = (int)c.Operator;
			// These refer to the stored comparison's own objects without copying; they are never
			// changed in place, because pickProperty works on a clone and rowCondition stores
			// clones. An operand that is not a property leaves the field null and its box
			// editable.
			propLeft = c.Left as clsPropPerformerProp;
			propRight = c.Right as clsPropPerformerProp;
			txtLeft.Text = operandEditText(c.Left);
			txtRight.Text = operandEditText(c.Right);
			txtLeft.ReadOnly = propLeft != null;
			txtRight.ReadOnly = propRight != null;
		}
		private static string operandEditText(object o)
		{
			// A property shows its display string, null shows an empty box, and any other value
			// shows its ToString.
			clsProperty p = o as clsProperty;
			if (p != null) return p.ToDispString();
			if (o == null) return "";
			return o.ToString();
		}
		/// <summary>Picks a performer property through the program's chooser; false when cancelled.</summary>
		private bool pickProperty(ref clsPropPerformerProp prop)
		{
			// When no chooser is registered, picking does nothing and reports cancelled.
			if (clsAppGlobals.RequestProperty == null) return false;
			// The chooser gets a clone, so a cancelled pick leaves the current operand as it was.
			clsPropPerformerProp p = prop == null ? null : (clsPropPerformerProp)prop.Clone();
			object ret = null;
			if (!clsAppGlobals.RequestProperty(this, null, ref p, ref ret)) return false;
			// A chooser that reports success but returns no property counts as cancelled.
			if (p == null) return false;
			prop = p;
			return true;
		}

		private void lstConditions_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bFilling) return;
			LogicCondition c = objValue[lstConditions.SelectedIndex];
			if (c != null) loadRow(c);
			showButtons();
		}
		private void cmbOperator_SelectedIndexChanged(object sender, EventArgs e)
		{
			showButtons();
		}
		private void btLeft_Click(object sender, EventArgs e)
		{
			if (pickProperty(ref propLeft))
			{
				// Read-only marks the operand as picked: typed text would not count, because
				// rowCondition takes propLeft before the text.
				txtLeft.Text = propLeft.ToDispString();
				txtLeft.ReadOnly = true;
			}
		}
		private void btRight_Click(object sender, EventArgs e)
		{
			if (pickProperty(ref propRight))
			{
				txtRight.Text = propRight.ToDispString();
				txtRight.ReadOnly = true;
			}
		}
		/// <summary>A double click on a picked value turns it back into a typed constant.</summary>
		private void txtLeft_DoubleClick(object sender, EventArgs e)
		{
			// The display string stays in the box and is stored as typed constant text from now
			// on.
			propLeft = null;
			txtLeft.ReadOnly = false;
		}
		private void txtRight_DoubleClick(object sender, EventArgs e)
		{
			propRight = null;
			txtRight.ReadOnly = false;
		}
		private void btAdd_Click(object sender, EventArgs e)
		{
			// The new comparison goes at the end; its join shows only if earlier comparisons
			// exist.
			objValue.Add(rowCondition());
			fillList();
			clearRow();
			showButtons();
		}
		private void btUpdate_Click(object sender, EventArgs e)
		{
			int i = lstConditions.SelectedIndex;
			if (i < 0) return;
			// Replace keeps the position. fillList clears the list, so the selection is set again
			// afterwards; that raises lstConditions_SelectedIndexChanged, which reloads the row
			// from the stored comparison and refreshes the buttons.
			objValue.Replace(i, rowCondition());
			fillList();
			lstConditions.SelectedIndex = i;
		}
		private void btDelete_Click(object sender, EventArgs e)
		{
			int i = lstConditions.SelectedIndex;
			if (i < 0) return;
			// When the first comparison is removed, the new first one keeps its join, but fillList
			// does not display it.
			objValue.RemoveAt(i);
			fillList();
			clearRow();
			showButtons();
		}
		#endregion

		#region layout
		/// <summary>
		/// The edit row and the buttons are anchored to the bottom, and the list to all four sides,
		/// so resizing the window only makes the list taller or wider.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstConditions = new ListBox();
			this.cmbJoin = new ComboBox();
			this.txtLeft = new TextBox();
			this.btLeft = new Button();
			this.cmbOperator = new ComboBox();
			this.txtRight = new TextBox();
			this.btRight = new Button();
			this.btAdd = new Button();
			this.btUpdate = new Button();
			this.btDelete = new Button();
			this.btOK = new Button();
			this.btCancel = new Button();
			this.SuspendLayout();
			//
			// lstConditions
			//
			this.lstConditions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lstConditions.IntegralHeight = false;
			this.lstConditions.Location = new Point(0, 0);
			this.lstConditions.Name = "lstConditions";
			this.lstConditions.Size = new Size(300, 60);
			this.lstConditions.TabIndex = 0;
			this.lstConditions.SelectedIndexChanged += new EventHandler(this.lstConditions_SelectedIndexChanged);
			//
			// cmbJoin
			//
			this.cmbJoin.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.cmbJoin.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbJoin.Location = new Point(0, 64);
			this.cmbJoin.Name = "cmbJoin";
			this.cmbJoin.Size = new Size(48, 21);
			this.cmbJoin.TabIndex = 1;
			//
			// txtLeft
			//
			this.txtLeft.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.txtLeft.Location = new Point(50, 64);
			this.txtLeft.Name = "txtLeft";
			this.txtLeft.Size = new Size(74, 20);
			this.txtLeft.TabIndex = 2;
			this.txtLeft.DoubleClick += new EventHandler(this.txtLeft_DoubleClick);
			//
			// btLeft
			//
			this.btLeft.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btLeft.Location = new Point(124, 64);
			this.btLeft.Name = "btLeft";
			this.btLeft.Size = new Size(20, 20);
			this.btLeft.TabIndex = 3;
			this.btLeft.Text = "...";
			this.btLeft.Click += new EventHandler(this.btLeft_Click);
			//
			// cmbOperator
			//
			this.cmbOperator.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.cmbOperator.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbOperator.Location = new Point(146, 64);
			this.cmbOperator.Name = "cmbOperator";
			this.cmbOperator.Size = new Size(56, 21);
			this.cmbOperator.TabIndex = 4;
			this.cmbOperator.SelectedIndexChanged += new EventHandler(this.cmbOperator_SelectedIndexChanged);
			//
			// txtRight
			//
			this.txtRight.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.txtRight.Location = new Point(204, 64);
			this.txtRight.Name = "txtRight";
			this.txtRight.Size = new Size(74, 20);
			this.txtRight.TabIndex = 5;
			this.txtRight.DoubleClick += new EventHandler(this.txtRight_DoubleClick);
			//
			// btRight
			//
			this.btRight.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btRight.Location = new Point(278, 64);
			this.btRight.Name = "btRight";
			this.btRight.Size = new Size(20, 20);
			this.btRight.TabIndex = 6;
			this.btRight.Text = "...";
			this.btRight.Click += new EventHandler(this.btRight_Click);
			//
			// btAdd
			//
			this.btAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btAdd.Location = new Point(0, 88);
			this.btAdd.Name = "btAdd";
			this.btAdd.Size = new Size(64, 22);
			this.btAdd.TabIndex = 7;
			this.btAdd.Text = "Add";
			this.btAdd.Click += new EventHandler(this.btAdd_Click);
			//
			// btUpdate
			//
			this.btUpdate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btUpdate.Location = new Point(68, 88);
			this.btUpdate.Name = "btUpdate";
			this.btUpdate.Size = new Size(64, 22);
			this.btUpdate.TabIndex = 8;
			this.btUpdate.Text = "Change";
			this.btUpdate.Click += new EventHandler(this.btUpdate_Click);
			//
			// btDelete
			//
			this.btDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btDelete.Location = new Point(136, 88);
			this.btDelete.Name = "btDelete";
			this.btDelete.Size = new Size(64, 22);
			this.btDelete.TabIndex = 9;
			this.btDelete.Text = "Delete";
			this.btDelete.Click += new EventHandler(this.btDelete_Click);
			//
			// btOK
			//
			this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btOK.DialogResult = DialogResult.OK;
			this.btOK.Location = new Point(160, 118);
			this.btOK.Name = "btOK";
			this.btOK.Size = new Size(64, 22);
			this.btOK.TabIndex = 10;
			this.btOK.Text = "OK";
			//
			// btCancel
			//
			this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(232, 118);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(64, 22);
			this.btCancel.TabIndex = 11;
			this.btCancel.Text = "Cancel";
			//
			// dlgLogicExp
			//
			this.Controls.Add(this.lstConditions);
			this.Controls.Add(this.cmbJoin);
			this.Controls.Add(this.txtLeft);
			this.Controls.Add(this.btLeft);
			this.Controls.Add(this.cmbOperator);
			this.Controls.Add(this.txtRight);
			this.Controls.Add(this.btRight);
			this.Controls.Add(this.btAdd);
			this.Controls.Add(this.btUpdate);
			this.Controls.Add(this.btDelete);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(300, 144);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.MinimumSize = new Size(316, 170);
			this.Name = "dlgLogicExp";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Condition";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
