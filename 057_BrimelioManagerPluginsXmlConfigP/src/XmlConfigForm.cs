using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Plugins.XmlConfig;
using Brimelio.Manager.Plugins.XmlConfigPlugin.Console;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.XmlConfigPlugin
{
    /// <summary>
    /// Dialog over one XML-defined configuration: a tab per category, a field per property (groups
    /// flattened in order). The fields write into the properties as they change; OK validates them.
    /// </summary>
    public class XmlConfigForm : Form
    {
        public XPropConfiguration Configuration { get; private set; }

        public XmlConfigForm(XPropConfiguration configuration)
        {
            Configuration = configuration;
            InitializeComponent();
        }

        private static Control CreateField(XPropProperty property)
        {
            if (property.DataType.EqualsIgnoreCase(XPropDataType.Boolean))
                return new XmlConfigCheckBox(property);
            if (property.DataType.EqualsIgnoreCase(XPropDataType.Enum))
                return new XmlConfigComboField(property);
            return new XmlConfigTextField(property);
        }

        private static void AddFields(XPropElement element, FlowLayoutPanel panel)
        {
            foreach (XPropElement child in element.Fields.Values)
            {
                if (child is XPropProperty property)
                    panel.Controls.Add(CreateField(property));
                else if (child is XPropGroup group)
                {
                    panel.Controls.Add(new Label { Text = group.DisplayName, AutoSize = true, Font = new System.Drawing.Font(panel.Font, System.Drawing.FontStyle.Bold), Margin = new Padding(3, 8, 3, 3) });
                    AddFields(group, panel);
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            foreach (TabPage page in tabs.TabPages)
                foreach (IXmlConfigField field in page.Controls[0].Controls.OfType<IXmlConfigField>())
                    if (!field.ValidateField())
                    {
                        tabs.SelectedTab = page;
                        return;
                    }
            DialogResult = DialogResult.OK;
            Close();
        }

        private TabControl tabs;

        private void InitializeComponent()
        {
            tabs = new TabControl { Dock = DockStyle.Fill };
            if (null != Configuration)
            {
                foreach (XPropElement category in Configuration.Fields.Values)
                {
                    var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
                    AddFields(category, panel);
                    var page = new TabPage(category.DisplayName);
                    page.Controls.Add(panel);
                    tabs.TabPages.Add(page);
                }
                Text = Configuration.Description;
            }
            Button btnOK = new Button { Text = "OK" }, btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOK);
            Controls.Add(tabs);
            Controls.Add(buttons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 420);
        }
    }

    namespace Console
    {
        /// <summary>
        /// Text field for string, int, encrypted string and connection name properties; the
        /// encrypted one hides what is typed.
        /// </summary>
        public class XmlConfigTextField : XmlConfigControlBase
        {
            private readonly Label fieldLabel = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
            private readonly TextBox fieldTextBox = new TextBox { Anchor = AnchorStyles.Left | AnchorStyles.Right };

            public override string Value
            {
                get { return fieldTextBox.Text; }
                set { fieldTextBox.Text = value ?? ""; }
            }

            public XmlConfigTextField(XPropProperty property)
            {
                Property = property;
                fieldLabel.Text = (!property.DisplayName.IsEmpty() ? property.DisplayName : property.Name) + ":";
                fieldTextBox.UseSystemPasswordChar = property.DataType.EqualsIgnoreCase(XPropDataType.EncrpytedString);
                var layout = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill };
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35F));
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 65F));
                layout.Controls.Add(fieldLabel, 0, 0);
                layout.Controls.Add(fieldTextBox, 1, 0);
                Controls.Add(layout);
                Size = new System.Drawing.Size(320, 30);
                Load += (s, e) =>
                {
                    SetBindings();
                    Value = Property.Value;
                    fieldTextBox.TextChanged += (s2, e2) => Property.Value = Value;
                };
            }

            public override bool ValidateField()
            {
                bool bad = Required && Value.Trim().Length == 0
                    || Property.DataType.EqualsIgnoreCase(XPropDataType.Int) && Value.Length > 0 && !int.TryParse(Value, out int _);
                if (bad)
                {
                    MessageBox.Show(FindForm(), string.Format("Please specify a valid value for {0}.", Property.DisplayName), string.Format("Invalid {0} Value", Property.DisplayName), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    fieldTextBox.Focus();
                }
                return !bad;
            }
        }
    }
}
