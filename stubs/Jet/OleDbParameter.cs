// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here: a positional parameter
// of a statement (Jet binds the '?' marks in order, whatever the names). OleDbCommand hands its
// value to SQLite; a Binary value is kept as the raw bytes.
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbParameter : DbParameter
    {
        private string sName = "";
        private string sSourceColumn = "";
        private object objValue;
        private OleDbType nType = OleDbType.VarWChar;
        private bool bTypeSet;
        private int nSize;
        private ParameterDirection nDirection = ParameterDirection.Input;
        private bool bNullable;
        private bool bSourceColumnNullMapping;
        private DataRowVersion nSourceVersion = DataRowVersion.Current;

        public OleDbParameter()
        {
        }

        public OleDbParameter(string name, object value)
        {
            sName = name;
            Value = value;
        }

        public OleDbParameter(string name, OleDbType dataType)
        {
            sName = name;
            OleDbType = dataType;
        }

        public OleDbParameter(string name, OleDbType dataType, int size)
        {
            sName = name;
            OleDbType = dataType;
            nSize = size;
        }

        public OleDbType OleDbType
        {
            get { return nType; }
            set { nType = value; bTypeSet = true; }
        }

        public override DbType DbType
        {
            get
            {
                switch (nType)
                {
                    case OleDbType.Binary:
                    case OleDbType.VarBinary:
                    case OleDbType.LongVarBinary:
                        return DbType.Binary;
                    case OleDbType.Integer: return DbType.Int32;
                    case OleDbType.SmallInt: return DbType.Int16;
                    case OleDbType.UnsignedTinyInt: return DbType.Byte;
                    case OleDbType.Boolean: return DbType.Boolean;
                    case OleDbType.Double: return DbType.Double;
                    case OleDbType.Date:
                    case OleDbType.DBTimeStamp:
                        return DbType.DateTime;
                    case OleDbType.VarChar:
                    case OleDbType.Char:
                    case OleDbType.LongVarChar:
                        return DbType.AnsiString;
                    default:
                        return DbType.String;
                }
            }
            set
            {
                switch (value)
                {
                    // Every DbType not listed becomes VarWChar here; the real OleDbParameter maps
                    // others too, such as Int64 to BigInt and Decimal to Decimal.
                    case DbType.Binary: OleDbType = OleDbType.VarBinary; break;
                    case DbType.Int32: OleDbType = OleDbType.Integer; break;
                    case DbType.Int16: OleDbType = OleDbType.SmallInt; break;
                    case DbType.Byte: OleDbType = OleDbType.UnsignedTinyInt; break;
                    case DbType.Boolean: OleDbType = OleDbType.Boolean; break;
                    case DbType.Double: OleDbType = OleDbType.Double; break;
                    case DbType.DateTime: OleDbType = OleDbType.Date; break;
                    case DbType.AnsiString: OleDbType = OleDbType.VarChar; break;
                    default: OleDbType = OleDbType.VarWChar; break;
                }
            }
        }

        public override void ResetDbType()
        {
            nType = OleDbType.VarWChar;
            bTypeSet = false;
        }

        public override ParameterDirection Direction
        {
            get { return nDirection; }
            set { nDirection = value; }
        }

        public override bool IsNullable
        {
            get { return bNullable; }
            set { bNullable = value; }
        }

        public override string ParameterName
        {
            get { return sName; }
            set { sName = value ?? ""; }
        }

        public override int Size
        {
            // Negative sizes are kept here; the real OleDbParameter throws ArgumentException for
            // them.
            get { return nSize; }
            set { nSize = value; }
        }

        public override string SourceColumn
        {
            get { return sSourceColumn; }
            set { sSourceColumn = value ?? ""; }
        }

        public override bool SourceColumnNullMapping
        {
            get { return bSourceColumnNullMapping; }
            set { bSourceColumnNullMapping = value; }
        }

        public override DataRowVersion SourceVersion
        {
            get { return nSourceVersion; }
            set { nSourceVersion = value; }
        }

        public override object Value
        {
            get { return objValue; }
            set
            {
                objValue = value;
                // Only a byte[] value changes the type here. The real OleDbParameter infers the
                // type from any value while none was set, so an int value there reports
                // OleDbType.Integer. Here it stays VarWChar, and DbType stays String.
                if (!bTypeSet && value is byte[])
                    nType = OleDbType.VarBinary;
            }
        }

        /// <summary>
        /// The value as it goes to SQLite: null becomes NULL, a string longer than a set Size of a
        /// character type is cut to Size (as Jet does with a sized parameter), bytes stay bytes.
        /// </summary>
        internal object SqliteValue()
        {
            if (objValue == null || objValue is DBNull)
                return DBNull.Value;
            string s = objValue as string;
            if (s != null && nSize > 0 && s.Length > nSize &&
                (nType == OleDbType.VarChar || nType == OleDbType.VarWChar || nType == OleDbType.Char || nType == OleDbType.WChar))
                return s.Substring(0, nSize);
            if (objValue is bool)
                return ((bool)objValue) ? -1 : 0;
            return objValue;
        }
    }
}
