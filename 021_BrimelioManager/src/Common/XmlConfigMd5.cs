using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common {
    //----------------------------------------------------------------------
	[Serializable]
	public class XmlConfigMd5: IEquatable<XmlConfigMd5>, ICloneable {
        #region Constants ---------------------------------------------------
        /// <summary>
        /// A line must open with "&lt;path&gt;", then optional whitespace, then "&lt;hash&gt;" of
        /// letters and digits; anything after is ignored. "&lt;user/a/config.xml&gt; &lt;ab12&gt;"
        /// yields path "user/a/config.xml" and hash "ab12".
        /// </summary>
        private static readonly Regex rxXmlConfigMd5 = new Regex( @"^<(?'path'[^>]+)>\s*<(?'hash'[a-zA-Z0-9]+)>", RegexOptions.Compiled );
        #endregion

        #region Properties --------------------------------------------------
        public string KeyPath { get; set; }
        public string Md5Hash { get; set; }
        public bool HasValue { get => !KeyPath.IsEmpty() && !Md5Hash.IsEmpty(); }
        #endregion

        #region Constructors ------------------------------------------------
        public XmlConfigMd5( string keyPath = null, string md5Hash = null ) {
            KeyPath = keyPath;
            Md5Hash = md5Hash;
        }
        #endregion

        #region Functions ---------------------------------------------------
        /// <summary>
        /// Returns null for empty or non-matching text, for excluded paths and on any exception.
        /// The exclusion check is case-insensitive and uses the path exactly as captured, without
        /// the slash normalization XmlConfigRegKey applies.
        /// </summary>
        public static XmlConfigMd5 Parse( string text ) {
            try {
                if ( !text.IsEmpty() ) {
                    var m = rxXmlConfigMd5.Match( text );
                    if ( m.Success ) {
                        var path = m.Groups["path"].Value;
                        if ( XmlConfigRegKey.KeyPathExclusions.Contains( path, StringComparer.OrdinalIgnoreCase ) ) {
                            Log.LogDebug( "Excluding: " + path + "..." );
                        } 
                        else {
                            return new XmlConfigMd5( path, m.Groups["hash"].Value );
                        }
                    }
                }
            }
            catch { }
            return null;
        }
        public static List<XmlConfigMd5> ParseList( params string[] entries ) {
            var matches = new List<XmlConfigMd5>();
            if ( entries != null && entries.Length >= 1 ) {
                foreach ( var md5Text in entries ) {
                    // Splitting on '\n' alone leaves '\r' on CRLF lines; the Trim below removes it
                    // before matching.
                    var lines = md5Text.Split( new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries );
                    if ( lines.Length > 0 ) {
                        foreach ( var line in lines ) {
                            var m = XmlConfigMd5.Parse( line.Trim() );
                            // Duplicates are kept in input order.
                            if ( m != null && m.HasValue ) {
                                matches.Add( m );
                            }
                        }
                    }
                }
            }
            return matches;
        }
        public static Dictionary<string,string> ParseMap( params string[] entries ) {
            var matches = new Dictionary<string,string>();
            if ( entries != null && entries.Length >= 1 ) {
                foreach ( var md5Text in entries ) {
                    var lines = md5Text.Split( new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries );
                    if ( lines.Length > 0 ) {
                        foreach ( var line in lines ) {
                            var m = XmlConfigMd5.Parse( line.Trim() );
                            if ( m != null && m.HasValue ) {
                                // A later line for the same path overwrites the earlier hash. Keys
                                // use the default case-sensitive comparer, so paths differing only
                                // in case stay separate.
                                matches[m.KeyPath] = m.Md5Hash;
                            }
                        }
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// Both fields compare case-insensitively, so hashes in upper and lower case match.
        /// </summary>
        public bool MemberwiseEquals( XmlConfigMd5 other ) {
            if ( other == null )
                return false;

            return this.KeyPath.EqualsIgnoreCase( other.KeyPath ) && this.Md5Hash.EqualsIgnoreCase( other.Md5Hash );
        }
        public override bool Equals( object obj ) {
            return ( obj is XmlConfigMd5 ) && this.Equals( ( obj as XmlConfigMd5 ) );
        }
        public bool Equals( XmlConfigMd5 other ) {
            return this.MemberwiseEquals( other );
        }
        public static bool operator ==( XmlConfigMd5 a, XmlConfigMd5 b ) {
            if ( object.ReferenceEquals( a, b ) )
                return true;
            if ( (object)a == null || (object)b == null )
                return false;
            return a.Equals( b );
        }
        public static bool operator !=( XmlConfigMd5 a, XmlConfigMd5 b ) {
            return !( a == b );
        }

        // override object.GetHashCode
        public override int GetHashCode() { return StringComparer.OrdinalIgnoreCase.GetHashCode( this.KeyPath ?? "" ) ^ StringComparer.OrdinalIgnoreCase.GetHashCode( this.Md5Hash ?? "" ); }

        public object Clone() {
            return new XmlConfigMd5( this.KeyPath, this.Md5Hash );
        }

        public override string ToString() {
            return $"{{KeyPath:{this.KeyPath}, Md5Hash:{this.Md5Hash}";
        }
        #endregion
    }
}
