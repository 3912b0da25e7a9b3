// EPSTDEventArgs: the arguments of a performer event. The parameters are property objects, so an
// action can take one of them as a parameter value (event data); EventID is the event that fired.
using System;
using System.Collections;

namespace EPControl
{
	[Serializable]
	public class EPSTDEventArgs : EventArgs
	{
		protected ArrayList parameters = new ArrayList();
		protected int nEventID = -1;

		public EPSTDEventArgs()
		{
		}
		/// <summary>Arguments holding the given parameter values.</summary>
		public EPSTDEventArgs(params object[] values)
		{
			if (values != null)
			{
				foreach (object v in values) AddParameter(v);
			}
		}

		public int EventID
		{
			get { return nEventID; }
			set { nEventID = value; }
		}

		/// <summary>Adds a parameter holding the value and returns it.</summary>
		public clsProperty AddParameter(object value)
		{
			clsProperty p = value as clsProperty;
			if (p == null) p = new clsProperty(value);
			parameters.Add(p);
			return p;
		}
		public int getParameterCount()
		{
			return parameters.Count;
		}
		/// <summary>The n-th parameter, or null when there is none.</summary>
		public clsProperty getParameterByIndex(int n)
		{
			if (n < 0 || n >= parameters.Count) return null;
			return (clsProperty)parameters[n];
		}
		public clsProperty this[int n]
		{
			get { return getParameterByIndex(n); }
		}
	}

	/// <summary>Mouse event arguments: 0 the button (MouseButtons), 1 x, 2 y, 3 clicks, 4 wheel delta.</summary>
	[Serializable]
	public class EPMouseEventArgs : EPSTDEventArgs
	{
		public EPMouseEventArgs()
		{
			AddParameter(System.Windows.Forms.MouseButtons.None);
			AddParameter(0);
			AddParameter(0);
			AddParameter(0);
			AddParameter(0);
		}
		public EPMouseEventArgs(System.Windows.Forms.MouseEventArgs e) : this()
		{
			if (e != null)
			{
				this[0].setProperty(e.Button);
				this[1].setProperty(e.X);
				this[2].setProperty(e.Y);
				this[3].setProperty(e.Clicks);
				this[4].setProperty(e.Delta);
			}
		}
	}

	/// <summary>Key event arguments: 0 the key code (Keys), 1 Shift, 2 Control, 3 Alt (bool).</summary>
	[Serializable]
	public class EPKeyEventArgs : EPSTDEventArgs
	{
		public EPKeyEventArgs()
		{
			AddParameter(System.Windows.Forms.Keys.None);
			AddParameter(false);
			AddParameter(false);
			AddParameter(false);
		}
		public EPKeyEventArgs(System.Windows.Forms.KeyEventArgs e) : this()
		{
			if (e != null)
			{
				this[0].setProperty(e.KeyCode);
				this[1].setProperty(e.Shift);
				this[2].setProperty(e.Control);
				this[3].setProperty(e.Alt);
			}
		}
	}
}
