/*
 * Decides which registry keys and values get skipped. Each RegistryExclusion pairs a key-path
 * wildcard with either whole-key exclusion or a list of value names plus their wildcards. The
 * collection tests a key path against every entry to answer whether the key itself, or one value
 * under it, is excluded. GetValueExclusions merges the value lists of all matching entries into
 * one exclusion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.DBRegistry {
	public class RegistryExclusion {
		private Wildcard keyWildcard;

		public Wildcard KeyWildcard {
			get { return keyWildcard; }
		}

		private string keyPath = "";

		public string KeyPath {
			get { return keyPath; }
			set {
				if( value != null ) {
					// A new path always rebuilds keyWildcard, and null clears both fields.
					keyWildcard = new Wildcard(keyPath = value);
				}
				else {
					keyPath = "";
					keyWildcard = null;
				}
			}
		}

		private bool excludeEntireKey;

		public bool ExcludeEntireKey {
			get { return excludeEntireKey; }
			private set {
				try {
					// The flag is stored first. The wildcard is widened only when the flag is true
					// and the path lacks a trailing "\*": "A\B" becomes a regex matching "A\B"
					// followed by anything, so "A\B\C" also matches.
					if ( (excludeEntireKey = value) && !keyPath.IsEmpty() && !keyPath.EndsWith("\\*") ) {
						keyWildcard = new Wildcard("^" + Wildcard.WildcardStringToRegex(keyPath) + @"\\{0,1}.*$", true);
					}
				} catch( Exception ex ) {
					ServerLog.LogException(ex, true);
				}
			}
		}

		private List<Wildcard> valueWildcards = new List<Wildcard>();

		public List<Wildcard> ValueWildcards {
			get { return valueWildcards; }
			set {
				if ( value != null ) {
					valueWildcards = value;
				} else {
					valueWildcards = new List<Wildcard>();
				}
			}
		}

		private List<string> valueNames = new List<string>();

		public List<string> ValueNames {
			get { return valueNames; }
			set {
				if( value != null ) {
					valueNames = value;
					// Replaces ValueWildcards with parsed names, so callers setting both must set
					// ValueNames first, as GetValueExclusions does.
					valueWildcards = valueNames.ConvertAll(Wildcard.Parse);
				} else {
					valueNames = new List<string>();
					valueWildcards = new List<Wildcard>();
				}
			}
		}

		public RegistryExclusion( string keyPath, bool excludeEntireKey ) {
			KeyPath = keyPath;
			ExcludeEntireKey = excludeEntireKey;
		}

		/// <summary>
		/// Bypasses the setters, so the key wildcard is not widened; a null wildcard throws on
		/// reading Pattern.
		/// </summary>
		public RegistryExclusion( Wildcard wildcard, bool excludeEntireKey ) {
			keyWildcard = wildcard;
			keyPath = wildcard.Pattern;
			this.excludeEntireKey = excludeEntireKey;
		}

		public RegistryExclusion( string keyPath, params string[] valueNames ) {
			KeyPath = keyPath;
			// No names means the whole key is excluded. Blank names are dropped, so all-blank
			// input excludes nothing.
			if( valueNames == null || valueNames.Length < 1 ) {
				ExcludeEntireKey = true;
			} else {
				ValueNames = valueNames.Where(( n ) => !n.IsEmpty()).ToList();
			}
		}

		public RegistryExclusion( Wildcard wildcard, params string[] valueNames ) {
			keyWildcard = wildcard;
			keyPath = wildcard.Pattern;
			if( valueNames == null || valueNames.Length < 1 ) {
				// The setter here does widen the wildcard, built from the wildcard's own Pattern.
				ExcludeEntireKey = true;
			} else {
				ValueNames = valueNames.Where(( n ) => !n.IsEmpty()).ToList();
			}
		}

		public bool MatchesKeyPath( string keyPath ) {
			return KeyWildcard != null && KeyWildcard.IsMatch(keyPath);
		}

		public bool ShouldExcludeValue( string valueName ) {
			if( ExcludeEntireKey ) return true;
			if( ValueWildcards != null && ValueWildcards.Count > 0 ) {
				// A null value name is matched as an empty string.
				if( ValueWildcards.Any(x => x.IsMatch(valueName ?? ""))) return true;
			}
			if( ValueNames != null && ValueNames.Count > 0 ) {
				if( ValueNames.Any(x => x.EqualsIgnoreCase(valueName))) return true;
			}
			return false;
		}
	}

	public class RegistryExclusionCollection : List<RegistryExclusion> {
		public RegistryExclusionCollection() {}

		public RegistryExclusionCollection( IEnumerable<RegistryExclusion> collection ) : base(collection) {}

		public List<RegistryExclusion> FindExclusions( string keyPath ) {
			return FindAll(x => x.MatchesKeyPath(keyPath));
		}

		public bool ShouldExcludeKey( string keyPath ) {
			// The key itself is excluded only by a matching entry that excludes the entire key.
			return this.Any(x => x.MatchesKeyPath(keyPath) && x.ExcludeEntireKey);
		}

		public RegistryExclusion GetValueExclusions( string keyPath ) {
			var items = FindExclusions(keyPath);
			// Returns null when no entry matches. Otherwise the merged exclusion keeps
			// ExcludeEntireKey false, so only its value lists matter.
			return items.Count < 1
				? null
				: new RegistryExclusion("", false) {
					ValueNames = items.SelectMany(x => x.ValueNames).ToList(),
					ValueWildcards = items.SelectMany(x => x.ValueWildcards).ToList()
				};
		}

		public bool ShouldExcludeValue( string keyPath, string valueName ) {
			return this.Any(x => x.MatchesKeyPath(keyPath) && x.ShouldExcludeValue(valueName));
		}
	}
}
