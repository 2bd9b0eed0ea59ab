/*
 * Reads and writes the key=value lines of one text file. GetValue reads the file from disk on each
 * call, while SetValue only buffers the value, which GetValue does not see. Save then merges the
 * buffer into the lines on disk under a named mutex. It replaces the first line of each key or
 * appends one, and keeps all other lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace lorrevia.com.Bridge.Common {
	public class INIFile {
		private string m_FilePath;
		private Dictionary<string, string> m_SetValues = new Dictionary<string, string>();

		public INIFileItem this[string inKey] { get { return new INIFileItem(this, inKey); } }

		// false, false: a plain text file, read from disk at each Get; true is not supported
		public INIFile(string inFolderPath, string inFileName, bool inEncrypted, bool inCached) {
			m_FilePath = Path.Combine(inFolderPath, inFileName);
		}

		private List<string> ReadLines() {
			return File.Exists(m_FilePath) ? File.ReadAllLines(m_FilePath).ToList() : new List<string>();
		}
		private static int FindKey(List<string> inLines, string inKey) {
			// The "=" stops a key from matching a longer one: "Port" does not match
			// "PortNumber=1500".
			return inLines.FindIndex(local_Line => local_Line.StartsWith(inKey + "="));
		}

		internal string GetValue(string inKey) {
			List<string> local_Lines = ReadLines();
			int local_Index = FindKey(local_Lines, inKey);
			return local_Index == -1 ? null : local_Lines[local_Index].Substring(inKey.Length + 1);
		}
		internal void SetValue(string inKey, string inValue) {
			m_SetValues[inKey] = inValue;
		}

		public void Save(string inSystemCD) {
			// Path separators are replaced because a backslash in a mutex name is read as a
			// namespace separator.
			using (new WaitMutex(inSystemCD + m_FilePath.Replace('/', '_').Replace('\\', '_'))) {
				List<string> local_Lines = ReadLines();
				foreach (KeyValuePair<string, string> local_Pair in m_SetValues) {
					int local_Index = FindKey(local_Lines, local_Pair.Key);
					string local_Line = local_Pair.Key + "=" + local_Pair.Value;
					if (local_Index == -1)
						local_Lines.Add(local_Line);
					else
						local_Lines[local_Index] = local_Line;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(m_FilePath));
				File.WriteAllLines(m_FilePath, local_Lines);
				m_SetValues.Clear();
			}
		}
	}
}
