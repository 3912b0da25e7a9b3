// ToolBoxGac: the toolbox tab of .NET components: the public components of the framework's Windows
// Forms library, and those of assemblies the user adds ("Add items...", remembered in the registry
// under HKEY_CURRENT_USER\Software\EP\ToolBox, value GacAssemblies). Dropping one on a page makes a
// performer wrapping a new object of that type.
using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EPToolBox
{
	public class ToolBoxGac : ToolBoxTab
	{
		const string KEY = "Software\\EP\\ToolBox";
		const string VAL_Assemblies = "GacAssemblies";

		public ToolBoxGac() : base()
		{
			_caption = ".NET Components";
		}

		public override void LoadItems()
		{
			base.LoadItems();
			AddTypesOfAssembly(typeof(Control).Assembly);
			string[] files = savedAssemblies();
			for (int i = 0; i < files.Length; i++)
			{
				try
				{
					AddTypesOfAssembly(Assembly.LoadFrom(files[i]));
				}
				catch (Exception)
				{
					// an added assembly that is gone is left out
				}
			}
		}

		protected override void OnAddNewItemUI(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Assemblies (*.dll;*.exe)|*.dll;*.exe|All files|*.*";
			if (dlg.ShowDialog(Parent) != DialogResult.OK)
				return;
			try
			{
				Assembly a = Assembly.LoadFrom(dlg.FileName);
				AddTypesOfAssembly(a);
				string[] files = savedAssemblies();
				if (Array.IndexOf(files, dlg.FileName) < 0)
				{
					string[] n = new string[files.Length + 1];
					files.CopyTo(n, 0);
					n[files.Length] = dlg.FileName;
					RegistryKey k = Registry.CurrentUser.CreateSubKey(KEY);
					k.SetValue(VAL_Assemblies, n, RegistryValueKind.MultiString);
					k.Close();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(Parent, ex.Message, _caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private static string[] savedAssemblies()
		{
			RegistryKey k = Registry.CurrentUser.OpenSubKey(KEY, false);
			if (k == null)
				return new string[0];
			try
			{
				string[] s = k.GetValue(VAL_Assemblies) as string[];
				return s == null ? new string[0] : s;
			}
			finally
			{
				k.Close();
			}
		}
	}
}
