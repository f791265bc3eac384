using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web.Util;

namespace Toolbox.UriTools
{
    /// <summary>
    /// Query string parsing into url-decoded parameters that write themselves back url-encoded
    /// </summary>
    internal static class HttpUtility
    {
        /// <summary>
        /// Parse query string, with or without its leading '?'. A token with no '=' is stored under
        /// the null key, and a repeated name adds its value to the same key.
        /// </summary>
        /// <param name="query">Query string, e.g. '?a=1&amp;b=2'</param>
        internal static NameValueCollection ParseQueryString(string query)
        {
            var parameters = new QueryCollection();
            if (query.StartsWith("?"))
                query = query.Substring(1);
            if (query.Length == 0)
                return parameters;

            foreach (var token in query.Split('&'))
            {
                int separatorIdx = token.IndexOf('=');
                if (separatorIdx == -1)
                    parameters.Add(null, UrlDecode(token));
                else
                    parameters.Add(UrlDecode(token.Substring(0, separatorIdx)), UrlDecode(token.Substring(separatorIdx + 1)));
            }
            return parameters;
        }

        /// <summary>
        /// '+' is a space and %XX a byte; consecutive bytes are read as UTF-8. A '%' without two
        /// hex digits after it stays as it is.
        /// </summary>
        private static string UrlDecode(string value)
        {
            var decoded = new StringBuilder();
            var bytes = new List<byte>();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '%' && i + 2 < value.Length)
                {
                    int high = HttpEncoderUtility.HexToInt(value[i + 1]);
                    int low = HttpEncoderUtility.HexToInt(value[i + 2]);
                    if (high != -1 && low != -1)
                    {
                        bytes.Add((byte)(high * 16 + low));
                        i += 2;
                        continue;
                    }
                }
                decoded.Append(Encoding.UTF8.GetString(bytes.ToArray()));
                bytes.Clear();
                decoded.Append(value[i] == '+' ? ' ' : value[i]);
            }
            decoded.Append(Encoding.UTF8.GetString(bytes.ToArray()));
            return Utf16StringValidator.ValidateString(decoded.ToString());
        }

        /// <summary>
        /// Url-safe characters stay, a space becomes '+', and every other character is written as
        /// its UTF-8 bytes in %xx form.
        /// </summary>
        private static string UrlEncode(string value)
        {
            var encoded = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                char ch = (char)b;
                if (HttpEncoderUtility.IsUrlSafeChar(ch))
                    encoded.Append(ch);
                else if (ch == ' ')
                    encoded.Append('+');
                else
                    encoded.Append('%').Append(HttpEncoderUtility.IntToHex(b >> 4)).Append(HttpEncoderUtility.IntToHex(b & 0xF));
            }
            return encoded.ToString();
        }

        /// <summary>
        /// Parameters collection whose ToString gives the url-encoded query string
        /// </summary>
        private class QueryCollection : NameValueCollection
        {
            /// <summary>
            /// Name=value pairs joined by '&amp;'; a value under the null key is written alone, and a
            /// name with no value as 'name='.
            /// </summary>
            public override string ToString()
            {
                var pairs = new List<string>();
                for (int i = 0; i < Count; i++)
                {
                    string key = GetKey(i);
                    string prefix = key == null ? string.Empty : UrlEncode(key) + "=";
                    string[] values = GetValues(i) ?? new[] { string.Empty };
                    foreach (var value in values)
                        pairs.Add(prefix + UrlEncode(value));
                }
                return string.Join("&", pairs);
            }
        }
    }
}
