using System;
using System.Windows.Forms;

namespace Brimelio.LogViewer
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(args.Length > 0 ? new LogViewerForm(args[0]) : new LogViewerForm());
        }
    }
}
