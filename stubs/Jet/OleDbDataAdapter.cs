// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here: fills a DataSet from the
// rows of an OleDbCommand (DbDataAdapter.Fill does the work through OleDbCommand.ExecuteReader).
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter()
        {
        }

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            SelectCommand = new OleDbCommand(selectCommandText, new OleDbConnection(selectConnectionString));
        }

        public new OleDbCommand SelectCommand
        {
            get { return (OleDbCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }
    }
}
