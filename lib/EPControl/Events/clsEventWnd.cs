// clsEventWnd: the event list of the property window: one row an event of the performer with the
// name of the task or action bound to it. A double click (or Enter) lets the user choose the
// handler through the program (clsAppGlobals.OnSelectHandler); Delete removes it
// (clsAppGlobals.OnDeleteHandler). The rows are the IEvent objects themselves.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	public class clsEventWnd : ListBox
	{
		protected IPerformer objPerf = null;

		public clsEventWnd()
		{
			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.IntegralHeight = false;
		}

		public IPerformer objPerformer
		{
			get { return objPerf; }
		}
		public void setPerformer(IPerformer p)
		{
			objPerf = p;
			LoadItems();
		}
		public void RemovePerformer()
		{
			objPerf = null;
			Items.Clear();
		}
		/// <summary>Lists the performer's events again (their handlers may have changed).</summary>
		public void LoadItems()
		{
			int nSel = SelectedIndex;
			BeginUpdate();
			try
			{
				Items.Clear();
				if (objPerf == null) return;
				int n = objPerf.getEventCount();
				for (int i = 0; i < n; i++)
				{
					IEvent ev = objPerf.getEventByIndex(i);
					if (ev != null) Items.Add(ev);
				}
			}
			finally
			{
				EndUpdate();
			}
			if (nSel >= 0 && nSel < Items.Count) SelectedIndex = nSel;
		}
		/// <summary>The event of row i, or null.</summary>
		public IEvent GetEvent(int i)
		{
			return i >= 0 && i < Items.Count ? Items[i] as IEvent : null;
		}
		/// <summary>"event name" of row i as the list shows it.</summary>
		public string GetEventName(int i)
		{
			IEvent ev = GetEvent(i);
			if (ev == null || objPerf == null) return "";
			string s = objPerf.getEventNameByID(ev.ID);
			return s == null ? ev.ID.ToString() : s;
		}

		/// <summary>Lets the user choose the handler of row i; true when it was changed.</summary>
		public bool SelectHandler(int i)
		{
			IEvent ev = GetEvent(i);
			if (ev == null || objPerf == null || clsAppGlobals.OnSelectHandler == null) return false;
			bool bRet = false;
			try
			{
				bRet = clsAppGlobals.OnSelectHandler(objPerf, ev);
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
			if (bRet && clsAppGlobals.OnSetHandler != null) clsAppGlobals.OnSetHandler(objPerf, ev);
			Invalidate();
			return bRet;
		}
		/// <summary>Removes the handler of row i.</summary>
		public bool DeleteHandler(int i)
		{
			IEvent ev = GetEvent(i);
			if (ev == null || objPerf == null || !ev.hasHandler() || clsAppGlobals.OnDeleteHandler == null) return false;
			bool bRet = false;
			try
			{
				bRet = clsAppGlobals.OnDeleteHandler(objPerf, ev);
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
			if (clsAppGlobals.OnSetHandler != null) clsAppGlobals.OnSetHandler(objPerf, ev);
			Invalidate();
			return bRet;
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (SelectedIndex >= 0 && !clsAppGlobals.RunMode) SelectHandler(SelectedIndex);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (SelectedIndex < 0 || clsAppGlobals.RunMode) return;
			if (e.KeyCode == Keys.Enter)
			{
				SelectHandler(SelectedIndex);
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Delete)
			{
				DeleteHandler(SelectedIndex);
				e.Handled = true;
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= Items.Count) return;
			e.DrawBackground();
			Rectangle r = e.Bounds;
			int w = r.Width / 2;
			bool bSel = (e.State & DrawItemState.Selected) != 0;
			IEvent ev = GetEvent(e.Index);
			using (Brush b = new SolidBrush(bSel ? SystemColors.HighlightText : ForeColor))
			{
				e.Graphics.DrawString(GetEventName(e.Index), Font, b, new RectangleF(r.Left + 2, r.Top, w - 4, r.Height));
				string sHandler = ev == null ? "" : ev.handlerName();
				e.Graphics.DrawString(sHandler, Font, b, new RectangleF(r.Left + w + 2, r.Top, r.Width - w - 2, r.Height));
			}
			using (Pen p = new Pen(SystemColors.ControlDark))
			{
				e.Graphics.DrawLine(p, r.Left + w, r.Top, r.Left + w, r.Bottom);
				e.Graphics.DrawLine(p, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
			}
		}
	}
}
