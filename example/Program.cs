using System;
using System.Collections.Generic;
using System.Linq;

using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.DB;

namespace lorrevia.com.Bridge.Example {
	public class Program {
		// this machine's server entry: key, principal, mirror
		private static readonly INIDBEnvironments_Server s_Server = new INIDBEnvironments_Server("local,127.0.0.1,127.0.0.1");

		public static DBConnectionSQL Connect() {
			// The tests call this too, after pointing the static settings at their own server
			// port.
			return new DBConnectionSQL(INIDBMasterConnect.GetSQLConnectionString("BackEnd example", s_Server.PrincipalServer_IP), INIDBMasterConnect.CommandTimeoutSeconds);
		}

		public static void Main() {
			Console.WriteLine("server: " + s_Server.GetDBConnectSource(INIDBMasterConnect.PortNumber.ToString()));
			using (DBConnectionSQL local_Connection = Connect()) {
				Console.WriteLine("create table: " + DBTableSQLBase.ExecuteNonQuery(Member.c_CreateTable, local_Connection));
				// The apostrophe in the second name has to survive the generated SQL text.
				Member[] local_Members = { new Member(1, "Alice"), new Member(2, "Bob O'Brien"), new Member(3, "Carol") };
				foreach (Member local_Member in local_Members)
					Console.WriteLine("insert " + local_Member + ": " + local_Member.Insert(local_Connection));
				local_Connection.BeginTransaction();
				local_Members[0].Name = "Alicia";
				local_Members[0].UpdatedAt = new UTCDateTime(DateTime.UtcNow);
				Console.WriteLine("update " + local_Members[0] + ": " + local_Members[0].Update(local_Connection));
				Console.WriteLine("delete " + local_Members[2] + ": " + local_Members[2].Delete(local_Connection));
				local_Connection.Commit();
				Console.WriteLine("committed");
				foreach (Member local_Member in Member.GetAll(local_Connection))
					Console.WriteLine("row: " + local_Member);
				// Once member 3 is deleted the rows are 1 and 2, so the page that starts at row 2
				// and holds 1 row is member 2.
				foreach (Member local_Member in Member.GetPage(2, 1, local_Connection))
					Console.WriteLine("page from row 2, 1 row: " + local_Member);
				Console.WriteLine("member 1: " + Member.Get(1, local_Connection));
				foreach (Dictionary<string, string> local_Row in Member.FindByName("B*", local_Connection))
					Console.WriteLine("name like B*: " + string.Join(", ", local_Row.Select(local_Pair => local_Pair.Key + "=" + (local_Pair.Value ?? "NULL"))));
			}
		}
	}
}
