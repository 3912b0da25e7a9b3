// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here (Mono's System.Data.OleDb
// throws NotImplementedException). An OleDbConnection opens the file named by "Data Source" of the
// Jet connection string as an SQLite database through Mono.Data.Sqlite. "Mode=Read..." opens it
// read-only; the other Jet properties and the database password are not checked.
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : DbConnection
    {
        private string sConnectionString = "";
        private SqliteConnection objSqlite;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return sConnectionString; }
            set
            {
                if (objSqlite != null)
                    throw new InvalidOperationException("The connection is open.");
                sConnectionString = value ?? "";
            }
        }

        public override string Database
        {
            get { return ""; }
        }

        public override string DataSource
        {
            get
            {
                string s;
                ParseConnectionString(sConnectionString).TryGetValue("data source", out s);
                return s ?? "";
            }
        }

        public override string ServerVersion
        {
            get
            {
                if (objSqlite == null)
                    throw new InvalidOperationException("The connection is closed.");
                return objSqlite.ServerVersion;
            }
        }

        public override ConnectionState State
        {
            get { return objSqlite == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        internal SqliteConnection Sqlite
        {
            get
            {
                if (objSqlite == null)
                    throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is Closed.");
                return objSqlite;
            }
        }

        public override void Open()
        {
            if (objSqlite != null)
                throw new InvalidOperationException("The connection is already open.");
            Dictionary<string, string> props = ParseConnectionString(sConnectionString);
            string sFile;
            if (!props.TryGetValue("data source", out sFile) || sFile.Length == 0)
                throw new OleDbException("No data source was given in the connection string.", null);
            if (!IO.File.Exists(sFile))
                throw new OleDbException("Could not find file '" + sFile + "'.", null);
            string sMode;
            props.TryGetValue("mode", out sMode);
            bool bReadOnly = sMode != null && sMode.Trim().StartsWith("Read", StringComparison.OrdinalIgnoreCase)
                && sMode.IndexOf("Write", StringComparison.OrdinalIgnoreCase) < 0;

            StringBuilder sb = new StringBuilder();
            sb.Append("Data Source=").Append(sFile);
            sb.Append(";Version=3;FailIfMissing=True;Pooling=False;Default Timeout=30");
            if (bReadOnly)
                sb.Append(";Read Only=True");
            SqliteConnection cn = new SqliteConnection(sb.ToString());
            try
            {
                JetSql.RegisterFunctions();
                cn.Open();
            }
            catch (Exception e)
            {
                cn.Dispose();
                throw new OleDbException(e.Message, e);
            }
            objSqlite = cn;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (objSqlite == null)
                return;
            objSqlite.Close();
            objSqlite.Dispose();
            objSqlite = null;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lets go of the pooled connections, so that the database files are free (clsApp.CloseJet).
        /// The stand-in opens SQLite without pooling, so every Close already frees its file; this
        /// clears SQLite's pools all the same.
        /// </summary>
        public static void ReleaseObjectPool()
        {
            SqliteConnection.ClearAllPools();
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new InvalidOperationException("The Jet provider has no databases to change to.");
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new OleDbTransaction(this, Sqlite.BeginTransaction());
        }

        public new OleDbCommand CreateCommand()
        {
            return new OleDbCommand("", this);
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        /// <summary>
        /// The schema rowsets the code asks for. Foreign_Keys lists every foreign key of the file
        /// with the columns of the OLE DB rowset (PK_TABLE_NAME, PK_COLUMN_NAME, FK_TABLE_NAME,
        /// FK_COLUMN_NAME, ORDINAL, FK_NAME); restrictions (PK table, FK table) filter it.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (schema != OleDbSchemaGuid.Foreign_Keys)
                throw new ArgumentException("The schema rowset " + schema + " is not supported by the Jet stand-in.");
            try
            {
                return JetSql.ForeignKeys(Sqlite, restrictions);
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }

        /// <summary>
        /// Splits "key=value;key=value" (values may be quoted with " or ') into a dictionary with
        /// lower-case keys.
        /// </summary>
        internal static Dictionary<string, string> ParseConnectionString(string s)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            int i = 0;
            while (i < s.Length)
            {
                int nEq = s.IndexOf('=', i);
                if (nEq < 0)
                    break;
                string sKey = s.Substring(i, nEq - i).Trim().ToLowerInvariant();
                int j = nEq + 1;
                while (j < s.Length && s[j] == ' ')
                    j++;
                string sValue;
                if (j < s.Length && (s[j] == '"' || s[j] == '\''))
                {
                    char q = s[j];
                    int nEnd = s.IndexOf(q, j + 1);
                    if (nEnd < 0)
                        nEnd = s.Length;
                    sValue = s.Substring(j + 1, nEnd - j - 1);
                    i = s.IndexOf(';', Math.Min(nEnd + 1, s.Length));
                }
                else
                {
                    int nEnd = s.IndexOf(';', j);
                    sValue = (nEnd < 0 ? s.Substring(j) : s.Substring(j, nEnd - j)).Trim();
                    i = nEnd;
                }
                if (sKey.Length > 0)
                    d[sKey] = sValue;
                if (i < 0)
                    break;
                i++;
            }
            return d;
        }
    }
}
