/*
 * Opens a SQL Server connection when constructed and holds one transaction on it at a time;
 * ConvertTableName rewrites table names in SQL text through TableNameMap.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace lorrevia.com.Bridge.DB {
	public class DBConnectionSQL : DBConnectionBase, IDisposable {
		private SqlConnection m_Connection;
		private SqlTransaction m_Transaction;
		private Dictionary<string, string> m_TableNameMap = new Dictionary<string, string>();

		public SqlConnection Connection { get { return m_Connection; } }
		public SqlTransaction Transaction { get { return m_Transaction; } }
		public Dictionary<string, string> TableNameMap { get { return m_TableNameMap; } }
		public override bool InTransaction { get { return m_Transaction != null; } }

		public DBConnectionSQL(string inConnectionString, int inCommandTimeout) {
			m_Connection = new SqlConnection(inConnectionString);
			m_Connection.Open();
			CommandTimeout = inCommandTimeout;
		}

		public void BeginTransaction() {
			m_Transaction = m_Connection.BeginTransaction();
		}
		public void Commit() {
			m_Transaction.Commit();
			// Clearing the field makes InTransaction false and lets a later BeginTransaction start
			// a new transaction; when none is open, Commit and Rollback throw on the null field.
			m_Transaction = null;
		}
		public void Rollback() {
			m_Transaction.Rollback();
			m_Transaction = null;
		}

		public string ConvertTableName(string inSQL) {
			foreach (KeyValuePair<string, string> local_Pair in m_TableNameMap)
				inSQL = Regex.Replace(inSQL, @"\b" + Regex.Escape(local_Pair.Key) + @"\b", local_Match => local_Pair.Value, RegexOptions.IgnoreCase);
			return inSQL;
		}

		public void Dispose() {
			m_Connection.Dispose();
		}
	}
}
