// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here: a transaction of the
// stand-in's OleDbConnection, carried out by the SQLite transaction underneath.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbTransaction : DbTransaction
    {
        private OleDbConnection objConnection;
        internal SqliteTransaction objSqlite;

        internal OleDbTransaction(OleDbConnection connection, SqliteTransaction transaction)
        {
            objConnection = connection;
            objSqlite = transaction;
        }

        public new OleDbConnection Connection
        {
            get { return objConnection; }
        }

        protected override DbConnection DbConnection
        {
            get { return objConnection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return objSqlite.IsolationLevel; }
        }

        public override void Commit()
        {
            objSqlite.Commit();
        }

        public override void Rollback()
        {
            objSqlite.Rollback();
        }
    }
}
