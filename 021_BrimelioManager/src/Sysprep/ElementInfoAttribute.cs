using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Sysprep
{
    /// <summary>
    /// Specifies the answer file element (and optionally its component) the associated property maps to.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class ElementInfoAttribute : Attribute
    {
        /// <summary>
        /// Strings in major.minor form that the Version class can parse.
        /// </summary>
        public const string Win7Ver = "6.1";
        public const string Win8Ver = "6.2";
        public const string Win10Ver = "10.0";

        /// <summary>
        /// Name of element or path of element found in xml documentation. 
        /// </summary>
        public string ElementName { get; set; }

        /// <summary>
        /// Optional
        /// </summary>
        public string ComponentName { get; set; }

        /// <param name="elementNameOrPath">Name of element or path of element found in xml documentation.</param>
        public ElementInfoAttribute(string elementNameOrPath)
        {
            // May hold a single element name or a path, stored as given.
            ElementName = elementNameOrPath;
        }
    }

    /// <summary>
    /// Specifies the version of Windows the associated components or answer file elements are targeted to.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class TargetOsAttribute : Attribute
    {
        public const string Win7Ver = "6.1";
        public const string Win8Ver = "6.2";
        public const string Win10Ver = "10.0";
        /// <summary>
        /// These constants are strings, so a caller passes them to the string constructor.
        /// </summary>
        public const string Win11Ver = "11.0";

        public Version OsVersion { get; set; }

        /// <summary>
        /// Exact defaults to true. This attribute stores the flag but does not compare versions
        /// itself.
        /// </summary>
        public bool Exact
        {
            get { return exact; }
            set { exact = value; }
        }
        protected bool exact = true;

        /// <param name="targetVersion">Windows version GE to this version.</param>
        public TargetOsAttribute(Version targetVersion)
        {
            OsVersion = targetVersion;
        }

        /// <param name="targetVersion">Windows version GE to this version.</param>
        public TargetOsAttribute(string targetVersion)
        {
            // An empty string leaves OsVersion null. An unparsable one also gives null; e.g. "10"
            // fails because Version needs at least major and minor.
            if (!targetVersion.IsEmpty())
            {
                try { OsVersion = new Version(targetVersion); }
                catch { OsVersion = null; }
            }
        }
    }
}
