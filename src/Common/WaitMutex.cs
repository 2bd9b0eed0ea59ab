/*
 * Holds a named system mutex for a using block: construction waits until the mutex is owned, and
 * Dispose releases it.
 */
using System;
using System.Threading;

namespace lorrevia.com.Bridge.Common {
	public class WaitMutex : IDisposable {
		private Mutex m_Mutex;

		public WaitMutex(string inName) {
			m_Mutex = new Mutex(false, inName);
			m_Mutex.WaitOne();
		}

		public void Dispose() {
			m_Mutex.ReleaseMutex();
			m_Mutex.Dispose();
		}
	}
}
