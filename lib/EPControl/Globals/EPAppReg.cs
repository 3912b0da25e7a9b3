// EPAppReg: the program's own settings in the registry, one key per section (e.g. "Config", "Release"):
// HKEY_CURRENT_USER\Software\EP\Settings\<section>, beside the keys of the applications (Software\EP\<application>).
using System;
using Microsoft.Win32;

namespace EPControl
{
	public class EPAppReg
	{
		private string sKey;

		/// <summary>The settings of one section of the program.</summary>
		public EPAppReg(string sSection)
		{
			sKey = "Software\\EP\\Settings\\" + sSection;
		}
		public void SetRegValue(string sName, int nValue)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(sKey);
			try
			{
				key.SetValue(sName, nValue);
			}
			finally
			{
				key.Close();
			}
		}
		/// <summary>The number sName; 0 when it is not set.</summary>
		public int GetRegValueInt(string sName)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(sKey, false);
			if(key == null)
				return 0;
			try
			{
				object v = key.GetValue(sName);
				if(v == null)
					return 0;
				return Convert.ToInt32(v);
			}
			catch(FormatException)
			{
				return 0;
			}
			finally
			{
				key.Close();
			}
		}
		/// <summary>The flag sName; false when it is not set.</summary>
		public bool GetRegValueBool(string sName)
		{
			return GetRegValueInt(sName) != 0;
		}
		/// <summary>A flag is stored as 1 (true) or 0 (false).</summary>
		public void SetRegValue(string sName, bool bValue)
		{
			SetRegValue(sName, bValue ? 1 : 0);
		}
	}
}
