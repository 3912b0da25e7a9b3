// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here: the error that every
// failing statement, open or schema request of the stand-in raises, carrying SQLite's message.
using System.Data.Common;

namespace System.Data.OleDb
{
    [Serializable]
    public sealed class OleDbException : DbException
    {
        public OleDbException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
