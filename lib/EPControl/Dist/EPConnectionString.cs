// EPConnectionString, EnumQulifierDelimiter: a database connection of an application: its ID,
// name, server type, options, and one connection string with its user and database passwords per
// language (ID 0 is the default). The project stores the default string with its options in
// front ("[AllowTop]=1[AllowNameSep]=Brackets|..."); SetString reads that form back.
using System;
using System.Collections;
using System.Text;

namespace EPControl
{
	/// <summary>How table and column names are quoted in the SQL sent to the database.</summary>
	public enum EnumQulifierDelimiter
	{
		None = 0,
		/// <summary>[name]</summary>
		Brackets = 1,
		/// <summary>"name"</summary>
		DoubleQuotes = 2,
		/// <summary>`name`</summary>
		BackQuotes = 3
	}

	[Serializable]
	public class EPConnectionString
	{
		#region declarations
		protected const string OPT_AllowTop = "[AllowTop]=";
		protected const string OPT_AllowNameSep = "[AllowNameSep]=";

		/// <summary>0 for a connection not saved yet.</summary>
		public int ConnectionID = 0;
		public string Name = "";
		/// <summary>The kind of database server (stored with the connection).</summary>
		public int ServerType = 0;
		/// <summary>Whether the database understands SELECT TOP n.</summary>
		public bool AllowTop = true;
		public EnumQulifierDelimiter Delimeter = EnumQulifierDelimiter.Brackets;

		/// <summary>Connection strings by language ID (0: default).</summary>
		protected Hashtable strings = new Hashtable();
		protected Hashtable userPasses = new Hashtable();
		protected Hashtable dbPasses = new Hashtable();

		public EPConnectionString()
		{
		}
		#endregion

		#region strings
		/// <summary>The default connection string (without the option prefix).</summary>
		public string GetString()
		{
			return getEntry(strings, 0);
		}
		/// <summary>
		/// Sets the connection string of language id. A string stored with its options in front
		/// ("[AllowTop]=1[AllowNameSep]=Brackets|...") sets AllowTop and Delimeter from them.
		/// </summary>
		public void SetString(int id, string s)
		{
			if (s == null) s = "";
			if (s.StartsWith(OPT_AllowTop))
			{
				s = s.Substring(OPT_AllowTop.Length);
				if (s.Length > 0)
				{
					AllowTop = s[0] != '0';
					s = s.Substring(1);
				}
			}
			if (s.StartsWith(OPT_AllowNameSep))
			{
				int n = s.IndexOf('|');
				if (n >= 0)
				{
					string v = s.Substring(OPT_AllowNameSep.Length, n - OPT_AllowNameSep.Length);
					try
					{
						Delimeter = (EnumQulifierDelimiter)Enum.Parse(typeof(EnumQulifierDelimiter), v, true);
					}
					catch (ArgumentException)
					{
					}
					s = s.Substring(n + 1);
				}
			}
			strings[id] = s;
		}
		/// <summary>The connection strings: DictionaryEntry items, key the language ID (int), value the string.</summary>
		public IEnumerator GetStrings()
		{
			ArrayList keys = new ArrayList(strings.Keys);
			keys.Sort();
			ArrayList list = new ArrayList();
			foreach (object k in keys)
				list.Add(new DictionaryEntry(k, strings[k]));
			return list.GetEnumerator();
		}

		/// <summary>The string to connect with: the default string with the passwords put in.</summary>
		public string ConnectionString
		{
			get { return withPasswords(GetString(), GetUserPass(), GetDBPass()); }
		}
		#endregion

		#region passwords
		public string GetDBPass()
		{
			return getEntry(dbPasses, 0);
		}
		public string GetDBPass(int i)
		{
			return getEntry(dbPasses, i);
		}
		public void SetDBPass(int id, string p2)
		{
			dbPasses[id] = p2 == null ? "" : p2;
		}
		public string GetUserPass()
		{
			return getEntry(userPasses, 0);
		}
		public string GetUserPass(int i)
		{
			return getEntry(userPasses, i);
		}
		public void SetUserPass(int id, string p2)
		{
			userPasses[id] = p2 == null ? "" : p2;
		}
		#endregion

		#region database file
		/// <summary>The database file (Data Source) of the default string; "" when it names none.</summary>
		public string GetDBFile()
		{
			string v = getKey(GetString(), "Data Source");
			return v == null ? "" : v;
		}
		/// <summary>Points every connection string at the database file sConn.</summary>
		public void SetDBFile(string sConn)
		{
			ArrayList keys = new ArrayList(strings.Keys);
			if (keys.Count == 0) keys.Add(0);
			foreach (object k in keys)
				strings[k] = setKey(strings[k] as string, "Data Source", sConn);
		}
		#endregion

		#region helpers
		private static string getEntry(Hashtable t, int id)
		{
			object o = t[id];
			return o == null ? "" : (string)o;
		}
		/// <summary>The parts "key=value" of a connection string, as written (quotes kept).</summary>
		private static ArrayList splitParts(string s)
		{
			ArrayList parts = new ArrayList();
			if (s == null) return parts;
			StringBuilder sb = new StringBuilder();
			char quote = '\0';
			foreach (char c in s)
			{
				if (quote != '\0')
				{
					if (c == quote) quote = '\0';
					sb.Append(c);
				}
				else if (c == '"' || c == '\'')
				{
					quote = c;
					sb.Append(c);
				}
				else if (c == ';')
				{
					if (sb.ToString().Trim().Length > 0) parts.Add(sb.ToString());
					sb.Length = 0;
				}
				else sb.Append(c);
			}
			if (sb.ToString().Trim().Length > 0) parts.Add(sb.ToString());
			return parts;
		}
		private static string partKey(string part)
		{
			int n = part.IndexOf('=');
			return n < 0 ? part.Trim() : part.Substring(0, n).Trim();
		}
		/// <summary>The value of key (case-insensitive, quotes removed); null when the string has no such key.</summary>
		private static string getKey(string s, string key)
		{
			foreach (string part in splitParts(s))
			{
				if (string.Compare(partKey(part), key, StringComparison.OrdinalIgnoreCase) != 0) continue;
				int n = part.IndexOf('=');
				string v = n < 0 ? "" : part.Substring(n + 1).Trim();
				if (v.Length >= 2 && (v[0] == '"' || v[0] == '\'') && v[v.Length - 1] == v[0])
					v = v.Substring(1, v.Length - 2);
				return v;
			}
			return null;
		}
		/// <summary>The string with key set to value (replaced where it is, else added at the end).</summary>
		private static string setKey(string s, string key, string value)
		{
			if (value == null) value = "";
			if (value.IndexOf(';') >= 0 || value.StartsWith(" ") || value.EndsWith(" "))
				value = "\"" + value.Replace("\"", "\"\"") + "\"";
			ArrayList parts = splitParts(s);
			bool bFound = false;
			for (int i = 0; i < parts.Count; i++)
			{
				string part = (string)parts[i];
				if (string.Compare(partKey(part), key, StringComparison.OrdinalIgnoreCase) == 0)
				{
					parts[i] = partKey(part) + "=" + value;
					bFound = true;
				}
			}
			if (!bFound) parts.Add(key + "=" + value);
			return string.Join(";", (string[])parts.ToArray(typeof(string)));
		}
		/// <summary>Adds the passwords the string does not carry itself.</summary>
		private static string withPasswords(string s, string userPass, string dbPass)
		{
			if (userPass.Length > 0 && getKey(s, "Password") == null && getKey(s, "Pwd") == null)
				s = setKey(s, "Password", userPass);
			if (dbPass.Length > 0 && getKey(s, "Jet OLEDB:Database Password") == null)
			{
				string prov = getKey(s, "Provider");
				if (prov != null && (prov.IndexOf("Jet", StringComparison.OrdinalIgnoreCase) >= 0
					|| prov.IndexOf("ACE", StringComparison.OrdinalIgnoreCase) >= 0))
					s = setKey(s, "Jet OLEDB:Database Password", dbPass);
			}
			return s;
		}
		#endregion

		public override string ToString()
		{
			return Name == null ? "" : Name;
		}
	}
}
