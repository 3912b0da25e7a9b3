// NativeWIN32: the program's hot keys (F2 switches design and run mode, Alt+W lists the windows,
// F1 opens help). The operating system's global hot keys do not exist here: a message filter
// watches the key presses of this program and delivers WM_HOTKEY (wParam = the hot key's id) to
// the window that registered the key, as the system would.
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace EPControl
{
	public static class NativeWIN32
	{
		#region declarations
		public const int WM_HOTKEY = 0x0312;
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_SYSKEYDOWN = 0x0104;

		/// <summary>Modifier keys of a hot key (the system's MOD_ values).</summary>
		[Flags]
		public enum KeyModifiers
		{
			None = 0,
			Alt = 1,
			Control = 2,
			Shift = 4,
			Windows = 8
		}

		private class HotKey
		{
			public IntPtr hWnd;
			public int id;
			public KeyModifiers modifiers;
			public Keys key;
		}

		private static ArrayList hotKeys = new ArrayList();
		private static HotKeyFilter filter = null;
		#endregion

		/// <summary>
		/// Registers key (with modifiers) as hot key id of window Handle. False when another
		/// registration already uses the same key and modifiers. Registering an id of the same
		/// window again replaces its key.
		/// </summary>
		public static bool RegisterHotKey(IntPtr Handle, int nHotkeyF2, KeyModifiers p3, Keys p4)
		{
			lock (hotKeys)
			{
				Keys key = p4 & Keys.KeyCode;
				for (int i = 0; i < hotKeys.Count; i++)
				{
					HotKey h = (HotKey)hotKeys[i];
					if (h.key == key && h.modifiers == p3 && !(h.hWnd == Handle && h.id == nHotkeyF2))
						return false;
				}
				for (int i = hotKeys.Count - 1; i >= 0; i--)
				{
					HotKey h = (HotKey)hotKeys[i];
					if (h.hWnd == Handle && h.id == nHotkeyF2)
						hotKeys.RemoveAt(i);
				}
				HotKey hk = new HotKey();
				hk.hWnd = Handle;
				hk.id = nHotkeyF2;
				hk.modifiers = p3;
				hk.key = key;
				hotKeys.Add(hk);
				if (filter == null)
				{
					filter = new HotKeyFilter();
					Application.AddMessageFilter(filter);
				}
			}
			return true;
		}

		/// <summary>Removes hot key id of window Handle.</summary>
		public static void UnregisterHotKey(IntPtr Handle, int nHotkeyF2)
		{
			lock (hotKeys)
			{
				for (int i = hotKeys.Count - 1; i >= 0; i--)
				{
					HotKey h = (HotKey)hotKeys[i];
					if (h.hWnd == Handle && h.id == nHotkeyF2)
						hotKeys.RemoveAt(i);
				}
			}
		}

		/// <summary>The modifier keys held now, as KeyModifiers.</summary>
		private static KeyModifiers currentModifiers()
		{
			Keys k = Control.ModifierKeys;
			KeyModifiers m = KeyModifiers.None;
			if ((k & Keys.Alt) != 0) m |= KeyModifiers.Alt;
			if ((k & Keys.Control) != 0) m |= KeyModifiers.Control;
			if ((k & Keys.Shift) != 0) m |= KeyModifiers.Shift;
			return m;
		}

		/// <summary>
		/// Delivers WM_HOTKEY for a key press that matches a registered hot key. True when the key
		/// was a hot key (it then goes no further, as with the system's hot keys).
		/// </summary>
		internal static bool OnKeyDown(Keys key)
		{
			HotKey found = null;
			KeyModifiers mods = currentModifiers();
			lock (hotKeys)
			{
				for (int i = 0; i < hotKeys.Count; i++)
				{
					HotKey h = (HotKey)hotKeys[i];
					if (h.key == key && h.modifiers == mods)
					{
						found = h;
						break;
					}
				}
			}
			if (found == null) return false;
			Control target = Control.FromHandle(found.hWnd);
			if (target == null || target.IsDisposed) return false;
			Message m = Message.Create(found.hWnd, WM_HOTKEY, new IntPtr(found.id), new IntPtr(((int)key << 16) | (int)found.modifiers));
			deliver(target, m);
			return true;
		}

		private static MethodInfo miWndProc = null;
		/// <summary>Hands the message to the window's WndProc (as the system's message dispatch does).</summary>
		private static void deliver(Control target, Message m)
		{
			if (miWndProc == null)
				miWndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(Message).MakeByRefType() }, null);
			object[] args = new object[] { m };
			miWndProc.Invoke(target, args);
		}

		/// <summary>Watches WM_KEYDOWN and WM_SYSKEYDOWN of the program's message loop.</summary>
		private class HotKeyFilter : IMessageFilter
		{
			public bool PreFilterMessage(ref Message m)
			{
				if (m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN) return false;
				Keys key = (Keys)((int)(long)m.WParam & (int)Keys.KeyCode);
				try
				{
					return OnKeyDown(key);
				}
				catch (Exception err)
				{
					clsAppGlobals.NotifyException(null, err);
					return false;
				}
			}
		}
	}
}
