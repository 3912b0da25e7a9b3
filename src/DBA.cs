using System;
using System.Data;
using System.Data.OleDb;
using EP;

namespace EP
{
	/// <summary>
	/// 给EasyPlanner2.0版专用，1.6版不能用
	/// </summary>
	class clsADODB
	{
		/// <summary>
		/// Database path plus credentials. sUser is stored but never used in the connection string.
		/// </summary>
		private string sSource;
		private string sUser;
		private string sPWD;
		/// <summary>
		/// When true, each write through ExecuteSQL also stamps the time in the Config 'PrjChanged'
		/// row.
		/// </summary>
		protected bool bSetUpdateTime0 = true;	//每次更新数据库后修改时间
		public clsADODB(string s1, string s2, string s3)
		{
            sSource = s1;
            sUser = s2;
            sPWD = s3;
		}
        protected bool bSetUpdateTime
        {
            get
            {
                // In run-only mode the database is opened read-only, so stamping is always
                // reported off whatever was set.
                if (EPControl.clsAppGlobals.bRunOnly)
                    return false;
                else
                    return bSetUpdateTime0;
            }
            set
            {
                bSetUpdateTime0 = value;
            }
        }
		public void SetSource(string s)
		{
            sSource = s;
		}
		public bool ForceWritable()
		{
			System.IO.FileInfo fi = new System.IO.FileInfo(sSource);
			// Bit 1 is FileAttributes.ReadOnly. Returns whether the flag was set, so the caller
			// knows whether to restore it with resetReadOnly.
			bool b = ((fi.Attributes & System.IO.FileAttributes.ReadOnly) != 0);
			if (b)
				fi.Attributes = fi.Attributes & ~System.IO.FileAttributes.ReadOnly;
			return b;
		}
		public void resetReadOnly()
		{
			System.IO.FileInfo fi = new System.IO.FileInfo(sSource);
			fi.Attributes = fi.Attributes | System.IO.FileAttributes.ReadOnly;
		}
		/// <summary>
		/// Drops only the first foreign key found from TASKACTIONS to ACTIONS; if none exists
		/// nothing runs. The connection is not closed if the DROP throws.
		/// </summary>
		public void RemoveTaskActionConstraint()
		{
			OleDbConnection cn = OpenConnection();
			int i;
			string sConstraintName;
			string sTaskTableName;
			string sActionTableName;
			DataTable dt = cn.GetOleDbSchemaTable(OleDbSchemaGuid.Foreign_Keys, null);
			for (i=0; i<dt.Rows.Count; i++)
			{
				sTaskTableName = dt.Rows[i]["PK_TABLE_NAME"].ToString();
				sActionTableName = dt.Rows[i]["FK_TABLE_NAME"].ToString();
				sConstraintName = dt.Rows[i]["FK_NAME"].ToString();
				if ((sTaskTableName.ToUpper()=="ACTIONS") && (sActionTableName.ToUpper()=="TASKACTIONS"))
				{
					string s1 = "ALTER TABLE TASKACTIONS DROP CONSTRAINT " + sConstraintName;
					OleDbCommand cmd = cn.CreateCommand();
					cmd.CommandText = s1;
					cmd.ExecuteNonQuery();
					break;
				}
			}
			cn.Close();
		}
		private OleDbConnection OpenConnection()
		{
            string connect;
            // Run-only mode asks for an exclusive read-only share; other modes open for read and
            // write.
            connect = "Provider=Microsoft.Jet.OLEDB.4.0;Password=\"\";User ID=Admin;Data Source=";
            connect += sSource;
            if (EPControl.clsAppGlobals.bRunOnly)
                connect += ";Mode=Read|Share Exclusive";
            else
                connect += ";Mode=ReadWrite";	// 而文档则不是，主程序模式为WRITE，控制模式是 READ|...
            connect += ";Jet OLEDB:Database Password=";
            connect += sPWD;
            // Jet SDB password
            connect += ";Jet OLEDB:Create System Database=False;Jet OLEDB:Don't Copy Locale on Compact=True;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False";

            OleDbConnection cn = new OleDbConnection(connect);
            cn.Open();
			return cn;
        }
        /// <summary>
        /// Always opens for read and write, even in run-only mode. The file-level writers below use
        /// it after clearing the read-only attribute.
        /// </summary>
        private OleDbConnection OpenConnection2()
        {
            string connect;
            connect = "Provider=Microsoft.Jet.OLEDB.4.0;Password=\"\";User ID=Admin;Data Source=";
            connect += sSource;
            connect += ";Mode=ReadWrite";	// 而文档则不是，主程序模式为WRITE，控制模式是 READ|...
            connect += ";Jet OLEDB:Database Password=";
            connect += sPWD;
            // Jet SDB password
            connect += ";Jet OLEDB:Create System Database=False;Jet OLEDB:Don't Copy Locale on Compact=True;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False";

            OleDbConnection cn = new OleDbConnection(connect);
            cn.Open();
            return cn;
        }
        /// <summary>
        /// Each safeRec reader returns a default (empty string, 0, false) when the column is DBNull
        /// or of another type, because the cast throws and the catch swallows it.
        /// </summary>
        public static string safeRecString(OleDbDataReader dr, int i)
        {
            string s = "";
            try
            {
                s = (string)dr[i];
            }
            catch
            {
            }
            return s;
        }
        public static DateTime safeRecDate(OleDbDataReader dr, int i)
        {
            try
            {
                return (DateTime)(dr[i]);
            }
            catch
            {
                // 1900-01-01 is the fallback for null or non-date columns.
                return new DateTime(1900, 1, 1, 0, 0, 0, 0);
            }
        }
        public static int safeRecInt32(OleDbDataReader dr, int i)
        {
            int n = 0;
            try
            {
                n = (int)(dr[i]);
            }
            catch
            {
            }
            return n;
        }
        public static byte safeRecByte(OleDbDataReader dr, int i)
        {
            byte n = 0;
            try
            {
                n = Convert.ToByte(dr[i]);
            }
            catch
            {
            }
            return n;
        }
        public static bool safeRecBool(OleDbDataReader dr, int i)
        {
            bool b = false;
            try
            {
                b = (bool)(dr[i]);
            }
            catch
            {
                // Non-bool columns are converted through clsProperty.ToBool, which is not itself
                // guarded.
                b = EPControl.clsProperty.ToBool(dr[i]);
            }
            return b;
        }
        /// <summary>
        /// The connection closes only when the caller closes the reader held in the returned
        /// clsRec.
        /// </summary>
        public clsRec GetRecords(string sSQL)
		{
			OleDbConnection cn = OpenConnection();
			clsRec a = new clsRec(cn);
			OleDbCommand cmd = cn.CreateCommand();
			cmd.CommandText = sSQL;
            OleDbDataReader dr = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
			a.dr = dr;
			return a;
		}
		public DataTable GetDataTable(string sSQL)
		{
			OleDbConnection cn = OpenConnection();
			OleDbDataAdapter da = new OleDbDataAdapter(sSQL, cn);
			System.Data.DataSet ds = new DataSet("Data");
			da.Fill(ds, "DataTable");
			cn.Close();
			if (ds.Tables.Count>0)
				return ds.Tables[0];
			return null;
		}
		/// <summary>
		/// Removes the text up to the first '|' from s and returns it. Example: "a|b" returns "a"
		/// and leaves "b"; "|b" returns "" and leaves "b"; null or "" returns "".
		/// </summary>
		public static string PopPipe(ref string s)
		{
			if (s == null)
				return "";
			if (s.Length == 0)
				return "";
			int n = s.IndexOf('|');
			string s1;
			if (n<0)
			{
				s1 = s;
				s = "";
				return s1;
			}
			if (n == 0)
			{
				s = s.Substring(1);
				return "";
			}
			s1 = s.Substring(0, n);
			s = s.Substring(n + 1);
			return s1;
		}
		/// <summary>
		/// Seven pipe-separated fields, not zero-padded: 2 Mar 2021 09:05:07.040 gives
		/// "2021|3|2|9|5|7|40". String2Time reads this format back.
		/// </summary>
		public static string Time2String(DateTime dt)
		{
			return dt.Year.ToString()
                            + "|" + dt.Month.ToString()
                            + "|" + dt.Day.ToString()
                            + "|" + dt.Hour.ToString()
                            + "|" + dt.Minute.ToString()
                            + "|" + dt.Second.ToString()
                            + "|" + dt.Millisecond.ToString();
		}
		public static DateTime String2Time(string s)
		{
			try
			{
                // Int16 parsing covers every field's range. Missing fields parse as "" and throw,
                // which gives DateTime.MinValue.
                int nYear = Convert.ToInt16(PopPipe(ref s));
                int nMonth = Convert.ToInt16(PopPipe(ref s));
                int nDay = Convert.ToInt16(PopPipe(ref s));
                int nHour = Convert.ToInt16(PopPipe(ref s));
                int nMinute = Convert.ToInt16(PopPipe(ref s));
                int nSecond = Convert.ToInt16(PopPipe(ref s));
                int nMS = Convert.ToInt16(PopPipe(ref s));
				return new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond, nMS);
			}
			catch{}
			return DateTime.MinValue;
		}
        /// <summary>
        /// RecExists opens its own connection, so a second connection is briefly open alongside cn.
        /// </summary>
        private void SetChangeFlag()
        {
            string sSQL = "SELECT DataValue FROM Config WHERE DataName='PrjChanged'";
            OleDbConnection cn = OpenConnection();
            OleDbCommand cmd = cn.CreateCommand();
            // The parameter is positional, so DataValue must be the first and only placeholder in
            // both statements.
            if (RecExists(sSQL))
                sSQL = "UPDATE Config SET DataValue=? WHERE DataName='PrjChanged'";
            else
                sSQL = "INSERT INTO Config (DataValue,DataName) Values (?,'PrjChanged')";
            cmd.CommandText = sSQL;
            OleDbParameter pr1 = cmd.Parameters.Add("@p1", OleDbType.VarChar, 30);
            pr1.Value = Time2String(System.DateTime.Now);
            cmd.ExecuteNonQuery();
            cn.Close();
        }
        public void DisableTimeFlag()
        {
            bSetUpdateTime = false;
        }
        public void ExecuteSQLNoFlag(string sSQL)
		{
			OleDbConnection cn = OpenConnection();
			OleDbCommand cmd = cn.CreateCommand();
			cmd.CommandText = sSQL;
			cmd.ExecuteNonQuery();
			cn.Close();
        }
        /// <summary>
        /// Writes without stamping a change, and temporarily clears the read-only attribute so the
        /// write can succeed in a read-only run.
        /// </summary>
        public void ExecuteSQL2(string sSQL)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(sSource);
            System.IO.FileAttributes fa = fi.Attributes;
            bool IsReadOnly = ((fa & System.IO.FileAttributes.ReadOnly) != 0);
            if (IsReadOnly)
                fi.Attributes = System.IO.FileAttributes.Normal;
            OleDbConnection cn = null;
            try
            {
                cn = OpenConnection2();
                OleDbCommand cmd = cn.CreateCommand();
                cmd.CommandText = sSQL;
                cn.StateChange += new System.Data.StateChangeEventHandler(this.cn_StateChange);
                cmd.ExecuteNonQuery();
            }
            finally
            {
                if (cn != null)
                    cn.Close();
                if (IsReadOnly)
                    fi.Attributes = fa;
            }
        }
        public void ExecuteSQL(string sSQL)
		{
			// In run mode every write goes through ExecuteSQL2, so no change timestamp is
			// recorded.
			if (EPControl.clsAppGlobals.RunMode)
			{
				ExecuteSQL2(sSQL);
				return;
			}
			OleDbConnection cn = OpenConnection();
			OleDbCommand cmd = cn.CreateCommand();
			cmd.CommandText = sSQL;
			cmd.ExecuteNonQuery();
			cn.Close();
			if (bSetUpdateTime)
                SetChangeFlag();
        }
		/// <summary>
		/// Binary values are bound positionally in the order given. A null array is stored as
		/// DBNull with size 0.
		/// </summary>
		public void ExecuteSQL(string sSQL, string fld, byte[] bs)
		{
			System.IO.FileInfo fi = new System.IO.FileInfo(sSource);
			System.IO.FileAttributes fa = fi.Attributes;
			bool IsReadOnly = ((fa & System.IO.FileAttributes.ReadOnly) != 0);
			if (IsReadOnly)
				fi.Attributes = System.IO.FileAttributes.Normal;
			OleDbConnection cn = null;
			try
			{
				cn = OpenConnection2();
				OleDbCommand cmd = cn.CreateCommand();
				cmd.CommandText = sSQL;
				OleDbParameter pr = cmd.CreateParameter();
				pr.ParameterName = fld;
				pr.OleDbType = OleDbType.Binary;
				if (bs == null)
				{
					pr.Value = System.DBNull.Value;
					pr.Size = 0;
				}
				else
				{
					pr.Value = bs;
					pr.Size = bs.Length;
				}
				cmd.Parameters.Add(pr);
				cmd.ExecuteNonQuery();
				// The stamp is written while the file is still writable, before the read-only
				// attribute is restored.
				if (bSetUpdateTime)
	                SetChangeFlag();
			}
			finally
			{
				if (cn != null)
					cn.Close();
	            if (IsReadOnly)
					fi.Attributes = fa;
			}
		}
		public void ExecuteSQL(string sSQL, string fld1, byte[] bs1, string fld2, byte[] bs2)
		{
			System.IO.FileInfo fi = new System.IO.FileInfo(sSource);
			System.IO.FileAttributes fa = fi.Attributes;
			bool IsReadOnly = ((fa & System.IO.FileAttributes.ReadOnly) != 0);
			if (IsReadOnly)
				fi.Attributes = System.IO.FileAttributes.Normal;
			OleDbConnection cn = OpenConnection2();
			OleDbCommand cmd = cn.CreateCommand();
			cmd.CommandText = sSQL;
			OleDbParameter pr = cmd.CreateParameter();
            pr.ParameterName = fld1;
            pr.OleDbType = OleDbType.Binary;
			if (bs1 == null)
			{
                pr.Value = System.DBNull.Value;
                pr.Size = 0;
			}
			else
			{
				pr.Value = bs1;
				pr.Size = bs1.Length;
			}
			cmd.Parameters.Add(pr);
			pr = cmd.CreateParameter();
			pr.ParameterName = fld2;
            pr.OleDbType = OleDbType.Binary;
			if (bs2 == null)
			{
                pr.Value = System.DBNull.Value;
                pr.Size = 0;
			}
			else
			{
				pr.Value = bs2;
				pr.Size = bs2.Length;
			}
			cmd.Parameters.Add(pr);
			cmd.ExecuteNonQuery();
			cn.Close();
			if (bSetUpdateTime)
                SetChangeFlag();
            if (IsReadOnly)
				fi.Attributes = fa;
		}
		public void ExecuteSQL(string sSQL, string fld1, byte[] bs1, string fld2, byte[] bs2, string fld3, byte[] bs3)
		{
			System.IO.FileInfo fi = new System.IO.FileInfo(sSource);
			System.IO.FileAttributes fa = fi.Attributes;
			bool IsReadOnly = ((fa & System.IO.FileAttributes.ReadOnly) != 0);
			if (IsReadOnly)
				fi.Attributes = System.IO.FileAttributes.Normal;
			OleDbConnection cn = null;
			try
			{
				cn = OpenConnection2();
				OleDbCommand cmd = cn.CreateCommand();
				cmd.CommandText = sSQL;
				OleDbParameter pr = cmd.CreateParameter();
	            pr.ParameterName = fld1;
	            pr.OleDbType = OleDbType.Binary;
				if (bs1 == null)
				{
	                pr.Value = System.DBNull.Value;
	                pr.Size = 0;
				}
				else
				{
					pr.Value = bs1;
					pr.Size = bs1.Length;
				}
				cmd.Parameters.Add(pr);
				pr = cmd.CreateParameter();
				pr.ParameterName = fld2;
	            pr.OleDbType = OleDbType.Binary;
				if (bs2 == null)
				{
	                pr.Value = System.DBNull.Value;
	                pr.Size = 0;
				}
				else
				{
					pr.Value = bs2;
					pr.Size = bs2.Length;
				}
				cmd.Parameters.Add(pr);
				pr = cmd.CreateParameter();
				pr.ParameterName = fld3;
	            pr.OleDbType = OleDbType.Binary;
				if (bs3 == null)
				{
	                pr.Value = System.DBNull.Value;
	                pr.Size = 0;
				}
				else
				{
					pr.Value = bs3;
					pr.Size = bs3.Length;
				}
				cmd.Parameters.Add(pr);
				cmd.ExecuteNonQuery();
				if (bSetUpdateTime)
	                SetChangeFlag();
			}
			finally
			{
				if (cn != null)
					cn.Close();
	            if (IsReadOnly)
					fi.Attributes = fa;
			}
        }
        /// <summary>
        /// Each UTF-16 char of the string column becomes two bytes, low byte first: "AB" gives 41
        /// 00 42 00. DBNull gives null.
        /// </summary>
        public static byte[] GetBytes(OleDbDataReader dr, int fld)
        {
            byte[] b = null;
            if (dr[fld] != System.DBNull.Value)
            {
                string s = (string)dr[fld];
                if (s != null)
                {
                    b = new byte[2 * s.Length];
                    short n;
                    int p = 0;
                    for (int i = 0; i < s.Length; i++)
                    {
                        n = (short)s[i];
                        b[p] = (byte)(n & 0xff);
                        b[p + 1] = (byte)(n >> 8);
                        p += 2;
                    }
                }
            }
            return b;
        }
        public bool RecExists(string sSQL)
		{
			bool bRecExists = false;
            OleDbConnection cn = OpenConnection();
			OleDbCommand cmd = cn.CreateCommand();
			cmd.CommandText = sSQL;
            OleDbDataReader dr = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
			bRecExists = dr.Read();
			dr.Close();
            return bRecExists;
        }
        public int Get1Int32(string sSQL)
        {
            int n = 0;
            OleDbConnection cn = OpenConnection();
            OleDbCommand cmd = cn.CreateCommand();
            cmd.CommandText = sSQL;
            OleDbDataReader dr = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            // Null or a non-Int32 value returns 0, so 0 cannot be told apart from no row.
            if (dr.Read() && (dr[0] != System.DBNull.Value))
            {
                try
                {
                    n = (int)dr[0];
                }
                catch
                {
                }
            }
            dr.Close();
            return n;
        }
        public string Get1String(string sSQL)
        {
            string s = "";
            OleDbConnection cn = OpenConnection();
            OleDbCommand cmd = cn.CreateCommand();
            cmd.CommandText = sSQL;
            OleDbDataReader dr = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            // Null or no row gives "", the same result as an empty value.
            if (dr.Read() && (dr[0] != System.DBNull.Value) && (dr[0] != null))
            {
                s = dr[0].ToString();
            }
            dr.Close();
            return s;
        }
        private void cn_StateChange(object sender, System.Data.StateChangeEventArgs e)
        {
            System.Data.ConnectionState cs = e.CurrentState;
        }
    }

	/// <summary>
	/// 发现一处错误，使用DBA.DB时，经常会抛出异常，原因是文件为"只读"模式
	/// 因为在主程序中使用DB时，MODE=WRITE，而文件又不是只读，所以程序正常。
	/// 使用其他程序使用PLANS2.DB时，因为只读、无写的权限，使得异常抛出，程
	/// 序也无法继续执行，或出现其他异常动作：如Winword的类打不开
	/// 为此，在CDatabase的构造函数中加上SetNoReadOnly动作，把文件的只读去掉，
	/// 使用完就行ResetReadOnly
	/// </summary>
	class ADODB : clsADODB
	{
		/// <summary>
		/// The file path is the only argument, with empty user and password, and change stamping is
		/// off for every write.
		/// </summary>
		public ADODB(string f) : base(f,"","")
		{
            bSetUpdateTime = false;
        }
    }
}
