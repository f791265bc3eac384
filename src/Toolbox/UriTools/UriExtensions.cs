namespace Toolbox.UriTools
{
    /// <summary>
    /// Useful extensions for Uri instances
    /// </summary>
    public static class UriExtensions
    {
        /// <summary>
        /// Create UriChecker trough string extension
        /// </summary>
        public static UriChecker CheckUri(this string str)
        {
            return new UriChecker(str);
        }
        /// <summary>
        /// Check if string can be the Uri
        /// </summary>
        public static bool IsCorrectUri(this string str)
        {
            // Only IsSuccess is kept; use CheckUri to keep the checker itself.
            return new UriChecker(str).IsSuccess;
        }

        /// <summary>
        /// Check if string can be the Uri
        /// </summary>
        /// <param name="str"></param>
        /// <param name="error">Out error message</param>
        public static bool IsCorrectUri(this string str, out string error)
        {
            var uriChecker = new UriChecker(str);
            // Error is empty on success, otherwise the checker's own text.
            error = !uriChecker.IsSuccess ? uriChecker.ToString() : string.Empty;
            return uriChecker.IsSuccess;
        }

        /// <summary>
        /// Convert string to build uri helper class
        /// </summary>
        public static BuildUri AsUri(this string str)
        {
            // Parses at once, so a null or malformed string throws here rather than when the Uri
            // is built.
            return BuildUri.FromString(str);
        }

    }
}
