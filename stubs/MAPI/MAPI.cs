// Stand-in for the Simple MAPI wrapper (MAPISendMail of mapi32.dll, Windows only) that the log
// viewer calls to open a new mail with the log attached. Here the desktop's mail composer is
// asked through xdg-email; nothing is sent by this class.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Brimelio.LogViewer
{
    public class MAPI
    {
        readonly List<string> attachments = new List<string>();

        public void AddAttachment(string path)
        {
            attachments.Add(path);
        }

        /// <summary>Opens the mail composer; returns false when none could be started.</summary>
        public bool SendMailPopup(string subject, string body)
        {
            var psi = new ProcessStartInfo("xdg-email") { UseShellExecute = false };
            psi.Arguments = "--subject \"" + subject.Replace("\"", "\\\"") + "\" --body \"" + body.Replace("\"", "\\\"") + "\""
                + string.Concat(attachments.Select(a => " --attach \"" + a + "\""));
            try
            {
                using (Process.Start(psi)) { }
                return true;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }
    }
}
