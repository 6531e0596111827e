/*
 * Holds one desktop shortcut decision: the link name on the client desktop, a local temporary .lnk
 * path used when creating it, and the action.
 */
using System;

namespace Brimelio.Manager.Plugins.BlueZonePlugin.Server
{
    public class BzDesktopShorcut
    {
        public enum Action
        {
            Remove     = 0,
            Create     = 1,
            None       = 2,
        }

        public BzDesktopShorcut(string linkFilename, string localFile, Action action)
        {
            LinkFileName = linkFilename;
            LocalFile = localFile;
            ShortcutAction = action;
        }

        public string LinkFileName;

        public string LocalFile;

        public Action ShortcutAction;
    }
}
