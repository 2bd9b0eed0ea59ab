/*
 * The connection surface the table classes take: the command timeout and whether a transaction is
 * open.
 */
namespace lorrevia.com.Bridge.DB {
	public abstract class DBConnectionBase {
		public int CommandTimeout { get; protected set; }
		public abstract bool InTransaction { get; }
	}
}
