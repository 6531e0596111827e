/*
 * Lists the subdirectories of a path, either one level deep or the whole tree breadth-first; in
 * whole-tree mode it skips folders it is not allowed to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Brimelio.Manager.Console.Web.Toolkit
{
    public class CustomSearcher
    {
        #region publicmethods
        public static List<string> GetDirectories(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            if (searchOption == SearchOption.TopDirectoryOnly)
                return Directory.GetDirectories(path, searchPattern).ToList();
        
            // The loop re-reads Count, so folders appended during the walk are expanded too: a
            // root with A and B, where A holds A1, yields A, B, A1. These two-argument calls bind
            // to the private overload, which returns an empty list on UnauthorizedAccessException.
            var directories = new List<string>(GetDirectories(path, searchPattern));
        
            for (var i = 0; i < directories.Count; i++)
                directories.AddRange(GetDirectories(directories[i], searchPattern));
        
            return directories;
        }
        #endregion

        #region privatemethods
        private static List<string> GetDirectories(string path, string searchPattern)
        {
            try
            {
                return Directory.GetDirectories(path, searchPattern).ToList();
            }
            catch (UnauthorizedAccessException)
            {
                return new List<string>();
            }
        }
        #endregion
    }
}
