/*
 * A library category node that turns its CatID into SQL text for listing, checking and adding
 * child categories and for listing the items filed under it. It deletes its own Category rows
 * through ADODB on DBFile. Filename is taken from the parent chain, so every category resolves to
 * the top item's name.
 */
using System;
using System.Windows.Forms;

namespace EP
{
	public class LibCat:LibItem
	{
		/// <summary>
		/// Null marks a category with no parent, whose Filename is then its own Name.
		/// </summary>
		public LibItem Parent=null;
		public int CatID=0;
		public LibCat(LibItem p)
		{
			Parent=p;
		}

		public override string Filename
		{
			get
			{
				// Parent.Filename is virtual, so a LibCat parent asks its own parent in turn until
				// an item without a parent answers.
				if(Parent!=null)
				{
					return Parent.Filename;
				}
				return Name;
			}
		}

		public override string CatQuery()
		{
			return "SELECT CatID, CatName FROM Category WHERE ParentID="+CatID.ToString();
		}

		public override string CatCheck(string sName)
		{
			// Single quotes are doubled, so O'Neil is matched as 'O''Neil', and a null name is
			// matched as an empty name.
			return "SELECT CatID FROM Category WHERE ParentID="+CatID.ToString()+" AND CatName='"+(sName??"").Replace("'","''")+"'";
		}

		public override string AddCat(string sName)
		{
			return "INSERT INTO Category (ParentID,CatName) VALUES ("+CatID.ToString()+",'"+sName.Replace("'","''")+"')";
		}

		public void DeleteChildren()
		{
			// Only rows whose ParentID is this CatID go, so grandchildren keep their rows.
			ADODB dbf=new ADODB(DBFile);
			string sSQL="DELETE FROM Category WHERE ParentID="+CatID.ToString();
			dbf.ExecuteSQL(sSQL);
		}

		public void Delete()
		{
			ADODB dbf=new ADODB(DBFile);
			string sSQL="DELETE FROM Category WHERE CatID="+CatID.ToString();
			dbf.ExecuteSQL(sSQL);
		}

		public override string ItemQuery(string catIDs)
		{
            // catIDs is a comma list appended after CatID: CatID 5 with "7,9" gives IN (5,7,9).
            // DISTINCT lists an item filed under several of those categories once. catIDs must not
            // be null.
            string sSQL = "SELECT DISTINCT Library.ItemID, Library.ItemName, Library.ItemDescription FROM Library INNER JOIN CatLib ON Library.ItemID=catLib.ItemID WHERE CatLib.CatID IN (" + CatID.ToString();
            if (catIDs.Length > 0)
            {
                sSQL+=","+catIDs;
            }
            sSQL+=") ORDER By Library.ItemName";
			return sSQL;
		}
	}
}
