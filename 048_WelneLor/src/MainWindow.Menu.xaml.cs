using System.IO;
using System.Management; // if this is an error you need to add a reference to System.Management
using System.Net.NetworkInformation;
using System.Security.Permissions;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.IO.Compression;
using Path = System.IO.Path;
using System.Windows.Media.Animation;

namespace WelneLor
{
    public partial class MainWindow : Window
    {
        private void MenuItem_Click_Privacy(object sender, RoutedEventArgs e)
        {
            // Setting Owner keeps the dialog centred on and above this window, and ShowDialog
            // blocks input to the main window until the dialog closes.
            var window = new PrivacyInfoDialog(){Owner = this};

            window.ShowDialog();
        }

        private void MenuItem_Click_EULA(object sender, RoutedEventArgs e)
        {
            // Same modal pattern as the privacy dialog; the owner link keeps the licence dialog on
            // top.
            var window = new EULAInfoDialog(){Owner = this};

            window.ShowDialog();
        }

        // Exit
        private void MenuItem_Click_Exit(object sender, RoutedEventArgs e)
        {
            // End the program when the user selects File | Exit
            Close();
        }
    }
}
