/*
 * Places a system's INI files in a subfolder, named by its system code, of the application's base
 * directory.
 */
using System;
using System.IO;

namespace lorrevia.com.Bridge.Common {
	public class BRGEnvironments {
		private const string c_BridgeSystemCD = "BRG";
		public static string BridgeSystemCD { get { return c_BridgeSystemCD; } }

		private string m_SystemCD;
		public string INIFileFolderPath { get { return Path.Combine(AppContext.BaseDirectory, m_SystemCD); } }

		public BRGEnvironments(string inSystemCD) {
			m_SystemCD = inSystemCD;
		}
	}
}
