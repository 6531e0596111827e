using System;
using System.Web;

namespace Brimelio.Manager.Console.Web.Toolkit
{
    /// <summary>
    /// Content type of a file that the configuration GUI proxies, taken from its extension.
    /// </summary>
    public static class MimeTypes
    {
        public static string GetMimeType(string fileNameOrUri)
        {
            // The query part of a URL carries no extension.
            var path = fileNameOrUri.Split('?', '#')[0];
            return MimeMapping.GetMimeMapping(path);
        }
    }
}
