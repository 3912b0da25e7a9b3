// clsFileUtil: small file helpers: emptying a folder and a file's extension.
using System;
using System.IO;

namespace EPControl
{
	public static class clsFileUtil
	{
		/// <summary>Deletes everything inside WorkFolder (files and sub-folders); throws when something cannot be deleted.</summary>
		public static void DeleteSub(string WorkFolder)
		{
			UtilFiles.RemoveFolderContents(WorkFolder);
		}

		/// <summary>The extension of path without the dot, in lower case ("" when there is none).</summary>
		public static string GetFileExt(string path)
		{
			if (path == null) return "";
			string e = Path.GetExtension(path);
			if (e.StartsWith(".")) e = e.Substring(1);
			return e.ToLowerInvariant();
		}
	}
}
