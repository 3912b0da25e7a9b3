using System;
using System.IO;

namespace EP
{
	/// <summary>
	/// Summary description for Backup.
	/// </summary>
	public class Backup
	{
		public Backup()
		{
		}
		/// <summary>
		/// Keeps two rolling copies beside sFile: "_D" is refreshed when the file was written on a
		/// later calendar day than the copy, "_H" when on a later clock hour. At most one copy is
		/// made per call, and nothing happens if sFile does not exist.
		/// </summary>
		public void AutoBackup(string sFile)
		{
			string s1 = sFile + "_D";
			string s2 = sFile + "_H";

			if (File.Exists(sFile))
			{
				FileInfo fi = new FileInfo(sFile);
				bool bCopy = false;
				if (File.Exists(s1))
				{
					FileInfo fit = new FileInfo(s1);
					// Compares year, then month, then day, so a copy dated after the source never
					// counts as older and is left as it is.
					if (fit.LastWriteTime.Year<fi.LastWriteTime.Year)
						bCopy = true;
					else if (fit.LastWriteTime.Year==fi.LastWriteTime.Year)
					{
						if (fit.LastWriteTime.Month<fi.LastWriteTime.Month)
							bCopy = true;
						else if (fit.LastWriteTime.Month==fi.LastWriteTime.Month)
						{
							if (fit.LastWriteTime.Day<fi.LastWriteTime.Day)
								bCopy = true;
						}
					}
				}
				else
					bCopy = true;
				if (bCopy)
				{
					fi.CopyTo(s1, true);
					// Returning here means a call that refreshes the daily copy never refreshes
					// the hourly one as well.
					return;
				}
				if (File.Exists(s2))
				{
					FileInfo fit = new FileInfo(s2);
					if (fit.LastWriteTime.Year<fi.LastWriteTime.Year)
						bCopy = true;
					else if (fit.LastWriteTime.Year==fi.LastWriteTime.Year)
					{
						if (fit.LastWriteTime.Month<fi.LastWriteTime.Month)
							bCopy = true;
						else if (fit.LastWriteTime.Month==fi.LastWriteTime.Month)
						{
							if (fit.LastWriteTime.Day<fi.LastWriteTime.Day)
								bCopy = true;
							else if (fit.LastWriteTime.Day==fi.LastWriteTime.Day)
							{
								// Same check as the daily copy, with the hour added, so 10:59 and
								// 10:05 on the same day count as equal.
								if (fit.LastWriteTime.Hour<fi.LastWriteTime.Hour)
									bCopy = true;
							}
						}
					}
				}
				else
					bCopy = true;
				if (bCopy)
				{
					fi.CopyTo(s2,true);
					return;
				}
			}
		}
	}
}
