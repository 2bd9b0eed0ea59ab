/*
 * Factory signature: builds one row object from the reader's current row.
 */
namespace lorrevia.com.Bridge.DB {
	public delegate DBTableBase NewObjectDelegate(DBReaderBase inReader);
}
