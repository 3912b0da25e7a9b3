// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here: the rows of one query,
// read whole from SQLite and converted to the types Jet gives: whole numbers as Int32 (Jet's Long;
// Int64 only if a value does not fit), Yes/No columns as Boolean, Byte and SmallInt columns as Byte
// and Int16, DATETIME columns as DateTime, and bytes written through a Binary parameter into a
// text column as the string Jet returns for them (two bytes, low byte first, a character; see
// clsADODB.GetBytes).
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Every row is read from SQLite into memory when the reader is built, unlike OleDbDataReader,
    /// which fetches rows from the provider as Read advances.
    /// </summary>
    internal sealed class JetResult : DbDataReader
    {
        private string[] sNames;
        private Type[] tTypes;
        private List<object[]> lstRows = new List<object[]>();
        private int nRow = -1;
        private bool bClosed;
        private int nRecordsAffected;
        private OleDbConnection objCloseWith;

        public JetResult(SqliteDataReader dr, OleDbConnection closeWith)
        {
            objCloseWith = closeWith;
            int n = dr.FieldCount;
            sNames = new string[n];
            tTypes = new Type[n];
            string[] sDecl = new string[n];
            for (int i = 0; i < n; i++)
            {
                sNames[i] = dr.GetName(i);
                sDecl[i] = DeclaredType(dr, i);
            }
            while (dr.Read())
            {
                object[] row = new object[n];
                for (int i = 0; i < n; i++)
                {
                    row[i] = ReadValue(dr, i, sDecl[i]);
                    if (tTypes[i] == null && !(row[i] is DBNull))
                        tTypes[i] = row[i].GetType();
                    else if (tTypes[i] != null && !(row[i] is DBNull) && tTypes[i] != row[i].GetType())
                        tTypes[i] = typeof(object);
                }
                lstRows.Add(row);
            }
            for (int i = 0; i < n; i++)
                if (tTypes[i] == null)
                    tTypes[i] = TypeOfDeclared(sDecl[i]);
            nRecordsAffected = dr.RecordsAffected;
        }

        /// <summary>
        /// The declared type of a result column in upper case, "" for an expression (Mono's
        /// GetDataTypeName gives the declared type when Mono knows it, else the .NET type of the
        /// value, which the conversion below never mistakes for a declared type).
        /// </summary>
        private static string DeclaredType(SqliteDataReader dr, int i)
        {
            try
            {
                return (dr.GetDataTypeName(i) ?? "").ToUpperInvariant();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The type of a column that gave no value to look at: from its declared type, object when
        /// it has none (an expression).
        /// </summary>
        private static Type TypeOfDeclared(string decl)
        {
            int n = decl.IndexOf('(');
            if (n >= 0)
                decl = decl.Substring(0, n).Trim();
            switch (decl)
            {
                case "INTEGER": case "INT": case "LONG": case "COUNTER": case "AUTOINCREMENT":
                    return typeof(int);
                case "TINYINT":
                    return typeof(byte);
                case "SMALLINT":
                    return typeof(short);
                case "BIT": case "YESNO": case "BOOL": case "BOOLEAN": case "LOGICAL":
                    return typeof(bool);
                case "REAL": case "FLOAT": case "DOUBLE":
                    return typeof(double);
                case "TEXT": case "VARCHAR": case "NVARCHAR": case "CHAR": case "NCHAR": case "MEMO": case "LONGTEXT":
                    return typeof(string);
            }
            if (decl.StartsWith("DATE") || decl.StartsWith("TIME"))
                return typeof(DateTime);
            return typeof(object);
        }

        private static object ReadValue(SqliteDataReader dr, int i, string decl)
        {
            if (dr.IsDBNull(i))
                return DBNull.Value;
            if (decl.StartsWith("DATE") || decl.StartsWith("TIME"))
            {
                // Jet turns a date written as text into a date; the text is kept here and turned
                // into a date when read ("u"/ISO form first, then the current culture's form).
                string s = null;
                try
                {
                    s = dr.GetString(i);
                }
                catch (InvalidCastException)
                {
                }
                if (s != null)
                    return ParseDate(s);
                // a number: Jet's date serial (days since 1899-12-30)
                double d;
                try
                {
                    d = dr.GetDouble(i);
                }
                catch (InvalidCastException)
                {
                    d = dr.GetInt64(i);
                }
                return DateTime.FromOADate(d);
            }
            return JetValue(dr.GetValue(i));
        }

        private static object ParseDate(string s)
        {
            DateTime dt;
            string[] formats = { "yyyy-MM-dd HH:mm:ssZ", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd" };
            if (DateTime.TryParseExact(s.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                return dt;
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                return dt;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                return dt;
            return s;
        }

        /// <summary>
        /// A value as Jet hands it out (see the comment at the top of the file).
        /// </summary>
        internal static object JetValue(object o)
        {
            if (o is long)
            {
                long n = (long)o;
                if (n >= int.MinValue && n <= int.MaxValue)
                    return (int)n;
                return n;
            }
            byte[] b = o as byte[];
            if (b != null)
            {
                char[] c = new char[(b.Length + 1) / 2];
                for (int i = 0; i < c.Length; i++)
                {
                    int lo = b[2 * i];
                    int hi = 2 * i + 1 < b.Length ? b[2 * i + 1] : 0;
                    c[i] = (char)(lo | (hi << 8));
                }
                return new string(c);
            }
            if (o is float)
                return (double)(float)o;
            return o;
        }

        private object[] Current
        {
            get
            {
                if (bClosed)
                    throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
                if (nRow < 0 || nRow >= lstRows.Count)
                    throw new InvalidOperationException("No data exists for the row/column.");
                return lstRows[nRow];
            }
        }

        public override object this[int ordinal]
        {
            get { return Current[ordinal]; }
        }

        public override object this[string name]
        {
            get { return Current[GetOrdinal(name)]; }
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get { return sNames.Length; }
        }

        public override bool HasRows
        {
            get { return lstRows.Count > 0; }
        }

        public override bool IsClosed
        {
            get { return bClosed; }
        }

        public override int RecordsAffected
        {
            get { return nRecordsAffected; }
        }

        public override void Close()
        {
            if (bClosed)
                return;
            bClosed = true;
            if (objCloseWith != null)
                objCloseWith.Close();
        }

        public override bool Read()
        {
            if (bClosed)
                throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
            if (nRow < lstRows.Count)
                nRow++;
            return nRow < lstRows.Count;
        }

        /// <summary>
        /// Only one result set is ever served: this skips any remaining rows and returns false,
        /// whereas OleDbDataReader moves on to the next result of a multi-statement command.
        /// </summary>
        public override bool NextResult()
        {
            nRow = lstRows.Count;
            return false;
        }

        public override string GetName(int ordinal)
        {
            return sNames[ordinal];
        }

        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < sNames.Length; i++)
                if (sNames[i] == name)
                    return i;
            for (int i = 0; i < sNames.Length; i++)
                if (string.Compare(sNames[i], name, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            throw new IndexOutOfRangeException(name);
        }

        /// <summary>
        /// Reports the type of the first non-null value read (object if later values differ, or the
        /// declared type if all values are null), not the column type the provider reports as in
        /// OleDbDataReader.
        /// </summary>
        public override Type GetFieldType(int ordinal)
        {
            return tTypes[ordinal];
        }

        /// <summary>
        /// Gives the .NET type name, such as Int32, where OleDbDataReader gives the provider type
        /// name, such as DBTYPE_I4.
        /// </summary>
        public override string GetDataTypeName(int ordinal)
        {
            return tTypes[ordinal].Name;
        }

        public override object GetValue(int ordinal)
        {
            return Current[ordinal];
        }

        public override int GetValues(object[] values)
        {
            object[] row = Current;
            int n = Math.Min(values.Length, row.Length);
            Array.Copy(row, values, n);
            return n;
        }

        public override bool IsDBNull(int ordinal)
        {
            return Current[ordinal] is DBNull;
        }

        public override bool GetBoolean(int ordinal) { return (bool)Current[ordinal]; }
        public override byte GetByte(int ordinal) { return (byte)Current[ordinal]; }
        public override char GetChar(int ordinal) { return (char)Current[ordinal]; }
        public override DateTime GetDateTime(int ordinal) { return (DateTime)Current[ordinal]; }
        public override decimal GetDecimal(int ordinal) { return (decimal)Current[ordinal]; }
        public override double GetDouble(int ordinal) { return (double)Current[ordinal]; }
        public override float GetFloat(int ordinal) { return (float)Current[ordinal]; }
        public override Guid GetGuid(int ordinal) { return (Guid)Current[ordinal]; }
        public override short GetInt16(int ordinal) { return (short)Current[ordinal]; }
        public override int GetInt32(int ordinal) { return (int)Current[ordinal]; }
        /// <summary>
        /// Convert.ToInt64 also accepts Int32, Int16 and Byte values here, while
        /// OleDbDataReader.GetInt64 throws InvalidCastException for a column not typed as a 64-bit
        /// integer.
        /// </summary>
        public override long GetInt64(int ordinal) { return Convert.ToInt64(Current[ordinal]); }
        public override string GetString(int ordinal) { return (string)Current[ordinal]; }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            // JetValue turns every byte array into a string, so no stored value is a byte array
            // and this throws for any column in this stub, while OleDbDataReader copies bytes out
            // of binary columns.
            byte[] b = Current[ordinal] as byte[];
            if (b == null)
                throw new InvalidCastException("The column does not hold bytes.");
            if (buffer == null)
                return b.Length;
            int n = (int)Math.Max(0, Math.Min(length, b.Length - dataOffset));
            Array.Copy(b, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string s = (string)Current[ordinal];
            if (buffer == null)
                return s.Length;
            int n = (int)Math.Max(0, Math.Min(length, s.Length - dataOffset));
            s.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this, false);
        }

        /// <summary>
        /// Only five schema columns are filled, with ColumnSize -1 and AllowDBNull true for every
        /// column, whereas OleDbDataReader's schema table has many more columns taken from the
        /// provider.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            DataTable dt = new DataTable("SchemaTable");
            dt.Columns.Add("ColumnName", typeof(string));
            dt.Columns.Add("ColumnOrdinal", typeof(int));
            dt.Columns.Add("ColumnSize", typeof(int));
            dt.Columns.Add("DataType", typeof(Type));
            dt.Columns.Add("AllowDBNull", typeof(bool));
            for (int i = 0; i < sNames.Length; i++)
                dt.Rows.Add(sNames[i], i, -1, tTypes[i], true);
            return dt;
        }
    }
}
