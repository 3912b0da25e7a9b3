// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here: a statement run on the
// stand-in's OleDbConnection. The Jet SQL is translated by JetSql into SQLite's dialect, the '?'
// parameters are bound in order, and the rows of a query are read whole into an OleDbDataReader
// (so a reader left open never holds a lock on the file, as Jet allows).
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : DbCommand
    {
        private string sCommandText = "";
        private int nTimeout = 30;
        private CommandType nCommandType = CommandType.Text;
        private OleDbConnection objConnection;
        private OleDbTransaction objTransaction;
        private OleDbParameterCollection objParameters = new OleDbParameterCollection();
        private UpdateRowSource nUpdatedRowSource = UpdateRowSource.Both;
        private bool bDesignTimeVisible = true;

        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText)
        {
            CommandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            objConnection = connection;
        }

        public override string CommandText
        {
            get { return sCommandText; }
            set { sCommandText = value ?? ""; }
        }

        /// <summary>
        /// Any value is kept here, negative ones too; the real OleDbCommand throws
        /// ArgumentException for a timeout below zero.
        /// </summary>
        public override int CommandTimeout
        {
            get { return nTimeout; }
            set { nTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return nCommandType; }
            set { nCommandType = value; }
        }

        public new OleDbConnection Connection
        {
            get { return objConnection; }
            set { objConnection = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return objConnection; }
            set { objConnection = (OleDbConnection)value; }
        }

        public new OleDbParameterCollection Parameters
        {
            get { return objParameters; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return objParameters; }
        }

        public new OleDbTransaction Transaction
        {
            get { return objTransaction; }
            set { objTransaction = value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return objTransaction; }
            set { objTransaction = (OleDbTransaction)value; }
        }

        [Browsable(false)]
        public override bool DesignTimeVisible
        {
            get { return bDesignTimeVisible; }
            set { bDesignTimeVisible = value; }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return nUpdatedRowSource; }
            set { nUpdatedRowSource = value; }
        }

        /// <summary>
        /// Does nothing in this stub; the real OleDbCommand tries to cancel a command that is
        /// running.
        /// </summary>
        public override void Cancel()
        {
        }

        /// <summary>
        /// Does nothing in this stub; the real OleDbCommand prepares the statement on the provider
        /// and throws InvalidOperationException when the connection is not open.
        /// </summary>
        public override void Prepare()
        {
        }

        public new OleDbParameter CreateParameter()
        {
            return new OleDbParameter();
        }

        protected override DbParameter CreateDbParameter()
        {
            return CreateParameter();
        }

        public override int ExecuteNonQuery()
        {
            SqliteConnection cn = CheckConnection();
            JetStatement st = JetSql.Translate(sCommandText);
            try
            {
                if (st.DropConstraintTable != null)
                    return JetSql.DropConstraint(cn, st.DropConstraintTable, st.DropConstraintName);
                using (SqliteCommand cmd = BuildSqlite(cn, st))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }

        public new OleDbDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            SqliteConnection cn = CheckConnection();
            JetStatement st = JetSql.Translate(sCommandText);
            JetResult rs;
            try
            {
                using (SqliteCommand cmd = BuildSqlite(cn, st))
                {
                    using (SqliteDataReader dr = cmd.ExecuteReader())
                    {
                        rs = new JetResult(dr, (behavior & CommandBehavior.CloseConnection) != 0 ? objConnection : null);
                    }
                }
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
            return new OleDbDataReader(rs);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>
        /// The first column of the first row, converted as the reader converts it; null when the
        /// statement gives no row.
        /// </summary>
        public override object ExecuteScalar()
        {
            using (OleDbDataReader dr = ExecuteReader(CommandBehavior.Default))
            {
                if (dr.Read() && dr.FieldCount > 0)
                    return dr.GetValue(0);
                return null;
            }
        }

        private SqliteConnection CheckConnection()
        {
            if (objConnection == null)
                throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
            return objConnection.Sqlite;
        }

        /// <summary>
        /// The SQLite command of a translated statement: the i-th '?' became "@P<i>" and gets the
        /// value of the i-th parameter.
        /// </summary>
        private SqliteCommand BuildSqlite(SqliteConnection cn, JetStatement st)
        {
            if (st.ParameterCount > objParameters.Count)
                throw new OleDbException("No value given for one or more required parameters.", null);
            SqliteCommand cmd = cn.CreateCommand();
            cmd.CommandText = st.Sql;
            cmd.CommandTimeout = nTimeout;
            if (objTransaction != null)
                cmd.Transaction = objTransaction.objSqlite;
            for (int i = 0; i < st.ParameterCount; i++)
            {
                SqliteParameter p = cmd.CreateParameter();
                p.ParameterName = "@P" + (i + 1).ToString();
                object v = objParameters[i].SqliteValue();
                if (v is byte[])
                    p.DbType = DbType.Binary;
                p.Value = v;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }
    }
}
