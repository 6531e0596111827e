namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.CertificateConfig
{
    /// <summary>
    /// The CA certificates a client configuration installs: the certificate files of the cacerts
    /// folder of its archive.
    /// </summary>
    public class ObderenCertForm : ConfigFilesForm
    {
        public ObderenCertForm(int uid)
            : base("Certificates", uid, ObderenCertSettings.CERTS_SUBPATH, ObderenCertSettings.ExtensionFilters)
        {
            FileFilter = ObderenCertSettings.Filter;
        }
    }
}
