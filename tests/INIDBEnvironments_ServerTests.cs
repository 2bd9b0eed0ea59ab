/*
 * Checks a server entry's text form, a CSV of key, principal and mirror, and the connect sources
 * built from it.
 */
using lorrevia.com.Bridge.DB;
using Xunit;

public class INIDBEnvironments_ServerTests {
	[Fact]
	public void CSVString() {
		INIDBEnvironments_Server local_Server = new INIDBEnvironments_Server { ServerKey = "Main", PrincipalServer_IP = "db1.example", MirrorServer_IP = "a,\"b\"" };
		INIDBEnvironments_Server local_Read = new INIDBEnvironments_Server(local_Server.CSVString);
		// The key comes back lowercased, and the mirror's comma and quotes survive the CSV round
		// trip.
		Assert.Equal(new[] { "main", "db1.example", "a,\"b\"" }, new[] { local_Read.ServerKey, local_Read.PrincipalServer_IP, local_Read.MirrorServer_IP });
		Assert.Equal("main", new INIDBEnvironments_Server("MAIN,a,b").ServerKey);
		Assert.Throws<DBUserException>(() => new INIDBEnvironments_Server("main,a"));
	}

	[Fact]
	public void ConnectSource() {
		INIDBEnvironments_Server local_Server = new INIDBEnvironments_Server("main,::1,db2.example");
		Assert.Equal("127.0.0.1,1433", local_Server.GetDBConnectSource("1433"));
		Assert.Equal("127.0.0.1,1500", local_Server.GetDBConnectSource("1500"));
		Assert.Equal("db2.example,1433", INIDBEnvironments_Server.GetConnectionSource("db2.example", "1433"));
		Assert.Equal("127.0.0.1,1433; failover partner=db2.example,1433", local_Server.GetDBConnectSourceWithFailoverPartner("1433"));
	}
}
