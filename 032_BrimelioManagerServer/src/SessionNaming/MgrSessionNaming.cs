/*
 * Hands out small per-rule session indices by recording the lowest index not yet stored through
 * DAOSession, and releases an index by deleting its record.
 */
using System;
using Brimelio.Manager.Server.Data;

namespace Brimelio.Manager.Server.SessionNaming
{
    public class MgrSessionNaming
    {
        private static readonly object LeaseLock = new object();

        public static Int32 LeaseSessionIndex(string rule, int nbDigit)
        {
            int maxIndex;
            // The loop stops below maxIndex, so one digit searches 1 to 8 and two digits search 1
            // to 31. Any other nbDigit returns -1 without touching storage.
            if(nbDigit == 1)
            {
                maxIndex = 9;
            }
            else if(nbDigit == 2)
            {
                maxIndex = 32;
            }
            else
            {
                return (-1);
            }
            // The lock makes the exists-then-set pair atomic within this process, so two
            // concurrent callers cannot both see the same index as free.
            lock (LeaseLock)
            for (int i=1; i<maxIndex; i++)
            {
                if (DAOSession.Exists(rule, i))
                {
                    continue;
                }
                else
                {
                    DAOSession.Set(rule, i);
                    return i;
                }
            }
            // -1 means every index in the range is already recorded.
            return (-1);   // fail
        }

        /// <summary>
        /// Deleting the record makes the index available to the next lease for this rule.
        /// </summary>
        public static void ReleaseSessionIndex(string rule, int index)
        {
            DAOSession.Delete(rule, index);
        }
    }
}
