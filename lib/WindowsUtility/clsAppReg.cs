// clsAppReg: registry values of the open application (project). They live under
// HKEY_CURRENT_USER\Software\EP\<application>\<sKey>, where <application> is the project file
// (clsAppReg.sPrjFile) made into one key name; with no project open the application level is left out.
using System;
using Microsoft.Win32;

namespace WindowsUtility
{
	public class clsAppReg
	{
		/// <summary>
		/// The project file of the open application; set when a project is opened or created.
		/// </summary>
		public static string sPrjFile = "";

		/// <summary>
		/// The key below the application level (levels separated by a backslash).
		/// </summary>
		protected string sKey = "";

		public clsAppReg(string subKey)
		{
			sKey = subKey == null ? "" : subKey;
		}

		/// <summary>
		/// Full key path below HKEY_CURRENT_USER.
		/// </summary>
		protected string FullKeyPath
		{
			get
			{
				return WinUtilEP.KeyPath(WinUtilEP.KeyName(sPrjFile) + "\\" + sKey);
			}
		}

		private RegistryKey OpenKey(bool bWrite)
		{
			if (bWrite)
				return Registry.CurrentUser.CreateSubKey(FullKeyPath);
			return Registry.CurrentUser.OpenSubKey(FullKeyPath, false);
		}

		private object GetValue(string name)
		{
			RegistryKey key = OpenKey(false);
			if (key == null)
				return null;
			try
			{
				return key.GetValue(name);
			}
			finally
			{
				key.Close();
			}
		}

		private void SetValue(string name, object value, RegistryValueKind kind)
		{
			RegistryKey key = OpenKey(true);
			try
			{
				key.SetValue(name, value, kind);
			}
			finally
			{
				key.Close();
			}
		}

		/// <summary>
		/// "" when the value is absent (callers such as SetupWizard use the text as it comes).
		/// </summary>
		public string GetRegValueString(string name)
		{
			object v = GetValue(name);
			if (v == null)
				return "";
			return v.ToString();
		}

		/// <summary>
		/// 0 when the value is absent or not a number.
		/// </summary>
		public int GetRegValueInt(string name)
		{
			object v = GetValue(name);
			if (v == null)
				return 0;
			if (v is int)
				return (int)v;
			try
			{
				return Convert.ToInt32(v);
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// false when the value is absent.
		/// </summary>
		public bool GetRegValueBool(string name)
		{
			object v = GetValue(name);
			if (v == null)
				return false;
			if (v is int)
				return (int)v != 0;
			string s = v.ToString().Trim();
			bool b;
			if (bool.TryParse(s, out b))
				return b;
			int n;
			if (int.TryParse(s, out n))
				return n != 0;
			return false;
		}

		/// <summary>
		/// null when the value is absent or not binary.
		/// </summary>
		public byte[] GetRegValueBytes(string name)
		{
			return GetValue(name) as byte[];
		}

		public bool HasValue(string name)
		{
			return GetValue(name) != null;
		}

		public void SetRegValue(string name, string value)
		{
			SetValue(name, value == null ? "" : value, RegistryValueKind.String);
		}

		public void SetRegValue(string name, int value)
		{
			SetValue(name, value, RegistryValueKind.DWord);
		}

		public void SetRegValue(string name, bool value)
		{
			SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
		}

		public void SetRegValue(string name, byte[] value)
		{
			if (value == null)
			{
				RegistryKey key = OpenKey(false);
				if (key != null)
				{
					key.Close();
					key = OpenKey(true);
					try
					{
						key.DeleteValue(name, false);
					}
					finally
					{
						key.Close();
					}
				}
				return;
			}
			SetValue(name, value, RegistryValueKind.Binary);
		}

		/// <summary>
		/// Removes the key with its values and subkeys.
		/// </summary>
		protected void DeleteKey()
		{
			try
			{
				Registry.CurrentUser.DeleteSubKeyTree(FullKeyPath);
			}
			catch (ArgumentException)
			{
				// the key does not exist
			}
		}

		protected bool HasKey()
		{
			RegistryKey key = OpenKey(false);
			if (key == null)
				return false;
			key.Close();
			return true;
		}

		/// <summary>
		/// A subkey of this key; writable opens it for writing and creates it when missing.
		/// null when it does not exist and writable is false. The caller closes it.
		/// </summary>
		protected RegistryKey GetSubKey(string name, bool writable)
		{
			string kn = WinUtilEP.KeyName(name);
			string path = FullKeyPath + "\\" + kn;
			if (writable)
			{
				rememberSubKeyName(kn);
				return Registry.CurrentUser.CreateSubKey(path);
			}
			return Registry.CurrentUser.OpenSubKey(path, false);
		}

		/// <summary>
		/// Value holding the subkey names as they were written: Mono's registry gives subkey names
		/// back in lower case, so GetSubKeyNames restores their case from this list.
		/// </summary>
		const string VAL_SubKeyNames = "SubKeyNames";

		private void rememberSubKeyName(string kn)
		{
			RegistryKey key = OpenKey(true);
			try
			{
				string[] names = key.GetValue(VAL_SubKeyNames) as string[];
				if (names == null)
					names = new string[0];
				if (Array.IndexOf(names, kn) < 0)
				{
					string[] a = new string[names.Length + 1];
					names.CopyTo(a, 0);
					a[names.Length] = kn;
					key.SetValue(VAL_SubKeyNames, a, RegistryValueKind.MultiString);
				}
			}
			finally
			{
				key.Close();
			}
		}

		/// <summary>
		/// Names of the subkeys (in the case they were written with), or null when the key does not
		/// exist.
		/// </summary>
		protected string[] GetSubKeyNames()
		{
			RegistryKey key = OpenKey(false);
			if (key == null)
				return null;
			try
			{
				string[] names = key.GetSubKeyNames();
				string[] written = key.GetValue(VAL_SubKeyNames) as string[];
				if (names != null && written != null)
				{
					for (int i = 0; i < names.Length; i++)
					{
						for (int j = 0; j < written.Length; j++)
						{
							if (string.Equals(names[i], written[j], StringComparison.OrdinalIgnoreCase))
							{
								names[i] = written[j];
								break;
							}
						}
					}
				}
				return names;
			}
			finally
			{
				key.Close();
			}
		}
	}
}
