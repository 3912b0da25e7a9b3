// clsIPerformerTypes: the performer types of all loaded DLLs (clsAppGlobals.PerformerFactory): the toolbox,
// the explorer and the page designer create performers from it; types are added and removed by whole DLLs.
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// The performer types: every exported, non-abstract class with a public parameterless
	/// constructor that implements IPerformer (except the page itself and the wrapper of plain objects).
	/// </summary>
	public class clsIPerformerTypes : clsTypes
	{
		public clsIPerformerTypes()
		{
		}

		/// <summary>The single instance (clsAppGlobals.PerformerFactory).</summary>
		public static clsIPerformerTypes Factory
		{
			get{return (clsIPerformerTypes)GetTypesInstance(typeof(clsIPerformerTypes));}
		}

		public override bool IsLoadable(Type tp)
		{
			if(!tp.IsClass || tp.IsAbstract || !tp.IsPublic)
				return false;
			if(!typeof(IPerformer).IsAssignableFrom(tp))
				return false;
			if(typeof(EPForm).IsAssignableFrom(tp) || tp.FullName == PerformerWrapper.WRAPPERTYPE)
				return false;
			return tp.GetConstructor(Type.EmptyTypes) != null;
		}

		/// <summary>
		/// Lets the user pick DLLs and adds their performer types. OK: types were added; Cancel: the user
		/// cancelled or no file held a performer type.
		/// </summary>
		public DialogResult ShowAddDialog(Form owner)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Performer libraries (*.dll)|*.dll";
			dlg.Multiselect = true;
			dlg.CheckFileExists = true;
			if(dlg.ShowDialog(owner) != DialogResult.OK)
				return DialogResult.Cancel;
			ArrayList added = new ArrayList();
			string sBad = "";
			for(int i = 0; i < dlg.FileNames.Length; i++)
			{
				// Stored the way the program stores the DLLs beside ep.exe (frmMain.LoadAssembly).
				string path = System.IO.Path.GetFullPath(dlg.FileNames[i]);
				clsTypeAssembly ta = null;
				try
				{
					clsAssemblyReg reg = new clsAssemblyReg(0, path, 1);
					if(reg.LoadedAssembly != null)
						ta = collectTypes(reg);
				}
				catch(Exception)
				{
					ta = null;
				}
				if(ta == null || ta.Count == 0)
					sBad += "\n" + dlg.FileNames[i];
				else
					added.Add(ta);
			}
			if(sBad.Length > 0)
				clsAppGlobals.MsgBox(owner, "No performer types in:" + sBad, "Performers");
			if(added.Count == 0)
				return DialogResult.Cancel;
			clsTypeAssembly[] arr = (clsTypeAssembly[])added.ToArray(typeof(clsTypeAssembly));
			// The program stores them and gives each its database ID.
			if(clsAppGlobals.OnSaveAssemblies != null)
				clsAppGlobals.OnSaveAssemblies(arr);
			for(int i = 0; i < arr.Length; i++)
				AddTypeAssembly(arr[i]);
			return DialogResult.OK;
		}

		/// <summary>
		/// Removes the performer types of a DLL after checking that no page and not the application
		/// uses them. True when they were removed.
		/// </summary>
		public bool ShowDelDialog(Form owner, clsTypeAssembly objTA)
		{
			if(objTA == null)
				return false;
			string[] users = null;
			if(clsAppGlobals.OnCheckAssemblyUsage != null)
			{
				dlgDelType dlg = new dlgDelType();
				dlg.Text = objTA.ToString();
				dlg.Show(owner);
				try
				{
					users = clsAppGlobals.OnCheckAssemblyUsage(objTA, dlg);
				}
				finally
				{
					dlg.Dispose();
				}
			}
			// The program has shown where the DLL is used.
			if(users != null && users.Length > 0)
				return false;
			if(clsAppGlobals.MsgBox(owner, "Remove " + objTA.ToString() + " and its performer types?", "Performers", MessageBoxButtons.YesNo) != DialogResult.Yes)
				return false;
			if(clsAppGlobals.OnRemoveAssembly != null)
				clsAppGlobals.OnRemoveAssembly(objTA.AssemblyID);
			else
				RemoveAssembly(objTA.AssemblyID);
			return true;
		}

		private clsTypeAssembly collectTypes(clsAssemblyReg reg)
		{
			clsTypeAssembly ta = new clsTypeAssembly(reg, InterfaceName);
			Type[] tps;
			try
			{
				tps = reg.LoadedAssembly.GetExportedTypes();
			}
			catch(Exception)
			{
				return null;
			}
			for(int i = 0; i < tps.Length; i++)
			{
				if(IsLoadable(tps[i]))
					ta.AddType(tps[i]);
			}
			return ta;
		}
	}
}
