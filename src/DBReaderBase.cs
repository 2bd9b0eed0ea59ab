/*
 * Reads a column of the current row by name, as a string.
 */
namespace lorrevia.com.Bridge.DB {
	public abstract class DBReaderBase {
		public abstract string GetDBString(string inName);
	}
}
