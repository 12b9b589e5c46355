/*
 * An extension method that drops every character char.IsWhiteSpace matches, including tabs and
 * line breaks.
 */
using System.Linq;

namespace ObveRix.Utilities
{
    internal static class StringHelper
    {
        public static string RemoveWhitespace(this string input)
        {
            return new string(input.ToCharArray()
                .Where(c => !char.IsWhiteSpace(c))
                .ToArray());
        }
    }
}
