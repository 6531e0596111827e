/*
 * Shows the license information window, which closes on its OK button and opens any clicked
 * hyperlink's absolute URI through the shell.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace WelneLor {
    /// <summary>
    /// Interaction logic for EULAInfoDialog.xaml
    /// </summary>
    public partial class EULAInfoDialog : Window {

        public EULAInfoDialog() {
            InitializeComponent();
        }

        private void EULA_OkBtn_Click( object sender, RoutedEventArgs e ) {
            Close();
        }

        private void Hyperlink_RequestNavigate( object sender, System.Windows.Navigation.RequestNavigateEventArgs e ) {
            // Marking the event handled keeps the window itself from also trying to navigate to
            // the link.
            Process.Start( new ProcessStartInfo( e.Uri.AbsoluteUri ) );
            e.Handled = true;
        }
    }
}
