/*
 * Handles one key of an INIFile: a missing key reads as the given default, and a set value waits
 * for the file's Save.
 */
namespace lorrevia.com.Bridge.Common {
	public class INIFileItem {
		private INIFile m_INIFile;
		private string m_Key;

		public INIFileItem(INIFile inINIFile, string inKey) {
			m_INIFile = inINIFile;
			m_Key = inKey;
		}

		public string GetStringSingleValue(string inDefault) {
			return m_INIFile.GetValue(m_Key) ?? inDefault;
		}
		public int GetIntSingleValue(int inDefault) {
			// A value that is present but not a number makes int.Parse throw.
			return int.Parse(GetStringSingleValue(inDefault.ToString()));
		}
		public void SetStringSingleValue(string inValue) {
			m_INIFile.SetValue(m_Key, inValue);
		}
		public void SetIntSingleValue(int inValue) {
			SetStringSingleValue(inValue.ToString());
		}
	}
}
