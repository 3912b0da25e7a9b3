// DBDistributor: one database file an application connects to, as distributed with it (dlgDistDB,
// LibDist.DistLibFiles). Filename is the database file of the connection; setting it points the
// connection there. Its tables (TableDistributor) are read from the database file the connection
// named when it was added.
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using EPControl;

namespace EP
{
	public class DBDistributor
	{
		/// <summary>Schema rowsets of OLE DB: the tables, and the columns of a table.</summary>
		private static readonly Guid SCHEMA_TABLES = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
		private static readonly Guid SCHEMA_COLUMNS = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");

		private EPConnectionString objConn = null;
		/// <summary>The database file when the connection was added; the tables are read from it.</summary>
		private string sOrgFile = "";
		private ArrayList tables = null;

		public DBDistributor(EPConnectionString conn, bool bLoad)
		{
			objConn = conn;
			sOrgFile = conn.GetDBFile();
			if (bLoad)
				loadTables();
		}

		public EPConnectionString Connection
		{
			get { return objConn; }
		}

		public int ConnectionID
		{
			get { return objConn.ConnectionID; }
		}

		public string Filename
		{
			get { return objConn.GetDBFile(); }
			set { objConn.SetDBFile(value); }
		}

		public int Count
		{
			get
			{
				if (tables == null)
					loadTables();
				return tables.Count;
			}
		}

		public TableDistributor this[int i]
		{
			get
			{
				if (tables == null)
					loadTables();
				return (TableDistributor)tables[i];
			}
		}

		/// <summary>
		/// The user tables of the database with their text columns. A database whose layout
		/// cannot be read gives no tables; its file is still copied.
		/// </summary>
		private void loadTables()
		{
			tables = new ArrayList();
			string sCurrent = objConn.GetDBFile();
			try
			{
				objConn.SetDBFile(sOrgFile);
				OleDbConnection cn = new OleDbConnection(objConn.ConnectionString);
				cn.Open();
				try
				{
					DataTable dt = cn.GetOleDbSchemaTable(SCHEMA_TABLES, new object[] { null, null, null, "TABLE" });
					for (int i = 0; i < dt.Rows.Count; i++)
					{
						TableDistributor td = new TableDistributor(dt.Rows[i]["TABLE_NAME"].ToString());
						DataTable dc = cn.GetOleDbSchemaTable(SCHEMA_COLUMNS, new object[] { null, null, td.TableName, null });
						for (int j = 0; j < dc.Rows.Count; j++)
						{
							int nType = Convert.ToInt32(dc.Rows[j]["DATA_TYPE"]);
							// text columns only: Char, WChar, VarChar, LongVarChar, VarWChar, LongVarWChar
							if (nType == 129 || nType == 130 || (nType >= 200 && nType <= 203))
								td.AddColumn(dc.Rows[j]["COLUMN_NAME"].ToString());
						}
						tables.Add(td);
					}
				}
				finally
				{
					cn.Close();
				}
			}
			catch
			{
			}
			finally
			{
				objConn.SetDBFile(sCurrent);
			}
		}

		public override string ToString()
		{
			return objConn.Name + " (" + Filename + ")";
		}
	}
}
