using System;
using System.Text.RegularExpressions;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// interface IFilterCriteria provides methods to create and modify a filter query for 
    /// use in matching client host name.
    /// </summary>
    public interface IFilterCriteria : IEquatable<IFilterCriteria>
    {
        /// <summary>
        /// Match of the filter criteria.
        /// </summary>
        Match RxMatch { get; }

        /// <summary>
        /// flag to indicate that the filter criteria information has been populated and is useable
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// wildcard glob string
        /// </summary>
        string CriteriaString { get; }
        /// <summary>
        /// Parses a glob such as "*XYZ_*3616"; the bool result reports success, and IsValid
        /// reflects whether criteria are usable.
        /// </summary>
        bool ParseCriteriaString(string criteriaString);

        /// <summary>
        /// return true of the given value matches the this criteria.
        /// </summary>
        /// <param name="value">value to try to match</param>
        /// <returns>true if the value matches this criteria; else false.</returns>
        bool Matches(string value);

        /// <summary>
        /// True indicates that the filter should be considered an element of the include list; false indicates an element fo the exclude list.
        /// </summary>
        bool Include { get; set; }


        /// <summary>
        /// True indicates that the filter is an exclude filter.
        /// </summary>
        bool Excluded { get; set; }

        /// <summary>
        /// The simple glob pattern (e.g. "*XYZ_*3616")
        /// </summary>
        string BasePattern { get; set; }
    }
}
