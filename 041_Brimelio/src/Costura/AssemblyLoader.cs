/*
 * Resolves assemblies the runtime cannot find by loading them from this assembly's embedded
 * resources, inflating those whose resource name ends in ".compressed". Attach hooks
 * ResolveAssembly to the AppDomain's AssemblyResolve event a single time. Each request first
 * checks a cache of names that failed before, then the assemblies already loaded, then the
 * resource tables filled by the static constructor. It loads matching symbols when they are
 * present.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace Costura
{
    [ExcludeFromCodeCoverage]
    internal static class AssemblyLoader
    {
        private static readonly object nullCacheLock;

        /// <summary>
        /// Names that failed to resolve; every read and write happens under nullCacheLock.
        /// </summary>
        private static readonly Dictionary<string, bool> nullCache;

        /// <summary>
        /// Maps a lowercased, optionally culture-prefixed assembly name to its resource name;
        /// symbolNames does the same for symbol files.
        /// </summary>
        private static readonly Dictionary<string, string> assemblyNames;

        private static readonly Dictionary<string, string> symbolNames;

        /// <summary>
        /// 0 until Attach first runs, then 1.
        /// </summary>
        private static int isAttached;

        static AssemblyLoader()
        {
            AssemblyLoader.nullCacheLock = new object();
            AssemblyLoader.nullCache = new Dictionary<string, bool>();
            AssemblyLoader.assemblyNames = new Dictionary<string, string>();
            AssemblyLoader.symbolNames = new Dictionary<string, string>();
            AssemblyLoader.isAttached = 0;
            AssemblyLoader.assemblyNames.Add("security.cryptography", "costura.security.cryptography.dll.compressed");
            AssemblyLoader.symbolNames.Add("security.cryptography", "costura.security.cryptography.pdb.compressed");
        }

        public static void Attach()
        {
            // Interlocked.Exchange sets the flag and returns the old value atomically, so repeated
            // or concurrent calls subscribe the handler only once.
            if (Interlocked.Exchange(ref AssemblyLoader.isAttached, 1) == 1)
            {
                return;
            }
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyLoader.ResolveAssembly);
        }

        /// <summary>
        /// A null culture maps to "", so a culture-less name compares equal to an invariant-culture
        /// name, whose Name is also "".
        /// </summary>
        private static string CultureToString(System.Globalization.CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }

        private static void CopyTo(Stream source, Stream destination)
        {
            byte[] buffer = new byte[81920];
            int read;
            // Copies in 81920-byte chunks until Read returns 0 at the end of the stream.
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        private static Assembly ReadExistingAssembly(AssemblyName name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                AssemblyName assemblyName = assembly.GetName();
                // Matches on simple name and culture only, ignoring case; version and public key
                // token are not compared, so any loaded version satisfies the request.
                if (!string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) || !string.Equals(AssemblyLoader.CultureToString(assemblyName.CultureInfo), AssemblyLoader.CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }
                return assembly;
            }
            return null;
        }

        private static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            string resourceName = requestedAssemblyName.Name.ToLowerInvariant();
            // Satellite assemblies get the culture as a prefix, e.g. culture "de" and name
            // "x.resources" give the key "de.x.resources".
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                resourceName = string.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, resourceName);
            }
            using (Stream stream = AssemblyLoader.LoadStream(assemblyNames, resourceName))
            {
                if (stream == null)
                {
                    return null;
                }
                byte[] buffer = AssemblyLoader.ReadStream(stream);
                using (Stream symbolStream = AssemblyLoader.LoadStream(symbolNames, resourceName))
                {
                    if (symbolStream != null)
                    {
                        byte[] symbols = AssemblyLoader.ReadStream(symbolStream);
                        // Symbols are passed along only when the symbol table has an entry under
                        // the same key.
                        return Assembly.Load(buffer, symbols);
                    }
                }
                return Assembly.Load(buffer);
            }
        }

        private static Stream LoadStream(string fullname)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // Compressed resources are inflated fully into a MemoryStream so the result has a
            // Length for ReadStream; Position is reset to 0 so reading starts at the first byte.
            if (fullname.EndsWith(".compressed"))
            {
                using (Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(fullname))
                {
                    using (DeflateStream deflateStream = new DeflateStream(manifestResourceStream, CompressionMode.Decompress))
                    {
                        MemoryStream memoryStream = new MemoryStream();
                        AssemblyLoader.CopyTo(deflateStream, memoryStream);
                        memoryStream.Position = 0;
                        return memoryStream;
                    }
                }
            }
            return executingAssembly.GetManifestResourceStream(fullname);
        }

        private static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string fullname;
            // An unknown name yields null rather than throwing, which ReadFromEmbeddedResources
            // treats as not embedded.
            if (!resourceNames.TryGetValue(name, out fullname))
            {
                return null;
            }
            return AssemblyLoader.LoadStream(fullname);
        }

        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            Monitor.Enter(AssemblyLoader.nullCacheLock);
            try
            {
                // A name that failed before returns null at once, skipping the search.
                if (AssemblyLoader.nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }
            finally
            {
                Monitor.Exit(AssemblyLoader.nullCacheLock);
            }
            AssemblyName assemblyName = new AssemblyName(e.Name);
            Assembly assembly = AssemblyLoader.ReadExistingAssembly(assemblyName);
            if (assembly != null)
            {
                return assembly;
            }
            assembly = AssemblyLoader.ReadFromEmbeddedResources(AssemblyLoader.assemblyNames, AssemblyLoader.symbolNames, assemblyName);
            if (assembly == null)
            {
                Monitor.Enter(AssemblyLoader.nullCacheLock);
                try
                {
                    // The failure is recorded before the fallback below, so later requests for
                    // this name return null at once.
                    AssemblyLoader.nullCache[e.Name] = true;
                }
                finally
                {
                    Monitor.Exit(AssemblyLoader.nullCacheLock);
                }
                // A plain Assembly.Load is tried only when Flags equals Retargetable exactly.
                if (assemblyName.Flags == AssemblyNameFlags.Retargetable)
                {
                    assembly = Assembly.Load(assemblyName);
                }
            }
            return assembly;
        }

        private static byte[] ReadStream(Stream stream)
        {
            // One Read call sized to Length; for the MemoryStream built from a compressed resource
            // this returns all bytes.
            byte[] buffer = new byte[(int)stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }
    }
}
