/*
 * Resolves assemblies the runtime cannot find by loading them from this assembly's embedded
 * resources. Attach hooks ResolveAssembly onto the current AppDomain's AssemblyResolve event. Each
 * request first checks a cache of names already known to be missing, then reuses an already-loaded
 * assembly with the same name and culture. Failing that, it maps the lowercased name to a
 * resource, inflates the resource if its name ends in .compressed, and loads it with symbols when
 * a symbol resource exists. Names that find no resource are recorded, so later requests for them
 * return null at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Costura
{
    static class AssemblyLoader
    {
        /// <summary>
        /// Guards nullCache, since resolve callbacks can arrive on several threads; the other
        /// dictionaries are written only in the static constructor.
        /// </summary>
        static readonly object nullCacheLock = new object();
        /// <summary>
        /// Full request strings, as passed to the resolve event, that found no embedded resource; a
        /// hit makes ResolveAssembly return null without searching again.
        /// </summary>
        static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();
        /// <summary>
        /// Maps the lowercase simple name, prefixed by the culture name when one is set, to a
        /// manifest resource name.
        /// </summary>
        static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        /// <summary>
        /// Uses the same keys as assemblyNames but points to symbol resources; a missing entry only
        /// means the assembly loads without symbols.
        /// </summary>
        static Dictionary<string, string> symbolNames = new Dictionary<string, string>();
        /// <summary>
        /// Stays 0 until Attach runs, then becomes 1; swapping it with Interlocked.Exchange adds
        /// the handler once even if Attach is called concurrently.
        /// </summary>
        static int isAttached;

        static AssemblyLoader()
        {
            // Only security.cryptography gets a symbol resource; the other four entries load from
            // image bytes alone.
            assemblyNames.Add("security.cryptography", "costura.security.cryptography.dll.compressed");
            symbolNames.Add("security.cryptography", "costura.security.cryptography.pdb.compressed");
            assemblyNames.Add("system.buffers", "costura.system.buffers.dll.compressed");
            assemblyNames.Add("system.memory", "costura.system.memory.dll.compressed");
            assemblyNames.Add("system.numerics.vectors", "costura.system.numerics.vectors.dll.compressed");
            assemblyNames.Add("system.runtime.compilerservices.unsafe", "costura.system.runtime.compilerservices.unsafe.dll.compressed");
        }

        /// <summary>
        /// Turns a null culture into the empty string, so a name with no culture compares equal to
        /// one with the invariant culture in ReadExistingAssembly.
        /// </summary>
        static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }

        /// <summary>
        /// Scans the assemblies already loaded in the domain and matches on simple name and
        /// culture, ignoring case and version; returns the first match or null.
        /// </summary>
        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName();
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }

            return null;
        }

        static void CopyTo(Stream source, Stream destination)
        {
            // Copies 81920 bytes per read; the loop ends when Read returns 0 at the end of the
            // source.
            var buffer = new byte[81920];
            int read;

            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// A name ending in .compressed is a deflate stream, so it is fully inflated into a memory
        /// stream that is rewound to 0, which lets the caller read its Length. Any other name
        /// returns the raw manifest stream, which is null when no such resource exists.
        /// </summary>
        static Stream LoadStream(string fullname)
        {
            var thisAssembly = Assembly.GetExecutingAssembly();

            if (fullname.EndsWith(".compressed"))
            {
                using (var arrStream = thisAssembly.GetManifestResourceStream(fullname))
                using (var deflateStream = new DeflateStream(arrStream, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();
                    CopyTo(deflateStream, memStream);
                    memStream.Position = 0;

                    return memStream;
                }
            }

            return thisAssembly.GetManifestResourceStream(fullname);
        }

        /// <summary>
        /// An unknown key gives null rather than throwing.
        /// </summary>
        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }

            return null;
        }

        /// <summary>
        /// Sizes the buffer from stream.Length and fills it with a single Read call, so the stream
        /// must report its length.
        /// </summary>
        static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            // Builds the lookup key from the lowercased simple name, prefixed by the culture.
            // Example: name Foo with culture fr-FR gives fr-FR.foo; with no culture it gives foo.
            var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
                assemblyName = String.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, assemblyName);

            byte[] assemblyBytes;
            using (var stream = LoadStream(assemblyNames, assemblyName))
            {
                // With no assembly resource, null reports that this loader cannot supply the name.
                if (stream == null)
                {
                    return null;
                }
                assemblyBytes = ReadStream(stream);
            }

            // Loads with symbols when a matching symbol resource exists, otherwise from the image
            // bytes alone.
            using (var stream = LoadStream(symbolNames, assemblyName))
            {
                if (stream != null)
                {
                    var symbolBytes = ReadStream(stream);
                    return Assembly.Load(assemblyBytes, symbolBytes);
                }
            }

            return Assembly.Load(assemblyBytes);
        }

        /// <summary>
        /// The missing-name cache is checked first, then the assemblies already loaded, and only
        /// then the embedded resources. This order makes an assembly already in the domain get
        /// reused rather than loaded a second time.
        /// </summary>
        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                // The lock is held only for the cache lookup, not while loading.
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            var name = new AssemblyName(e.Name);

            var existingAssembly = ReadExistingAssembly(name);
            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, name);
            if (assembly == null)
            {
                lock (nullCacheLock)
                {
                    // The entry is stored under the full requested string, so a later request with
                    // exactly that string returns null at the top.
                    nullCache[e.Name] = true;
                }
                // Flags are compared for exact equality with Retargetable, so a name carrying any
                // extra flag skips this fallback and returns null.
                if (name.Flags == AssemblyNameFlags.Retargetable)
                {
                    //The loaded assembly's version may not be the same as the binding being requested,
                    //so we can't cache it under the requested name (because then we'd return the wrong
                    //version the next time it's requested).
                    return Assembly.Load(name);
                }
            }

            return assembly;
        }

        /// <summary>
        /// A repeat call returns early without adding a second handler.
        /// </summary>
        public static void Attach()
        {
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }
    }
}
