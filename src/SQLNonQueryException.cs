/*
 * Message-only exception; the tests expect it from an Update that matches no row.
 */
using System;

namespace lorrevia.com.Bridge.DB {
	public class SQLNonQueryException : Exception {
		public SQLNonQueryException(string inMessage) : base(inMessage) { }
	}
}
