// Databaseistributors: the database files an application, or a library item, connects to, one
// DBDistributor each, collected from its connections and from the performers bound to a database.
using System;
using System.Collections;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class Databaseistributors
	{
		private ArrayList list = new ArrayList();
		/// <summary>When false the tables of a database are read only when first asked for.</summary>
		public bool LoadConnection = true;

		public Databaseistributors()
		{
		}

		public int Count
		{
			get { return list.Count; }
		}

		public DBDistributor this[int i]
		{
			get { return (DBDistributor)list[i]; }
		}

		/// <summary>
		/// Adds a connection to a database file; a connection already in the list, or one that
		/// names no file, is skipped.
		/// </summary>
		public void addConnect(EPConnectionString conn)
		{
			if (conn == null)
				return;
			if (conn.GetDBFile().Length == 0)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				if (((DBDistributor)list[i]).ConnectionID == conn.ConnectionID)
					return;
			}
			list.Add(new DBDistributor(conn, LoadConnection));
		}

		/// <summary>The connections of a performer bound to a database, and of the performers in it.</summary>
		public void addPerformer(IPerformer p)
		{
			if (p == null)
				return;
			IDataBinder binder = p as IDataBinder;
			if (binder != null)
				addConnect(binder.DatabaseConnection);
			Control c = p as Control;
			if (c != null)
			{
				for (int i = 0; i < c.Controls.Count; i++)
				{
					addPerformer(c.Controls[i] as IPerformer);
				}
			}
		}

		/// <summary>The connections of the application's own performers.</summary>
		public void AddApp(clsApp app)
		{
			if (app == null)
				return;
			int n = app.ControlCount;
			for (int i = 0; i < n; i++)
			{
				addPerformer(app.GetChild(i));
			}
		}
	}
}
