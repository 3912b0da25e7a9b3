// clsPerformerList: the list box of a page's non-visual performers (the non-UI window of the page designer).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// Lists the performers of a page that are not controls, with their icons and names.
	/// </summary>
	public class clsPerformerList : ListBox
	{
		private int nMouseOn = -1;

		public clsPerformerList()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			ItemHeight = 18;
		}

		/// <summary>The index of the item under the mouse (-1: none).</summary>
		public int nIndexMouseOn
		{
			get{return nMouseOn;}
		}

		/// <summary>Fills the list with the non-visual performers of the page.</summary>
		public void AddTypes(EPForm frmOwner)
		{
			BeginUpdate();
			Items.Clear();
			if(frmOwner != null && frmOwner.Children != null)
			{
				IPerformer[] ps = frmOwner.Children;
				for(int i = 0; i < ps.Length; i++)
				{
					if(ps[i] == null || ps[i] is Control || ps[i] is clsDrawing)
						continue;
					// A wrapped control is placed on the page; only wrapped components are listed.
					if(PerformerWrapper.WrappedObject(ps[i]) is Control)
						continue;
					Items.Add(ps[i]);
				}
			}
			EndUpdate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			nMouseOn = IndexFromPoint(e.X, e.Y);
			if(nMouseOn == ListBox.NoMatches)
				nMouseOn = Items.Count;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			nMouseOn = IndexFromPoint(e.X, e.Y);
			if(nMouseOn == ListBox.NoMatches)
				nMouseOn = Items.Count;
			base.OnMouseDown(e);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if(e.Index >= 0 && e.Index < Items.Count)
			{
				Iepid p = Items[e.Index] as Iepid;
				int x = e.Bounds.Left + 2;
				if(p != null && p.ImageIcon != null)
					e.Graphics.DrawImage(p.ImageIcon, x, e.Bounds.Top + 1, 16, 16);
				x += 20;
				string s = p == null ? Items[e.Index].ToString() : p.InstanceName;
				using(Brush b = new SolidBrush(e.ForeColor))
				{
					e.Graphics.DrawString(s, e.Font, b, x, e.Bounds.Top + 2);
				}
			}
			e.DrawFocusRectangle();
		}
	}
}
