using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.ConfigBrowseProvider.Utilities
{
    /// <summary>
    /// Helpers for the text values read from the project tables.
    /// </summary>
    public static class StringExtensions
    {
        public static string GetDefaultIfEmptyOrNull(this string value, string defaultValue)
        {
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// Splits by the token, trims, drops empty parts, sorts ignoring case and joins with the
        /// token, so "b, a" gives "a,b".
        /// </summary>
        public static string GetTrimmedSortedStringByToken(this string value, string token)
        {
            return string.Join(token, GetTrimmedParts(value, token).OrderBy(part => part, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The trimmed, non-empty parts as a set; an empty string gives an empty set.
        /// </summary>
        public static HashSet<string> GetTrimmedStringHashSetByToken(this string value, string token)
        {
            return new HashSet<string>(GetTrimmedParts(value, token));
        }

        private static IEnumerable<string> GetTrimmedParts(string value, string token)
        {
            return value.Split(new[] { token }, StringSplitOptions.None)
                .Select(part => part.Trim())
                .Where(part => part.Length > 0);
        }
    }
}
