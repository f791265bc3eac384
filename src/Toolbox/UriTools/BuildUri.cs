using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace Toolbox.UriTools
{
    /// <summary>
    /// Uri building helper class
    /// </summary>
    public class BuildUri
    {
        /// <summary>
        /// Default scheme of Uri
        /// </summary>
        private static readonly string _defaultScheme = System.Uri.UriSchemeHttp;
        /// <summary>
        /// Parameters collection
        /// </summary>
        private readonly NameValueCollection _params;
        /// <summary>
        /// Uri builder
        /// </summary>
        private readonly System.UriBuilder _uriBuilder;

        /// <summary>
        /// Construct Uri from string
        /// </summary>
        /// <param name="uri">Uri string</param>
        private BuildUri(string uri)
        {
            if (uri == null)
                throw new System.ArgumentNullException("uri");
            // Both the builder and the Uri parse the same string; the Uri only supplies the query,
            // whose leading '?' ParseQueryString skips, so _params starts with the existing
            // parameters.
            _uriBuilder = new System.UriBuilder(uri);
            _params = HttpUtility.ParseQueryString(new System.Uri(uri).Query);
        }

        /// <summary>
        /// Construct empty Uri
        /// </summary>
        private BuildUri()
        {
            _uriBuilder = new System.UriBuilder();
            _params = new NameValueCollection();
        }

        /// <summary>
        /// Create BuildUri from string
        /// </summary>
        public static BuildUri FromString(string uri)
        {
            return new BuildUri(uri);
        }

        /// <summary>
        /// Create BuildUri from tuple
        /// </summary>
        public static BuildUri FromSchemeHostAndPort(string scheme, string host, int port)
        {
            return FromSchemeAndHost(scheme, host).SetPort(port);
        }

        public static BuildUri FromHost(string host)
        {
            // Scheme defaults to http.
            return new BuildUri()
                .SetScheme(_defaultScheme)
                .SetHost(host);
        }

        /// <summary>
        /// Create BuildUri from tuple
        /// </summary>
        public static BuildUri FromSchemeAndHost(string scheme, string host)
        {
            return new BuildUri()
                .SetScheme(scheme)
                .SetHost(host);
        }

        #region Building and managing Uri

        /// <summary>
        /// Set scheme in Uri
        /// </summary>
        /// <param name="scheme">Scheme</param>
        public BuildUri SetScheme(string scheme)
        {
            // CheckSchemeName is false for null, empty or names not starting with a letter, and
            // the throw leaves the previous scheme in place.
            if (!System.Uri.CheckSchemeName(scheme))
                throw new System.ArgumentException("Bad scheme name", "scheme");
            _uriBuilder.Scheme = scheme;
            return this;
        }

        /// <summary>
        /// Host name in Uri
        /// </summary>
        /// <param name="host">Host name</param>
        public BuildUri SetHost(string host)
        {
            // A host that is no valid name or address, such as one holding '/' or '?', is
            // data-escaped so that the built Uri throws; IPv6 and international names stay as
            // given. A null host throws here.
            if (System.Uri.CheckHostName(host) == System.UriHostNameType.Unknown)
                host = System.Uri.EscapeDataString(host);
            _uriBuilder.Host = host;
            return this;
        }

        /// <summary>
        /// Port in Uri
        /// </summary>
        /// <param name="port">Port</param>
        public BuildUri SetPort(int port)
        {
            _uriBuilder.Port = port;
            return this;
        }

        /// <summary>
        /// Set path in Uri
        /// </summary>
        /// <param name="path">Path</param>
        public BuildUri SetPath(string path)
        {
            _uriBuilder.Path = path;
            return this;
        }

        /// <summary>
        /// Remove query in Uri
        /// </summary>
        public BuildUri RemoveQuery()
        {
            _params.Clear();
            ParametersUpdated();
            return this;
        }

        /// <summary>
        /// Replace query in Uri with specified parameters
        /// </summary>
        public BuildUri SetParams(IDictionary<string, string> parameters)
        {
            _params.Clear();
            foreach (var entry in parameters)
            {
                // Null values are accepted here, unlike in AddOrReplaceParam.
                _params.Add(entry.Key, entry.Value);
            }
            ParametersUpdated();
            return this;
        }

        public BuildUri AddOrReplaceParam(string parameterName, string parameterValue)
        {
            if (string.IsNullOrEmpty(parameterName))
                throw new System.ArgumentException("Should be non-empty string", "parameterName");
            if (string.IsNullOrEmpty(parameterValue))
                throw new System.ArgumentException("Should be non-empty string", "parameterValue");

            // The indexer replaces every earlier value for the key, including repeats parsed from
            // the original query.
            if (_params.AllKeys.Contains(parameterName))
                _params[parameterName] = parameterValue;
            else
                _params.Add(parameterName, parameterValue);

            ParametersUpdated();
            return this;
        }

        /// <summary>
        /// Replace fragment in Uri
        /// </summary>
        public BuildUri SetFragment(string fragment)
        {
            if (fragment == null)
                throw new System.ArgumentNullException("fragment");
            _uriBuilder.Fragment = fragment;
            return this;
        }

        /// <summary>
        /// Remove fragment from Uri
        /// </summary>
        public BuildUri RemoveFragment()
        {
            // An empty fragment drops the '#' as well.
            _uriBuilder.Fragment = string.Empty;
            return this;
        }

        /// <summary>
        /// Set user name and password to Uri
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="password">Password</param>
        public BuildUri SetCredentials(string userName, string password = null)
        {
            _uriBuilder.UserName = userName;
            // A null password leaves any earlier password in place.
            if (password != null)
                _uriBuilder.Password = password;
            return this;
        }

        /// <summary>
        /// Set password to Uri
        /// </summary>
        /// <param name="password">Password</param>
        public BuildUri SetPassword(string password)
        {
            _uriBuilder.Password = password;
            return this;
        }

        /// <summary>
        /// Set query string to this Uri
        /// </summary>
        public BuildUri SetQueryString(string query)
        {
            // The text goes straight to the builder and _params is untouched, so the next
            // parameter method replaces this query with one built from _params.
            _uriBuilder.Query = query;
            return this;
        }
        #endregion
        #region Extracting built Uri

        /// <summary>
        /// Make Uri from this BuildUri builder
        /// </summary>
        public System.Uri Please()
        {
            // Rebuilt from the current parts on each call; an invalid combination throws here.
            return _uriBuilder.Uri;
        }
        #endregion

        public override string ToString()
        {
            return _uriBuilder.ToString();
        }

        /// <summary>
        /// Rewrites the builder's query from _params; every parameter-changing method must call it,
        /// or the built Uri keeps the old query.
        /// </summary>
        private void ParametersUpdated()
        {
            // This collection's ToString url-encodes name=value pairs joined by '&', which a plain
            // NameValueCollection would not do.
            var queryCollection = HttpUtility.ParseQueryString(string.Empty);
            foreach (var key in _params.AllKeys)
                foreach (var value in _params.GetValues(key) ?? new string[] { null })
                    queryCollection.Add(key, value);
            _uriBuilder.Query = queryCollection.ToString();
        }
    }
}
