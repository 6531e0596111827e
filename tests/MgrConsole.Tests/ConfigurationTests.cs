using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ClientConfiguration;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Configuration (jobs 5 and 6): the configuration tab's group and CfgForm with the plug-ins of plugins/*_plg.dll; tasks (job 8).</summary>
    [Collection("console")]
    public class ConfigurationTests
    {
        private readonly ConsoleFixture c;

        public ConfigurationTests(ConsoleFixture c) => this.c = c;

        [Fact]
        public void CfgFormListsThePlugins_TaskListOpens()
        {
            int root = c.Client.ConfigGroup_GetRootId(ConfigGroupType.Hierarchical);
            c.Ui(() => c.Console.EditConfiguration(root, false));
            CfgForm form = c.WaitFor<CfgForm>();
            var plugins = c.Ui(() => Field<ConsolePluginLoader>(form, "loader").Plugins.Select(p => p.GetPluginName()).ToList());
            Assert.Contains("XmlConfigEditor", plugins);
            Assert.True(plugins.Count > 1);
            c.Ui(() => form.Close());

            c.Click("tcEditTasksToolStripButton_Click");
            TaskListForm tasks = c.WaitFor<TaskListForm>();
            c.Ui(() => tasks.Close());
        }
    }
}
