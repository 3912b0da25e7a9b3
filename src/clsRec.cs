using System;
using System.Data.OleDb;

namespace EP
{
    /// <summary>
    /// Holds a data reader together with the connection it reads from. clsADODB.GetRecords opens
    /// a connection, creates the holder with it and then sets dr. Closing the holder closes the
    /// reader first and then the connection, so the connection lives exactly as long as the
    /// caller keeps the records.
    /// </summary>
    public class clsRec
    {
        public OleDbDataReader dr = null;
        private OleDbConnection cn = null;

        public clsRec(OleDbConnection cn)
        {
            this.cn = cn;
        }

        public void Close()
        {
            if (dr != null)
            {
                try
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
                catch
                {
                }
                dr = null;
            }
            if (cn != null)
            {
                try
                {
                    cn.Close();
                }
                catch
                {
                }
                cn = null;
            }
        }
    }
}
