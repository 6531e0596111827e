namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.TimeConfig
{
    /// <summary>
    /// Edits a copy of the time settings; ValuesChanged compares it with the settings given.
    /// </summary>
    public class ObderenTimeConfigForm : SettingsForm
    {
        private ObderenTimeSettings original = new ObderenTimeSettings();
        private ObderenTimeSettings settings = new ObderenTimeSettings();

        public ObderenTimeConfigForm() : base("Time Settings")
        {
            grid.SelectedObject = settings;
        }

        public ObderenTimeSettings Settings
        {
            get { return settings; }
            set
            {
                original = value ?? new ObderenTimeSettings();
                settings = (ObderenTimeSettings)original.Clone();
                grid.SelectedObject = settings;
            }
        }

        public bool ValuesChanged
        {
            get { return !original.Equals(settings); }
        }
    }
}
