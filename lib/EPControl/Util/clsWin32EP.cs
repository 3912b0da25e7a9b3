// clsWin32EP: keyboard state and window lookup for the design surface, done with Windows Forms
// instead of the system calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	public static class clsWin32EP
	{
		/// <summary>True while a Shift key is held.</summary>
		public static bool ShiftKeyDown()
		{
			return (Control.ModifierKeys & Keys.Shift) != 0;
		}

		/// <summary>
		/// Handle of the innermost visible window of this program at screen point p (the topmost
		/// open form containing it, then its deepest child there); 0 when there is none.
		/// </summary>
		public static int WindowFromPoint(Point p)
		{
			Form top = null;
			FormCollection forms = Application.OpenForms;
			// the form activated last is the best guess for the topmost one
			Form active = Form.ActiveForm;
			if (active != null && active.Visible && active.Bounds.Contains(p))
				top = active;
			for (int i = forms.Count - 1; top == null && i >= 0; i--)
			{
				Form f = forms[i];
				if (f.Visible && !f.IsDisposed && f.Bounds.Contains(p))
				{
					if (top == null || f.TopMost)
						top = f;
				}
			}
			if (top == null) return 0;
			Control c = top;
			while (true)
			{
				Point pc = c.PointToClient(p);
				Control child = c.GetChildAtPoint(pc, GetChildAtPointSkip.Invisible);
				if (child == null) break;
				c = child;
			}
			return (int)c.Handle;
		}
	}
}
