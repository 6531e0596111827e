using System;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.VworkspacePlugin.Console
{
    /// <summary>
    /// Edits a copy of one farm's settings in a property grid; Settings holds the edited copy and
    /// Changed tells whether it differs from the settings given.
    /// </summary>
    public class VworkspaceConfigForm : Form
    {
        private readonly FarmSettings original;
        private PropertyGrid grid;
        private Button okButton;
        private Button cancelButton;

        public FarmSettings Settings { get; private set; }

        public bool Changed
        {
            get { return !original.Equals( Settings ); }
        }

        public VworkspaceConfigForm( FarmSettings settings )
        {
            original = settings ?? new FarmSettings();
            Settings = (FarmSettings)original.Clone();
            InitializeComponent();
            grid.SelectedObject = Settings;
        }

        private void InitializeComponent()
        {
            grid = new PropertyGrid { Dock = DockStyle.Top, Height = 260, ToolbarVisible = false };
            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 220, Top = 270, Width = 75 };
            cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 305, Top = 270, Width = 75 };
            okButton.Click += okButton_Click;
            ClientSize = new System.Drawing.Size( 390, 305 );
            Controls.AddRange( new Control[] { grid, okButton, cancelButton } );
            AcceptButton = okButton;
            CancelButton = cancelButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = FarmSettings.DESCRIPTION;
        }

        /// <summary>
        /// A farm needs a name: its registry slot is found by it.
        /// </summary>
        private void okButton_Click( object sender, EventArgs e )
        {
            if ( string.IsNullOrWhiteSpace( Settings.Name ) )
            {
                MessageBox.Show( this, "Enter a farm name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                DialogResult = DialogResult.None;
            }
        }
    }
}
