// The interfaces performers implement for the page designer, and the page work delegate.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>Work done on a page of the page ring.</summary>
	public delegate void fnPageWork(EPForm page);

	/// <summary>A control whose design surface is covered by a window of its own.</summary>
	public interface ICoveredControl
	{
		/// <summary>The window that covers the control (null when it is not covered).</summary>
		Form GetCover();
	}

	/// <summary>A performer with steps that run before and after the page is laid out on loading.</summary>
	public interface IDeserialize2
	{
		/// <summary>Runs first, before OnDeserialize, when the performer is loaded or pasted.</summary>
		void OnDeserializeFirst0();
		/// <summary>Runs once the page is shown and sized.</summary>
		void OnDeserialize2();
	}

	/// <summary>A performer that decides how the designer may handle it with keys and the mouse.</summary>
	public interface IDesignKeyControl
	{
		bool AllowDelete{get;}
		bool AllowMenu{get;}
		bool AllowMove(int x0, int y0);
	}

	/// <summary>A performer that shows its drawings when it is selected in the designer.</summary>
	public interface IDesignSelectDraw
	{
		clsDrawingList Drawings();
	}

	/// <summary>A performer that has a designer control of its own.</summary>
	public interface IEPDesign
	{
		/// <summary>The control that designs it.</summary>
		Control desiner{get;}
		/// <summary>Called after the designer moved or sized it.</summary>
		void OnMoveSize();
		/// <summary>Called after it was put into another container.</summary>
		void OnChangeContainer();
	}
}
