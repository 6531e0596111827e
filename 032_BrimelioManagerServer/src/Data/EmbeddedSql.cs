/*
 * Loads SQL text stored as manifest resources in an assembly, defaulting to the assembly that
 * holds this class. ReadByPath turns a slash path into a dotted resource name and hands it to
 * Read. Read throws with every available resource name listed when the lookup fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Loads SQL scripts embedded in the assembly as resources.
    /// </summary>
    public static class EmbeddedSql
    {
        /// <summary>
        /// Load SQL by its full manifest resource name.
        /// </summary>
        public static string Read(string resourceName, Assembly asm = null)
        {
            asm = asm ?? typeof(EmbeddedSql).Assembly;
            using (var stream = asm.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new InvalidOperationException("Embedded resource not found: " + resourceName + "\nAvailable: " + string.Join(", ", asm.GetManifestResourceNames()));
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Load SQL by logical path: "SP/Kiosk/spName.sql" or "SP.Kiosk.spName.sql"
        /// </summary>
        public static string ReadByPath(string relativePath, Assembly asm = null, string rootNs = null)
        {
            asm = asm ?? typeof(EmbeddedSql).Assembly;
            rootNs = rootNs ?? asm.GetName().Name;
            // Example: SP/Kiosk/a.sql with root X becomes X.SP.Kiosk.a.sql. A leading slash would
            // produce a doubled dot after the root, which the final Replace collapses to one.
            var resourceName = (rootNs + "." + relativePath.Replace('/', '.').Replace('\\', '.')).Replace("..", ".");
            return Read(resourceName, asm);
        }

        /// <summary>
        /// Returns the names of all embedded resources in the assembly.
        /// </summary>
        public static string[] ListAll(Assembly asm = null)
        {
            asm = asm ?? typeof(EmbeddedSql).Assembly;
            return asm.GetManifestResourceNames();
        }
    }
}
