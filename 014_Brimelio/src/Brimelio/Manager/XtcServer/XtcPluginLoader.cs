using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.XtcServer
    {
    /// <summary>
    /// Loads the server plugins once, from the files matching the filter in the given folder:
    /// every class with a parameterless constructor that implements IXtcSrvPlugin.
    /// </summary>
    public class XtcPluginLoader
        {
        static readonly Type PLUGIN_TYPE = typeof(IXtcSrvPlugin);

        readonly List<IXtcSrvPlugin> _plugins = new List<IXtcSrvPlugin>();


        public XtcPluginLoader(string path, string filter)
            {
            try
                {
                ServerLog.LogMessage("Plugin directory : {0}", path);
                DirectoryInfo dir = new DirectoryInfo(path);
                // A missing folder leaves no plugins.
                if (dir.Exists)
                    {
                    foreach (FileInfo file in dir.GetFiles(filter))
                        {
                        LoadAssembly(file);
                        }
                    }
                }
            catch (Exception ex)
                {
                ServerLog.LogException(ex, true);
                }
            }


        /// <summary>A failing file is logged and skipped; its plugins made so far are kept.</summary>
        void LoadAssembly(FileInfo file)
            {
            try
                {
                ServerLog.LogMessage("Load assembly : {0}", file.FullName);
                Assembly assembly = Assembly.LoadFrom(file.FullName);

                foreach (Type type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && PLUGIN_TYPE.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
                    {
                    IXtcSrvPlugin plugin = (IXtcSrvPlugin)Activator.CreateInstance(type);
                    _plugins.Add(plugin);
                    ServerLog.LogMessage("Loaded plugin : {0}", plugin.GetName());
                    }
                }
            catch (Exception ex)
                {
                ServerLog.LogException(ex, true, "({0})", file.FullName);
                }
            }


        public IXtcSrvPlugin[] GetPlugins()
            {
            return _plugins.ToArray();
            }
        }
    }
