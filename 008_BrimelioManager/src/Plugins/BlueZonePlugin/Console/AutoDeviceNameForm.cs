/*
 * Lets the user build a device-name template from three tokens and previews a sample name: %1 uses
 * the computer name as the base, %2 adds the session type letter and %3 adds the index, while
 * plain text in place of %1 serves as a custom base. The three part fields hold the pieces that
 * DeviceNameTemplate joins in the fixed order base, type, index. Its setter parses a template back
 * into checkbox and text states. Each checkbox handler updates its part and then goes through the
 * text-changed handler, which trims the custom base and refreshes the sample.
 */
using System;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.BlueZonePlugin.Console {

    public partial class AutoDeviceNameForm : Form {

        private string basePart = String.Empty;
        private string typePart = String.Empty;
        /// <summary>
        /// Starts as %3 to match the index checkbox, which the designer creates checked and
        /// disabled; the template setter never changes it.
        /// </summary>
        private string indexPart = "%3";

        public AutoDeviceNameForm( ) {
            InitializeComponent( );
        }

        public AutoDeviceNameForm( string sTemplate )
            : this() {
            DeviceNameTemplate = sTemplate;
        }

        public string DeviceNameTemplate {
            get {
                // For example, custom base ABC with the type option on gives ABC%2%3.
                return basePart + typePart + indexPart;
            }
            set {
                basePart = string.Empty;
                typePart = string.Empty;
                if( string.IsNullOrWhiteSpace( value ) ) {
                    return;
                }
                string s = value;
                // %3 is stripped so it is not taken as custom text; indexPart keeps its current
                // value.
                if( s.Contains( "%3" ) ) {
                    s = s.Replace( "%3", string.Empty );
                }
                // Setting Checked raises the CheckedChanged handlers only when the state changes,
                // so the setter also assigns the parts itself.
                appendTypeCheckBox.Checked = s.Contains( "%2" );
                typePart = (appendTypeCheckBox.Checked) ? "%2" : "";
                if( s.Contains( "%2" ) ) {
                    s = s.Replace( "%2", string.Empty );
                }
                // %1 takes priority, and any leftover text is dropped; checking compBase clears
                // the custom base checkbox through its handler.
                if( s.Contains( "%1" ) ) {
                    compBaseCheckBox.Checked = s.Contains( "%1" );
                    basePart = "%1";
                    s = s.Replace("%1", string.Empty);
                } else {
                    // The type checkbox was set first, so assigning Text here already runs the
                    // seven-character trim before basePart reads the text back.
                    if (!string.IsNullOrWhiteSpace(s)) {
                        customBaseTextBox.Text = s;
                        customBaseCheckBox.Checked = true;
                        basePart = customBaseTextBox.Text;
                    }
                }
            }
        }
        private void UpdateSample() {
            var sSample = string.Empty;
            var randomizer = new Random( );
            // %1 is previewed as the literal CMPNAME, the type letter is picked at random and the
            // index is a random 00 to 09, so base ABC with the type option on gives something like
            // ABC D 07.
            sSample = (basePart == "%1") ? "CMPNAME" : basePart;
            if( appendTypeCheckBox.Checked ) {
                if( !string.IsNullOrWhiteSpace( sSample ) ) {
                    sSample += " ";
                }
                if( randomizer.Next( ) % 2 == 0 ) {
                    sSample += "D";
                } else {
                    sSample += "P";
                }
            }
            if( !string.IsNullOrWhiteSpace( sSample ) ) {
                sSample += " ";
            }
            sSample += randomizer.Next(10).ToString("00");
            sampleTextBox.Text = sSample;
        }
        private void compBaseCheckBox_CheckedChanged( object sender, EventArgs e ) {
            if( compBaseCheckBox.Checked ) {
                // Keeps the two base options exclusive; the other handler empties basePart first,
                // so %1 must be assigned after this line.
                customBaseCheckBox.Checked = false;
                basePart = "%1";
            } else {
                basePart = String.Empty;
            }
            UpdateSample( );
        }

        private void customBaseCheckBox_CheckedChanged( object sender, EventArgs e ) {
            if( customBaseCheckBox.Checked ) {
                compBaseCheckBox.Checked = false;
                basePart = customBaseTextBox.Text;
            } else {
                basePart = string.Empty;
            }
            customBaseTextBox.Enabled = customBaseCheckBox.Checked;
            // Called with null arguments to reuse the trimming and sample refresh.
            customBaseTextBox_TextChanged( null, null );
        }
        private void appendTypeCheckBox_CheckedChanged( object sender, EventArgs e ) {
            typePart = (appendTypeCheckBox.Checked) ? "%2" : "";
            customBaseTextBox_TextChanged( null, null );
        }

        private void appendIndexCheckBox_CheckedChanged( object sender, EventArgs e ) {
            indexPart = (appendIndexCheckBox.Checked) ? "%3" : "";
            customBaseTextBox_TextChanged( null, null );
        }

        private void customBaseTextBox_TextChanged( object sender, EventArgs e ) {
            // With a type letter the custom base is cut to 7 characters once it is longer than 7
            // (length + 3 > 10), so ABCDEFGH becomes ABCDEFG; setting Text re-enters this handler,
            // which then finds nothing to trim.
            if( appendTypeCheckBox.Checked && (customBaseTextBox.Text.Length + 3) > 10 ) {
                customBaseTextBox.Text = customBaseTextBox.Text.Substring( 0, 7 );
            }

            // Puts the caret back at the end after the text has been replaced.
            customBaseTextBox.Select( ( customBaseTextBox ).Text.Length, 0 );
            if ( customBaseCheckBox.Checked ) {
                basePart = ( customBaseTextBox ).Text;
            }
            UpdateSample( );
        }

        private void okButton_Click( object sender, EventArgs e ) {
            this.DialogResult = DialogResult.OK;
        }
    }
}
