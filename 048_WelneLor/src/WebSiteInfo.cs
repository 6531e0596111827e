/*
 * Holds a site's IP and port as plain strings, unvalidated.
 */
namespace WelneLor
{
    public class WebSiteInfo
    {
        public string IP { get; set; }
        public string Port { get; set; }
    }
}
