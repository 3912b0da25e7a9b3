// LibItem: a library file as a node of the library window (frmLib): the root of a library, whose
// categories (LibCat) derive from it. It gives the SQL that lists the library's top categories and
// all of its items.
using System;
using System.IO;

namespace EP
{
	public class LibItem
	{
		public string Name = "";

		public LibItem()
		{
		}

		/// <summary>
		/// Name of the library file without folder and extension; a library root is its own file.
		/// </summary>
		public virtual string Filename
		{
			get
			{
				return Name;
			}
		}

		/// <summary>
		/// Full path of the library file: the Lib folder beside the program, Filename + ".eplib".
		/// </summary>
		public string DBFile
		{
			get
			{
				return FileIn(frmLib.LibDir(), Filename);
			}
		}

		/// <summary>
		/// The library file of a name in folder dir. Names are listed in upper case (Load Lib) while
		/// the file keeps its own spelling, which matters where file names are case-sensitive.
		/// </summary>
		public static string FileIn(string dir, string name)
		{
			string f = Path.Combine(dir, name + ".eplib");
			if(!File.Exists(f) && Directory.Exists(dir))
			{
				foreach(string g in Directory.GetFiles(dir, "*.eplib"))
				{
					if(string.Compare(Path.GetFileName(g), Path.GetFileName(f), StringComparison.OrdinalIgnoreCase) == 0)
						return g;
				}
			}
			return f;
		}

		/// <summary>
		/// The top categories of the library (ParentID 0): CatID, CatName.
		/// </summary>
		public virtual string CatQuery()
		{
			return "SELECT CatID, CatName FROM Category WHERE ParentID=0";
		}

		public virtual string CatCheck(string sName)
		{
			return "SELECT CatID FROM Category WHERE ParentID=0 AND CatName='" + (sName ?? "").Replace("'", "''") + "'";
		}

		public virtual string AddCat(string sName)
		{
			return "INSERT INTO Category (ParentID,CatName) VALUES (0,'" + sName.Replace("'", "''") + "')";
		}

		/// <summary>
		/// At the root of a library every item is listed, whatever category it is in; catIDs is not
		/// needed here.
		/// </summary>
		public virtual string ItemQuery(string catIDs)
		{
			return "SELECT Library.ItemID, Library.ItemName, Library.ItemDescription FROM Library ORDER By Library.ItemName";
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
