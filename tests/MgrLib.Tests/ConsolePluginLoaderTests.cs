using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Brimelio.Manager.Console;
using Microsoft.CSharp;
using Xunit;

namespace MgrLib.Tests
{
    public class ConsolePluginLoaderTests
    {
        const string PluginSource = @"
using System.Collections.Generic;
using System.Drawing;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
public class TestPlugin : IMgrConsolePlugin
{
    public string GetPluginName() { return ""TestPlugin""; }
    public string GetPlatformName() { return ""Test""; }
    public string GetDescription() { return ""Test plug-in""; }
    public Image GetIcon(MgrConsolePluginIconType type) { return null; }
    public void New(IMgrConsole console, int uid) { }
    public void Edit(IMgrConsole console, int uid, string name) { }
    public List<ClientConnection> EnumerateConnections(int uid) { return new List<ClientConnection>(); }
    public void Delete(int uid, string name) { }
    public void Copy(int srcid, string name, int dstid) { }
    public bool Exists(int uid, string name) { return false; }
    public bool HasClient(int uid) { return false; }
    public bool CanDo(int uid, MgrConsolePluginOperation op) { return op == MgrConsolePluginOperation.ADD; }
}";

        [Fact]
        public void LoadsPluginDllFromFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "plg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);

            var options = new CompilerParameters(new[] {
                "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll",
                typeof(IMgrConsolePlugin).Assembly.Location })
            {
                OutputAssembly = Path.Combine(dir, "Test_plg.dll"),
                GenerateInMemory = false,
            };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, PluginSource);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));

            ConsolePluginLoader loader = ConsolePluginLoader.GetInstance(dir, "*_plg.dll");

            IMgrConsolePlugin plugin = loader["TestPlugin"];
            Assert.NotNull(plugin);
            Assert.Equal("Test", plugin.GetPlatformName());
            Assert.True(plugin.CanDo(0, MgrConsolePluginOperation.ADD));
            Assert.Single(loader.Plugins);
        }
    }
}
