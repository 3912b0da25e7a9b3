// WinUtilEP: the program's registry helper for the design environment. Values live under
// HKEY_CURRENT_USER\Software\EP\<sKey> (Mono keeps the registry in files under the user's home).
// A key of the form "{application}\DefaultProperties" gives the per-application branch; the
// application part (a project file path) is turned into one key name, see KeyPath.
using System;
using Microsoft.Win32;

namespace WindowsUtility
{
	public class WinUtilEP
	{
		/// <summary>
		/// The branch under HKEY_CURRENT_USER that holds every value of the program.
		/// </summary>
		public const string BaseKey = "Software\\EP";

		/// <summary>
		/// The key below BaseKey, levels separated by a backslash.
		/// </summary>
		protected string sKey = "";

		public WinUtilEP(string subKey)
		{
			sKey = subKey;
		}

		/// <summary>
		/// Full key path below HKEY_CURRENT_USER for a key below BaseKey. Each level is one key
		/// name: a slash or colon inside a level (e.g. a project file path used as the application
		/// level) becomes an underscore, and empty levels are dropped.
		/// </summary>
		public static string KeyPath(string subKey)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(BaseKey);
			if (subKey != null)
			{
				string[] levels = subKey.Split('\\');
				for (int i = 0; i < levels.Length; i++)
				{
					string s = KeyName(levels[i]);
					if (s.Length > 0)
					{
						sb.Append('\\');
						sb.Append(s);
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// One registry key name made from any text (e.g. a file path).
		/// </summary>
		public static string KeyName(string s)
		{
			if (s == null)
				return "";
			s = s.Trim();
			return s.Replace('/', '_').Replace(':', '_').Replace('\\', '_');
		}

		/// <summary>
		/// Opens the key of this helper; creates it when bWrite is true.
		/// </summary>
		protected virtual RegistryKey OpenKey(bool bWrite)
		{
			string path = KeyPath(sKey);
			if (bWrite)
				return Registry.CurrentUser.CreateSubKey(path);
			return Registry.CurrentUser.OpenSubKey(path, false);
		}

		public byte[] GetRegValueBytes(string name)
		{
			RegistryKey key = OpenKey(false);
			if (key == null)
				return null;
			try
			{
				return key.GetValue(name) as byte[];
			}
			finally
			{
				key.Close();
			}
		}

		public void SetRegValue(string name, byte[] value)
		{
			RegistryKey key = OpenKey(true);
			try
			{
				if (value == null)
					key.DeleteValue(name, false);
				else
					key.SetValue(name, value, RegistryValueKind.Binary);
			}
			finally
			{
				key.Close();
			}
		}

		/// <summary>
		/// Stores the full time (ticks), so a read gives back exactly the value written.
		/// </summary>
		public void SetRegValue(string name, DateTime value)
		{
			RegistryKey key = OpenKey(true);
			try
			{
				key.SetValue(name, value.Ticks, RegistryValueKind.QWord);
			}
			finally
			{
				key.Close();
			}
		}

		/// <summary>
		/// DateTime.MinValue when the value is absent or not a time.
		/// </summary>
		public DateTime GetRegValueDateTime(string name)
		{
			RegistryKey key = OpenKey(false);
			if (key == null)
				return DateTime.MinValue;
			try
			{
				object v = key.GetValue(name);
				if (v == null)
					return DateTime.MinValue;
				if (v is long || v is int)
				{
					long ticks = Convert.ToInt64(v);
					if (ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks)
						return new DateTime(ticks);
					return DateTime.MinValue;
				}
				DateTime dt;
				if (DateTime.TryParse(v.ToString(), System.Globalization.CultureInfo.InvariantCulture,
					System.Globalization.DateTimeStyles.RoundtripKind, out dt))
					return dt;
				return DateTime.MinValue;
			}
			finally
			{
				key.Close();
			}
		}

		/// <summary>
		/// Writes a string value at the base key itself (e.g. "Path" = the program folder).
		/// </summary>
		public static void SetBaseRegValue(string name, string value)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(BaseKey);
			try
			{
				key.SetValue(name, value == null ? "" : value, RegistryValueKind.String);
			}
			finally
			{
				key.Close();
			}
		}
	}
}
