// clsUIMenuitem: the menu item that opens the translation of the UI texts of a window; it carries the
// text sets to translate and the window that asked.
using System;
using System.Windows.Forms;

namespace EPControl
{
	public class clsUIMenuitem : MenuItem
	{
		private IUIText[] texts;
		private Form caller;

		public clsUIMenuitem(string sText, IUIText[] objUITexts, Form frmCaller) : base(sText)
		{
			texts = objUITexts;
			caller = frmCaller;
		}
		/// <summary>The text sets to translate.</summary>
		public IUIText[] objUITexts { get { return texts; } }
		/// <summary>The window the translation was asked from (owner of the translation dialog).</summary>
		public Form frmCaller { get { return caller; } }
		/// <summary>Hands the item to the program's translation dialog.</summary>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			// The texts offered are written into the UI text database first, so that they can be
			// translated there.
			if(clsAppGlobals.objUIText != null && clsAppGlobals.objUIText.DBOK)
				clsAppGlobals.objUIText.CheckDefaultText(texts, false);
			if(clsAppGlobals.OnTranslate != null)
				clsAppGlobals.OnTranslate(this);
		}
	}
}
