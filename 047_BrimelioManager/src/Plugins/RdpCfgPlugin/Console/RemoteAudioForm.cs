using System;
using System.Windows.Forms;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.RdpCfgPlugin.Console
{
    /// <summary>
    /// Remote audio choices of a connection: where sound plays and whether the local microphone is
    /// recorded. The settings change only on OK.
    /// </summary>
    public class RemoteAudioForm : Form
    {
        private readonly RdpSettings settings;
        private ComboBox playbackComboBox;
        private ComboBox recordingComboBox;

        public RemoteAudioForm(RdpSettings settings)
        {
            this.settings = settings;
            InitializeComponent();
            playbackComboBox.DataSource = EnumHelper.GetBindingList<AudioMode>();
            playbackComboBox.DisplayMember = "Display";
            playbackComboBox.ValueMember = "Value";
            recordingComboBox.DataSource = EnumHelper.GetBindingList<AudioCaptureMode>();
            recordingComboBox.DisplayMember = "Display";
            recordingComboBox.ValueMember = "Value";
            Load += (s, e) =>
            {
                playbackComboBox.SelectedValue = settings.AudioMode;
                recordingComboBox.SelectedValue = settings.AudioCaptureMode;
            };
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            settings.AudioMode = (AudioMode)playbackComboBox.SelectedValue;
            settings.AudioCaptureMode = (AudioCaptureMode)recordingComboBox.SelectedValue;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            var playbackGroupBox = new GroupBox { Text = "Remote audio playback", Location = new System.Drawing.Point(8, 8), Size = new System.Drawing.Size(300, 52) };
            playbackComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(12, 20), Width = 276 };
            playbackGroupBox.Controls.Add(playbackComboBox);
            var recordingGroupBox = new GroupBox { Text = "Remote audio recording", Location = new System.Drawing.Point(8, 66), Size = new System.Drawing.Size(300, 52) };
            recordingComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(12, 20), Width = 276 };
            recordingGroupBox.Controls.Add(recordingComboBox);
            var okButton = new Button { Text = "OK", Location = new System.Drawing.Point(152, 128) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(233, 128) };
            okButton.Click += okButton_Click;
            Controls.AddRange(new Control[] { playbackGroupBox, recordingGroupBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Text = "Remote Audio";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(316, 160);
        }
    }
}
