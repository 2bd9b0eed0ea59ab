/*
 * Holds a DateTime exactly as given, with DateTime.MinValue as the shared marker for no time set;
 * SaveDateTimeWithMillisec writes it with milliseconds and the same separators whatever the
 * culture.
 */
using System;
using System.Globalization;

namespace lorrevia.com.Bridge.Common {
	public class UTCDateTime {
		// not set yet
		private static readonly UTCDateTime s_InitialDateTime = new UTCDateTime(DateTime.MinValue);
		private DateTime m_DateTime;

		public static UTCDateTime InitialDateTime { get { return s_InitialDateTime; } }
		public DateTime DateTime { get { return m_DateTime; } }
		public string SaveDateTimeWithMillisec { get { return m_DateTime.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture); } }

		public UTCDateTime(DateTime inDateTime) {
			m_DateTime = inDateTime;
		}
	}
}
