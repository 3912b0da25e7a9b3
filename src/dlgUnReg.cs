// dlgUnReg: File > Register on a registered copy: removes the registration from this computer.
using System;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgUnReg : dlgYesNo
	{
		private clsUIMessages objMsg = new clsUIMessages(5, 0, "System", 7580, "Unregister");

		public dlgUnReg()
		{
			objMsg.SetDefault(0, "Unregister");
			objMsg.SetDefault(1, "This copy of the program is registered. Remove the registration from this computer?");
			objMsg.SetDefault(2, "Yes");
			objMsg.SetDefault(3, "No");
			objMsg.SetDefault(4, "The registration is removed.");
			SetUIText(objMsg, false);
			this.btYes.DialogResult = DialogResult.None;
			this.btYes.Click += new System.EventHandler(this.btYes_Click);
		}

		/// <summary>Withdraws the registration of this copy: it runs as an unregistered one again.</summary>
		private void btYes_Click(object sender, System.EventArgs e)
		{
			frmMain.resetY();
			clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 4), this.Text);
			this.DialogResult = DialogResult.Yes;
			this.Close();
		}
	}
}
