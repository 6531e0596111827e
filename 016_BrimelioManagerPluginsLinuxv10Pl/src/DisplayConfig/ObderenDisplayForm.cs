namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig
{
    /// <summary>
    /// Edits the display configuration built from the device's reported status, and saves it on
    /// OK when it differs; ValuesChanged tells whether it did. Without a status there is nothing
    /// to edit and OK is disabled.
    /// </summary>
    public class ObderenDisplayForm : SettingsForm
    {
        private readonly DisplaySettings original;
        private readonly DisplaySettings settings;

        public bool ValuesChanged { get; private set; }

        public ObderenDisplayForm(DisplayStatus status) : base("Display Settings")
        {
            if (status != null)
            {
                original = status.GenerateConfig();
                settings = original == null ? null : (DisplaySettings)original.Clone();
            }
            grid.SelectedObject = settings;
            okButton.Enabled = settings != null;
        }

        protected override void OnAccept()
        {
            if (settings != null && !settings.Equals(original))
                ValuesChanged = settings.SaveToDatabase();
        }
    }
}
