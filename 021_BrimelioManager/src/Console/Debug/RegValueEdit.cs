using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Brimelio.Manager.Console.Debug
{
    /// <summary>
    /// Dialog of the registry explorer that edits one value's name, type and data as text. The
    /// edited fields are read from ValueName, ValueType and ValueData after OK.
    /// </summary>
    public class RegValueEdit : Form
    {
        private static readonly RegistryValueKind[] KINDS =
        {
            RegistryValueKind.String, RegistryValueKind.DWord, RegistryValueKind.Binary,
            RegistryValueKind.ExpandString, RegistryValueKind.MultiString
        };

        private TextBox tbName;
        private ComboBox cbType;
        private TextBox tbData;

        public string ValueName { get { return tbName.Text; } }
        public RegistryValueKind ValueType { get { return (RegistryValueKind)cbType.SelectedItem; } }
        public string ValueData { get { return tbData.Text; } }

        public RegValueEdit(string name, string data, RegistryValueKind type)
        {
            InitializeComponent();
            tbName.Text = name;
            tbData.Text = data;
            foreach (RegistryValueKind kind in KINDS)
                cbType.Items.Add(kind);
            if (!cbType.Items.Contains(type))
                cbType.Items.Add(type);
            cbType.SelectedItem = type;
        }

        private void InitializeComponent()
        {
            Label lblName = new Label { Text = "Value name:", Location = new Point(12, 15), AutoSize = true };
            Label lblType = new Label { Text = "Type:", Location = new Point(12, 45), AutoSize = true };
            Label lblData = new Label { Text = "Value data:", Location = new Point(12, 75), AutoSize = true };
            this.tbName = new TextBox { Location = new Point(90, 12), Width = 290, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            this.cbType = new ComboBox { Location = new Point(90, 42), Width = 150, DropDownStyle = ComboBoxStyle.DropDownList };
            this.tbData = new TextBox { Location = new Point(90, 72), Size = new Size(290, 80), Multiline = true, ScrollBars = ScrollBars.Vertical,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(224, 165), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(305, 165), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

            this.SuspendLayout();
            this.Text = "Edit Value";
            this.ClientSize = new Size(392, 200);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
            this.Controls.AddRange(new Control[] { lblName, lblType, lblData, tbName, cbType, tbData, btnOk, btnCancel });
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
