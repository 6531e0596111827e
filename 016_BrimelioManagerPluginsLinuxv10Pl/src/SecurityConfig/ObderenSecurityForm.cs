namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.SecurityConfig
{
    /// <summary>
    /// Edits a copy of the security settings; ValuesChanged compares it with the settings given.
    /// </summary>
    public class ObderenSecurityForm : SettingsForm
    {
        private ObderenSecuritySettings original = new ObderenSecuritySettings();
        private ObderenSecuritySettings settings = new ObderenSecuritySettings();

        public ObderenSecurityForm() : base("Security Settings")
        {
            grid.SelectedObject = settings;
        }

        public ObderenSecuritySettings Settings
        {
            get { return settings; }
            set
            {
                original = value ?? new ObderenSecuritySettings();
                settings = (ObderenSecuritySettings)original.Clone();
                grid.SelectedObject = settings;
            }
        }

        public bool ValuesChanged
        {
            get { return !original.Equals(settings); }
        }
    }
}
