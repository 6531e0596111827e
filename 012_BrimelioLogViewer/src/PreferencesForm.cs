using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.LogViewer {
    public partial class PreferencesForm: Form {
        private Font savedDisplayFont;
        private Color savedBackgroundColor, savedNormalColor, savedDebugColor, savedWarningColor, savedErrorColor;
        public PreferencesForm() 
            {
            InitializeComponent();
            }

        /// <summary>
        /// Every preview binds BackColor and Font to the same settings, so one setting change
        /// repaints all of them through the bindings, with no manual refresh.
        /// </summary>
        private void PreferencesForm_Load(object sender, EventArgs e)
        {
            // remember the values in use when the dialog opened
            savedDisplayFont = Properties.Settings.Default.DisplayFont;
            savedBackgroundColor = Properties.Settings.Default.LogViewBackgroundColor;
            savedNormalColor = Properties.Settings.Default.NormalColor;
            savedDebugColor = Properties.Settings.Default.DebugColor;
            savedWarningColor = Properties.Settings.Default.WarningColor;
            savedErrorColor = Properties.Settings.Default.ErrorColor;

            // setup control's data bindings
            bgColorRichTextBox.DataBindings.Add("BackColor", Properties.Settings.Default, "LogViewBackgroundColor");
            bgColorRichTextBox.DataBindings.Add("ForeColor", Properties.Settings.Default, "NormalColor");
            // Only this binding enables formatting and writes control changes back to the setting
            // as soon as the property changes; the other bindings use the default update mode.
            bgColorRichTextBox.DataBindings.Add("Font", Properties.Settings.Default, "DisplayFont", true, DataSourceUpdateMode.OnPropertyChanged);

            // Use the background color to set the text in the data field
            Color color = bgColorRichTextBox.BackColor;

            // If the color name is defined, use the name as the text
            // otherwise, display as RGB values
            KnownColor knownColor = color.ToKnownColor();

            // ToKnownColor returns 0 for a colour that is not a known colour, such as one built
            // from ARGB values, so that case falls back to the RGB text.
            if (knownColor != 0)
            {
                bgColorRichTextBox.Text = knownColor.ToString();
            }
            else
            {
                // Alpha is left out, so a colour with R=30, G=30, B=30 shows as "RGB(30,30,30)".
                bgColorRichTextBox.Text = "RGB(" + color.R.ToString() + "," + color.G.ToString() + "," + color.B.ToString() + ")";
            }

            displayFontRichTextBox.DataBindings.Add("BackColor", Properties.Settings.Default, "LogViewBackgroundColor");
            displayFontRichTextBox.DataBindings.Add("ForeColor", Properties.Settings.Default, "NormalColor");
            displayFontRichTextBox.DataBindings.Add("Font", Properties.Settings.Default, "DisplayFont");
            // This binds to the Font instance held at load time, not to the setting, so it does
            // not follow a later replacement of DisplayFont.
            displayFontRichTextBox.DataBindings.Add("Text", Properties.Settings.Default.DisplayFont, "Name");

            normalRichTextBox.DataBindings.Add("BackColor", Properties.Settings.Default, "LogViewBackgroundColor");
            normalRichTextBox.DataBindings.Add("ForeColor", Properties.Settings.Default, "NormalColor");
            normalRichTextBox.DataBindings.Add("Font", Properties.Settings.Default, "DisplayFont");

            debugRichTextBox.DataBindings.Add("BackColor", Properties.Settings.Default, "LogViewBackgroundColor");
            debugRichTextBox.DataBindings.Add("ForeColor", Properties.Settings.Default, "DebugColor");
            debugRichTextBox.DataBindings.Add("Font", Properties.Settings.Default, "DisplayFont");

            warningRichTextBox.DataBindings.Add("BackColor", Properties.Settings.Default, "LogViewBackgroundColor");
            warningRichTextBox.DataBindings.Add("ForeColor", Properties.Settings.Default, "WarningColor");
            warningRichTextBox.DataBindings.Add("Font", Properties.Settings.Default, "DisplayFont");

            errorRichTextBox.DataBindings.Add("BackColor", Properties.Settings.Default, "LogViewBackgroundColor");
            errorRichTextBox.DataBindings.Add("ForeColor", Properties.Settings.Default, "ErrorColor");
            errorRichTextBox.DataBindings.Add("Font", Properties.Settings.Default, "DisplayFont");
        }

        // reset controls to default values
        private void defaultsButton_Click(object sender, EventArgs e)
        {
            // Both presets also reset the font to DefaultFont, so any font the user picked is
            // lost.
            Properties.Settings.Default.DisplayFont = Properties.Settings.Default.DefaultFont;
            Properties.Settings.Default.LogViewBackgroundColor = Properties.Settings.Default.DefaultBackgroudColor;
            Properties.Settings.Default.NormalColor = Properties.Settings.Default.DefaultNormalColor;
            Properties.Settings.Default.DebugColor = Properties.Settings.Default.DefaultDebugColor;
            Properties.Settings.Default.WarningColor = Properties.Settings.Default.DefaultWarningColor;
            Properties.Settings.Default.ErrorColor = Properties.Settings.Default.DefaultErrorColor;

            // Use the background color to set the text in the bgColorRichTextBox
            Color color = bgColorRichTextBox.BackColor;

            // If the color name is defined, use the name as the text
            // otherwise, display as RGB values
            KnownColor knownColor = color.ToKnownColor();

            if (knownColor != 0)
            {
                bgColorRichTextBox.Text = knownColor.ToString();
            }
            else
            {
                bgColorRichTextBox.Text = "RGB(" + color.R.ToString() + "," + color.G.ToString() + "," + color.B.ToString() + ")";
            }

        }

        // set controls to dark theme values
        private void darkThemeButton_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.DisplayFont = Properties.Settings.Default.DefaultFont;
            Properties.Settings.Default.LogViewBackgroundColor = Properties.Settings.Default.DarkThemeBackgroundColor;
            Properties.Settings.Default.NormalColor = Properties.Settings.Default.DarkThemeNormalColor;
            Properties.Settings.Default.DebugColor = Properties.Settings.Default.DarkThemeDebugColor;
            Properties.Settings.Default.WarningColor = Properties.Settings.Default.DarkThemeWarningColor;
            Properties.Settings.Default.ErrorColor = Properties.Settings.Default.DarkThemeErrorColor;

            // Use the background color to set the text in the bgColorRichTextBox
            Color color = bgColorRichTextBox.BackColor;

            // If the color name is defined, use the name as the text
            // otherwise, display as RGB values
            KnownColor knownColor = color.ToKnownColor();

            if (knownColor != 0)
            {
                bgColorRichTextBox.Text = knownColor.ToString();
            }
            else
            {
                bgColorRichTextBox.Text = "RGB(" + color.R.ToString() + "," + color.G.ToString() + "," + color.B.ToString() + ")";
            }

        }



        // display the font dialog with the current settings displayed.
        // if the user selects a new font, set the text boxes to display the new setting
        private void displayFontButton_Click(object sender, EventArgs e)
        {
            // Only runs when a Button raised the event; any other sender is ignored.
            Button b = sender as Button;
            if(b != null)
            {
                // The dialog is seeded with the current font, so it opens on the font now in use.
                fontDialog.Font = Properties.Settings.Default.DisplayFont;
                if(DialogResult.OK == fontDialog.ShowDialog())
                {
                    Properties.Settings.Default.DisplayFont = fontDialog.Font;
                    // The Text binding above still points at the old Font object, so the name is
                    // set here by hand.
                    displayFontRichTextBox.Text = Properties.Settings.Default.DisplayFont.Name;
                }
            }
        }

        // display the color dialog with the current settings displayed.
        // if the user selects a new color, update the setting
        private void bgColorButton_Click(object sender, EventArgs e)
        {
            // The dialog is seeded with the current colour; on Cancel the setting is left
            // unchanged.
            colorDialog.Color = Properties.Settings.Default.LogViewBackgroundColor;
            if(DialogResult.OK == colorDialog.ShowDialog())
            {
                // The bindings carry the new colour to every preview box.
                Properties.Settings.Default.LogViewBackgroundColor = colorDialog.Color;            
            }
        }

        // display the color dialog with the current settings displayed.
        // if the user selects a new color, update the setting
        private void normalColorButton_Click(object sender, EventArgs e)
        {
            colorDialog.Color = Properties.Settings.Default.NormalColor;
            if(DialogResult.OK == colorDialog.ShowDialog())
            {
                Properties.Settings.Default.NormalColor = colorDialog.Color;            
            }
        }

        // display the color dialog with the current settings displayed.
        // if the user selects a new color, update the setting
        private void debugColorButton_Click(object sender, EventArgs e)
        {
            colorDialog.Color = Properties.Settings.Default.DebugColor;
            if(DialogResult.OK == colorDialog.ShowDialog())
            {
                Properties.Settings.Default.DebugColor = colorDialog.Color;            
            }
        }

        // display the color dialog with the current settings displayed.
        // if the user selects a new color, update the setting
        private void warningColorButton_Click(object sender, EventArgs e)
        {
            colorDialog.Color = Properties.Settings.Default.WarningColor;
            if(DialogResult.OK == colorDialog.ShowDialog())
            {
                Properties.Settings.Default.WarningColor = colorDialog.Color;            
            }
        }

        // display the color dialog with the current settings displayed.
        // if the user selects a new color, update the setting
        private void errorColorButton_Click(object sender, EventArgs e)
        {
            colorDialog.Color = Properties.Settings.Default.ErrorColor;
            if(DialogResult.OK == colorDialog.ShowDialog())
            {
                Properties.Settings.Default.ErrorColor = colorDialog.Color;            
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Save is not called here, so nothing is written to the configuration file. The
            // designer gives this button DialogResult.Cancel.
            Properties.Settings.Default.DisplayFont = savedDisplayFont;
            Properties.Settings.Default.LogViewBackgroundColor = savedBackgroundColor;
            Properties.Settings.Default.NormalColor = savedNormalColor;
            Properties.Settings.Default.DebugColor = savedDebugColor;
            Properties.Settings.Default.WarningColor = savedWarningColor;
            Properties.Settings.Default.ErrorColor = savedErrorColor;
            this.Close();
        }

        // Save means to make the local settings copy
        // available to anyone who needs it.
        private void okButton_Click(object sender, EventArgs e)
        {
                // These values come from the preview controls, which the bindings keep matched to
                // the settings.
                Properties.Settings.Default.DisplayFont = displayFontRichTextBox.Font;
                Properties.Settings.Default.LogViewBackgroundColor = bgColorRichTextBox.BackColor;
                Properties.Settings.Default.NormalColor = normalRichTextBox.ForeColor;
                Properties.Settings.Default.DebugColor = debugRichTextBox.ForeColor;
                Properties.Settings.Default.WarningColor = warningRichTextBox.ForeColor;
                Properties.Settings.Default.ErrorColor = errorRichTextBox.ForeColor;

                //save the settings to the configuration file
                Properties.Settings.Default.Save();

                // This lets a caller of ShowDialog tell a saved OK from a cancel.
                this.DialogResult = DialogResult.OK;
                this.Close();
        }
    }
}
