using System;
using System.Text.RegularExpressions;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// A case-insensitive pattern where * matches any run of characters and ? one character, or a
    /// regular expression given as such. Pattern keeps the text it was made from.
    /// </summary>
    public class Wildcard : Regex
    {
        public string Pattern { get; }

        public Wildcard(string pattern)
            : this(pattern, false)
        {
        }

        /// <summary>
        /// With isRegex set, pattern is used as a regular expression as it is.
        /// </summary>
        public Wildcard(string pattern, bool isRegex, RegexOptions options = RegexOptions.IgnoreCase)
            : base(isRegex ? pattern : "^" + WildcardStringToRegex(pattern) + "$", options)
        {
            Pattern = pattern;
        }

        public static Wildcard Parse(string pattern)
        {
            return new Wildcard(pattern);
        }

        public static Wildcard FromRegex(string regex, RegexOptions options)
        {
            return new Wildcard(regex, true, options);
        }

        /// <summary>
        /// Escapes the text for a regular expression, turning * into .* and ? into . (no anchors).
        /// </summary>
        public static string WildcardStringToRegex(string pattern)
        {
            return Regex.Escape(pattern ?? "").Replace(@"\*", ".*").Replace(@"\?", ".");
        }
    }
}
