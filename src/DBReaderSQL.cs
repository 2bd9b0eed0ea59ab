/*
 * Gives SQL Server column values as invariant-culture text and DBNull as null, so numbers and
 * dates parse back the same under any thread culture.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;

namespace lorrevia.com.Bridge.DB {
	public class DBReaderSQL : DBReaderBase {
		private SqlDataReader m_Reader;

		public DBReaderSQL(SqlDataReader inReader) {
			m_Reader = inReader;
		}

		public override string GetDBString(string inName) {
			object local_Value = m_Reader[inName];
			if (local_Value == DBNull.Value)
				return null;
			return Convert.ToString(local_Value, CultureInfo.InvariantCulture);
		}
	}
}
