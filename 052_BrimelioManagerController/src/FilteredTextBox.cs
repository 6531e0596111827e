using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace Brimelio.Controls
{
    /// <summary>
    /// Extends the TextBox control to provide numeric or filename character input filtering.
    /// </summary>
    public partial class FilteredTextBox : TextBox
    {
        #region Constructors

        /// <summary>
        /// Initializes a new global instance of FilteredTextBox.
        /// </summary>
        public FilteredTextBox()
        {
        }

        /// <summary>
        /// Initializes a new instance of FilteredTextBox.
        /// </summary>
        /// <param name="container"></param>
        public FilteredTextBox(IContainer container)
        {
            container.Add(this);
        }

        #endregion // Constructors

        #region Protected Data Members

        protected FilterStyle _filtering = FilterStyle.Numeric;
        protected bool        _beepOnInvalidKey = true;
        protected List<char>  _invalidChars = new List<char>();
        protected List<Keys>  _invalidKeys = new List<Keys>();
        protected int         _numericMaxValue = int.MaxValue;
        protected bool        _validKeyStroke = true;
        private bool          _suppressPaste = false;

        #endregion // Protected Data Members

        #region Public Enums

        /// <summary>
        /// Defines the valid filter styles used for keystroke filtering.
        /// </summary>
        public enum FilterStyle
        {
            None,
            /// <summary>
            /// Limits the keystrokes to 0-9 and navigation keys.
            /// </summary>
            Numeric,
            /// <summary>
            /// Limits the keystrokes to all valid Windows file naming characters with the exception of '\'. Note that the '\' character may be used in the full path of a Windows filename, however it cannot be used for just the name of the file.
            /// </summary>
            FileName,
            Custom,
            Alphanumeric,
            FileSystemPath
        }

        #endregion // Public Enums

        #region Public Events

        /// <summary>
        /// Occurs when a clipboard input paste has been triggered.
        /// </summary>
        [Browsable(true),
         Category("Clipboard"),
         Description("Occurs when a clipboard paste operation is initiated.")]
        public event EventHandler<ClipboardEventArgs> ClipboardPaste;

        #endregion // Public Events

        #region Public Properties

        /// <summary>
        /// Get/set the filtering style to validate keystroke input.
        /// </summary>
        [Browsable(true),
         Category("Filter Options"),
         Description("Specifies the type of filtering to apply to the textbox input."),
         DefaultValue(FilterStyle.Numeric)]
        public FilterStyle Filtering
        {
            get { return _filtering; }
            set
            {
                // Switching to FileName replaces the invalid character list with a fresh copy of
                // the file-name set, leaving any invalid keys in place; switching to any other
                // style clears both lists, so custom entries must be set after Filtering.
                if (FilterStyle.FileName == (_filtering = value))
                    _invalidChars = new List<char>(INVALID_FILENAME_CHARS);
                else
                {
                    // Clearing here affects the same list a caller handed to InvalidChars, since
                    // the setter stores the reference rather than a copy.
                    _invalidChars.Clear();
                    _invalidKeys.Clear();
                }
            }
        }

        /// <summary>
        /// Get/set for sounding a beep when the user attempts to enter an invalid character or keystroke.
        /// </summary>
        [Browsable(true),
         Category("Filter Options"),
         Description("Specifies whether to beep when the user presses an invalid keystroke."),
         DefaultValue(true)]
        public bool BeepOnInvalidKey
        {
            get { return _beepOnInvalidKey; }
            set { _beepOnInvalidKey = value; }
        }

        /// <summary>
        /// Get/set a collection of characters to filter.
        /// </summary>
        [Browsable(true),
         Category("Filter Options"),
         Description("Specifies input characters to filter.")]
        public List<char> InvalidChars
        {
            get { return _invalidChars; }
            set { _invalidChars = value; }
        }

        /// <summary>
        /// Get/set a collection of keystrokes to filter.
        /// </summary>
        [Browsable(true),
         Category("Filter Options"),
         Description("Specifies input keystrokes to filter.")]
        public List<Keys> InvalidKeys
        {
            get { return _invalidKeys; }
            set { _invalidKeys = value; }
        }

        /// <summary>
        /// Get/set the minimum integer value input.
        /// </summary>
        [Browsable(true),
         Category("Numeric Filter"),
         Description("Specifies the minimum integer value input."),
         DefaultValue(0)]
        public int MinimumValue { get; set; }

        /// <summary>
        /// Get/set the maximum integer value input.
        /// </summary>
        [Browsable(true),
         Category("Numeric Filter"),
         Description("Specifies the maximum integer value input."),
         DefaultValue(int.MaxValue)]
        public int MaximumValue
        {
            get { return _numericMaxValue; }
            set { _numericMaxValue = value; }
        }

        /// <summary>
        /// Get/set the current integer value.
        /// </summary>
        [Browsable(true),
         Category("Numeric Filter"),
         Description("Specifies the current integer value.")]
        public int Value
        {
            get
            {
                // Non-numeric filtering, empty text, non-digits or values beyond int range all
                // yield MinimumValue; a parsed value is returned even when it lies outside
                // MinimumValue..MaximumValue.
                int value = MinimumValue;

                // Attempt to read input value from textbox.
                if (FilterStyle.Numeric != Filtering || !int.TryParse(Text.Trim(), out value))
                    value = MinimumValue;   // Assume minimum value if parse fails.

                // Pass back the resulting value.
                return value;
            }
        }

        #endregion // Public Properties

        #region Public Members

        /// <summary>
        /// Set the integer value to assume when filtering output.
        /// </summary>
        /// <param name="value"></param>
        public void SetIntegerValue(int value)
        {
            // Values outside the range are ignored without error and the current text is kept.
            if (value >= MinimumValue && value <= MaximumValue)
                Text = value.ToString();
        }

        #endregion // Public  Members

        #region Protected Members

        private const int WM_PASTE = 0x0302;

        /// <summary>
        /// Intercepts the WM_PASTE notification in order to handle the event internally and fire (if any) externally overridden event.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // The filtered text is written back to the clipboard before the base handler runs, so
            // the base paste inserts the filtered text rather than the original.
            if (WM_PASTE == m.Msg)
            {
                _suppressPaste = false;
                OnPaste(new ClipboardEventArgs(Clipboard.GetText()));
                if (_suppressPaste)
                    return;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Determines if the pressed key is a valid numeric character.
        /// </summary>
        /// <param name="keycode"></param>
        /// <returns></returns>
        protected bool IsNumericKey(Keys keycode)
        {
            return ((Keys.D0 <= keycode && Keys.D9 >= keycode) || (Keys.NumPad0 <= keycode && Keys.NumPad9 >= keycode));
        }

        /// <summary>
        /// Handles the WM_KEYDOWN event by validating for valid input keystrokes based on current Filtering style.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Reset on every key down so one rejected key does not block the next.
            _validKeyStroke = true;

            switch (_filtering)
            {
                case FilterStyle.Numeric:
                {
                    // Control combinations pass so copy, paste and select-all keep working; Back
                    // is allowed for deletion. Any other key, including arrows and Delete, is
                    // marked invalid here and only takes effect if it produces a character in
                    // OnKeyPress.
                    if (!IsNumericKey(e.KeyCode) && !e.Control && Keys.Back != e.KeyCode)
                        _validKeyStroke = false;
                }   break;

                case FilterStyle.Custom:
                {
                    // Custom compares only the key code, so a listed key is rejected whatever
                    // modifiers are held.
                    if (_invalidKeys.Contains(e.KeyCode))
                        _validKeyStroke = false;
                }   break;
            }
        }

        /// <summary>
        /// Intercepts the OnKeyPress notification to determine if the current invalid key press should be handled.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            // Character filtering runs for every style after the key-down check, so FileName
            // relies solely on this list.
            if (InvalidChars.Count > 0 && InvalidChars.Contains(e.KeyChar))
                _validKeyStroke = false;

            // Setting Handled stops the character from reaching the text; the flag carries the
            // key-down verdict into this event, which fires after it.
            if (!_validKeyStroke)
            {
                e.Handled = true;

                if (BeepOnInvalidKey)
                    Microsoft.VisualBasic.Interaction.Beep();
            }
        }

        /// <summary>
        /// Performs clipboard data integrity validation before raising ClipboardPaste.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPaste(ClipboardEventArgs e)
        {
            EventHandler<ClipboardEventArgs> eventHandler = ClipboardPaste;

            string clipboardText = e.ClipboardText;

            if (FilterStyle.Numeric == Filtering)
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < clipboardText.Length; i++)
                {
                    // Digits and '.' are kept, so a pasted "1,234.5" becomes "1234.5";
                    // Char.IsDigit also accepts non-ASCII decimal digits.
                    if (Char.IsDigit(clipboardText[i]) || '.' == clipboardText[i])
                        builder.Append(clipboardText[i]);
                }

                // An empty result skips the paste so nothing is inserted and the clipboard is
                // left untouched.
                if (builder.Length > 0)
                    Clipboard.SetText(builder.ToString());
                else
                    _suppressPaste = true;
            }
            else // Custom
            {
                // This branch also serves None and FileName, removing every occurrence of each
                // listed character; with an empty list the text passes through unchanged.
                foreach (char invalidChar in _invalidChars)
                    clipboardText = clipboardText.Replace(invalidChar.ToString(), "");

                if (clipboardText.Length > 0)
                    Clipboard.SetText(clipboardText);
                else
                    _suppressPaste = true;
            }
            

            // Handlers receive the arguments holding the original unfiltered clipboard text, not
            // the filtered result.
            if (eventHandler != null)
                eventHandler(this, e);
        }

        #endregion // Protected Members

        #region Private Members

        /// <summary>
        /// Characters Windows does not allow in a file name; copied into a new list whenever
        /// FileName is selected so edits to the list never change this array.
        /// </summary>
        static private char[] INVALID_FILENAME_CHARS = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        #endregion // Private Members
    }

    /// <summary>
    /// Provides the event arguments for the ClipboardEvent paste notification.
    /// </summary>
    public class ClipboardEventArgs : EventArgs
    {
        /// <summary>
        /// Buffered clipboard text.
        /// </summary>
        public string ClipboardText { get; set; }

        /// <summary>
        /// Initializes a new instance of ClipboardEventArgs
        /// </summary>
        /// <param name="clipboardText"></param>
        public ClipboardEventArgs(string clipboardText)
        {
            ClipboardText = clipboardText;
        }
    }
} //namespace Brimelio.Controls
