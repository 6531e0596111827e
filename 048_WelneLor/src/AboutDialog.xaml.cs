/*
 * Shows an About window whose version line is set through AboutVersion, closes on its OK button,
 * and opens any clicked hyperlink with the system's default handler.
 */
using System.Diagnostics;
using System.Windows;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace WelneLor {
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window {

        /// <summary>
        /// With no owner passed, the application's main window becomes the owner, so the dialog
        /// stays tied to it.
        /// </summary>
        public AboutDialog( Window owner = null ) {
            InitializeComponent();
            Owner = owner ?? Application.Current.MainWindow;
        }

        public string AboutVersion {
            get { return AboutVersion_Text.Text; }
            set { AboutVersion_Text.Text = value; }
        }

        private void aboutOkBtn_Click( object sender, RoutedEventArgs e ) {
            Close();
        }

        private void Hyperlink_RequestNavigate( object sender, System.Windows.Navigation.RequestNavigateEventArgs e ) {
            Process.Start( new ProcessStartInfo( e.Uri.AbsoluteUri ) );
            e.Handled = true;
        }
    }
}
