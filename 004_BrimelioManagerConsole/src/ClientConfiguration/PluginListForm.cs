using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console.ClientConfiguration
{
    /// <summary>Picks the plug-in for a new connection in a configuration group.</summary>
    public class PluginListForm : OkCancelForm
    {
        private readonly ListBox pluginListBox;

        public PluginListForm(ConsolePluginLoader loader, ConfigGroup grp) : base("Add Connection", "Select the connection type for \"" + grp.Name + "\":")
        {
            pluginListBox = AddRow(new ListBox { Height = 200, DisplayMember = nameof(PluginItem.Text) });
            pluginListBox.Items.AddRange(loader.Plugins.Select(p => new PluginItem { Plugin = p, Text = p.GetPluginName() + " - " + p.GetDescription() }).ToArray());
            pluginListBox.DoubleClick += (s, e) => { if (Plugin != null) AcceptButton?.PerformClick(); };
        }

        public new bool Valid => base.Valid && Plugin != null;

        public IMgrConsolePlugin Plugin => (pluginListBox.SelectedItem as PluginItem)?.Plugin;

        private class PluginItem
        {
            public IMgrConsolePlugin Plugin;
            public string Text { get; set; }
        }
    }

    /// <summary>The connections last copied in CfgForm, to be pasted into another group.</summary>
    public class ConnectionClipBoard
    {
        private readonly System.Collections.Generic.List<ClientConnection> items = new System.Collections.Generic.List<ClientConnection>();

        public static ConnectionClipBoard Instance { get; } = new ConnectionClipBoard();

        public int Count => items.Count;

        public void Clear() => items.Clear();

        public void Add(ClientConnection conn) => items.Add(conn);

        public ClientConnection Get(int index) => items[index];
    }
}
