// UtilFiles: folder and archive helpers of distribution: folder names, making and emptying
// folders, clearing read-only flags, temporary folders, and unpacking a release archive (a
// cabinet file, or a ZIP archive).
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace EPControl
{
	public static class UtilFiles
	{
		/// <summary>The name of the folder that holds file s (its last folder name only), "" for none.</summary>
		public static string GetFolderName(string s)
		{
			if (s == null) return "";
			string dir = Path.GetDirectoryName(s);
			if (string.IsNullOrEmpty(dir)) return "";
			string name = Path.GetFileName(dir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
			return name == null ? "" : name;
		}

		/// <summary>Makes folder sDir (with its parents) when it does not exist; false with sMsg set when it cannot.</summary>
		public static bool CheckMakeFolder(string sDir, ref string sMsg)
		{
			if (string.IsNullOrEmpty(sDir))
			{
				sMsg = "No folder given";
				return false;
			}
			try
			{
				if (!Directory.Exists(sDir))
					Directory.CreateDirectory(sDir);
				return true;
			}
			catch (Exception e)
			{
				sMsg = e.Message;
				return false;
			}
		}

		/// <summary>Makes a new, empty folder under the system's temporary folder and returns its path.</summary>
		public static string CreateTempFolder()
		{
			string s;
			do
			{
				s = Path.Combine(Path.GetTempPath(), "ep" + Guid.NewGuid().ToString("N").Substring(0, 12));
			} while (Directory.Exists(s) || File.Exists(s));
			Directory.CreateDirectory(s);
			return s;
		}

		/// <summary>Deletes every file and sub-folder inside WorkFolder; the folder itself stays.</summary>
		public static void RemoveFolderContents(string WorkFolder)
		{
			if (string.IsNullOrEmpty(WorkFolder) || !Directory.Exists(WorkFolder)) return;
			DirectoryInfo di = new DirectoryInfo(WorkFolder);
			foreach (FileInfo f in di.GetFiles())
			{
				if ((f.Attributes & FileAttributes.ReadOnly) != 0) f.Attributes = FileAttributes.Normal;
				f.Delete();
			}
			foreach (DirectoryInfo d in di.GetDirectories())
			{
				RemoveReadOnly(d.FullName);
				d.Delete(true);
			}
		}

		/// <summary>Clears the read-only flag of p1 and, for a folder, of everything in it.</summary>
		public static void RemoveReadOnly(string p1)
		{
			if (string.IsNullOrEmpty(p1)) return;
			if (File.Exists(p1))
			{
				FileInfo f = new FileInfo(p1);
				if ((f.Attributes & FileAttributes.ReadOnly) != 0) f.Attributes &= ~FileAttributes.ReadOnly;
				return;
			}
			if (!Directory.Exists(p1)) return;
			DirectoryInfo di = new DirectoryInfo(p1);
			if ((di.Attributes & FileAttributes.ReadOnly) != 0) di.Attributes &= ~FileAttributes.ReadOnly;
			foreach (FileInfo f in di.GetFiles("*", SearchOption.AllDirectories))
				if ((f.Attributes & FileAttributes.ReadOnly) != 0) f.Attributes &= ~FileAttributes.ReadOnly;
			foreach (DirectoryInfo d in di.GetDirectories("*", SearchOption.AllDirectories))
				if ((d.Attributes & FileAttributes.ReadOnly) != 0) d.Attributes &= ~FileAttributes.ReadOnly;
		}

		/// <summary>
		/// Unpacks archive tmp into WorkFolder. Returns 0 on success; otherwise an error number with
		/// the reason in empty: 1 the archive is missing, 2 it is damaged or of an unknown kind, 3 it
		/// needs a decompressor that is not available, 4 a file could not be written.
		/// </summary>
		public static ushort ExtractCabFile(string WorkFolder, string tmp, ref string empty)
		{
			if (tmp == null || !File.Exists(tmp))
			{
				empty = "File not found: " + tmp;
				return 1;
			}
			try
			{
				if (!Directory.Exists(WorkFolder)) Directory.CreateDirectory(WorkFolder);
				byte[] head = new byte[4];
				using (FileStream fs = File.OpenRead(tmp))
				{
					if (fs.Read(head, 0, 4) < 4)
					{
						empty = "Not an archive: " + tmp;
						return 2;
					}
				}
				if (head[0] == 'M' && head[1] == 'S' && head[2] == 'C' && head[3] == 'F')
					return extractCabinet(WorkFolder, tmp, ref empty);
				if (head[0] == 'P' && head[1] == 'K' && head[2] == 3 && head[3] == 4)
					return extractZip(WorkFolder, tmp, ref empty);
				empty = "Not an archive: " + tmp;
				return 2;
			}
			catch (IOException e)
			{
				empty = e.Message;
				return 4;
			}
			catch (UnauthorizedAccessException e)
			{
				empty = e.Message;
				return 4;
			}
			catch (Exception e)
			{
				empty = e.Message;
				return 2;
			}
		}

		#region archives
		/// <summary>The path inside folder for an archive entry name; null when the name would leave the folder.</summary>
		private static string targetPath(string folder, string name)
		{
			name = name.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
			string full = Path.GetFullPath(Path.Combine(folder, name));
			string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!full.StartsWith(root)) return null;
			return full;
		}
		private static void writeFile(string path, byte[] data, int offset, int count)
		{
			string dir = Path.GetDirectoryName(path);
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			if (File.Exists(path)) RemoveReadOnly(path);
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
				fs.Write(data, offset, count);
		}

		/// <summary>A cabinet: stored folders are unpacked here; compressed ones through the system's cabextract.</summary>
		private static ushort extractCabinet(string folder, string file, ref string sErr)
		{
			byte[] cab = File.ReadAllBytes(file);
			int cFolders = BitConverter.ToUInt16(cab, 26);
			int cFiles = BitConverter.ToUInt16(cab, 28);
			int flags = BitConverter.ToUInt16(cab, 30);
			int coffFiles = (int)BitConverter.ToUInt32(cab, 16);
			int pos = 36;
			int cbCFFolder = 0, cbCFData = 0;
			if ((flags & 4) != 0)
			{
				int cbCFHeader = BitConverter.ToUInt16(cab, 36);
				cbCFFolder = cab[38];
				cbCFData = cab[39];
				pos = 40 + cbCFHeader;
			}
			if ((flags & 1) != 0) { pos = skipString(cab, pos); pos = skipString(cab, pos); }
			if ((flags & 2) != 0) { pos = skipString(cab, pos); pos = skipString(cab, pos); }
			// folders: the data of each one, put together from its blocks
			byte[][] data = new byte[cFolders][];
			for (int i = 0; i < cFolders; i++)
			{
				int coffCabStart = (int)BitConverter.ToUInt32(cab, pos);
				int cCFData = BitConverter.ToUInt16(cab, pos + 4);
				int typeCompress = BitConverter.ToUInt16(cab, pos + 6) & 0x0F;
				pos += 8 + cbCFFolder;
				if (typeCompress != 0)
					return extractWithTool(folder, file, ref sErr);
				MemoryStream ms = new MemoryStream();
				int p = coffCabStart;
				for (int b = 0; b < cCFData; b++)
				{
					int cbData = BitConverter.ToUInt16(cab, p + 4);
					p += 8 + cbCFData;
					ms.Write(cab, p, cbData);
					p += cbData;
				}
				data[i] = ms.ToArray();
			}
			pos = coffFiles;
			for (int i = 0; i < cFiles; i++)
			{
				int cbFile = (int)BitConverter.ToUInt32(cab, pos);
				int uoffFolderStart = (int)BitConverter.ToUInt32(cab, pos + 4);
				int iFolder = BitConverter.ToUInt16(cab, pos + 8);
				int attribs = BitConverter.ToUInt16(cab, pos + 14);
				int end = pos + 16;
				while (cab[end] != 0) end++;
				Encoding enc = (attribs & 0x80) != 0 ? Encoding.UTF8 : Encoding.GetEncoding(28591);
				string name = enc.GetString(cab, pos + 16, end - pos - 16);
				pos = end + 1;
				if (iFolder >= cFolders)
				{
					sErr = "A file continues in another cabinet: " + name;
					return 2;
				}
				string path = targetPath(folder, name);
				if (path == null)
				{
					sErr = "Bad file name in the archive: " + name;
					return 2;
				}
				writeFile(path, data[iFolder], uoffFolderStart, cbFile);
			}
			return 0;
		}
		/// <summary>The DOS code page of old archive names; Latin-1 where it is not installed.</summary>
		private static Encoding dosEncoding()
		{
			try
			{
				return Encoding.GetEncoding(437);
			}
			catch (Exception)
			{
				return Encoding.GetEncoding(28591);
			}
		}
		private static int skipString(byte[] b, int pos)
		{
			while (b[pos] != 0) pos++;
			return pos + 1;
		}
		/// <summary>Compressed cabinets are unpacked by the system's cabextract (or expand on Windows).</summary>
		private static ushort extractWithTool(string folder, string file, ref string sErr)
		{
			ProcessStartInfo psi;
			if (Path.DirectorySeparatorChar == '\\')
				psi = new ProcessStartInfo("expand", "\"" + file + "\" -F:* \"" + folder + "\"");
			else
				psi = new ProcessStartInfo("cabextract", "-q -d \"" + folder + "\" \"" + file + "\"");
			psi.UseShellExecute = false;
			psi.CreateNoWindow = true;
			psi.RedirectStandardError = true;
			psi.RedirectStandardOutput = true;
			try
			{
				using (Process p = Process.Start(psi))
				{
					string err = p.StandardError.ReadToEnd();
					p.StandardOutput.ReadToEnd();
					p.WaitForExit();
					if (p.ExitCode != 0)
					{
						sErr = err.Trim().Length > 0 ? err.Trim() : "The cabinet could not be unpacked";
						return 2;
					}
				}
			}
			catch (System.ComponentModel.Win32Exception)
			{
				sErr = "The cabinet is compressed and no cabinet tool (" + psi.FileName + ") is installed";
				return 3;
			}
			return 0;
		}

		/// <summary>A ZIP archive: stored and deflated entries.</summary>
		private static ushort extractZip(string folder, string file, ref string sErr)
		{
			byte[] zip = File.ReadAllBytes(file);
			// end of central directory
			int eocd = -1;
			for (int i = zip.Length - 22; i >= 0 && i >= zip.Length - 22 - 65535; i--)
			{
				if (zip[i] == 'P' && zip[i + 1] == 'K' && zip[i + 2] == 5 && zip[i + 3] == 6)
				{
					eocd = i;
					break;
				}
			}
			if (eocd < 0)
			{
				sErr = "Damaged archive: " + file;
				return 2;
			}
			int count = BitConverter.ToUInt16(zip, eocd + 10);
			int pos = (int)BitConverter.ToUInt32(zip, eocd + 16);
			for (int n = 0; n < count; n++)
			{
				if (BitConverter.ToUInt32(zip, pos) != 0x02014b50)
				{
					sErr = "Damaged archive: " + file;
					return 2;
				}
				int gpFlags = BitConverter.ToUInt16(zip, pos + 8);
				int method = BitConverter.ToUInt16(zip, pos + 10);
				int compSize = (int)BitConverter.ToUInt32(zip, pos + 20);
				int size = (int)BitConverter.ToUInt32(zip, pos + 24);
				int nameLen = BitConverter.ToUInt16(zip, pos + 28);
				int extraLen = BitConverter.ToUInt16(zip, pos + 30);
				int commentLen = BitConverter.ToUInt16(zip, pos + 32);
				int localOffset = (int)BitConverter.ToUInt32(zip, pos + 42);
				Encoding enc = (gpFlags & 0x800) != 0 ? Encoding.UTF8 : dosEncoding();
				string name = enc.GetString(zip, pos + 46, nameLen);
				pos += 46 + nameLen + extraLen + commentLen;

				string path = targetPath(folder, name);
				if (path == null)
				{
					sErr = "Bad file name in the archive: " + name;
					return 2;
				}
				if (name.EndsWith("/") || name.EndsWith("\\"))
				{
					Directory.CreateDirectory(path);
					continue;
				}
				int lnameLen = BitConverter.ToUInt16(zip, localOffset + 26);
				int lextraLen = BitConverter.ToUInt16(zip, localOffset + 28);
				int dataPos = localOffset + 30 + lnameLen + lextraLen;
				if (method == 0)
				{
					writeFile(path, zip, dataPos, size);
				}
				else if (method == 8)
				{
					byte[] outData = new byte[size];
					using (DeflateStream ds = new DeflateStream(new MemoryStream(zip, dataPos, compSize), CompressionMode.Decompress))
					{
						int got = 0;
						while (got < size)
						{
							int r = ds.Read(outData, got, size - got);
							if (r <= 0) break;
							got += r;
						}
						if (got != size)
						{
							sErr = "Damaged archive entry: " + name;
							return 2;
						}
					}
					writeFile(path, outData, 0, size);
				}
				else
				{
					sErr = "Unknown compression in the archive: " + name;
					return 3;
				}
			}
			return 0;
		}
		#endregion
	}
}
