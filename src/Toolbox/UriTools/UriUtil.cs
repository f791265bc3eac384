using System;

namespace Toolbox.UriTools
{
    internal static class UriUtil
    {
        private static readonly char[] s_queryFragmentSeparators = new[] { '?', '#' };

        private static void ExtractQueryAndFragment(string input, out string path, out string queryAndFragment)
        {
            int suffixIdx = input.IndexOfAny(s_queryFragmentSeparators);
            // With no '?' or '#', the whole input is the path and queryAndFragment is null.
            if (suffixIdx != -1)
            {
                path = input.Substring(0, suffixIdx);
                queryAndFragment = input.Substring(suffixIdx);
            }
            else
            {
                path = input;
                queryAndFragment = null;
            }
        }

        internal static bool TrySplitUriForPathEncode(string input, out string schemeAndAuthority, out string path,
            out string queryAndFragment)
        {
            string pathAndScheme;
            ExtractQueryAndFragment(input, out pathAndScheme, out queryAndFragment);
            
            Uri uri;
            if (Uri.TryCreate(pathAndScheme, UriKind.Absolute, out uri))
            {
                string authority = uri.Authority;
                if (!String.IsNullOrEmpty(authority))
                {
                    // The search ignores case so that it still finds a host that Uri has
                    // normalized to lower case.
                    int startIdx = pathAndScheme.IndexOf(authority, StringComparison.OrdinalIgnoreCase);
                    if (startIdx != -1)
                    {
                        int pathStart = startIdx + authority.Length;
                        schemeAndAuthority = pathAndScheme.Substring(0, pathStart);
                        path = pathAndScheme.Substring(pathStart);
                        return true;
                    }
                }
            }
            // On failure all three outputs are null, including the queryAndFragment that was
            // already extracted.
            schemeAndAuthority = null;
            path = null;
            queryAndFragment = null;
            return false;
        }
    }
}
