/*
 * Compares templates by name alone, ignoring case and both times, for lookups where the modified
 * time should not matter.
 */
using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Common
{
    public class TemplateNameComparer : IEqualityComparer<TemplateInfo>
    {
        private static TemplateNameComparer _instance;
        public static TemplateNameComparer Instance => _instance ?? (_instance = new TemplateNameComparer());

        public bool Equals(TemplateInfo x, TemplateInfo y)
        {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
                return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;
            // Two nulls are equal, and "Main" matches "MAIN" even when their modified times
            // differ.
            return x.Name.Equals(y.Name, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(TemplateInfo obj)
        {
            // Hashes with the same case-insensitive comparer, so equal names share a hash.
            return obj?.Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
        }
    }
}
