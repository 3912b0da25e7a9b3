// Library: the list of library names shown in the library window (frmLib), kept in the program's
// settings in the registry (HKEY_CURRENT_USER\Software\EP\Settings\Library): "Count" and one
// "Lib<n>" value per library, in tree order.
using System;
using Microsoft.Win32;

namespace EP
{
	public class Library
	{
		private const string sKey = "Software\\EP\\Settings\\Library";
		private const string sCount = "Count";
		private const string sLibPrefix = "Lib";

		public Library()
		{
		}

		/// <summary>
		/// Number of stored library names. Setting it drops the names at and above the new count.
		/// </summary>
		public int Count
		{
			get
			{
				RegistryKey key = Registry.CurrentUser.OpenSubKey(sKey, false);
				if (key == null)
					return 0;
				try
				{
					object v = key.GetValue(sCount);
					if (v == null)
						return 0;
					int n = Convert.ToInt32(v);
					return n < 0 ? 0 : n;
				}
				catch
				{
					return 0;
				}
				finally
				{
					key.Close();
				}
			}
			set
			{
				int nOld = Count;
				RegistryKey key = Registry.CurrentUser.CreateSubKey(sKey);
				try
				{
					key.SetValue(sCount, value, RegistryValueKind.DWord);
					for (int i = value; i < nOld; i++)
					{
						key.DeleteValue(sLibPrefix + i.ToString(), false);
					}
				}
				finally
				{
					key.Close();
				}
			}
		}

		/// <summary>
		/// The name at index i; empty when none is stored there.
		/// </summary>
		public string GetLib(int i)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(sKey, false);
			if (key == null)
				return "";
			try
			{
				object v = key.GetValue(sLibPrefix + i.ToString());
				return v == null ? "" : v.ToString();
			}
			finally
			{
				key.Close();
			}
		}

		public void SetLib(int i, string sName)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(sKey);
			try
			{
				key.SetValue(sLibPrefix + i.ToString(), sName == null ? "" : sName, RegistryValueKind.String);
			}
			finally
			{
				key.Close();
			}
		}
	}
}
