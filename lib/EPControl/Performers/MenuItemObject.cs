// MenuItemObject, callerData: a menu item that carries an object for its click handler, and the performer with
// the window it was chosen in.
using System;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// A menu item with any object attached (a page ID, a map object, a callerData ...).
	/// </summary>
	public class MenuItemObject : MenuItem
	{
		/// <summary>The object the click handler works on.</summary>
		public object data = null;

		public MenuItemObject(string text) : base(text)
		{
		}
	}

	/// <summary>
	/// A performer and the window a menu was opened for it in.
	/// </summary>
	public class callerData
	{
		private IPerformer objPerformer;
		private Form frmCaller;

		public callerData(IPerformer performer, Form frmOwner)
		{
			objPerformer = performer;
			frmCaller = frmOwner;
		}
		/// <summary>The performer.</summary>
		public object p
		{
			get{return objPerformer;}
		}
		/// <summary>The window that owns the performer.</summary>
		public Form form
		{
			get{return frmCaller;}
		}
	}
}
