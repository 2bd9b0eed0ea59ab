/*
 * Splits one CSV line into items and joins items back into one line: while parsing, a double quote
 * opens or closes a quoted part in which commas are kept and a doubled quote stands for one quote,
 * so parsing Plain's text gives back the same items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace lorrevia.com.Bridge.Common {
	public class CSV {
		public enum StringStyle {
			Formal,
		}

		private string[] m_Items;

		public string[] Items { get { return m_Items; } }
		public string this[int inIndex] {
			get { return m_Items[inIndex]; }
			set { m_Items[inIndex] = value; }
		}
		// an item holding a comma, a quote or a line break is quoted, its quotes doubled
		public string Plain {
			get {
				return string.Join(",", m_Items.Select(local_Item => local_Item.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) == -1 ? local_Item : "\"" + local_Item.Replace("\"", "\"\"") + "\""));
			}
		}

		public CSV(int inCount) {
			m_Items = Enumerable.Repeat(string.Empty, inCount).ToArray();
		}

		public CSV(string inLine, StringStyle inStyle) {
			List<string> local_Items = new List<string>();
			StringBuilder local_Item = new StringBuilder();
			bool local_Quoted = false;
			for (int loop01 = 0; loop01 < inLine.Length; loop01++) {
				char local_Char = inLine[loop01];
				if (local_Quoted) {
					if (local_Char != '"')
						local_Item.Append(local_Char);
					else if (loop01 + 1 < inLine.Length && inLine[loop01 + 1] == '"')
						local_Item.Append(inLine[++loop01]);
					else
						local_Quoted = false;
				} else if (local_Char == '"') {
					local_Quoted = true;
				} else if (local_Char == ',') {
					local_Items.Add(local_Item.ToString());
					local_Item.Clear();
				} else {
					local_Item.Append(local_Char);
				}
			}
			// The item after the last comma is added here, so an empty line gives one empty item
			// and "a," gives two.
			local_Items.Add(local_Item.ToString());
			m_Items = local_Items.ToArray();
		}
	}
}
