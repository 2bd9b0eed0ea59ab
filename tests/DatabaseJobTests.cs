/*
 * Runs Member and DBConnectionSQL end to end against the stub server, whose single in-memory
 * database every test in the class shares. Each test connects as the example does and gets a
 * freshly dropped and recreated Member table. The tests cover writes with quoting, recovery after
 * a failed update, paging, raw queries, transactions and table-name mapping.
 */
using System.Linq;
using lorrevia.com.Bridge.DB;
using lorrevia.com.Bridge.Example;
using Xunit;

// shares INIDBMasterConnect's static settings with INIDBMasterConnectTests
[Collection("INIDBMasterConnect")]
public class DatabaseJobTests {
	/// <summary>
	/// Port 0 lets the system pick a free port, which Connect copies into the settings.
	/// </summary>
	private static readonly Stubs.SqlServer s_Server = new Stubs.SqlServer(0);

	// connects as the example does, to an empty Member table
	private static DBConnectionSQL Connect() {
		INIDBMasterConnect.ConnectionType = INIDBMasterConnect.ConnectionTypeCode.SQL_Authentication;
		INIDBMasterConnect.PortNumber = s_Server.Port;
		DBConnectionSQL local_Connection = Program.Connect();
		// All the tests share the stub's database, so the table is dropped first and each test
		// starts with it empty.
		DBTableSQLBase.ExecuteNonQuery("Drop Table If Exists Member", local_Connection);
		DBTableSQLBase.ExecuteNonQuery(Member.c_CreateTable, local_Connection);
		return local_Connection;
	}

	private static void InsertMembers(DBConnectionSQL inConnection, int inCount) {
		for (int loop01 = 1; loop01 <= inCount; loop01++)
			new Member(loop01, "Name" + loop01).Insert(inConnection);
	}

	[Fact]
	public void InsertReadUpdateDelete() {
		using (DBConnectionSQL local_Connection = Connect()) {
			Member local_Quoted = new Member(1, "O'Brien");
			local_Quoted.Insert(local_Connection);
			new Member(2, "Bob").Insert(local_Connection);
			Assert.Equal(new[] { "1 O'Brien", "2 Bob" }, Member.GetAll(local_Connection).Select(local_Member => local_Member.MemberID + " " + local_Member.Name));
			local_Quoted.Name = "Ann";
			Assert.Equal(1, local_Quoted.Update(local_Connection));
			Assert.Equal(1, Member.Get(2, local_Connection).Delete(local_Connection));
			Assert.Equal(new[] { "1 Ann" }, Member.GetAll(local_Connection).Select(local_Member => local_Member.MemberID + " " + local_Member.Name));
		}
	}

	[Fact]
	public void FailedUpdateRecovers() {
		using (DBConnectionSQL local_Connection = Connect()) {
			Member local_Missing = new Member(9, "Ghost");
			local_Missing.Name = "Changed";
			// Member 9 was never inserted, so the update matches no row and throws, and Name is
			// back to the "Ghost" kept at construction.
			Assert.Throws<SQLNonQueryException>(() => local_Missing.Update(local_Connection));
			Assert.Equal("Ghost", local_Missing.Name);
		}
	}

	[Fact]
	public void Paging() {
		using (DBConnectionSQL local_Connection = Connect()) {
			InsertMembers(local_Connection, 5);
			Assert.Equal(new[] { 2, 3, 4 }, Member.GetPage(2, 3, local_Connection).Select(local_Member => local_Member.MemberID));
			Assert.Empty(Member.GetPage(1, 0, local_Connection));
		}
	}

	[Fact]
	public void ExecuteQueryAndNonQuery() {
		using (DBConnectionSQL local_Connection = Connect()) {
			InsertMembers(local_Connection, 3);
			// Of members 1 to 3, two have a MemberID above 1; no row has key 9, so the delete
			// reports 0.
			Assert.Equal(2, DBTableSQLBase.ExecuteNonQuery("Update Member Set Name = 'Other' Where MemberID > 1", local_Connection));
			Assert.Equal(0, DBTableSQLBase.ExecuteNonQuery("Delete From Member Where MemberID = 9", local_Connection));
			// Only member 1 still has a name like N?me*, and its UpdatedAt was never set, so that
			// column is NULL.
			var local_Row = Assert.Single(Member.FindByName("N?me*", local_Connection));
			Assert.Equal("1", local_Row["MemberID"]);
			Assert.Equal("Name1", local_Row["Name"]);
			Assert.Null(local_Row["UpdatedAt"]);
		}
	}

	[Fact]
	public void Transactions() {
		using (DBConnectionSQL local_Connection = Connect()) {
			local_Connection.BeginTransaction();
			new Member(1, "Rolled back").Insert(local_Connection);
			local_Connection.Rollback();
			Assert.Empty(Member.GetAll(local_Connection));
			local_Connection.BeginTransaction();
			new Member(2, "Committed").Insert(local_Connection);
			local_Connection.Commit();
			Assert.Equal("Committed", Assert.Single(Member.GetAll(local_Connection)).Name);
		}
	}

	[Fact]
	public void ConvertTableName() {
		using (DBConnectionSQL local_Connection = Connect()) {
			new Member(1, "In Member").Insert(local_Connection);
			// From here the test expects statements on this connection to name MemberArchive, so
			// the drop and create make a new table and leave the first row in Member.
			local_Connection.TableNameMap["Member"] = "MemberArchive";
			DBTableSQLBase.ExecuteNonQuery("Drop Table If Exists Member", local_Connection);
			DBTableSQLBase.ExecuteNonQuery(Member.c_CreateTable, local_Connection);
			new Member(2, "In MemberArchive").Insert(local_Connection);
			Assert.Equal("In MemberArchive", Assert.Single(Member.GetAll(local_Connection)).Name);
			local_Connection.TableNameMap.Clear();
			Assert.Equal("In Member", Assert.Single(Member.GetAll(local_Connection)).Name);
		}
	}
}
