/*
 * Message-only exception; the tests expect it for a server entry with too few items.
 */
using System;

namespace lorrevia.com.Bridge.DB {
	public class DBUserException : Exception {
		public DBUserException(string inMessage) : base(inMessage) { }
	}
}
