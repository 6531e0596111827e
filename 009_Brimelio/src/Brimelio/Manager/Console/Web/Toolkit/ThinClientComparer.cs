/*
 * Equality comparer for ThinClient: Equals calls x.MemeberwiseEquals(y), and GetHashCode uses the
 * object's own GetHashCode.
 */
using System.Collections.Generic;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console.Web.Toolkit
{

    public class ThinClientComparer : IEqualityComparer<ThinClient>
    {
        public bool Equals(ThinClient x, ThinClient y)
        {
            return x.MemeberwiseEquals(y);
        }

        public int GetHashCode(ThinClient obj)
        {
            return obj.GetHashCode();
        }
    }

}
