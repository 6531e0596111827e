/*
 * Holds a signature string of the form name;hash, split into Name and MD5, with equality,
 * operators and hashing built on the two parts. The constructor takes the first two non-empty
 * parts split on ';', and ToString joins them back. A string with a single part leaves both empty.
 * IsValid requires a non-empty name and an MD5 that begins with 32 letters or digits.
 */
using System;
using System.Text.RegularExpressions;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.XmlConfig
{
    [Serializable]
    public class XPropSignature: IEquatable<XPropSignature>, ICloneable
    {
        /// <summary>
        /// Anchored only at the start, so a longer value whose first 32 characters are letters or
        /// digits also passes.
        /// </summary>
        private Regex rxMD5 = new Regex("^[a-zA-Z0-9]{32}");
        private String name = "";
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = !(value.IsEmpty()) ? value : ""; //String.Empty, if value is null Or empty; otherwise, value
            }
        }

        private String md5 = "";
        public String MD5
        {
            get
            {
                return md5;
            }
            set
            {
                md5 = !(value.IsEmpty()) ? value : ""; //String.Empty, if value is null Or empty; otherwise, value
            }
        }

        public bool IsValid
        {
            get
            {
                return
                    !this.Name.IsEmpty() &&
                    rxMD5.IsMatch(this.MD5.ToString())
                    ;
            }
        }

        public XPropSignature(String sig)
        {
            String[] sigPieces;
            if (!sig.IsEmpty())
            {
                // Empty pieces are dropped first, so ";Net;hash" yields Name "Net" and MD5 "hash".
                // Parts after the second are ignored.
                if ((sigPieces = sig.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) != null && sigPieces.Length > 1)
                {
                    Name = sigPieces[0];
                    MD5 = sigPieces[1];
                }
            }
        }

        #region IEquatable<XPropSignature> Members
        public override bool Equals(object obj)
        {
            return obj is XPropSignature && this.Equals(obj as XPropSignature);
        }

        public bool Equals(XPropSignature other)
        {
            return
                other != null &&
                Name.EqualsIgnoreCase(other.Name) &&
                MD5.EqualsIgnoreCase(other.MD5)
                ;
        }

        public static bool operator ==(XPropSignature a, XPropSignature b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match.
            return a.Equals(b);
        }

        public static bool operator !=(XPropSignature a, XPropSignature b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            // Both parts are upper-cased with the invariant culture before hashing, so parts
            // differing only in letter case hash alike. An XOR of equal part hashes gives zero.
            return Name.ToUpperInvariant().GetHashCode() ^ MD5.ToUpperInvariant().GetHashCode();
        }

        #endregion

        #region ICloneable Members
        public object Clone()
        {
            // A shallow copy: the clone shares the same string and regex references.
            return MemberwiseClone();
        }
        #endregion

        public override string ToString()
        {
            // The ';' appears only when both parts are non-empty, so a signature with just a name
            // prints as the name alone.
            return
                this.Name +
                (!this.Name.IsEmpty() && !this.MD5.IsEmpty() ? ";" : "") +
                this.MD5;
        }
    }
}
