/*
 * Keeps the master-database connection settings as static state, loaded from an INI file when the
 * type is first used. Each setter marks its key dirty only when the value actually changes. Save
 * writes only the dirty keys, persists the file and clears every flag. GetSQLConnectionString
 * combines the current values into a connection string for the master database, using either
 * Windows or SQL Server authentication.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.Bridge.DB {
	public class INIDBMasterConnect {
		private const string c_FileName = "BRGDBMasterConnect.ini";
		private static INIFile s_INIFile;
		public static string FileName { get { return c_FileName; } }
		public static INIFile INIFile { get { return s_INIFile; } }


		private const string c_PortNumber = "PortNumber";
		private static int s_PortNumber;
		public static int PortNumber {
			get { return s_PortNumber; }
			set {
				// Dirty only on a real change, so assigning the current value again keeps Save
				// from writing the key; every setter below follows this pattern.
				if (s_PortNumber != value) {
					s_PortNumber = value;
					s_UpdatedPortNumber = true;
				}
			}
		}
		private static bool s_UpdatedPortNumber;

		/// <summary>
		/// Saved to the INI file as its integer value, 100 or 200.
		/// </summary>
		public enum ConnectionTypeCode {
			Windows_Authentication = 100,
			SQL_Authentication = 200,
		}
		private const string c_ConnectionType = "ConnectionType";
		private static ConnectionTypeCode s_ConnectionType;
		public static ConnectionTypeCode ConnectionType {
			get { return s_ConnectionType; }
			set {
				if (s_ConnectionType != value) {
					s_ConnectionType = value;
					s_UpdatedConnectionType = true;
				}
			}
		}
		private static bool s_UpdatedConnectionType;

		private const string c_SQLUserID = "SQLUserID";
		private static string s_SQLUserID;
		public static string SQLUserID {
			get { return s_SQLUserID; }
			set {
				if (s_SQLUserID != value) {
					s_SQLUserID = value;
					s_UpdatedSQLUserID = true;
				}
			}
		}
		private static bool s_UpdatedSQLUserID;

		private const string c_SQLUserPassword = "SQLUserPassword";
		private static string s_SQLUserPassword;
		public static string SQLUserPassword {
			get { return s_SQLUserPassword; }
			set {
				if (s_SQLUserPassword != value) {
					s_SQLUserPassword = value;
					s_UpdatedSQLUserPassword = true;
				}
			}
		}
		private static bool s_UpdatedSQLUserPassword;

		private const string c_ConnectionTimeoutSeconds = "ConnectionTimeoutSeconds";
		private static int s_ConnectionTimeoutSeconds;
		public static int ConnectionTimeoutSeconds {
			get { return s_ConnectionTimeoutSeconds; }
			set {
				if (s_ConnectionTimeoutSeconds != value) {
					s_ConnectionTimeoutSeconds = value;
					s_UpdatedConnectionTimeoutSeconds = true;
				}
			}
		}
		private static bool s_UpdatedConnectionTimeoutSeconds;

		private const string c_CommandTimeoutSeconds = "CommandTimeoutSeconds";
		private static int s_CommandTimeoutSeconds;
		public static int CommandTimeoutSeconds {
			get { return s_CommandTimeoutSeconds; }
			set {
				if (s_CommandTimeoutSeconds != value) {
					s_CommandTimeoutSeconds = value;
					s_UpdatedCommandTimeoutSeconds = true;
				}
			}
		}
		private static bool s_UpdatedCommandTimeoutSeconds;

		private const string c_FailoverTimeoutSeconds = "FailoverTimeoutSeconds";
		private static int s_FailoverTimeoutSeconds;
		public static int FailoverTimeoutSeconds {
			get { return s_FailoverTimeoutSeconds; }
			set {
				if (s_FailoverTimeoutSeconds != value) {
					s_FailoverTimeoutSeconds = value;
					s_UpdatedFailoverTimeoutSeconds = true;
				}
			}
		}
		private static bool s_UpdatedFailoverTimeoutSeconds;


		/// <summary>
		/// Runs once before first use, so the properties already hold the loaded values when any
		/// member is read.
		/// </summary>
		static INIDBMasterConnect() {
			s_INIFile = new INIFile((new BRGEnvironments(BRGEnvironments.BridgeSystemCD).INIFileFolderPath), c_FileName, false, false);
			doLoad();
		}

		/// <summary>
		/// Writes the fields directly rather than through the setters, so loading never marks a key
		/// dirty; each getter is given a fallback, such as 1433 for the port.
		/// </summary>
		private static void doLoad() {
			s_PortNumber = s_INIFile[c_PortNumber].GetIntSingleValue(1433);
			s_ConnectionType = (ConnectionTypeCode)s_INIFile[c_ConnectionType].GetIntSingleValue((int)ConnectionTypeCode.SQL_Authentication);
			s_SQLUserID = s_INIFile[c_SQLUserID].GetStringSingleValue("sa");
			s_SQLUserPassword = s_INIFile[c_SQLUserPassword].GetStringSingleValue(string.Empty);
			s_ConnectionTimeoutSeconds = s_INIFile[c_ConnectionTimeoutSeconds].GetIntSingleValue(30);
			s_CommandTimeoutSeconds = s_INIFile[c_CommandTimeoutSeconds].GetIntSingleValue(60);
			s_FailoverTimeoutSeconds = s_INIFile[c_FailoverTimeoutSeconds].GetIntSingleValue(15);
		}

		/// <summary>
		/// Leaves the dirty flags as they are, so a key changed before the reload is still written
		/// by the next Save, now with the value just read.
		/// </summary>
		public static void Reload() {
			doLoad();
		}

		public static void Save() {
			if (s_UpdatedPortNumber)
				s_INIFile[c_PortNumber].SetIntSingleValue(s_PortNumber);
			if (s_UpdatedConnectionType)
				s_INIFile[c_ConnectionType].SetIntSingleValue((int)s_ConnectionType);
			if (s_UpdatedSQLUserID)
				s_INIFile[c_SQLUserID].SetStringSingleValue(s_SQLUserID);
			if (s_UpdatedSQLUserPassword)
				s_INIFile[c_SQLUserPassword].SetStringSingleValue(s_SQLUserPassword);
			if (s_UpdatedConnectionTimeoutSeconds)
				s_INIFile[c_ConnectionTimeoutSeconds].SetIntSingleValue(s_ConnectionTimeoutSeconds);
			if (s_UpdatedCommandTimeoutSeconds)
				s_INIFile[c_CommandTimeoutSeconds].SetIntSingleValue(s_CommandTimeoutSeconds);
			if (s_UpdatedFailoverTimeoutSeconds)
				s_INIFile[c_FailoverTimeoutSeconds].SetIntSingleValue(s_FailoverTimeoutSeconds);
			// The flags clear only after the file is saved, so if Save throws they stay set and
			// the next Save writes the same keys.
			s_INIFile.Save(BRGEnvironments.BridgeSystemCD);
			s_UpdatedPortNumber = false;
			s_UpdatedConnectionType = false;
			s_UpdatedSQLUserID = false;
			s_UpdatedSQLUserPassword = false;
			s_UpdatedConnectionTimeoutSeconds = false;
			s_UpdatedCommandTimeoutSeconds = false;
			s_UpdatedFailoverTimeoutSeconds = false;
		}

		/// <summary>
		/// Windows authentication uses Server={1} with no port and ignores the user ID and
		/// password. SQL authentication connects over TCP with the port and the credentials. Both
		/// target master and use ConnectionTimeoutSeconds. With SQL authentication, FQDN db01 and
		/// port 1433 give Data Source=tcp:db01,1433.
		/// </summary>
		public static string GetSQLConnectionString(string inAppName, string inFQDN) {
			string local_Source;
			if (s_ConnectionType == ConnectionTypeCode.Windows_Authentication)
				local_Source = "Application Name={0};Server={1};Database=master;Connection Timeout={5};Integrated Security=SSPI";
			else
				local_Source = "Application Name={0};Data Source=tcp:{1},{2};Database=master;Connection Timeout={5};Persist Security Info=true;User ID={3};Password={4}";
			return string.Format(local_Source
				, inAppName
				, inFQDN
				, s_PortNumber.ToString()
				, s_SQLUserID
				, s_SQLUserPassword
				, s_ConnectionTimeoutSeconds.ToString());
		}
	}
}
