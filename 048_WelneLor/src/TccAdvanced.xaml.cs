/*
 * Shows a dialog with its own new TelveVia instance, where a reset button is enabled only while
 * that instance reports a session key. Pressing the button deletes the key and then checks again,
 * so the button disables itself once the key is gone. OK and Cancel set DialogResult and close.
 */
using System.Windows;
using Brimelio.Manager.Toolkit;

namespace WelneLor
{
    /// <summary>
    /// Interaction logic for TccAdvanced.xaml
    /// </summary>
    public partial class TccAdvanced : Window
    {
        public TelveVia telveVia;


        public TccAdvanced(Window owner = null)
        {
            telveVia = new TelveVia();
            InitializeComponent();
            Owner = owner ?? Application.Current.MainWindow;
            tccResetSessionKey.IsEnabled = telveVia.IsSessionKeyPresent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void TccResetSessionKeyBtn_Click(object sender, RoutedEventArgs e)
        {
            telveVia.DeleteSaKey();
            tccResetSessionKey.IsEnabled = telveVia.IsSessionKeyPresent();
        }
    }
}
