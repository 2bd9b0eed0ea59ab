/*
 * Holds one database server entry, a lower-cased key plus principal and mirror addresses, that
 * round-trips through a three-field CSV line. From it the class builds data-source strings, either
 * for the principal alone or with the mirror as failover partner, and caches each one per port
 * string. An address that belongs to a local non-loopback interface is replaced by the loopback
 * address.
 */
using System;

using lorrevia.com.Bridge.Common;

namespace lorrevia.com.Bridge.DB {
	public class INIDBEnvironments_Server {
		private string m_ServerKey;
		private string m_PrincipalServer_IP;
		private string m_MirrorServer_IP;

		public string ServerKey {
			get { return m_ServerKey; }
			// Stored lower-cased, as the CSV setter also does, so MyServer and myserver name the
			// same key.
			set { m_ServerKey = value.ToLower(); }

		}
		public string PrincipalServer_IP {
			get { return m_PrincipalServer_IP; }
			set { m_PrincipalServer_IP = value; }
		}
		public string MirrorServer_IP {
			get { return m_MirrorServer_IP; }
			set { m_MirrorServer_IP = value; }
		}

		public INIDBEnvironments_Server() {
			m_ServerKey = string.Empty;
			m_PrincipalServer_IP = string.Empty;
			m_MirrorServer_IP = string.Empty;
		}

		public INIDBEnvironments_Server(string inCSVString) {
			CSVString = inCSVString;
		}

		public string CSVString {
			get {
				CSV local_CSV = new CSV(3);
				local_CSV[0] = m_ServerKey;
				local_CSV[1] = m_PrincipalServer_IP;
				local_CSV[2] = m_MirrorServer_IP;
				return local_CSV.Plain;
			}
			set {
				// Requires exactly three fields, in the order key, principal, mirror; any other
				// count throws DBUserException before a field changes.
				CSV local_CSV = new CSV(value, CSV.StringStyle.Formal);
				if (local_CSV.Items.Length != 3)
					throw new DBUserException("Invalid CSV Item Number:" + value);
				m_ServerKey = local_CSV[0].ToLower();
				m_PrincipalServer_IP = local_CSV[1];
				m_MirrorServer_IP = local_CSV[2];
			}
		}

		/// <summary>
		/// The port string is volatile and written after the source, so a caller seeing a matching
		/// port also sees its source. Only the port is compared, so a later change to
		/// PrincipalServer_IP does not rebuild the cache.
		/// </summary>
		private volatile string m_DBConnectSource_PortString = null;
		private string m_DBConnectSource = null;
		public string GetDBConnectSource(string inPortString) {
			if (CheckChangeDBConnectSource(inPortString) == false)
				return m_DBConnectSource;

			using (new WaitMutex("lorrevia.com.Bridge.DB.INIDBEnvironments_Server.DBConnectIP." + m_ServerKey)) {
				// Checked again inside the mutex because another caller may have built the source
				// while this one waited.
				if (CheckChangeDBConnectSource(inPortString) == false)
					return m_DBConnectSource;

				m_DBConnectSource = GetConnectionSource(m_PrincipalServer_IP, inPortString);
				m_DBConnectSource_PortString = inPortString;
				return m_DBConnectSource;
			}
		}
		private bool CheckChangeDBConnectSource(string inPortString) {
			if (m_DBConnectSource_PortString == null)
				return true;
			if (m_DBConnectSource_PortString != inPortString)
				return true;
			return false;
		}

		/// <summary>
		/// An address string equal to one of a non-loopback interface's unicast addresses is
		/// swapped for the loopback address; anything else, a host name included, passes through
		/// with the port appended.
		/// </summary>
		public static string GetConnectionSource(string inFQDN, string inPortString) {
			foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()) {
				if (networkInterface.Name.ToLower().EndsWith("loopback interface")) {
					continue;
				}
				foreach (System.Net.NetworkInformation.UnicastIPAddressInformation unicastIPAddressInformation in networkInterface.GetIPProperties().UnicastAddresses) {
					if (unicastIPAddressInformation.Address.ToString() == inFQDN) {
						return "127.0.0.1," + inPortString;
					}
				}
			}
			return inFQDN + "," + inPortString;
		}

		private volatile string m_DBConnectSourceWithFailoverPartner_PortString = null;
		private string m_DBConnectSourceWithFailoverPartner = null;
		public string GetDBConnectSourceWithFailoverPartner(string inPortString) {
			if (CheckChangeDBConnectSourceWithFailoverPartner(inPortString) == false)
				return m_DBConnectSourceWithFailoverPartner;

			using (new WaitMutex("lorrevia.com.Bridge.DB.INIDBEnvironments_Server.DBConnectIPWithFailoverPartner." + m_ServerKey)) {
				if (CheckChangeDBConnectSourceWithFailoverPartner(inPortString) == false)
					return m_DBConnectSourceWithFailoverPartner;

				string principalConnectSource = GetConnectionSource(m_PrincipalServer_IP, inPortString);
				string mirrorConnectSource = GetConnectionSource(m_MirrorServer_IP, inPortString);
				m_DBConnectSourceWithFailoverPartner = string.Format("{0}; failover partner={1}", principalConnectSource, mirrorConnectSource);
				m_DBConnectSourceWithFailoverPartner_PortString = inPortString;
				return m_DBConnectSourceWithFailoverPartner;
			}
		}
		private bool CheckChangeDBConnectSourceWithFailoverPartner(string inPortString) {
			if (m_DBConnectSourceWithFailoverPartner_PortString == null)
				return true;
			if (m_DBConnectSourceWithFailoverPartner_PortString != inPortString)
				return true;
			return false;
		}
	}
}
