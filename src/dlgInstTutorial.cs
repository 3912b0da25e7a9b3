// dlgInstTutorial: installs help pages that are missing (File > Install Tutorial; Help > Tutorial
// or a performer reference when its page is not there) from a CAB file into the program's folder.
using System;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgInstTutorial : dlgInstFile
	{
		/// <summary>The CAB file of help pages offered; the tutorial when not set.</summary>
		private string sFilename = "Tutorial.cab";

		public dlgInstTutorial() : base(new clsUIMessages(6, 0, "System", 7500, "Install help"))
		{
			objMsg.SetDefault(0, "Install help");
			objMsg.SetDefault(1, "The help pages are not installed. Install them from this CAB file:");
			objMsg.SetDefault(2, "Install");
			objMsg.SetDefault(3, "File not found: ");
			objMsg.SetDefault(4, "Installed.");
			objMsg.SetDefault(5, "Help files|*.cab|All files|*.*");
			SetUIText();
		}

		protected override void SetUIText()
		{
			base.SetUIText();
			txtFile.Text = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), sFilename);
		}

		/// <summary>The CAB file to offer (e.g. "PerformerRef.cab"), looked for beside the program.</summary>
		public void SetFilename(string s)
		{
			sFilename = s;
			txtFile.Text = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), s);
		}

		/// <summary>Unpacks the help pages into the program's folder, where the help looks for them.</summary>
		protected override bool Install(string sFile)
		{
			string sErr;
			this.Cursor = Cursors.WaitCursor;
			ushort r = clsDistribution.ExtractCabFile(Path.GetDirectoryName(Application.ExecutablePath), sFile, out sErr);
			this.Cursor = Cursors.Default;
			if (r != 0)
			{
				clsAppGlobals.MsgBox(this, sErr, this.Text);
				return false;
			}
			clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 4), this.Text);
			return true;
		}
	}
}
