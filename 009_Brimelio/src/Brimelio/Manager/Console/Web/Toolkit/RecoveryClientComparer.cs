/*
 * Equality comparer for RecoveryClient that hands equality to x.MemberwiseEquals(y) and hashing to
 * the object's own GetHashCode.
 */
using System.Collections.Generic;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console.Web.Toolkit
{

    public class RecoveryClientComparer : IEqualityComparer<RecoveryClient>
    {
        public bool Equals(RecoveryClient x, RecoveryClient y)
        {
            return x.MemberwiseEquals(y);
        }

        public int GetHashCode(RecoveryClient obj)
        {
            return obj.GetHashCode();
        }
    }

}
