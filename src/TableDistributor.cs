// TableDistributor: one table of a database an application connects to, with the text columns
// that can hold file names. When the database is distributed (dlgDistDB, LibDist.DistLibFiles)
// the files these columns name are copied along and the cells changed to the copies.
using System;
using System.Collections;

namespace EP
{
	public class TableDistributor
	{
		/// <summary>A column of the table.</summary>
		public class Column
		{
			public string Name = "";

			public Column(string name)
			{
				Name = name;
			}

			public override string ToString()
			{
				return Name;
			}
		}

		private string sTableName = "";
		private ArrayList columns = new ArrayList();

		public TableDistributor(string tableName)
		{
			sTableName = tableName;
		}

		public string TableName
		{
			get { return sTableName; }
		}

		public int Count
		{
			get { return columns.Count; }
		}

		public Column this[int i]
		{
			get { return (Column)columns[i]; }
		}

		public void AddColumn(string name)
		{
			columns.Add(new Column(name));
		}

		public override string ToString()
		{
			return sTableName;
		}
	}
}
