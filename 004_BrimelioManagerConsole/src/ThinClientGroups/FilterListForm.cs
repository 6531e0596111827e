using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Brimelio.Manager.Console.ThinClientGroups
{
    /// <summary>
    /// Edits one of a group's filter lists, one entry per line. Without the edit privilege the list
    /// is read-only. FilterList holds the trimmed, non-empty lines after OK.
    /// </summary>
    public class FilterListForm : OkCancelForm
    {
        private readonly TextBox listTextBox;

        public FilterListForm(string title, List<string> filterList, bool canEdit) : base(title, "One entry per line:")
        {
            listTextBox = AddRow(new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Height = 200, ReadOnly = !canEdit });
            listTextBox.Lines = (filterList ?? new List<string>()).ToArray();
        }

        public bool IsIpFilter { get; set; }

        public bool IsMacFilter { get; set; }

        public List<string> FilterList =>
            listTextBox.Lines.Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
    }

    /// <summary>
    /// The ids of the clients configured in a group, one per line.
    /// </summary>
    public class ConfiguredClientListForm : FilterListForm
    {
        public ConfiguredClientListForm(List<string> clientIds) : base("Configured Clients", clientIds, true) { }

        public List<string> ConfiguredClientList => FilterList;
    }

    /// <summary>
    /// The domain-join options of a group's auto-naming settings; the naming pattern is kept.
    /// </summary>
    public class GroupAutoNamingOptionsForm : OkCancelForm
    {
        private readonly Common.GroupAutoNamingSettings original;
        private readonly CheckBox joinCheckBox;
        private readonly TextBox domainTextBox, ouTextBox, userTextBox, passwordTextBox;

        public GroupAutoNamingOptionsForm(Common.GroupAutoNamingSettings settings) : base("Auto-Naming Options")
        {
            original = settings ?? new Common.GroupAutoNamingSettings();
            joinCheckBox = AddRow(new CheckBox { Text = "Join renamed clients to a domain", Checked = original.JoinDomain });
            domainTextBox = AddRow(new TextBox { Text = original.DomainName }, "Domain:");
            ouTextBox = AddRow(new TextBox { Text = original.DomainOu }, "OU:");
            userTextBox = AddRow(new TextBox { Text = original.Username }, "User name:");
            passwordTextBox = AddRow(new TextBox { Text = original.Password, UseSystemPasswordChar = true }, "Password:");
        }

        public Common.GroupAutoNamingSettings Settings =>
            new Common.GroupAutoNamingSettings(original.GroupId, original.NamingPattern, joinCheckBox.Checked,
                domainTextBox.Text.Trim(), ouTextBox.Text.Trim(), userTextBox.Text.Trim(), passwordTextBox.Text);
    }
}
