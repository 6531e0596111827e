using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    /// <summary>
    /// The rest of FilteredTextBox (part 052): the Filter name the designers use, the
    /// Alphanumeric and FileSystemPath styles, and the warning balloon shown on a rejected key.
    /// </summary>
    public partial class FilteredTextBox
    {
        private ToolTip _warningTip;
        private bool _keyHooked;

        /// <summary>
        /// Get/set the filtering style (the designers' name for Filtering).
        /// </summary>
        [Browsable(true), Category("Filter Options"), DefaultValue(FilterStyle.Numeric)]
        public FilterStyle Filter
        {
            get { return Filtering; }
            set
            {
                Filtering = value;
                // A path may hold '\\' and ':' (drive), so only the other file-name characters stay invalid.
                if (FilterStyle.FileSystemPath == value)
                    _invalidChars = new List<char>(new char[] { '/', '*', '?', '"', '<', '>', '|' });
                HookKeyPress();
            }
        }

        /// <summary>Caption of the balloon shown when a key is rejected.</summary>
        [Browsable(true), Category("Filter Options")]
        public string WarningCaption { get; set; }

        /// <summary>Text of the balloon shown when a key is rejected; empty shows none.</summary>
        [Browsable(true), Category("Filter Options")]
        public string WarningText
        {
            get { return _warningText; }
            set { _warningText = value; HookKeyPress(); }
        }
        private string _warningText;

        private void HookKeyPress()
        {
            if (_keyHooked) return;
            _keyHooked = true;
            KeyPress += (s, e) =>
            {
                bool reject = char.IsControl(e.KeyChar) ? false
                    : (FilterStyle.Alphanumeric == Filtering && !char.IsLetterOrDigit(e.KeyChar))
                      || InvalidChars.Contains(e.KeyChar);
                if (!reject) return;
                if (FilterStyle.Alphanumeric == Filtering)
                {
                    e.Handled = true;
                    if (BeepOnInvalidKey)
                        Microsoft.VisualBasic.Interaction.Beep();
                }
                if (!string.IsNullOrEmpty(WarningText))
                {
                    if (_warningTip == null)
                        _warningTip = new ToolTip { IsBalloon = true };
                    _warningTip.ToolTipTitle = WarningCaption ?? "";
                    _warningTip.Show(WarningText, this, 0, Height, 3000);
                }
            };
        }
    }
}
