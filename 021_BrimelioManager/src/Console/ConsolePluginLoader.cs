/*
 * Loads console plugins from every file in a directory that matches a search pattern and indexes
 * them by plugin name, each paired with its source file name. GetInstance hands out one shared
 * loader and reloads it when the path or pattern changes. Refresh reloads all files or only named
 * ones, first dropping the entries those files added, so plugins from other files stay.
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
	public class ConsolePluginLoader
	{
		public static readonly Type PLUGIN_TYPE = typeof(IMgrConsolePlugin);
		public static readonly Type PLUGIN_COLLECTION_TYPE = typeof(IEnumerable<IMgrConsolePlugin>);

		private static ConsolePluginLoader instance = null;

		private string path = string.Empty;
		private string nameFilter = string.Empty;        
		/// <summary>
		/// Keyed by the plugin's own name, with the default case-sensitive comparer. The value's
		/// first item is the source file name, which ClearEarlierPlugins matches on.
		/// </summary>
		private Dictionary<string, Tuple<string, IMgrConsolePlugin>> pluginDictionary = new Dictionary<string, Tuple<string, IMgrConsolePlugin>>();

		/// <summary>
		/// A call with the same path and filter (ignoring case) returns the instance untouched. Any
		/// change reloads from scratch, dropping every plugin loaded before.
		/// </summary>
		public static ConsolePluginLoader GetInstance(string path, string filter)
		{
			if (instance == null)
			{
				instance = new ConsolePluginLoader { path = path, nameFilter = filter };
				instance.LoadPlugins();

			}
			else if (!instance.path.EqualsIgnoreCase(path) || !instance.nameFilter.EqualsIgnoreCase(filter))
			{
				instance.path = path;
				instance.nameFilter = filter;
				instance.LoadPlugins();
			}

			return instance;
		}

		public List<IMgrConsolePlugin> Plugins
		{
			get
			{
				// Builds a new list on each call, so changing it leaves the loaded set alone.
				return (from t in pluginDictionary.Values select t.Item2).ToList();
			}
		}

		[IndexerName("Plugin")]
		public IMgrConsolePlugin this[string pluginName]
		{
			get
			{
				try
				{
					Tuple<string, IMgrConsolePlugin> plugin = null;

					// A missing name gives null. A null name makes TryGetValue throw; the
					// exception is logged and the result is also null.
					if (pluginDictionary.TryGetValue(pluginName, out plugin))
					{
						return plugin.Item2;
					}
				}
				catch (Exception ex)
				{
					ConsoleLog.LogException(ex, true);
				}

				return null;
			}
		}

		private void LoadPlugins()
		{
			try
			{
				var dir = new DirectoryInfo(path);
				FileInfo[] pluginDlls = null;

				ConsoleLog.LogMessage("Directory : {0}", path);

				// Cleared before the directory is listed, so an unreadable directory leaves no
				// plugins.
				pluginDictionary.Clear();
				pluginDlls = dir.GetFiles(nameFilter);

				if (pluginDlls != null && pluginDlls.Length > 0)
				{
					foreach (var fileInfo in pluginDlls)
					{
						pluginDictionary.AddRange(LoadAssembly(fileInfo));
					}
				}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
			}
		}

		private IEnumerable<KeyValuePair<string, Tuple<string, IMgrConsolePlugin>>> LoadAssembly(FileInfo libFile)
		{
			var plugins = new Dictionary<string, Tuple<string, IMgrConsolePlugin>>();

			try
			{
				Log.LogMessage("Load assembly : {0}", libFile.FullName);

				var assemblyName = AssemblyName.GetAssemblyName(libFile.FullName);
				var assembly = Assembly.Load(assemblyName);

				// GetConstructor with no types finds only a public parameterless instance
				// constructor. Other classes are skipped rather than failing in CreateInstance.
				var constructibleTypes = from t in assembly.GetTypes()
										 where t.IsClass && null != t.GetConstructor(Type.EmptyTypes)
										 select t;

				foreach (var type in constructibleTypes)
				{
					// The collection check comes first, so a class implementing both interfaces
					// counts only as a collection.
					if (type.Implements(PLUGIN_COLLECTION_TYPE))
					{
						// Duplicate names inside one collection make ToDictionary throw. The catch
						// below then returns only what earlier types in this file added.
						plugins.AddRange((Activator.CreateInstance(type) as IEnumerable<IMgrConsolePlugin>).ToDictionary(p => p.GetPluginName(), p => new Tuple<string, IMgrConsolePlugin>(libFile.Name, p)));
					}
					else if (type.Implements(PLUGIN_TYPE))
					{
						var plugin = Activator.CreateInstance(type) as IMgrConsolePlugin;
						plugins[plugin.GetPluginName()] = new Tuple<string, IMgrConsolePlugin>(libFile.Name, plugin);
					}
				}
			}
			catch (Exception ex)
			{
				Log.LogException(ex, true);
			}

			return plugins;
		}

		private void ClearEarlierPlugins(params string[] libFileNames)
		{
			if (libFileNames != null && libFileNames.Length > 0)
			{
				var validPlugins = (from kvp in pluginDictionary
									where !libFileNames.Contains(kvp.Value.Item1, StringComparer.OrdinalIgnoreCase)
									select kvp).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

				pluginDictionary = new Dictionary<string, Tuple<string, IMgrConsolePlugin>>(validPlugins);
			}
			else
			{
				pluginDictionary.Clear();
			}
		}

		public void Refresh(params string[] libFileNames)
		{
			try
			{
				var dir = new DirectoryInfo(path);
				IEnumerable<FileInfo> pluginDlls = null;
				ConsoleLog.LogMessage("Directory : {0}", path);

				if (libFileNames != null && libFileNames.Length > 0)
				{
					// A single name is used directly as the search pattern, without nameFilter.
					// Several names are matched exactly, ignoring case, against the files
					// nameFilter finds.
					if (libFileNames.Length == 1)
					{
						pluginDlls = dir.GetFiles(libFileNames[0]);
					}
					else if (libFileNames.Length > 1)
					{
						pluginDlls = from f in dir.GetFiles(nameFilter)
									 where libFileNames.Contains(f.Name, StringComparer.OrdinalIgnoreCase)
									 select f;
					}
				}
				else
				{
					pluginDlls = dir.GetFiles(nameFilter);
				}

				if (pluginDlls != null)
				{
					// Runs only after listing succeeds, so a directory error keeps the current
					// plugins. With no names, everything is dropped and all files reload; a newly
					// loaded name overwrites an entry from any file.
					ClearEarlierPlugins(libFileNames);
					foreach (var fileInfo in pluginDlls)
					{
						foreach (var kvp in LoadAssembly(fileInfo))
						{
							pluginDictionary[kvp.Key] = kvp.Value;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
			}
		}
	}
}
