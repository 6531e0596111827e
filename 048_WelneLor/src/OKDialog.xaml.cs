/*
 * Shows a single-button message dialog with settable header, body and button text; its owner
 * defaults to the main window, and the button sets DialogResult to true before closing.
 */
using System;
using System.Windows;

namespace WelneLor {
    /// <summary>
    /// Interaction logic for OKDialog.xaml
    /// </summary>
    public partial class OKDialog : Window {

        public OKDialog( Window owner = null ) {
            InitializeComponent();
            Owner = owner ?? Application.Current.MainWindow;
        }

        public string HeaderTextMessage {
            get { return HeaderText.Text; }
            set { HeaderText.Text = value; }
        }

        public string BodyTextMessage {
            get { return BodyText.Text; }
            set { BodyText.Text = value; }
        }

        public string OkButtonText {
            get { return okBtn.Content.ToString(); }
            set {
                // Null or empty text keeps the current caption; otherwise the string is compared
                // with the button's Content object and replaces it only when they differ.
                if( !string.IsNullOrEmpty( value ) && !value.Equals( okBtn.Content ) ) {
                    okBtn.Content = value;
                }
            }
        }

        private void OKButton_Click( object sender, RoutedEventArgs e ) {
            DialogResult = true;
            Close();
        }
    }
}
