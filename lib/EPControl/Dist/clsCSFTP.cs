// clsCSFTP: FTP client used to send and fetch delta releases, written over the framework's
// FtpWebRequest; it talks to the server named in Connect.
using System;
using System.Collections;
using System.IO;
using System.Net;

namespace EPControl
{
	public class clsCSFTP
	{
		#region declarations
		protected bool bInitOK = false;
		protected string sLastError = "";
		/// <summary>Timeout in seconds.</summary>
		protected int nTimeout = 60;
		protected string[] remoteFiles = null;
		protected Uri uriFolder = null;
		protected NetworkCredential credential = null;
		/// <summary>Keeps this client's connections apart, so Disconnect closes only them.</summary>
		protected string sGroup = "epftp" + Guid.NewGuid().ToString("N");

		public clsCSFTP()
		{
			try
			{
				// the framework's FTP client must be registered for ftp:// addresses
				WebRequest r = WebRequest.Create("ftp://localhost/");
				bInitOK = r is FtpWebRequest;
				if (!bInitOK) sLastError = "FTP is not supported";
			}
			catch (Exception e)
			{
				sLastError = e.Message;
				bInitOK = false;
			}
		}
		#endregion

		public bool InitOK { get { return bInitOK; } }
		public string LastErrorMsg { get { return sLastError; } }
		/// <summary>Timeout of each request in seconds.</summary>
		public int Timeout
		{
			get { return nTimeout; }
			set { nTimeout = value; }
		}
		/// <summary>The names GetFileList found in the remote folder.</summary>
		public string[] RemoteFiles { get { return remoteFiles; } }

		/// <summary>
		/// Logs in to sFTPHost (a host name, host:port or ftp:// address) with the user and password
		/// and checks the remote folder p4 ("" for the login folder) can be listed.
		/// </summary>
		public bool Connect(string sFTPHost, string sFTPUser, string sPW, string p4)
		{
			sLastError = "";
			remoteFiles = null;
			if (!bInitOK) return false;
			try
			{
				string host = sFTPHost == null ? "" : sFTPHost.Trim();
				if (host.Length == 0)
				{
					sLastError = "No FTP server given";
					return false;
				}
				if (!host.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase)) host = "ftp://" + host;
				UriBuilder ub = new UriBuilder(host);
				string folder = p4 == null ? "" : p4.Trim().Replace('\\', '/');
				string path = ub.Path.TrimEnd('/');
				if (folder.Length > 0) path = path + "/" + folder.Trim('/');
				ub.Path = path + "/";
				uriFolder = ub.Uri;
				credential = new NetworkCredential(sFTPUser == null ? "anonymous" : sFTPUser, sPW == null ? "" : sPW);
				FtpWebRequest r = request(uriFolder, WebRequestMethods.Ftp.PrintWorkingDirectory);
				using (FtpWebResponse resp = (FtpWebResponse)r.GetResponse())
				{
				}
				return true;
			}
			catch (Exception e)
			{
				sLastError = errorText(e);
				uriFolder = null;
				return false;
			}
		}

		/// <summary>Ends the session: the connections of this client are closed.</summary>
		public void Disconnect()
		{
			if (uriFolder != null)
			{
				try
				{
					ServicePoint sp = ServicePointManager.FindServicePoint(uriFolder);
					sp.CloseConnectionGroup(sGroup);
				}
				catch (Exception e)
				{
					sLastError = e.Message;
				}
			}
			uriFolder = null;
			credential = null;
		}

		/// <summary>Lists the names of the remote folder into RemoteFiles.</summary>
		public bool GetFileList()
		{
			sLastError = "";
			if (!checkConnected()) return false;
			try
			{
				FtpWebRequest r = request(uriFolder, WebRequestMethods.Ftp.ListDirectory);
				ArrayList names = new ArrayList();
				using (FtpWebResponse resp = (FtpWebResponse)r.GetResponse())
				using (StreamReader rd = new StreamReader(resp.GetResponseStream()))
				{
					string line;
					while ((line = rd.ReadLine()) != null)
					{
						line = line.Trim();
						if (line.Length == 0) continue;
						int n = line.LastIndexOf('/');
						if (n >= 0) line = line.Substring(n + 1);
						if (line == "." || line == "..") continue;
						names.Add(line);
					}
				}
				remoteFiles = (string[])names.ToArray(typeof(string));
				return true;
			}
			catch (Exception e)
			{
				sLastError = errorText(e);
				return false;
			}
		}

		/// <summary>Downloads remote file p2 of the remote folder to the local file sFile.</summary>
		public bool getFile(string sFile, string p2)
		{
			sLastError = "";
			if (!checkConnected()) return false;
			string tmp = sFile + ".part";
			try
			{
				FtpWebRequest r = request(new Uri(uriFolder, Uri.EscapeDataString(Path.GetFileName(p2))), WebRequestMethods.Ftp.DownloadFile);
				r.UseBinary = true;
				using (FtpWebResponse resp = (FtpWebResponse)r.GetResponse())
				using (Stream s = resp.GetResponseStream())
				using (FileStream fs = new FileStream(tmp, FileMode.Create, FileAccess.Write))
				{
					s.CopyTo(fs);
				}
				if (File.Exists(sFile)) File.Delete(sFile);
				File.Move(tmp, sFile);
				return true;
			}
			catch (Exception e)
			{
				sLastError = errorText(e);
				try { if (File.Exists(tmp)) File.Delete(tmp); } catch (IOException) { }
				return false;
			}
		}

		/// <summary>Uploads the local file sFile into the remote folder under its own name.</summary>
		public bool putFile(string sFile)
		{
			sLastError = "";
			if (!checkConnected()) return false;
			try
			{
				FtpWebRequest r = request(new Uri(uriFolder, Uri.EscapeDataString(Path.GetFileName(sFile))), WebRequestMethods.Ftp.UploadFile);
				r.UseBinary = true;
				using (FileStream fs = File.OpenRead(sFile))
				{
					r.ContentLength = fs.Length;
					using (Stream s = r.GetRequestStream())
						fs.CopyTo(s);
				}
				using (FtpWebResponse resp = (FtpWebResponse)r.GetResponse())
				{
				}
				return true;
			}
			catch (Exception e)
			{
				sLastError = errorText(e);
				return false;
			}
		}

		#region helpers
		private bool checkConnected()
		{
			if (uriFolder == null)
			{
				sLastError = "Not connected";
				return false;
			}
			return true;
		}
		private FtpWebRequest request(Uri uri, string method)
		{
			FtpWebRequest r = (FtpWebRequest)WebRequest.Create(uri);
			r.Method = method;
			r.Credentials = credential;
			r.ConnectionGroupName = sGroup;
			r.KeepAlive = true;
			int ms = nTimeout > 0 ? nTimeout * 1000 : 60000;
			r.Timeout = ms;
			r.ReadWriteTimeout = ms;
			return r;
		}
		private static string errorText(Exception e)
		{
			WebException we = e as WebException;
			if (we != null)
			{
				FtpWebResponse resp = we.Response as FtpWebResponse;
				if (resp != null && resp.StatusDescription != null)
					return resp.StatusDescription.Trim();
			}
			return e.Message;
		}
		#endregion
	}
}
