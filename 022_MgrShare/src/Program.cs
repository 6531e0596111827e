using System;
using System.Windows.Forms;

namespace MgrShare
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MgrShareForm());
        }
    }
}
