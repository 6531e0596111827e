/*
 * Sorts FileVersionInfo records in this order: null first, then records whose FileVersion does not
 * parse as a Version, then parseable ones by version. Records with equal versions are ordered by
 * file name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Brimelio.Manager.Server.TC
{
    public class FileVersionInfoComparer : IComparer<FileVersionInfo>
    {
        public int Compare(FileVersionInfo x, FileVersionInfo y)
        {
            if (x == y) return 0;
            
            if (x == null) return -1;
            if (y == null) return 1;

            Version xv;
            if (Version.TryParse(x.FileVersion, out xv))
            {
                Version yv;
                if (Version.TryParse(y.FileVersion, out yv))
                {
                    if (xv.Equals(yv)) return x.FileName.CompareTo(y.FileName);
                    return xv.CompareTo(yv);
                }
                return 1;
            }
            else
            {
                Version yv;
                if (Version.TryParse(y.FileVersion, out yv))
                return -1;
            }
            // Reached only when neither FileVersion parses, so such records tie.
            return 0;
        }
    }
}
