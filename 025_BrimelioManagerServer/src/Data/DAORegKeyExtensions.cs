/*
 * Splits a backslash-separated path into its parts, dropping empty ones, so \A\\B gives A and B;
 * null or blank input gives an empty array.
 */
using Brimelio.Manager.Common;
using MySql.Data.MySqlClient;
using System;

namespace Brimelio.Manager.Server.Data
{
    internal static class DAORegKeyExtensions
    {
        public static string[] SplitPath(this string path)
        {
            if (!String.IsNullOrWhiteSpace(path))
            {
                return path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            }
            return new string[0];
        }
    }
}
