/*
 * Holds one serializable access-control flag and gives it value semantics. Equality, hashing, the
 * == and != operators and cloning all depend on ExplicitAccessOnly alone, so two separately built
 * instances with the same flag compare equal and hash alike.
 */
using System;

namespace Brimelio.Manager.Remoting.AccessControl
{
    [System.Serializable]
    public class AccessControlSettings : IEquatable<AccessControlSettings>, ICloneable
    {
        public const string ExplicitAccessOnly_ValueName = @"ExplicitAccessOnly";

        public bool ExplicitAccessOnly { get; set; } = false;


        public object Clone()
        {
            // A shallow copy is enough because the only state is a bool, so the clone shares
            // nothing mutable with the source.
            return MemberwiseClone();
        }

        public bool MemberwiseEquals(AccessControlSettings other)
        {
            if (other == null)
            {
                return false;
            }
            return ExplicitAccessOnly.Equals(other.ExplicitAccessOnly);
        }

        public override bool Equals(object obj)
        {
           if (ReferenceEquals(this, obj)) return true;
           return obj is AccessControlSettings && Equals(obj as AccessControlSettings);
        }

        public bool Equals(AccessControlSettings other)
        {
            if (ReferenceEquals(this, other)) return true;
            if (other == null) return false;
            return MemberwiseEquals(other);
        }

        public static bool operator == (AccessControlSettings a, AccessControlSettings b)
        {
            if (ReferenceEquals(a, b)) return true;
            // Casts to object so the null test compares references instead of calling this
            // operator again.
            if ((object)a == null || (object)b == null) return false;
            return a.Equals(b);
        }

        public static bool operator != (AccessControlSettings a, AccessControlSettings b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return ExplicitAccessOnly.GetHashCode();
        }

        public override string ToString()
        {
            return $"{{\"ExplicitAccessOnly\": {ExplicitAccessOnly}}}";
        }
    }
}
