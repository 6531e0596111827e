using System;
using System.Diagnostics;
using System.IO;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console.XtaUpdate
{
    /// <summary>
    /// This Class is the holder of the Package information
    /// </summary>
    public class XtcPackageInfo
    {
        #region Properties

        protected FileInfo fileInfo;
        protected FileVersionInfo fileVersionInfo;

        public FileVersionInfo VersionInfo
        {
            get { return fileVersionInfo; }
            protected set
            {
                fileVersionInfo = value;
                if (fileVersionInfo != null)
                {
                    // Keeps fileInfo in step with the version info, but only when a value is
                    // given; setting null leaves the previous fileInfo in place.
                    fileInfo = new FileInfo(fileVersionInfo.FileName);
                }
            }
        }

        /// <summary>
        /// Gets the name of the object without extension.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                // Null version info or an empty file name yields empty text instead of a path
                // exception, and the same guard is kept in FileName and FullName.
                if (VersionInfo == null || VersionInfo.FileName.IsEmpty())
                    return "";
                return Path.GetFileNameWithoutExtension(VersionInfo.FileName);
            }
        }

        /// <summary>
        /// Gets the file name of the object.
        /// </summary>
        /// <value>The file name.</value>
        public string FileName
        {
            get
            {
                if (VersionInfo == null || VersionInfo.FileName.IsEmpty())
                    return "";
                return Path.GetFileName(VersionInfo.FileName);
            }
        }

        /// <summary>
        /// Gets the full name of the object.
        /// </summary>
        /// <value>The full name.</value>
        public string FullName
        {
            get
            {
                if (VersionInfo == null || VersionInfo.FileName.IsEmpty())
                    return "";
                // GetFullPath resolves a relative name against the current directory at the time
                // of the call.
                return Path.GetFullPath(VersionInfo.FileName);
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public Version Version
        {
            get
            {
                Version version = null;
                // Version.TryParse returns false on a null FileVersion or on text it cannot parse,
                // so the caller gets null rather than an exception and must check before
                // comparing.
                if (VersionInfo != null && Version.TryParse(VersionInfo.FileVersion, out version))
                    return version;
                return null;
            }
        }

        #endregion Properties

        /// <summary>
        /// Passing null is allowed; every property then reports empty text or no version.
        /// </summary>
        public XtcPackageInfo(FileVersionInfo fileVerInfo)
        {
            this.VersionInfo = fileVerInfo;
        }
    }
}
