// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here: the rows that
// OleDbCommand.ExecuteReader gives. It hands every call on to the rows read from SQLite (JetResult).
// ep.exe and EPControl.dll each compile this stand-in, so each has its own OleDbDataReader type;
// in ep.exe (JET_EPCONTROL, EPControl.dll referenced under the alias EPControlJet) a reader of
// EPControl.dll (EPControl.clsUIText.LoadCat ...) converts to ep.exe's and back, both sharing the
// same rows and position.
#if JET_EPCONTROL
extern alias EPControlJet;
#endif
using System.Collections;
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbDataReader : DbDataReader
    {
        private DbDataReader objRows;

        /// <summary>
        /// A reader over the given rows: a JetResult, or the OleDbDataReader of the other assembly
        /// that compiles this stand-in.
        /// </summary>
        public OleDbDataReader(DbDataReader rows)
        {
            objRows = rows;
        }

        internal DbDataReader Rows
        {
            get { return objRows; }
        }

#if JET_EPCONTROL
        public static implicit operator OleDbDataReader(EPControlJet::System.Data.OleDb.OleDbDataReader dr)
        {
            return dr == null ? null : new OleDbDataReader(dr);
        }

        public static implicit operator EPControlJet::System.Data.OleDb.OleDbDataReader(OleDbDataReader dr)
        {
            if (dr == null)
                return null;
            EPControlJet::System.Data.OleDb.OleDbDataReader r = dr.objRows as EPControlJet::System.Data.OleDb.OleDbDataReader;
            return r ?? new EPControlJet::System.Data.OleDb.OleDbDataReader(dr);
        }
#endif

        public override object this[int ordinal] { get { return objRows[ordinal]; } }
        public override object this[string name] { get { return objRows[name]; } }
        public override int Depth { get { return objRows.Depth; } }
        public override int FieldCount { get { return objRows.FieldCount; } }
        public override bool HasRows { get { return objRows.HasRows; } }
        public override bool IsClosed { get { return objRows.IsClosed; } }
        public override int RecordsAffected { get { return objRows.RecordsAffected; } }

        public override void Close() { objRows.Close(); }
        public override bool Read() { return objRows.Read(); }
        public override bool NextResult() { return objRows.NextResult(); }
        public override string GetName(int ordinal) { return objRows.GetName(ordinal); }
        public override int GetOrdinal(string name) { return objRows.GetOrdinal(name); }
        public override Type GetFieldType(int ordinal) { return objRows.GetFieldType(ordinal); }
        public override string GetDataTypeName(int ordinal) { return objRows.GetDataTypeName(ordinal); }
        public override object GetValue(int ordinal) { return objRows.GetValue(ordinal); }
        public override int GetValues(object[] values) { return objRows.GetValues(values); }
        public override bool IsDBNull(int ordinal) { return objRows.IsDBNull(ordinal); }
        public override bool GetBoolean(int ordinal) { return objRows.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return objRows.GetByte(ordinal); }
        public override char GetChar(int ordinal) { return objRows.GetChar(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return objRows.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return objRows.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return objRows.GetDouble(ordinal); }
        public override float GetFloat(int ordinal) { return objRows.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return objRows.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return objRows.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return objRows.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return objRows.GetInt64(ordinal); }
        public override string GetString(int ordinal) { return objRows.GetString(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return objRows.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return objRows.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override IEnumerator GetEnumerator() { return objRows.GetEnumerator(); }
        public override DataTable GetSchemaTable() { return objRows.GetSchemaTable(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }
}
