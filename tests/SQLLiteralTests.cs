/*
 * Tests pin the exact SQL literal text that DBTableSQLBase's static helpers produce for strings,
 * booleans, binary, dates, numbers, Base64 forms and DOS-style LIKE patterns. Any change in
 * quoting or formatting fails a whole-string comparison here.
 */
using System;
using System.Globalization;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.DB;
using Xunit;

public class SQLLiteralTests {
	[Fact]
	public void LiteralsQuoteAndWriteNull() {
		Assert.Equal("'it''s'", DBTableSQLBase.SetDBString("it's"));
		Assert.Equal("NULL", DBTableSQLBase.SetDBString_Null(null));
		Assert.Equal("NULL", DBTableSQLBase.SetDBBase64ExtensionString_Null(null));
		Assert.Equal("1", DBTableSQLBase.SetDBBoolString(true));
		Assert.Equal("0", DBTableSQLBase.SetDBBoolString(false));
		// The _Null boolean form writes NULL for false rather than 0.
		Assert.Equal("NULL", DBTableSQLBase.SetDBBoolString_Null(false));
		Assert.Equal("0x0AFF", DBTableSQLBase.SetDBBinary(new byte[] { 0x0A, 0xFF }));
		Assert.Equal("'2026/01/02 03:04:05.678'", DBTableSQLBase.SetDBUTCDateTime_Null(new UTCDateTime(new DateTime(2026, 1, 2, 3, 4, 5, 678))));
		// DateTime.MinValue is treated as no date and becomes NULL.
		Assert.Equal("NULL", DBTableSQLBase.SetDBUTCDateTime_Null(new UTCDateTime(DateTime.MinValue)));
	}

	[Fact]
	public void NumbersIgnoreCulture() {
		CultureInfo local_Culture = CultureInfo.CurrentCulture;
		// Swedish formatting uses a comma as the decimal separator, so a culture-sensitive helper
		// would fail this comparison.
		CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
		try {
			Assert.Equal("-1.5 -1.5 -1.5 -2 -2", DBTableSQLBase.SetDBDecimal(-1.5m) + " " + DBTableSQLBase.SetDBSingle(-1.5f) + " " + DBTableSQLBase.SetDBDouble(-1.5) + " " + DBTableSQLBase.SetDBInt(-2) + " " + DBTableSQLBase.SetDBLong(-2));
		} finally {
			// Restoring the culture in finally keeps the change from leaking into other tests on
			// this thread.
			CultureInfo.CurrentCulture = local_Culture;
		}
	}

	[Fact]
	public void Base64Forms() {
		Assert.Equal("'w6k='", DBTableSQLBase.SetDBBase64ExtensionString("é"));
		Assert.Equal("'6QA='", DBTableSQLBase.SetDBBase64ExtensionString_UNICODE("é"));
		Assert.Equal("'ME'", DBTableSQLBase.SetDBBase64ExtensionSortString("a"));
		// "あ" is E3 81 82 in UTF-8, so it sorts after "a" (61) as bytes but before it in plain Base64
		Assert.True(string.CompareOrdinal(DBTableSQLBase.SetDBBase64ExtensionSortString("a"), DBTableSQLBase.SetDBBase64ExtensionSortString("あ")) < 0);
	}

	[Fact]
	public void LikeSQL_DOS() {
		// With no DOS wildcard, the pattern becomes an equality test and _ is left unbracketed.
		Assert.Equal("= 'a_b'", DBTableSQLBase.LikeSQL_DOS("a_b"));
		// Here * maps to %, ? maps to _, and a literal _, [ or % is wrapped in brackets.
		Assert.Equal("like 'a[_]%[[]x[%]_'", DBTableSQLBase.LikeSQL_DOS("a_*[x%?"));
	}
}
