/*
 * Contract for plugins that pull or push policies for a given host, each call returning a bool.
 */
namespace Brimelio.Manager.XtcServer
{
    public interface IBosEmulPlugin
    {
        bool PullPolicies(string host);
        bool PushPolicies(string host);

    }
}
