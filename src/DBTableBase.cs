/*
 * Base of the row classes: a subclass sets the five delegates to its SQL builders and to its clear
 * and recover steps, and implements Clear, Insert, Update and Delete, the last three also with an
 * explicit command timeout; the reader constructor ignores its reader.
 */
using System;

namespace lorrevia.com.Bridge.DB {
	public abstract class DBTableBase {
		// SQL text of each write; null when the row class has none
		protected Func<string> InsertInterface;
		protected Func<string> UpdateInterface;
		protected Func<string> DeleteInterface;
		protected Action ClearInterface;
		protected Action RecoverInterface;

		protected DBTableBase() { }

		protected DBTableBase(DBReaderBase inReader) { }

		protected abstract void Clear();

		public abstract int Insert(DBConnectionBase inConnection);
		public abstract int Insert(DBConnectionBase inConnection, int inCommandTimeout);
		public abstract int Update(DBConnectionBase inConnection);
		public abstract int Update(DBConnectionBase inConnection, int inCommandTimeout);
		public abstract int Delete(DBConnectionBase inConnection);
		public abstract int Delete(DBConnectionBase inConnection, int inCommandTimeout);
	}
}
