using System;
using System.Text.RegularExpressions;

namespace Toolbox.UriTools {
    public class With {
        private Func<string, bool> _predicate;
        private string _possibleError;

        /// <summary>
        /// On success, error is null. On failure, UriChecker puts "Param " and the name before it,
        /// as in "Param id should has value 5".
        /// </summary>
        internal bool Check(string value, out string error) {
            error = null;
            if (_predicate(value)) {
                return true;
            }
            error = _possibleError;
            return false;
        }

        /// <summary>
        /// Creates criteria that checks that param value is equals to specified one
        /// </summary>
        /// <param name="value">expected value</param>
        /// <returns><see cref="With"/> for fluent API calling</returns>
        public static With Value(string value) {
            // The comparison is ordinal and case-sensitive. An empty parameter such as "?a=" gives
            // "" here.
            return new With { _predicate = s => s.Equals(value, StringComparison.Ordinal), _possibleError = "should has value " + value};
        }

        /// <summary>
        /// Creates criteria that checks that param value matches supplied regex
        /// </summary>
        /// <param name="regex">regex for param value matching</param>
        /// <returns><see cref="With"/> for fluent API calling</returns>
        public static With ValueMatchingRegex(string regex) {
            // Regex.IsMatch is not anchored, so "\d+" accepts "a1". Use "^...$" to require the
            // whole value.
            return new With { _predicate = s => Regex.IsMatch(s, regex), _possibleError = "should match regex " + regex };
        }

        /// <summary>
        /// Creates criteria that checks that param value is an integer value
        /// </summary>
        /// <returns><see cref="With"/> for fluent API calling</returns>
        public static With IntValue() {
            return new With {_possibleError = "should has int value", _predicate = s => {
                    int result;
                    // int.TryParse uses the current culture and allows a sign and surrounding
                    // white space. Values beyond Int32, such as "2147483648", fail.
                    return int.TryParse(s, out result);
                }};
        }

        /// <summary>
        /// Creates criteria that checks that param value matches supplied predicate
        /// </summary>
        /// <param name="match">predicate that param value must match</param>
        /// <returns><see cref="With"/> for fluent API calling</returns>
        public static With ValueMatching(Func<string, bool> match) {
            return new With {_predicate = match, _possibleError = "should satisfy custom matcher"};
        }

        /// <summary>
        /// Creates criteria that checks that param value matches supplied predicate
        /// </summary>
        /// <param name="match">predicate that param value must match</param>
        /// <param name="error">error that will be included in <see cref="UriChecker"/>'s error if check fails</param>
        /// <returns><see cref="With"/> for fluent API calling</returns>
        public static With ValueMatching(Func<string, bool> match, string error) {
            return new With { _predicate = match, _possibleError = error };
        }

        /// <summary>
        /// Instances come only from the factory methods, each of which sets both the predicate and
        /// the message.
        /// </summary>
        private With(){
        }
    }
}
