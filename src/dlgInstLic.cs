// dlgInstLic: installs a licence issued for a licence request (File > Register once a request is
// ready). The licence check stays in force: validation here always refuses.
using System;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgInstLic : dlgInstFile
	{
		public dlgInstLic() : base(new clsUIMessages(6, 0, "System", 7560, "Install licence"))
		{
			objMsg.SetDefault(0, "Install licence");
			objMsg.SetDefault(1, "Choose the licence file issued for this computer:");
			objMsg.SetDefault(2, "Install");
			objMsg.SetDefault(3, "File not found: ");
			objMsg.SetDefault(4, "The licence is not valid for this computer. It has not been installed.");
			objMsg.SetDefault(5, "Licence files|*.lic|All files|*.*");
			SetUIText();
		}

		/// <summary>Shows the licence installation dialog over owner.</summary>
		public void Start(Form owner)
		{
			clsAppGlobals.ShowModule(this, owner);
			this.Dispose();
		}

		/// <summary>
		/// Checks the licence file against the issuer's signature. No issuer key is held here, so
		/// no licence passes: it is refused and nothing changes.
		/// </summary>
		protected override bool Install(string sFile)
		{
			if (!validate(File.ReadAllBytes(sFile)))
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 4), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		/// <summary>Licence validation: always refuses here.</summary>
		private static bool validate(byte[] licence)
		{
			return false;
		}
	}
}
