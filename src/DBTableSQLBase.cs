/*
 * Gives table row classes their SQL Server plumbing: static helpers read rows whole or one page at
 * a time and pass each row to a caller-supplied factory delegate, while Insert, Update and Delete
 * run SQL text from the base class delegates and demand exactly one affected row. Every command is
 * built by GetCommand, so table-name conversion and transaction enlistment apply throughout. The
 * SetDB and LikeSQL helpers format values and wildcard patterns as T-SQL literals for splicing
 * into that text.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

using lorrevia.com.Bridge.Common;

namespace lorrevia.com.Bridge.DB {
	public class DBTableSQLBase : DBTableBase {
		/// <summary>
		/// Single-row lookup templates taking table, key column and key literal; UPDLOCK keeps the
		/// row locked for update until the enclosing transaction ends.
		/// </summary>
		protected const string c_UniqueSelect = "Select * From {0} Where {1} = {2}";
		protected const string c_UniqueSelectLock = "Select * From {0} with (UPDLOCK) Where {1} = {2}";

		/// <summary>
		/// Each row reaches the delegate wrapped around the live reader, so the delegate must copy
		/// what it needs before returning, because the next Read moves the reader on.
		/// </summary>
		protected static DBTableBase[] GetTBL(string inSelect, DBConnectionBase inConnection, NewObjectDelegate inNewObjectInterface, int inCommandTimeout) {
			List<DBTableBase> retList = new List<DBTableBase>();
			using (SqlCommand cmd = GetCommand(inSelect, inConnection, inCommandTimeout)) {
				using (SqlDataReader reader = cmd.ExecuteReader()) {
					while (reader.Read()) {
						retList.Add(inNewObjectInterface(new DBReaderSQL(reader)));
					}
				}
			}
			return retList.ToArray();
		}
		protected static DBTableBase[] GetTBL(string inSelect, DBConnectionBase inConnection, NewObjectDelegate inNewObjectInterface) {
			return GetTBL(inSelect, inConnection, inNewObjectInterface, inConnection.CommandTimeout);
		}

		/// <summary>
		/// Pages with a scrollable cursor, where inRowNumber is 1-based and rowEnd is exclusive:
		/// for inRowNumber 11 and inOffset 5, FETCH ABSOLUTE 11 reads row 11 and the loop fetches
		/// while the counter is below 16, giving rows 11 to 15. A fetch past the last row breaks
		/// the loop early.
		/// </summary>
		protected static DBTableBase[] GetTBL(string inSelect, int inRowNumber, int inOffset, DBConnectionBase inConnection, NewObjectDelegate inNewObjectInterface, int inCommandTimeout) {
			int rowStart = inRowNumber;
			int rowEnd = inRowNumber + inOffset; //[StartRow..EndRow-1]
			if (inOffset < 1) {
				rowStart = 0;
			}
			string local_SQL = "DECLARE @curRow int " +
				"DECLARE Select_Cur cursor SCROLL READ_ONLY FOR " +
				" {0} " +
				"OPEN Select_Cur " +
				"SET @curRow = {1} " +//Start
				"FETCH ABSOLUTE @curRow FROM Select_Cur " +
				"SET @curRow = @curRow+1 " +
				"WHILE @curRow < {2} " + //EndRow
				" BEGIN " +
				"    FETCH NEXT FROM Select_Cur " +
				"    SET @curRow = @curRow + 1 " +
				"    IF @@FETCH_STATUS != 0 " +
				"     BREAK " +
				" END " +
				"CLOSE Select_Cur " +
				"DEALLOCATE Select_Cur ";

			List<DBTableBase> retList = new List<DBTableBase>();
			using (SqlCommand cmd = GetCommand(string.Format(local_SQL, inSelect, rowStart, rowEnd), inConnection, inCommandTimeout)) {
				using (SqlDataReader reader = cmd.ExecuteReader()) {
					// Each FETCH returns its own one-row result set, so the reader reads that row
					// and NextResult moves on to the next set; the loop ends when no further row
					// can be read.
					while (reader.Read()) {
						retList.Add(inNewObjectInterface(new DBReaderSQL(reader)));
						reader.NextResult();
					}
				}
			}
			return retList.ToArray();
		}
		protected static DBTableBase[] GetTBL(string inSelect, int inRowNumber, int inOffset, DBConnectionBase inConnection, NewObjectDelegate inNewObjectInterface) {
			return GetTBL(inSelect, inRowNumber, inOffset, inConnection, inNewObjectInterface, inConnection.CommandTimeout);
		}

		/// <summary>
		/// Keys are column names, so a query returning two columns with the same name makes
		/// Dictionary.Add throw ArgumentException.
		/// </summary>
		protected static Dictionary<string, string>[] ExecuteQuery(string inSelect, DBConnectionBase inConnection, int inCommandTimeout) {
			List<Dictionary<string, string>> retList = new List<Dictionary<string, string>>();
			using (SqlCommand cmd = GetCommand(inSelect, inConnection, inCommandTimeout)) {
				using (SqlDataReader reader = cmd.ExecuteReader()) {
					DBReaderSQL local_Reader = new DBReaderSQL(reader);
					while (reader.Read()) {
						Dictionary<string, string> add = new Dictionary<string, string>();
						for (int loop01 = 0; loop01 < reader.FieldCount; loop01++)
							add.Add(reader.GetName(loop01), local_Reader.GetDBString(reader.GetName(loop01)));
						retList.Add(add);
					}
				}
			}
			return retList.ToArray();
		}
		protected static Dictionary<string, string>[] ExecuteQuery(string inSelect, DBConnectionBase inConnection) {
			return ExecuteQuery(inSelect, inConnection, inConnection.CommandTimeout);
		}

		public static int ExecuteNonQuery(string inSQL, DBConnectionBase inConnection, int inCommandTimeout) {
			using (SqlCommand cmd = GetCommand(inSQL, inConnection, inCommandTimeout)) {
				return cmd.ExecuteNonQuery();
			}
		}
		public static int ExecuteNonQuery(string inSQL, DBConnectionBase inConnection) {
			return ExecuteNonQuery(inSQL, inConnection, inConnection.CommandTimeout);
		}

		protected DBTableSQLBase() : base() { }

		protected DBTableSQLBase(DBReaderBase inReader) : base(inReader) { }

		protected override void Clear() {
			ClearInterface();
		}

		public override int Insert(DBConnectionBase inConnection) {
			return Insert(inConnection, inConnection.CommandTimeout);
		}
		/// <summary>
		/// Returns 0 without touching the database when no insert delegate is set. Any count other
		/// than 1 runs RecoverInterface before SQLNonQueryException is thrown; Update and Delete
		/// follow the same rule, so a key matching no row also throws.
		/// </summary>
		public override int Insert(DBConnectionBase inConnection, int inCommandTimeout) {
			if (InsertInterface == null)
				return 0;
			using (SqlCommand cmd = GetCommand(InsertInterface(), inConnection, inCommandTimeout)) {
				int upCount = cmd.ExecuteNonQuery();
				if (upCount != 1) {
					RecoverInterface();
					throw new SQLNonQueryException("Insert Error : UpCount=" + upCount.ToString());
				}
				return upCount;
			}
		}

		public override int Update(DBConnectionBase inConnection) {
			return Update(inConnection, inConnection.CommandTimeout);
		}
		public override int Update(DBConnectionBase inConnection, int inCommandTimeout) {
			if (UpdateInterface == null)
				return 0;
			using (SqlCommand cmd = GetCommand(UpdateInterface(), inConnection, inCommandTimeout)) {
				int upCount = cmd.ExecuteNonQuery();
				if (upCount != 1) {
					RecoverInterface();
					throw new SQLNonQueryException("Update Error : UpCount=" + upCount.ToString());
				}
				return upCount;
			}
		}

		public override int Delete(DBConnectionBase inConnection) {
			return Delete(inConnection, inConnection.CommandTimeout);
		}
		public override int Delete(DBConnectionBase inConnection, int inCommandTimeout) {
			if (DeleteInterface == null)
				return 0;
			using (SqlCommand cmd = GetCommand(DeleteInterface(), inConnection, inCommandTimeout)) {
				int upCount = cmd.ExecuteNonQuery();
				if (upCount != 1) {
					RecoverInterface();
					throw new SQLNonQueryException("Delete Error : UpCount=" + upCount.ToString());
				}
				return upCount;
			}
		}

		public static SqlCommand GetCommand(string inSQL, DBConnectionBase inConnection) {
			return GetCommand(inSQL, inConnection, inConnection.CommandTimeout);
		}
		/// <summary>
		/// The cast means any connection that is not a DBConnectionSQL throws InvalidCastException.
		/// </summary>
		public static SqlCommand GetCommand(string inSQL, DBConnectionBase inConnection, int inCommandTimeout) {
			DBConnectionSQL local_Connection = (DBConnectionSQL)inConnection;
			inSQL = local_Connection.ConvertTableName(inSQL);
			// SqlClient rejects a command on a connection with a pending local transaction unless
			// that transaction is assigned, hence the three-argument constructor.
			if (inConnection.InTransaction)
				return new SqlCommand(inSQL, local_Connection.Connection, local_Connection.Transaction) { CommandTimeout = inCommandTimeout };
			else
				return new SqlCommand(inSQL, local_Connection.Connection) { CommandTimeout = inCommandTimeout };
		}


		/// <summary>
		/// Doubling embedded quotes keeps the text one literal: O'Neil becomes 'O''Neil'. Null
		/// throws on Replace, so nullable values go through SetDBString_Null.
		/// </summary>
		public static string SetDBString(string inString) {
			return "'" + inString.Replace("'", "''") + "'";
		}
		/// <summary>
		/// Returns the bare keyword NULL, not the quoted text 'NULL', so the column receives SQL
		/// NULL.
		/// </summary>
		public static string SetDBString_Null(string inString) {
			if (inString == null)
				return "NULL";
			return SetDBString(inString);
		}
		public static string SetDBBase64ExtensionString(string inString) {
			return SetDBString(ConvertMethod.String2Base64Extension(inString));
		}
		public static string SetDBBase64ExtensionString_Null(string inString) {
			if (inString == null)
				return "NULL";
			return SetDBBase64ExtensionString(inString);
		}
		public static string SetDBBase64ExtensionSortString(string inString) {
			return SetDBString(ConvertMethod.String2Base64Extension_UTF8_Sort(inString));
		}
		public static string SetDBBase64ExtensionSortString_Null(string inString) {
			if (inString == null)
				return "NULL";
			return SetDBBase64ExtensionSortString(inString);
		}
		public static string SetDBBase64ExtensionString_UNICODE(string inString) {
			return SetDBString(ConvertMethod.String2Base64Extension_UNICODE(inString));
		}
		public static string SetDBUTCDateTime(UTCDateTime inUTCDateTime) {
			return SetDBString(inUTCDateTime.SaveDateTimeWithMillisec);
		}
		/// <summary>
		/// A value equal to UTCDateTime.InitialDateTime counts as unset and becomes NULL.
		/// </summary>
		public static string SetDBUTCDateTime_Null(UTCDateTime inUTCDateTime) {
			if (inUTCDateTime.DateTime == UTCDateTime.InitialDateTime.DateTime)
				return "NULL";
			return SetDBString(inUTCDateTime.SaveDateTimeWithMillisec);
		}
		public static string SetDBBinary(byte[] inBinary) {
			return "0x" + ConvertMethod.Byte2HexString(inBinary);
		}
		public static string SetDBBoolString(bool inBool) {
			if (inBool)
				return "1";
			return "0";
		}
		/// <summary>
		/// Unlike SetDBBoolString, false gives NULL rather than 0.
		/// </summary>
		public static string SetDBBoolString_Null(bool inBool) {
			if (inBool)
				return "1";
			else
				return "NULL";
		}
		/// <summary>
		/// Invariant culture keeps the decimal point a dot whatever the thread culture, so 1.5m is
		/// written 1.5, never 1,5.
		/// </summary>
		public static string SetDBInt(int inInt) { return inInt.ToString(CultureInfo.InvariantCulture); }
		public static string SetDBLong(long inLong) { return inLong.ToString(CultureInfo.InvariantCulture); }
		public static string SetDBDecimal(decimal inDecimal) { return inDecimal.ToString(CultureInfo.InvariantCulture); }
		public static string SetDBUint(uint inUint) { return inUint.ToString(); }
		public static string SetDBUlong(ulong inUlong) { return inUlong.ToString(); }
		public static string SetDBSingle(Single inSingle) { return inSingle.ToString(CultureInfo.InvariantCulture); }
		public static string SetDBDouble(double inDouble) { return inDouble.ToString(CultureInfo.InvariantCulture); }

		/// <summary>
		/// Text without * or ? becomes an equality test. Otherwise SQL wildcards already present
		/// are escaped before * becomes % and ? becomes _, so the new wildcards stay live: a_b*
		/// gives like 'a[_]b%'.
		/// </summary>
		public static string LikeSQL_DOS(string inValue) {
			if (inValue.IndexOf("*") == -1 &&
				inValue.IndexOf("?") == -1) {
				return "= " + SetDBString(inValue);
			}
			inValue = LikeSQL_Escape(inValue).Replace('*', '%').Replace('?', '_');
			return "like " + SetDBString(inValue);
		}
		/// <summary>
		/// [ is escaped first, or the brackets added around % and _ would be escaped again; 50%
		/// becomes 50[%].
		/// </summary>
		public static string LikeSQL_Escape(string inValue) {
			inValue = inValue.Replace("[", "[[]");
			return inValue.Replace("%", "[%]").Replace("_", "[_]");
		}
	}
}
