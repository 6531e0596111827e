using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Plugins.XmlConfigEditPlugin.Console
{
    /// <summary>
    /// Lists the XML registry keys of one configuration object by full path and edits the
    /// selected key's XML text: Save writes it back with a fresh hash, Delete removes the key.
    /// </summary>
    public class XmlConfigEditorForm : Form
    {
        private readonly RemotingClient rem;
        private readonly XmlConfigObject configObject;
        private ListBox keyList;
        private TextBox valueTextBox;
        private Button saveButton;
        private Button deleteButton;

        public XmlConfigEditorForm(RemotingClient rem, XmlConfigObject configObject)
        {
            this.rem = rem;
            this.configObject = configObject;
            InitializeComponent();
            Text = string.Format("XML Config Registry - {0} ({1})", configObject.Name, configObject.TypeString);
            LoadKeys();
        }

        private void InitializeComponent()
        {
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 280 };
            keyList = new ListBox { Dock = DockStyle.Fill, DisplayMember = "FullPath", IntegralHeight = false };
            valueTextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsTab = true };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            saveButton = new Button { Text = "Save" };
            deleteButton = new Button { Text = "Delete" };
            keyList.SelectedIndexChanged += (s, e) => valueTextBox.Text = ((keyList.SelectedItem as XmlConfigRegKey)?.Value ?? "").Replace("\n", Environment.NewLine);
            saveButton.Click += saveButton_Click;
            deleteButton.Click += deleteButton_Click;
            buttons.Controls.AddRange(new Control[] { saveButton, deleteButton });
            split.Panel1.Controls.Add(keyList);
            split.Panel2.Controls.Add(valueTextBox);
            Controls.Add(split);
            Controls.Add(buttons);
            ClientSize = new System.Drawing.Size(800, 520);
        }

        private void LoadKeys()
        {
            keyList.Items.Clear();
            foreach (XmlConfigRegKey key in rem.XMLConfig_GetRegKeys(configObject.UID) ?? new List<XmlConfigRegKey>())
                keyList.Items.Add(key);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            XmlConfigRegKey key = keyList.SelectedItem as XmlConfigRegKey;
            if (key == null)
                return;
            key.Value = valueTextBox.Text;
            key.UpdateMd5();
            if (!rem.XMLConfig_SaveRegKey(configObject.UID, key))
                MessageBox.Show(this, "The key could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            XmlConfigRegKey key = keyList.SelectedItem as XmlConfigRegKey;
            if (key != null && DialogResult.Yes == MessageBox.Show(this, "Delete " + key.FullPath + "?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                rem.XMLConfig_DeleteRegKeyIds(key.KeyId);
                LoadKeys();
            }
        }
    }
}
