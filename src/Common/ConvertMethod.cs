/*
 * Turns bytes and strings into text: hex, Base64 of UTF-8 or UTF-16 bytes, and a Base64 form with
 * reordered digits.
 */
using System;
using System.Text;

namespace lorrevia.com.Bridge.Common {
	public class ConvertMethod {
		private const string c_Base64Digits = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
		private const string c_Base64SortDigits = "+/0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

		public static string Byte2HexString(byte[] inBytes) {
			return Convert.ToHexString(inBytes);
		}
		public static string String2Base64Extension(string inString) {
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(inString));
		}
		public static string String2Base64Extension_UNICODE(string inString) {
			return Convert.ToBase64String(Encoding.Unicode.GetBytes(inString));
		}
		// digits in ascending character order and no padding, so that encoded texts sort as their bytes do
		public static string String2Base64Extension_UTF8_Sort(string inString) {
			char[] local_Chars = String2Base64Extension(inString).TrimEnd('=').ToCharArray();
			for (int loop01 = 0; loop01 < local_Chars.Length; loop01++)
				local_Chars[loop01] = c_Base64SortDigits[c_Base64Digits.IndexOf(local_Chars[loop01])];
			return new string(local_Chars);
		}
	}
}
