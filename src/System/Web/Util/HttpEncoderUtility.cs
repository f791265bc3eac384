/*
 * Converts single hex digits to and from their values, tests whether a character may appear
 * unescaped in a URL, and escapes spaces as %20.
 */
using System.Linq;

namespace System.Web.Util {
	internal static class HttpEncoderUtility {

		public static int HexToInt(char h) {
			if (h >= '0' && h <= '9')
				return h - '0';

			if (h >= 'a' && h <= 'f')
				return h - 'a' + 10;

			if (h >= 'A' && h <= 'F')
				return h - 'A' + 10;

			// -1 marks a character that is not a hex digit, such as 'g'.
			return -1;
		}

		public static char IntToHex(int n) {
			if (n <= 9)
				return (char)(n + '0');

			// Values above 9 map to lowercase letters: 10 gives 'a', 15 gives 'f'.
			return (char)(n - 10 + 'a');
		}

		public static bool IsUrlSafeChar(char ch) {
			if (ch >= 'a' && ch <= 'z' || ch >= 'A' && ch <= 'Z' || ch >= '0' && ch <= '9')
				return true;

			switch (ch) {
				case '-':
				case '_':
				case '.':
				case '!':
				case '(':
				case ')':
				case '*':
					return true;
			}

			return false;
		}

		internal static string UrlEncodeSpaces(string str) {
			// A null string is returned as is, as is one without spaces.
			if (str != null && str.Contains(" "))
				return str.Replace(" ", "%20");

			return str;
		}
	}
}
