/*
 * Loads web console plugins from a fixed plugins folder beside the executing assembly, taking
 * files that match a fixed pattern. It creates each public parameterless class implementing the
 * plugin interface or a collection of it. Instances sit in a plain list in load order, with no
 * check for repeated names. Instance creates the shared loader on first access and retries loading
 * on each access until one pass succeeds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Console
{
    public class WebConsolePluginLoader
    {
        public static readonly Type PLUGIN_TYPE = typeof(IMgrWebConsolePlugin);
        public static readonly Type PLUGIN_COLLECTION_TYPE = typeof(IEnumerable<IMgrWebConsolePlugin>);

        private static readonly string PluginPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "plugins");
        private const string PluginFilter = "*_plg.dll";

        private static WebConsolePluginLoader instance = null;
        /// <summary>
        /// Set only after a whole pass over the folder ends without an exception. Instance reloads
        /// while this is false.
        /// </summary>
        private bool pluginsLoaded = false;


        List<IMgrWebConsolePlugin> pluginList = new List<IMgrWebConsolePlugin>();

        [IndexerName("Plugin")]
        public IMgrWebConsolePlugin this[string pluginName]
        {
            get
            {
                IMgrWebConsolePlugin plugin = null;

                try
                {
                    // Ordinal, case-sensitive match, so with duplicate names the first plugin
                    // loaded wins. A null name throws inside the try and the result is null.
                    return pluginList.FirstOrDefault(p => pluginName.Equals(p.Name));
                }
                catch (Exception ex)
                {
                    ConsoleLog.LogException(ex, true);
                }

                return plugin;
            }
        }

        /// <summary>
        /// Returns the live list, so a caller's changes affect later lookups.
        /// </summary>
        public List<IMgrWebConsolePlugin> Plugins { get { return pluginList; } }

        public static WebConsolePluginLoader Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WebConsolePluginLoader();
                }

                if (!instance.pluginsLoaded)
                {
                    instance.LoadPlugins();
                }

                return instance;
            }
        }

        private void LoadPlugins()
        {
            try
            {
                var dir = new DirectoryInfo(PluginPath);
                FileInfo[] pluginDlls = null;

                ConsoleLog.LogMessage("Directory : {0}", PluginPath);

                // Cleared first, so a retry after a failed pass does not keep that pass's partial
                // results twice.
                pluginList.Clear();
                pluginDlls = dir.GetFiles(PluginFilter);

                if (pluginDlls != null && pluginDlls.Length > 0)
                {
                    foreach (var fileInfo in pluginDlls)
                    {
                        pluginList.AddRange(LoadAssembly(fileInfo.FullName));
                    }
                }

                // LoadAssembly handles failures per file, so only an error reading the folder
                // itself leaves this false.
                pluginsLoaded = true;
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
                pluginsLoaded = false;
            }
        }

        private List<IMgrWebConsolePlugin> LoadAssembly(string libName)
        {
            var plugins = new List<IMgrWebConsolePlugin>();

            try
            {
                Log.LogMessage("Load assembly : {0}", libName);

                var assemblyName = AssemblyName.GetAssemblyName(libName);
                var assembly = Assembly.Load(assemblyName);

                var constructibleTypes = from t in assembly.GetTypes()
                                         where t.IsClass && null != t.GetConstructor(Type.EmptyTypes)
                                         select t;

                foreach (var type in constructibleTypes)
                {
                    // The collection check comes first, so a class implementing both interfaces
                    // adds only its enumerated items.
                    if (type.Implements(PLUGIN_COLLECTION_TYPE))
                    {
                        plugins.AddRange(Activator.CreateInstance(type) as IEnumerable<IMgrWebConsolePlugin>);
                    }
                    else if (type.Implements(PLUGIN_TYPE))
                    {
                        plugins.Add(Activator.CreateInstance(type) as IMgrWebConsolePlugin);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in one file, such as a type that cannot load, keeps the plugins
                // already created from it. Loading then moves on to the next file.
                Log.LogException(ex, true);
            }

            return plugins;
        }
    }
}
