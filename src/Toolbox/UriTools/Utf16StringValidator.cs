namespace Toolbox.UriTools
{
    internal static class Utf16StringValidator
    {
        private const char UnicodeReplacementChar = '\uFFFD';
        internal static string ValidateString(string input)
        {
            // Expected input to be valid utf-16, though the source encoding could be unknown.
            // feed in a string, and it will scan for unpaired-surrogates and replace them with the
            // unicode replacement character 0xFFFD (65533).

            if (string.IsNullOrEmpty(input))
                return input;

            // Scanning first means strings without surrogates are returned as-is, with no copy
            // made.
            int surrogateIdx = -1;
            char[] buffer;

          

            // Scan for first UTF-16 surrogate character
            for (int i = 0; i < input.Length; i++)
            {
                if (char.IsSurrogate(input[i]))
                {
                    surrogateIdx = i;
                    break;
                }
            }

            if (surrogateIdx < 0)
            {
                // no surrogates, do not need to validate - return the input string
                return input;
            }

            // copy the input into a char[], we will modify the copy
            buffer = input.ToCharArray();

            // validate each UTF-16 surrogate character pair, copy unpaired surrogates to the output buffer
            for (int i = surrogateIdx; i < buffer.Length; i++)
            {
                char currentChar = buffer[i];
                if (char.IsLowSurrogate(currentChar))
                {
                    // found a low surrogate first, replace this with the Unicode Replacement char
                    buffer[i] = UnicodeReplacementChar;

                }
                else if (char.IsHighSurrogate(currentChar))
                {
                    // High (leading) surrogate found!   check next char, see if it's a low (trailing) surrogate
                    if (((i + 1) < buffer.Length) && char.IsLowSurrogate(buffer[i + 1]))
                    {
                        // Skips the low half of a valid pair, so that half is not then treated as
                        // a lone low surrogate.
                        i++; // second pair, output both to the output buffer
                    }
                    else
                    {
                        // unpaired or mispaired surrogate found, replace it with the unicode replacement char
                        buffer[i] = UnicodeReplacementChar;
                    }
                }
            }

            // return the validated string as a string object.  (Makes one copy)
            return new string(buffer);
        }
    }
}
