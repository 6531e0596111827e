/*
 * Holds a list of filter criteria and decides whether a string passes them as a whole. Criteria
 * enter through the generic Add, AddRange and SetTo helpers. Each helper builds a criterion with
 * new T() and keeps it only when its ParseCriteriaString call returns true, so unparsable text is
 * dropped without notice. Matches splits the list into included and excluded criteria on every
 * call and combines their individual results. The static Parse, From, Matches and MatchesAny wrap
 * the same steps and swallow any exception thrown while parsing. Equality compares the items in
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public class CriteriaCollection : List<IFilterCriteria>, ICloneable, IEquatable<CriteriaCollection>
	{
		/// <summary>
		/// Both views are lazy LINQ queries over the list, so they reflect items added, removed or
		/// toggled after the property is read.
		/// </summary>
		public IEnumerable<IFilterCriteria> AffirmativeCriteria => this.Where(c => (!c.Excluded));
		public IEnumerable<IFilterCriteria> NegativeCriteria => this.Where(c => (c.Excluded));

		public CriteriaCollection() : base() { }

		public CriteriaCollection(IEnumerable<IFilterCriteria> collection) : base() {
			this.AddRange(collection);
		}

		/// <summary>
		/// Empty input adds nothing; otherwise one criterion is created and kept only if it parses.
		/// </summary>
		public void Add<T>(string criteriaString) where T : IFilterCriteria, new() {
			if (!criteriaString.IsEmpty()) {
				T criteria = new T();

				if(criteria.ParseCriteriaString(criteriaString)) {
					this.Add(criteria as IFilterCriteria);
				}
			}
		}

		public void AddRange<T>(IEnumerable<string> collection) where T : IFilterCriteria, new() {
			// A null or empty sequence adds nothing. Items are not checked first, so every string,
			// empty or not, goes to ParseCriteriaString and only the accepted ones are added.
			if( (collection != null) && (collection.Count()) > 0) {
				foreach (var criteriaString in collection) {
					T criteria = new T();

					if (criteria.ParseCriteriaString(criteriaString)) {
						this.Add(criteria as IFilterCriteria);
					}
				}
			}
		}

		public void AddRange<T>(string delimitedString, string delimiter = ";") where T : IFilterCriteria, new() {
			if (!delimitedString.IsEmpty()) {
				// The split uses the whole delimiter string and drops empty parts but does not
				// trim entries, so "A*;;B*" gives two strings, "A*" and "B*", and "A*; B*" passes
				// " B*" with its leading space to the parser.
				string[] criteriaStrings = delimitedString.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);

				foreach (var criteriaString in criteriaStrings) {
					T criteria = new T();

					if (criteria.ParseCriteriaString(criteriaString)) {
						this.Add(criteria as IFilterCriteria);
					}
				}
			}
		}

		public void SetTo<T>(string criteriaString) where T : IFilterCriteria, new() {
			// Unlike SetToRange and SetRange, which clear the list whatever the input, empty input
			// here leaves the current items in place; a non-empty string that fails to parse still
			// leaves the list empty.
			if (!criteriaString.IsEmpty()) {
				this.Clear();
				this.Add<T>(criteriaString);
			}
		}

		public void SetToRange<T> (IEnumerable<string> collection) where T : IFilterCriteria, new() {
			this.Clear();
			this.AddRange<T>(collection);
		}

		public void SetRange<T>(string delimitedString, string delimiter = ";") where T : IFilterCriteria, new() {
			this.Clear();
			this.AddRange<T>(delimitedString, delimiter);
		}

		// Matches Algorithm: With No Exceptions
		// Should return *FALSE* if the collection is empty or null.

		public bool Matches(string value) {
			var affirmativeCriteria = this.AffirmativeCriteria;
			var negativeCriteria = this.NegativeCriteria;

			// Worked example with "LAB*" and "!LAB9*": for "LAB01" the included criterion matches,
			// and the excluded one returns true because its own Matches inverts the result, so the
			// whole test is true. For "LAB95" the excluded criterion returns false, so the result
			// is false.
			if (!affirmativeCriteria.IsNullOrEmpty()) {
				if (!negativeCriteria.IsNullOrEmpty()) {
					// If we have affirmative and negative criteria, we do a match on "any(affirm) && all(negate)
					return affirmativeCriteria.Any((c) => (c.Matches(value)))
								 && negativeCriteria.All((c) => (c.Matches(value)));
				} else {
					// If we have only affirmative criteria, we do a match on "any(affirm)
					return affirmativeCriteria.Any((c) => (c.Matches(value)));
				}
			} else {
				// If we have only negative criteria, we do a match on "all(negate)
				return (!negativeCriteria.IsNullOrEmpty()) && negativeCriteria.All((c) => (c.Matches(value)));
			}
		}

		public object Clone() {
			return this.DeepCopy<CriteriaCollection>();
		}

		#region IEquatable
		public override bool Equals(object obj) {
			return ((obj is CriteriaCollection) && this.Equals(obj as CriteriaCollection));
		}

		public bool Equals(CriteriaCollection other) {
			if(other == null) return false;
			// SequenceEqual is order-sensitive and compares items with their own Equals, so two
			// lists holding the same criteria in a different order are unequal.
			return this.SequenceEqual(other);
		}

		public static bool operator ==(CriteriaCollection a, CriteriaCollection b) {
			if(Object.ReferenceEquals(a, b)) return true;
			if( ((object)a == null) || ((object)b)==null) return false;
			return a.Equals(b);
		}

		public static bool operator !=(CriteriaCollection a, CriteriaCollection b) {
			return !(a == b);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return base.ToString();
		}
		#endregion

		public static CriteriaCollection Parse<T>(string delimitedString, string delimiter = ";") where T : IFilterCriteria, new ()
		{
			CriteriaCollection ret = new CriteriaCollection();
			// Any exception from construction or parsing is swallowed. Criteria added before the
			// exception stay in the returned collection, which is never null.
			try {
				ret.AddRange<T>(delimitedString, delimiter);
			} catch { }
			return ret;
		}

		public static CriteriaCollection From<T>(IEnumerable<string> collection) where T : IFilterCriteria, new()
		{
			CriteriaCollection ret = new CriteriaCollection();
			try {
				ret.AddRange<T>(collection);
			} catch { }
			return ret;
		}

		public static bool Matches<T> (IEnumerable<string> collection, string value) where T : IFilterCriteria, new() {
			CriteriaCollection col = new CriteriaCollection();
			try {
				col.AddRange<T>(collection);
			} catch {}
			// If nothing parsed, the collection is empty and Matches returns false for every
			// value.
			return col.Matches(value);
		}

		public static bool MatchesAny<T> (IEnumerable<string> collection, params string[] values) where T : IFilterCriteria, new() {
			CriteriaCollection col = new CriteriaCollection();
			try {
				col.AddRange<T>(collection);
			} catch { }
			// A null values array gives false, empty entries are skipped, and the first value that
			// passes the whole collection returns true.
			for(int i = 0; (values != null) && (i < values.Length); i ++) {
				if(!values[i].IsEmpty() && col.Matches(values[i])) {
					return true;
				}
			}
			return false;
		}
	}
}
