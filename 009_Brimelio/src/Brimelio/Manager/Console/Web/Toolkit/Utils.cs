/*
 * Small helpers for folders, file names, time-based ids and user names.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Brimelio.Manager.Console.Web.Toolkit
{
    public static class Utils
    {
        #region Public Methods

        /// <summary>
        /// Deletes the directory and everything in it: subfolders are removed recursively, then
        /// files, then path itself, which is also deleted when it is already empty. di and path
        /// must name the same directory, because di drives the listing and path the deletion.
        /// </summary>
        public static void EmptyFolder(DirectoryInfo di, string path)
        {
            if (Directory.EnumerateFileSystemEntries(path).Any())
            {
                foreach (DirectoryInfo subDir in di.GetDirectories())
                {
                    EmptyFolder(subDir, subDir.FullName);
                }
                foreach (FileInfo f in di.GetFiles())
                {
                    f.Delete();
                }
                Directory.Delete(path);
            }
            else
            {
                Directory.Delete(path);
            }
        }

        /// <summary>
        /// Returns false if testName holds any character from Path.GetInvalidFileNameChars; those
        /// characters are escaped into a single regex character class.
        /// </summary>
        public static bool IsValidFileName(string testName)
        {
            Regex containsABadCharacter = new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]");
            if (containsABadCharacter.IsMatch(testName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Formats the current local time's tick count as lowercase hex; a count of 255 would give
        /// ff.
        /// </summary>
        public static string ShortGuid()
        {
            return DateTime.Now.Ticks.ToString("x");
        }

        /// <summary>
        /// Parse user name from a string value of form 'domain\username' or 'username@domain'. Returns input unmodified if other form.
        /// </summary>
        /// <param name="usernameDomain"></param>
        /// <returns></returns>
        public static string ParseUsername(string usernameDomain)
        {
            if (string.IsNullOrEmpty(usernameDomain))
            {
                throw new ArgumentException("Argument can't be null.", nameof(usernameDomain));
            }

            if (usernameDomain.Contains(@"\")) //domain\username
            {
                int sind = usernameDomain.IndexOf(@"\");
                return usernameDomain.Substring(sind + 1);
            }
            else if (usernameDomain.Contains("@")) //username@domain
            {
                int fiind = usernameDomain.IndexOf("@");
                return usernameDomain.Substring(0, fiind);
            }

            return usernameDomain;
        }

        #endregion
    }
}
