/*
 * Shows a two-choice dialog, owned by the main window unless another owner is given, with settable
 * header, body and button captions; Yes closes it with DialogResult true and No with false, which
 * ShowDialog then returns.
 */
using System;
using System.Windows;

namespace WelneLor {
    /// <summary>
    /// Interaction logic for YesNoDialog.xaml
    /// </summary>
    public partial class YesNoDialog : Window {

        public YesNoDialog( Window owner = null ) {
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

        public string YesButtonText {
            get { return yesBtn.Content.ToString(); }
            set {
                // Null or empty text keeps the current caption, and text equal to the current
                // caption is skipped, so callers can pass null to leave the default in place.
                if( !string.IsNullOrEmpty( value ) && !value.Equals( yesBtn.Content.ToString() ) ) {
                    yesBtn.Content = value;
                }
            }
        }

        public string NoButtonText {
            get { return noBtn.Content.ToString(); }
            set {
                if( !string.IsNullOrEmpty( value ) && !value.Equals( noBtn.Content.ToString() ) ) {
                    noBtn.Content = value;
                }
            }
        }

        private void YesButton_Click( object sender, RoutedEventArgs e ) {
            DialogResult = true;
            Close();
        }

        private void NoButton_Click( object sender, RoutedEventArgs e ) {
            DialogResult = false;
            Close();
        }
    }
}
