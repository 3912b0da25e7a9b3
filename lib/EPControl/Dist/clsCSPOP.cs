// clsCSPOP, clsPOPMail: POP3 client used to fetch delta releases sent by mail: it reads the
// headers of the mails in a mailbox, downloads chosen mails and saves their attachments. Written
// as a POP3 exchange over TcpClient with the server named in ReceiveMailHeader.
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace EPControl
{
	/// <summary>One mail of the mailbox.</summary>
	public class clsPOPMail
	{
		public string Subject = "";
		public string From = "";
		/// <summary>The text of the mail (after POP_downloadMail).</summary>
		public string mailBody = "";
		/// <summary>Full paths of the saved attachments (after POP_downloadMail); null when none.</summary>
		public string[] attaches = null;
		/// <summary>Size in bytes as the server reports it.</summary>
		public int Size = 0;
	}

	public class clsCSPOP
	{
		#region declarations
		/// <summary>Folder the attachments are saved in.</summary>
		public string m_sAttachPath = "";
		/// <summary>Timeout in seconds.</summary>
		public int m_nTimeout = 60;

		protected clsPOPMail[] mails = null;
		protected string sLastError = "";
		protected TcpClient client = null;
		protected Stream stream = null;
		protected static readonly Encoding latin1 = Encoding.GetEncoding(28591);

		public clsCSPOP()
		{
		}
		#endregion

		/// <summary>The mails found by ReceiveMailHeader, in mailbox order.</summary>
		public clsPOPMail[] rcvMails { get { return mails; } }
		public string POP_getLastErr()
		{
			return sLastError;
		}

		/// <summary>
		/// Logs in to POP3 server p1 (host or host:port, port 110 by default) as account p2 with
		/// password p3 and reads the headers of every mail. The session stays open for
		/// POP_downloadMail until POP_disconnect.
		/// </summary>
		public bool ReceiveMailHeader(string p1, string p2, string p3)
		{
			sLastError = "";
			mails = null;
			POP_disconnect();
			try
			{
				string host = p1 == null ? "" : p1.Trim();
				int port = 110;
				int n = host.LastIndexOf(':');
				if (n > 0 && int.TryParse(host.Substring(n + 1), out port))
					host = host.Substring(0, n);
				else
					port = 110;
				if (host.Length == 0)
				{
					sLastError = "No POP3 server given";
					return false;
				}
				client = new TcpClient();
				int ms = m_nTimeout > 0 ? m_nTimeout * 1000 : 60000;
				IAsyncResult ar = client.BeginConnect(host, port, null, null);
				if (!ar.AsyncWaitHandle.WaitOne(ms))
				{
					client.Close();
					client = null;
					sLastError = "Timeout connecting to " + host;
					return false;
				}
				client.EndConnect(ar);
				client.ReceiveTimeout = ms;
				client.SendTimeout = ms;
				stream = client.GetStream();
				if (!okLine(readLine())) return failSession();
				if (!command("USER " + p2)) return failSession();
				if (!command("PASS " + p3)) return failSession();
				string stat;
				if (!command("STAT", out stat)) return failSession();
				string[] parts = stat.Split(' ');
				int count = parts.Length > 1 ? int.Parse(parts[1]) : 0;
				mails = new clsPOPMail[count];
				for (int i = 0; i < count; i++)
				{
					mails[i] = new clsPOPMail();
					string reply;
					if (command("LIST " + (i + 1).ToString(), out reply))
					{
						string[] lp = reply.Split(' ');
						if (lp.Length > 2) int.TryParse(lp[2], out mails[i].Size);
					}
					if (!command("TOP " + (i + 1).ToString() + " 0", out reply)) return failSession();
					string head = readMultiLine();
					Hashtable h = parseHeaders(head);
					mails[i].Subject = decodeWords(header(h, "subject"));
					mails[i].From = decodeWords(header(h, "from"));
				}
				return true;
			}
			catch (Exception e)
			{
				sLastError = e.Message;
				closeSocket();
				return false;
			}
		}

		/// <summary>
		/// Downloads mail i (0-based): its text goes to mailBody, its attachments are saved in
		/// m_sAttachPath and listed in attaches.
		/// </summary>
		public bool POP_downloadMail(int i)
		{
			sLastError = "";
			if (mails == null || i < 0 || i >= mails.Length)
			{
				sLastError = "No such mail";
				return false;
			}
			if (stream == null)
			{
				sLastError = "Not connected";
				return false;
			}
			try
			{
				string reply;
				if (!command("RETR " + (i + 1).ToString(), out reply)) return false;
				string msg = readMultiLine();
				ArrayList files = new ArrayList();
				StringBuilder body = new StringBuilder();
				parsePart(msg, body, files);
				mails[i].mailBody = body.ToString();
				mails[i].attaches = files.Count > 0 ? (string[])files.ToArray(typeof(string)) : null;
				return true;
			}
			catch (Exception e)
			{
				sLastError = e.Message;
				return false;
			}
		}

		/// <summary>Ends the session (QUIT) and closes the connection.</summary>
		public void POP_disconnect()
		{
			if (stream != null)
			{
				try
				{
					writeLine("QUIT");
					readLine();
				}
				catch (Exception e)
				{
					sLastError = e.Message;
				}
			}
			closeSocket();
		}

		#region protocol
		private void closeSocket()
		{
			if (stream != null)
			{
				try { stream.Close(); } catch (IOException) { }
				stream = null;
			}
			if (client != null)
			{
				client.Close();
				client = null;
			}
		}
		private bool failSession()
		{
			closeSocket();
			return false;
		}
		private void writeLine(string s)
		{
			byte[] b = latin1.GetBytes(s + "\r\n");
			stream.Write(b, 0, b.Length);
			stream.Flush();
		}
		private string readLine()
		{
			MemoryStream ms = new MemoryStream();
			int c;
			while ((c = stream.ReadByte()) >= 0)
			{
				if (c == '\n') break;
				ms.WriteByte((byte)c);
			}
			if (c < 0 && ms.Length == 0) throw new IOException("The server closed the connection");
			string s = latin1.GetString(ms.ToArray());
			return s.TrimEnd('\r');
		}
		private bool okLine(string reply)
		{
			if (reply.StartsWith("+OK")) return true;
			sLastError = reply.StartsWith("-ERR") ? reply.Substring(4).Trim() : reply;
			if (sLastError.Length == 0) sLastError = "The server refused the command";
			return false;
		}
		private bool command(string cmd)
		{
			string reply;
			return command(cmd, out reply);
		}
		private bool command(string cmd, out string reply)
		{
			writeLine(cmd);
			reply = readLine();
			return okLine(reply);
		}
		/// <summary>Reads a multi-line answer up to the line ".", undoing the dot-stuffing.</summary>
		private string readMultiLine()
		{
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				string line = readLine();
				if (line == ".") break;
				if (line.StartsWith("..")) line = line.Substring(1);
				sb.Append(line);
				sb.Append("\r\n");
			}
			return sb.ToString();
		}
		#endregion

		#region MIME
		/// <summary>Headers (lower-case names; folded lines joined) of a header block.</summary>
		private static Hashtable parseHeaders(string head)
		{
			Hashtable h = new Hashtable();
			string last = null;
			foreach (string line in head.Split(new string[] { "\r\n" }, StringSplitOptions.None))
			{
				if (line.Length == 0) continue;
				if ((line[0] == ' ' || line[0] == '\t') && last != null)
				{
					h[last] = (string)h[last] + " " + line.Trim();
					continue;
				}
				int n = line.IndexOf(':');
				if (n <= 0) continue;
				last = line.Substring(0, n).Trim().ToLowerInvariant();
				if (!h.ContainsKey(last)) h[last] = line.Substring(n + 1).Trim();
				else last = null;
			}
			return h;
		}
		private static string header(Hashtable h, string name)
		{
			object o = h[name];
			return o == null ? "" : (string)o;
		}
		/// <summary>A parameter (e.g. boundary, name, filename) of a header value.</summary>
		private static string headerParam(string value, string name)
		{
			Match m = Regex.Match(value, "(?:^|;)\\s*" + name + "\\*?\\s*=\\s*(\"([^\"]*)\"|[^;\\s]+)", RegexOptions.IgnoreCase);
			if (!m.Success) return null;
			return m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Value;
		}
		/// <summary>Decodes encoded words (=?charset?B|Q?text?=) of a header.</summary>
		private static string decodeWords(string s)
		{
			return Regex.Replace(s, "=\\?([^?]+)\\?([BbQq])\\?([^?]*)\\?=(\\s+(?==\\?))?", delegate (Match m)
			{
				Encoding enc;
				try { enc = Encoding.GetEncoding(m.Groups[1].Value); }
				catch (ArgumentException) { enc = Encoding.UTF8; }
				byte[] b;
				if (m.Groups[2].Value.ToUpperInvariant() == "B")
					b = Convert.FromBase64String(m.Groups[3].Value);
				else
					b = decodeQuotedPrintable(m.Groups[3].Value.Replace('_', ' '));
				return enc.GetString(b);
			});
		}
		private static byte[] decodeQuotedPrintable(string s)
		{
			MemoryStream ms = new MemoryStream();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '=')
				{
					if (i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
					{
						ms.WriteByte(Convert.ToByte(s.Substring(i + 1, 2), 16));
						i += 2;
						continue;
					}
					// soft line break
					if (i + 2 < s.Length && s[i + 1] == '\r' && s[i + 2] == '\n') { i += 2; continue; }
					if (i + 1 < s.Length && s[i + 1] == '\n') { i += 1; continue; }
				}
				ms.WriteByte((byte)c);
			}
			return ms.ToArray();
		}
		/// <summary>The bytes of a part's content after its transfer encoding.</summary>
		private static byte[] decodeContent(string content, string transfer)
		{
			transfer = transfer.ToLowerInvariant();
			if (transfer == "base64")
			{
				StringBuilder sb = new StringBuilder();
				foreach (char c in content)
					if (!char.IsWhiteSpace(c)) sb.Append(c);
				return Convert.FromBase64String(sb.ToString());
			}
			if (transfer == "quoted-printable")
				return decodeQuotedPrintable(content);
			return latin1.GetBytes(content);
		}
		/// <summary>Reads one MIME part: text goes to body (the first text part), files are saved.</summary>
		private void parsePart(string part, StringBuilder body, ArrayList files)
		{
			int n = part.IndexOf("\r\n\r\n");
			string head = n >= 0 ? part.Substring(0, n) : part;
			string content = n >= 0 ? part.Substring(n + 4) : "";
			Hashtable h = parseHeaders(head);
			string type = header(h, "content-type");
			string disposition = header(h, "content-disposition");
			string transfer = header(h, "content-transfer-encoding");
			if (type.ToLowerInvariant().StartsWith("multipart/"))
			{
				string boundary = headerParam(type, "boundary");
				if (boundary == null) return;
				string sep = "--" + boundary;
				string[] pieces = content.Split(new string[] { sep }, StringSplitOptions.None);
				// pieces[0] is the preamble; the piece after the closing "--boundary--" is the epilogue
				for (int i = 1; i < pieces.Length; i++)
				{
					string p = pieces[i];
					if (p.StartsWith("--")) break;
					if (p.StartsWith("\r\n")) p = p.Substring(2);
					if (p.EndsWith("\r\n")) p = p.Substring(0, p.Length - 2);
					parsePart(p, body, files);
				}
				return;
			}
			string fileName = headerParam(disposition, "filename");
			if (fileName == null) fileName = headerParam(type, "name");
			bool bAttachment = fileName != null || disposition.ToLowerInvariant().StartsWith("attachment");
			byte[] data = decodeContent(content, transfer);
			if (bAttachment)
			{
				if (fileName == null) fileName = "attachment" + (files.Count + 1).ToString();
				fileName = decodeWords(fileName).Replace('\\', '/');
				int k = fileName.LastIndexOf('/');
				if (k >= 0) fileName = fileName.Substring(k + 1);
				if (fileName.Length == 0 || fileName == "." || fileName == "..") fileName = "attachment" + (files.Count + 1).ToString();
				string folder = m_sAttachPath == null || m_sAttachPath.Length == 0 ? Path.GetTempPath() : m_sAttachPath;
				if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
				string path = Path.Combine(folder, fileName);
				File.WriteAllBytes(path, data);
				files.Add(path);
				return;
			}
			if (body.Length == 0 && (type.Length == 0 || type.ToLowerInvariant().StartsWith("text/")))
			{
				string charset = headerParam(type, "charset");
				Encoding enc = latin1;
				if (charset != null)
				{
					try { enc = Encoding.GetEncoding(charset); }
					catch (ArgumentException) { enc = latin1; }
				}
				body.Append(enc.GetString(data));
			}
		}
		#endregion
	}
}
