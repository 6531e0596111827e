namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.CloudAgent
{
    /// <summary>
    /// Edits the device's cloud agent settings, read from the database for the uid given (or
    /// defaults), and saves them on OK when they differ; ValuesChanged tells whether they did.
    /// </summary>
    public class CloudAgentForm : SettingsForm
    {
        private readonly int uid;
        private readonly CloudAgentSettings original;
        private readonly CloudAgentSettings settings;

        public bool ValuesChanged { get; private set; }

        public CloudAgentForm(int uid) : base("Cloud Agent Settings")
        {
            this.uid = uid;
            original = CloudAgentSettings.LoadFromDatabase(uid) ?? new CloudAgentSettings();
            settings = (CloudAgentSettings)original.Clone();
            grid.SelectedObject = settings;
        }

        protected override void OnAccept()
        {
            if (!original.Equals(settings))
                ValuesChanged = settings.SaveToDatabase(uid);
        }
    }
}
