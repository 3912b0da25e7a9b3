// clsScreenUpload: the settings shared between the program and the screen/health monitor
// (monitor.exe, started beside ep.exe). They live in the registry under
// HKEY_CURRENT_USER\Software\EP\ScreenUpload; each property reads or writes its value there, so a
// new instance always sees what the other side stored last (e.g. the monitor's window handle).
using System;
using Microsoft.Win32;

namespace WindowsUtility
{
	public class clsScreenUpload
	{
		public const string KEY_ScreenUpload = "ScreenUpload";
		const string VAL_hWnd = "hWnd";
		const string VAL_hWndScreen = "hWndScreen";
		const string VAL_Start = "Start";
		const string VAL_CrashDetect = "CrashDetect";
		const string VAL_Interval = "Interval";
		const string VAL_DevicesInfo = "DevicesInfo";

		public clsScreenUpload()
		{
		}

		private static string KeyPath
		{
			get { return WinUtilEP.KeyPath(KEY_ScreenUpload); }
		}

		private static object getValue(string name)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath, false);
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

		private static void setValue(string name, object value, RegistryValueKind kind)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath);
			try
			{
				key.SetValue(name, value, kind);
			}
			finally
			{
				key.Close();
			}
		}

		private static int getInt(string name)
		{
			object v = getValue(name);
			if (v == null)
				return 0;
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
		/// Window handle of the running monitor; 0 when no monitor window is open.
		/// </summary>
		public int hWnd
		{
			get { return getInt(VAL_hWnd); }
			set { setValue(VAL_hWnd, value, RegistryValueKind.DWord); }
		}

		/// <summary>
		/// Window handle of the program's main window, for the monitor to watch.
		/// </summary>
		public int hWndScreen
		{
			get { return getInt(VAL_hWndScreen); }
			set { setValue(VAL_hWndScreen, value, RegistryValueKind.DWord); }
		}

		/// <summary>
		/// Screen upload switched on.
		/// </summary>
		public bool Start
		{
			get { return getInt(VAL_Start) != 0; }
			set { setValue(VAL_Start, value ? 1 : 0, RegistryValueKind.DWord); }
		}

		/// <summary>
		/// Crash detection switched on.
		/// </summary>
		public bool CrashDetect
		{
			get { return getInt(VAL_CrashDetect) != 0; }
			set { setValue(VAL_CrashDetect, value ? 1 : 0, RegistryValueKind.DWord); }
		}

		/// <summary>
		/// Health report interval in minutes; at least 1.
		/// </summary>
		public int Interval
		{
			get
			{
				int n = getInt(VAL_Interval);
				return n > 0 ? n : 1;
			}
			set { setValue(VAL_Interval, value, RegistryValueKind.DWord); }
		}

		/// <summary>
		/// The last health report of the device monitors, for the monitor to upload.
		/// </summary>
		public string DevicesInfo
		{
			get
			{
				object v = getValue(VAL_DevicesInfo);
				return v == null ? "" : v.ToString();
			}
			set { setValue(VAL_DevicesInfo, value == null ? "" : value, RegistryValueKind.String); }
		}
	}
}
