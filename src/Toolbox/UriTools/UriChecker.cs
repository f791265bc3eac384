using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Toolbox.UriTools {
    /// <summary>
    /// This class is used to match URLs
    /// </summary>
    public class UriChecker {
        /// <summary>
        /// Set to true only when the address parses; every later check can only turn it false, so
        /// one failed check keeps the whole chain failed.
        /// </summary>
        private bool _isSuccess;
        /// <summary>
        /// Messages are kept in the order the checks were called, and ToString joins them with
        /// newlines.
        /// </summary>
        private readonly List<String> _errors = new List<String>();
        private readonly Uri _uri;
        private readonly NameValueCollection _params;
        /// <summary>
        /// When true, _uri and _params stay null, and every check returns before touching them, so
        /// only the parse error is reported.
        /// </summary>
        private readonly bool _isUriBadFormatted;

        /// <summary>
        /// If matching successful - returns True, not - False
        /// </summary>
        public bool IsSuccess {
            get { return _isSuccess; }
        }

        /// <summary>
        /// This method creates a matcher for specified uri
        /// </summary>
        /// <param name="uri">URL to match</param>
        /// <returns><see cref="UriChecker"/> that can be user for matching <paramref name="uri"/></returns>
        public static UriChecker CheckUri(string uri) {
            // Null is rejected here; a malformed string is accepted instead and recorded as a
            // failed match.
            if (uri == null) {
                throw new ArgumentNullException("uri");
            }
            return new UriChecker(uri);
        }

        internal UriChecker(string uri) {
            try {
                _uri = new Uri(uri);
                // Uri.Query keeps the leading '?'. ParseQueryString puts a bare token under a null
                // key, so in "?a&b=1" the name "a" is not a key.
                _params = HttpUtility.ParseQueryString(_uri.Query);
                _isSuccess = true;
            } catch (UriFormatException e) {
                // Only UriFormatException is caught; any other exception from parsing escapes the
                // constructor.
                _errors.Add(e.Message);
                _isUriBadFormatted = true;
                _isSuccess = false;
            }
        }

        /// <summary>
        /// Returns matching result
        /// </summary>
        /// <returns>Welcome message in case of matching process was successful 
        /// or error message with failed check list otherwise</returns>
        public override string ToString() {
            if (_isSuccess) {
                return "Success";
            } else {
                // After a parse failure _uri is null, so the brackets come out empty and only the
                // parse message follows.
                return String.Format("Uri [{0}] match fail:\n",_uri) + String.Join("\n", _errors.ToArray());
            }
        }

        /// <summary>
        /// Checks if Uri contains specified scheme
        /// </summary>
        /// <param name="scheme">Scheme to check for. E.g.:'http'</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasScheme(string scheme) {
            // Uri.Scheme is always lower case, so with an ordinal comparison an expected "HTTP"
            // never matches.
            if (!_isUriBadFormatted && !_uri.Scheme.Equals(scheme, StringComparison.Ordinal)) {
                _isSuccess = false;
                _errors.Add("Scheme should be " + scheme + " but " + _uri.Scheme + " found");
            }

            return this;
        }

        /// <summary>
        /// Checks if Uri contains 'http' scheme
        /// </summary>
        /// <returns>self for fluent calls</returns>
        public UriChecker IsHttp() {
            return HasScheme("http");
        }

        /// <summary>
        /// Checks if Uri contains 'https' scheme
        /// </summary>
        /// <returns>self for fluent calls</returns>
        public UriChecker IsHttps() {
            return HasScheme("https");
        }

        /// <summary>
        /// Checks if Uri contains 'http' or 'https' scheme
        /// </summary>
        public UriChecker IsHttpOrHttps() {
            return HasSchemeOneOf(new []{"http", "https"});
        }

        /// <summary>
        /// Checks if Uri's scheme is one of specified
        /// </summary>
        /// <param name="schemes">scheme list to check against</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasSchemeOneOf(IEnumerable<string> schemes) {
            if (_isUriBadFormatted) {
                return this;
            }
            // Copies the sequence only when it is not already an array; it is read twice, by Any
            // and by Join. An empty list always fails, with "[]" in the message.
            var array = (schemes as string[]) ?? schemes.ToArray();
            if (array.Any(s => s.Equals(_uri.Scheme, StringComparison.Ordinal))) {
                return this;
            }
            _isSuccess = false;
            var possibleSchemes = string.Join(",", array);
            _errors.Add("Scheme should be one of ["+possibleSchemes+"] but " + _uri.Scheme + " found");
            return this;
        }

        /// <summary>
        /// Checks if host name is one of specified
        /// </summary>
        /// <param name="hosts">host names</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasHostOneOf(IEnumerable<string> hosts) {
            if (_isUriBadFormatted) {
                return this;
            }
            var array = (hosts as string[]) ?? hosts.ToArray();
            // For http and https, Uri.Host is lower-cased, so the expected names must be lower
            // case to match ordinally.
            if (array.Any(s => s.Equals(_uri.Host, StringComparison.Ordinal))) {
                return this;
            }
            _isSuccess = false;
            var possibleHosts = string.Join(",", array);
            _errors.Add("Host should be one of ["+possibleHosts+"] but " + _uri.Host + " found");
            return this;
        }

        /// <summary>
        /// Checks if Uri contains specified host name
        /// </summary>
        /// <param name="hostName">host name to check for. e.g. 'news.google.com'</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasHost(string hostName) {
            if (!_isUriBadFormatted && !_uri.Host.Equals(hostName, StringComparison.Ordinal)) {
                _isSuccess = false;
                _errors.Add("Host should be " + hostName + " but " + _uri.Host + " found");
            }
            return this;
        }

        /// <summary>
        /// Checks if Uri host ends with specified ending
        /// </summary>
        /// <param name="hostEnding">String which host should ends with.
        /// e.g.: '.google.com'</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasHostEndingWith(string hostEnding) {
            if (!_isUriBadFormatted && !_uri.Host.EndsWith(hostEnding, StringComparison.Ordinal)) {
                _isSuccess = false;
                _errors.Add("Host should ends with " + hostEnding + " but " + _uri.Host + " doesn't");
            }
            return this;
        }

        /// <summary>
        /// Checks that uri host starts with supplied string
        /// </summary>
        /// <param name="hostStarting">string which should be at the start of the uri host</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasHostStartingWith(string hostStarting) {
            if (!_isUriBadFormatted && !_uri.Host.StartsWith(hostStarting, StringComparison.Ordinal)) {
                _isSuccess = false;
                _errors.Add("Host should starts with " + hostStarting + " but " + _uri.Host + " doesn't");
            }
            return this;
        }

        /// <summary>
        /// Checks if path is as expected
        /// </summary>
        /// <param name="path">uri's path e.g. '/blogs/feed.rss'</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasPath(string path) {
            if (!_isUriBadFormatted && _uri.AbsolutePath != path) {
                _isSuccess = false;
                _errors.Add("Path should be " + path + " but found " + _uri.AbsolutePath);
            }
            return this;
        }

        /// <summary>
        /// Checks if paramname is present in uri
        /// fluent api start to describe param match
        /// </summary>
        /// <param name="paramName">required param name</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasParam(string paramName) {
            if (_isUriBadFormatted) {
                return this;
            }
            // The presence check is a case-sensitive match against the parsed keys, so "?ID=1"
            // does not satisfy HasParam("id").
            if (!_params.AllKeys.Contains(paramName)) {
                _isSuccess = false;
                _errors.Add("Param " + paramName + " not found");
            }
            return this;
        }

        /// <summary>
        /// Checks if paramname is present in uri and it's value match to specified condition.
        /// </summary>
        /// <param name="paramName">required parameter name</param>
        /// <param name="with">criteria when parameter value is matching</param>
        public UriChecker HasParam(string paramName, With with) {
            if (_isUriBadFormatted) {
                return this;
            }
            if (!_params.AllKeys.Contains(paramName)) {
                _isSuccess = false;
                _errors.Add("Param " + paramName + " not found");
            } else {
                string error;
                // For a repeated name the value is comma-joined: "?x=1&x=2" passes "1,2" to the
                // criteria.
                if (!with.Check(_params[paramName], out error)) {
                    _isSuccess = false;
                    _errors.Add("Param " + paramName + " " + error);
                }
            }
            return this;
        }

        /// <summary>
        /// Checks if paramname is present in uri and it's value match to specified condition.
        /// </summary>
        /// <param name="paramName">required parameter name</param>
        /// <param name="matchParamValue">predicate that parameter value should match</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasParam(string paramName, Func<string, bool> matchParamValue) {
            if (_isUriBadFormatted) {
                return this;
            }
            if (!_params.AllKeys.Contains(paramName)) {
                _isSuccess = false;
                _errors.Add("Param " + paramName + " not found");

            } else if (!matchParamValue(_params[paramName])) {
                _isSuccess = false;
                _errors.Add("Param " + paramName + " should match specified predicate");
            }
            return this;
        }

        /// <summary>
        /// Checks if uri contains all specified params
        /// </summary>
        /// <param name="params">required parameter names</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasParams(IEnumerable<String> @params) {
            if (_isUriBadFormatted) {
                return this;
            }
            foreach (var param in @params) {
                if (!_params.AllKeys.Contains(param)) {
                    _isSuccess = false;
                    _errors.Add("Param " + param + " not found");
                }
            }
            return this;
        }

        /// <summary>
        /// Checks if userInfo is matching
        /// </summary>
        /// <param name="userInfo">expected userInfo</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasUserInfo(string userInfo) {
            // UserInfo is an empty string when the address has none, so an expected null fails and
            // the expected value must be "".
            if (!_isUriBadFormatted && _uri.UserInfo != userInfo) {
                _isSuccess = false;
                _errors.Add("User info should be " + userInfo + " but found " + _uri.UserInfo);
            }

            return this;
        }

        /// <summary>
        /// Checks that uri path starts with supplied path starting
        /// </summary>
        /// <param name="pathStarting">string which should be at the start of the uri path</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasPathStartingWith(string pathStarting) {
            // Unlike the host checks, this StartsWith has no StringComparison argument, so it
            // compares using the current culture.
            if (!_isUriBadFormatted && !_uri.AbsolutePath.StartsWith(pathStarting)) {
                _isSuccess = false;
                _errors.Add("Path should starts with " + pathStarting + " but " + _uri.AbsolutePath + " doesn't");
            }
            return this;
        }

        /// <summary>
        /// Checks that uri path ends with supplied path ending
        /// </summary>
        /// <param name="pathEnding">string which should be at the end of the uri path</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasPathEndingWith(string pathEnding) {
            if (!_isUriBadFormatted && !_uri.AbsolutePath.EndsWith(pathEnding)) {
                _isSuccess = false;
                _errors.Add("Path should end with " + pathEnding + " but " + _uri.AbsolutePath + " doesn't");
            }
            return this;
        }

        /// <summary>
        /// Checks if fragment is as expected
        /// </summary>
        /// <param name="fragment">expected fragment</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasFragment(string fragment) {
            if (!_isUriBadFormatted && _uri.Fragment != fragment) {
                _isSuccess = false;
                _errors.Add("Fragment should be " + fragment + " but found " + _uri.Fragment);
            }
            return this;
        }

        /// <summary>
        /// Checks if port is as expected
        /// </summary>
        /// <param name="port">expected port</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasPort(int port) {
            // Without an explicit port, Uri.Port is the scheme default, for example 80 for http
            // and 443 for https.
            if (!_isUriBadFormatted && _uri.Port != port) {
                _isSuccess = false;
                _errors.Add(String.Format("Port should be {0} but found {1}",port,_uri.Port));
            }
            return this;
        }

        /// <summary>
        /// Checks if query string is as expected
        /// </summary>
        /// <param name="queryString">expected query string</param>
        /// <returns>self for fluent calls</returns>
        public UriChecker HasQueryString(string queryString) {
            if (_isUriBadFormatted) {
                return this;
            }
            // An absent query matches both null and "", which the comparison below would not do
            // for null.
            if (string.IsNullOrEmpty(_uri.Query) && string.IsNullOrEmpty(queryString)) {
                return this;
            }
            if (_uri.Query.TrimStart('?') != queryString) {
                _isSuccess = false;
                _errors.Add("Query string should be " + queryString + " but found " + _uri.Query);
            }
            return this;
        }

        /// <summary>
        /// Yields check result
        /// </summary>
        /// <param name="checker">uri matcher</param>
        /// <returns>types <see cref="UriChecker"/> can be implicitly casted to boolean to get result of matching process</returns>
        public static implicit operator bool(UriChecker checker) {
            // Lets a chain be used directly as a condition, for example in an Assert.IsTrue call.
            return checker.IsSuccess;
        }
    }

    
}
