// clsMethodMenuItem: a menu item standing for one method of a performer; clicking it creates an
// action calling that method (the created action is left in objAct).
using System;
using System.Windows.Forms;

namespace EPControl
{
	public class clsMethodMenuItem : MenuItem
	{
		/// <summary>The performer whose method the item stands for.</summary>
		public IPerformer p = null;
		public clsMethod method = null;
		/// <summary>The library item the action is created in; null for the project.</summary>
		public LibItemData objLib = null;
		/// <summary>The action created through the item; null when none was created.</summary>
		public clsAction objAct = null;
		/// <summary>The window the action dialogs are shown over.</summary>
		public Form frmCaller = null;

		public clsMethodMenuItem(string text) : base(text)
		{
		}
	}
}
