/*
 * Removes every char.IsWhiteSpace character from a string; null or empty input returns null rather
 * than an empty string.
 */
using System.Linq;

namespace ELDALIA.PBUtils.Strings
{
    public static class StringHelper
    {
        public static string RemoveWhitespace(string input)
        {
            if (string.IsNullOrEmpty(input))
                return null;

            return new string(input
                .ToCharArray()
                .Where(c => !char.IsWhiteSpace(c))
                .ToArray());
        }
    }
}
