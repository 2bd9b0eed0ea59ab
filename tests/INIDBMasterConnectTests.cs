/*
 * Checks INIDBMasterConnect's settings file in the BRG folder under the base directory. Each test
 * writes the file and reloads, then checks the defaults, saving, reloading and the connection
 * strings built. The collection name it shares with DatabaseJobTests keeps xUnit from running the
 * two classes at the same time.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.DB;
using Xunit;

[Collection("INIDBMasterConnect")]
public class INIDBMasterConnectTests {
	private static readonly string s_FilePath = Path.Combine(AppContext.BaseDirectory, BRGEnvironments.BridgeSystemCD, INIDBMasterConnect.FileName);

	private static void WriteAndReload(string inText) {
		Directory.CreateDirectory(Path.GetDirectoryName(s_FilePath));
		File.WriteAllText(s_FilePath, inText);
		INIDBMasterConnect.Reload();
	}

	[Fact]
	public void DefaultsWithoutFile() {
		WriteAndReload(string.Empty);
		// Deleting the file after its folder is created leaves no file at all, so every setting
		// takes its default.
		File.Delete(s_FilePath);
		INIDBMasterConnect.Reload();
		Assert.Equal(1433, INIDBMasterConnect.PortNumber);
		Assert.Equal(INIDBMasterConnect.ConnectionTypeCode.SQL_Authentication, INIDBMasterConnect.ConnectionType);
		Assert.Equal("sa", INIDBMasterConnect.SQLUserID);
		Assert.Equal(string.Empty, INIDBMasterConnect.SQLUserPassword);
		Assert.Equal(new[] { 30, 60, 15 }, new[] { INIDBMasterConnect.ConnectionTimeoutSeconds, INIDBMasterConnect.CommandTimeoutSeconds, INIDBMasterConnect.FailoverTimeoutSeconds });
	}

	[Fact]
	public void SaveWritesOnlyChangedKeys() {
		// This first Save writes out any values an earlier test left pending, so they do not turn
		// up in the file checked below.
		INIDBMasterConnect.Save();
		WriteAndReload("Other=kept\n");
		INIDBMasterConnect.PortNumber = 1500;
		INIDBMasterConnect.CommandTimeoutSeconds = 90;
		INIDBMasterConnect.Save();
		Assert.Equal(new[] { "Other=kept", "PortNumber=1500", "CommandTimeoutSeconds=90" }, File.ReadAllLines(s_FilePath));
	}

	[Fact]
	public void ReloadSeesEditOnDisk() {
		WriteAndReload("PortNumber=1500\n");
		File.WriteAllText(s_FilePath, "PortNumber=2000\nSQLUserID=app\n");
		// The edit on disk is not seen until Reload, so the settings are held in memory between
		// reloads.
		Assert.Equal(1500, INIDBMasterConnect.PortNumber);
		INIDBMasterConnect.Reload();
		Assert.Equal(2000, INIDBMasterConnect.PortNumber);
		Assert.Equal("app", INIDBMasterConnect.SQLUserID);
	}

	[Fact]
	public void ConnectionStrings() {
		WriteAndReload("PortNumber=1500\nSQLUserID=app\nSQLUserPassword=pw\nConnectionTimeoutSeconds=5\n");
		string local_SQL = INIDBMasterConnect.GetSQLConnectionString("test", "db.example");
		Assert.Equal("Application Name=test;Data Source=tcp:db.example,1500;Database=master;Connection Timeout=5;Persist Security Info=true;User ID=app;Password=pw", local_SQL);
		Assert.Equal("tcp:db.example,1500", new SqlConnectionStringBuilder(local_SQL).DataSource);
		WriteAndReload("ConnectionType=100\n");
		// With ConnectionType 100 the source is used as given, port included, and the timeout
		// falls back to 30 because the reload dropped the earlier file's values.
		Assert.Equal("Application Name=test;Server=db.example,1433;Database=master;Connection Timeout=30;Integrated Security=SSPI", INIDBMasterConnect.GetSQLConnectionString("test", "db.example,1433"));
	}
}
