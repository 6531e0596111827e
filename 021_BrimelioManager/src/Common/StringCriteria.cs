/*
 * Implements a wildcard text filter with optional negation. ParseCriteriaString fills RxMatch from
 * one of two regexes and derives the include flag and base pattern from its groups.
 * CriteriaString, IsValid and equality all read from RxMatch. Matches turns the base pattern into
 * an anchored, case-insensitive regex and inverts the result when the criterion is excluded.
 * Setting Include or BasePattern calls UpdateCriteria, which rebuilds RxMatch so that
 * CriteriaString follows the new values.
 */
using System;
using System.Text.RegularExpressions;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public class StringCriteria : IFilterCriteria, IEquatable<IFilterCriteria>, ICloneable
	{
		/// <summary>
		/// This is the form "pattern true|false", with whitespace before an optional separator. The
		/// trailing value overrides a "!" or "not " prefix, so "!LAB* true" is an include. "not"
		/// is a prefix only when whitespace follows it, so "notebook*" is a plain pattern.
		/// </summary>
		public static readonly Regex _rxPatternWithBool = new Regex(@"(?<excluded>! ?|not\s+)?(?<pattern>.+)\s+[,;]?(?<bool>true|false)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// This is the fallback used when there is no boolean suffix; because its pattern group is
		/// .+ it succeeds on almost any non-empty text.
		/// </summary>
		public static readonly Regex _rxPattern = new Regex(@"(?<excluded>! ?|not\s+)?(?<pattern>.+)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

		public Match RxMatch { get; protected set; }
		/// <summary>
		/// Everything else keys off this property: invalid criteria match nothing and have an empty
		/// CriteriaString.
		/// </summary>
		public virtual bool IsValid => ( (RxMatch != null) && RxMatch.Success );
		public string CriteriaString => IsValid ? RxMatch.Value : String.Empty;
		public bool Include { get { return this.include; } set { this.include = value; UpdateCriteria(); } }
		public bool Excluded { get { return !(this.Include); } set { this.Include = !(value); } }
		public string BasePattern { get { return this.basePattern; } set { this.basePattern = (!value.IsEmpty()) ? (value) : (String.Empty); UpdateCriteria(); } }

		// Defaults for a criteria sub class.
		protected bool include = true;
		protected string basePattern = String.Empty;

		public StringCriteria() : base() { }

		public StringCriteria(string criteriaString) : base() {
			ParseCriteriaString(criteriaString);
		}

		protected virtual void UpdateCriteria() {
			if(!basePattern.IsEmpty()) {
				// The rebuilt text is "!" plus the pattern when excluded. A parsed "LAB* false"
				// therefore becomes "!LAB*" once Include or BasePattern is set, and the boolean
				// suffix is dropped.
				this.RxMatch = _rxPattern.Match( (Excluded ? "!" : String.Empty) + basePattern );
			} else {
				this.RxMatch = null;
			}
		}


		public virtual bool ParseCriteriaString(string criteriaString) {
			if(!criteriaString.IsEmpty()) {
				Match tmp = _rxPatternWithBool.Match(criteriaString);
				if(tmp.Success) {
					this.RxMatch = tmp;
				} else {
					this.RxMatch = _rxPattern.Match(criteriaString);
				}
			} else {
				this.RxMatch = null;
			}

			if(this.IsValid) {
				// The prefix sets include first, then a parsed true/false suffix overrides it. On
				// the _rxPattern path the bool group is empty, so the prefix alone decides.
				this.include = (this.RxMatch.Groups["excluded"].Value.Trim().IsEmpty()) ? true : false;
				this.basePattern = this.RxMatch.Groups["pattern"].Value.Trim();
				
				{
					bool boolTest = false;
					if(bool.TryParse(this.RxMatch.Groups["bool"].Value.Trim(), out boolTest)) {
						include = boolTest;
					}
				}

			} else {
				this.basePattern = String.Empty;
			}

			return this.IsValid;
		}

		public virtual bool Matches(string value) {
			if(this.IsValid) {
				// The anchors force the converted pattern to cover the whole value. The result is
				// then inverted for excluded criteria, so "!X" passes every value that X does not
				// match.
				bool match = Regex.IsMatch(value, "^" + Wildcard.WildcardStringToRegex(this.BasePattern) + "$", RegexOptions.IgnoreCase);
				return this.Excluded ? (!match) : (match);
			} else {
				return false;
			}
		}

		public virtual object Clone() {
			// Clone re-parses CriteriaString, so the copy's state comes from the text rather than
			// from copied fields, and an invalid criterion clones to an invalid one.
			return new StringCriteria(this.CriteriaString);
		}

		public override bool Equals(object obj) {
			return 
					 (  (obj is StringCriteria) && this.Equals(obj as StringCriteria)  )
					 ;
		}

		public virtual bool Equals(StringCriteria other) {
			if(other == null) return false;
			else if(this.CriteriaString.IsEmpty()) {
				return other.CriteriaString.IsEmpty();
			} else if(other.CriteriaString.IsEmpty()) {
				return false;
			} else {
				return this.CriteriaString.EqualsIgnoreCase(other.CriteriaString);
			}
		}

		public virtual bool Equals(IFilterCriteria other) {
			if(other == null) return false;
			else if(this.CriteriaString.IsEmpty()) {
				return other.CriteriaString.IsEmpty();
			} else if(other.CriteriaString.IsEmpty()) {
				return false;
			} else {
				return this.CriteriaString.EqualsIgnoreCase(other.CriteriaString);
			}
		}

		public static bool operator ==(StringCriteria a, StringCriteria b) {
			if(Object.ReferenceEquals(a, b)) return true;
			if(((object)a == null) || ((object)b)==null) return false;
			return a.Equals(b);
		}

		public static bool operator !=(StringCriteria a, StringCriteria b) {
			return !(a == b);
		}

		/// <summary>
		/// Returns null for empty input or when an exception is thrown; when parsing fails without
		/// throwing, an instance with IsValid false is still returned.
		/// </summary>
		public static StringCriteria Parse(string criteriaString) {
			try {
				if(!criteriaString.IsEmpty()) {
					return new StringCriteria(criteriaString);
				}
			} catch(Exception) { }

			return null;
		}

		public static implicit operator string(StringCriteria criteria) {
			return (criteria != null) ? criteria.CriteriaString : String.Empty;
		}

		public static implicit operator StringCriteria(string criteriaString) {
			return new StringCriteria(criteriaString);
		}

		public override int GetHashCode() {
			// The hash is taken case-insensitively over the same CriteriaString that Equals
			// compares.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(this.CriteriaString);
		}

		public override string ToString() {
			return CriteriaString;
		}
	}
}
