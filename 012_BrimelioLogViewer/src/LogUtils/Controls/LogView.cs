using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.LogViewer.LogUtils.Controls
{
    /// <summary>
    /// Read-only view of the parsed log: one line per log line, coloured by the level of its entry
    /// with the colours of the preferences; find, find next/previous and go to line.
    /// </summary>
    public class LogView : RichTextBox
    {
        public LogView()
        {
            ReadOnly = true;
            WordWrap = false;
            HideSelection = false;
            DetectUrls = false;
            ScrollBars = RichTextBoxScrollBars.Both;
        }

        public int LineCount
        {
            get { return TextLength == 0 ? 0 : Lines.Length; }
        }

        /// <summary>Index of the line shown at the top.</summary>
        public int FirstVisibleLine
        {
            get { return GetLineFromCharIndex(GetCharIndexFromPosition(new Point(1, 1))); }
            set { ScrollToLine(value, false); }
        }

        /// <summary>Index of the line shown in the middle.</summary>
        public int CenterVisibleLine
        {
            get { return GetLineFromCharIndex(GetCharIndexFromPosition(new Point(1, ClientSize.Height / 2))); }
            set { ScrollToLine(value, true); }
        }

        /// <summary>Vertical scroll position, in lines.</summary>
        public int VScrollPos
        {
            get { return FirstVisibleLine; }
            set { FirstVisibleLine = value; }
        }

        /// <summary>Horizontal scroll position, in pixels.</summary>
        public int HScrollPos
        {
            get { return TextLength == 0 ? 0 : Math.Max(0, -GetPositionFromCharIndex(GetFirstCharIndexFromLine(FirstVisibleLine)).X); }
            set {
                if (TextLength == 0)
                    return;
                int first = GetFirstCharIndexFromLine(FirstVisibleLine);
                int column = value / Math.Max(1, TextRenderer.MeasureText("x", Font).Width);
                Select(Math.Min(first + column, TextLength), 0);
                ScrollToCaret();
            }
        }

        void ScrollToLine(int line, bool center)
        {
            if (line < 0 || line >= LineCount)
                return;
            // Going to the end first makes the caret scroll upward, so the line lands at the top.
            Select(TextLength, 0);
            ScrollToCaret();
            int visible = Math.Max(1, ClientSize.Height / Math.Max(1, Font.Height));
            int top = center ? Math.Max(0, line - visible / 2) : line;
            Select(GetFirstCharIndexFromLine(top), 0);
            ScrollToCaret();
            Select(GetFirstCharIndexFromLine(line), 0);
        }

        public void SetData(List<string> lines, List<EntryLevel> script)
        {
            Text = string.Join("\n", lines.ToArray());
            var settings = Properties.Settings.Default;
            int start = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                EntryLevel level = i < script.Count ? script[i] : EntryLevel.Normal;
                if (level != EntryLevel.Normal)
                {
                    Select(start, lines[i].Length);
                    SelectionColor = level == EntryLevel.Error ? settings.ErrorColor : level == EntryLevel.Warning ? settings.WarningColor : settings.DebugColor;
                }
                start += lines[i].Length + 1;
            }
            Select(0, 0);
        }

        public void GoToLastLine()
        {
            Select(TextLength, 0);
            ScrollToCaret();
        }

        /// <summary>Asks for the text to find, then finds its next occurrence.</summary>
        public void Find(FindData findData)
        {
            using (var dlg = new Form() { Text = "Find", FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ClientSize = new Size(330, 70), StartPosition = FormStartPosition.CenterParent })
            {
                var text = new TextBox() { Text = findData.Text, Location = new Point(10, 10), Width = 220 };
                var matchCase = new CheckBox() { Text = "Match case", Checked = findData.MatchCase, Location = new Point(10, 40), AutoSize = true };
                var ok = new Button() { Text = "Find Next", DialogResult = DialogResult.OK, Location = new Point(240, 8) };
                var cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(240, 38) };
                dlg.Controls.AddRange(new Control[] { text, matchCase, ok, cancel });
                dlg.AcceptButton = ok;
                dlg.CancelButton = cancel;
                if (dlg.ShowDialog(FindForm()) != DialogResult.OK || text.Text.Length == 0)
                    return;
                findData.Text = text.Text;
                findData.MatchCase = matchCase.Checked;
            }
            FindNext(findData);
        }

        public void FindNext(FindData findData)
        {
            FindText(findData, false);
        }

        public void FindPrevious(FindData findData)
        {
            FindText(findData, true);
        }

        void FindText(FindData findData, bool reverse)
        {
            if (string.IsNullOrEmpty(findData.Text))
            {
                Find(findData);
                return;
            }

            RichTextBoxFinds options = findData.MatchCase ? RichTextBoxFinds.MatchCase : RichTextBoxFinds.None;
            int index = reverse
                ? (SelectionStart > 0 ? Find(findData.Text, 0, SelectionStart, options | RichTextBoxFinds.Reverse) : -1)
                : Find(findData.Text, Math.Min(SelectionStart + SelectionLength, TextLength), TextLength, options);
            if (index < 0)
                MessageBox.Show(FindForm(), "Cannot find \"" + findData.Text + "\".", "Find", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
            {
                Select(index, findData.Text.Length);
                ScrollToCaret();
            }
        }

        /// <summary>Asks for a line number and moves to that line.</summary>
        public void GoToLine()
        {
            using (var dlg = new Form() { Text = "Go To Line", FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ClientSize = new Size(250, 45), StartPosition = FormStartPosition.CenterParent })
            {
                var line = new NumericUpDown() { Minimum = 1, Maximum = Math.Max(1, LineCount), Value = Math.Min(Math.Max(1, LineCount), GetLineFromCharIndex(SelectionStart) + 1), Location = new Point(10, 10), Width = 140 };
                var ok = new Button() { Text = "Go To", DialogResult = DialogResult.OK, Location = new Point(160, 8) };
                dlg.Controls.AddRange(new Control[] { line, ok });
                dlg.AcceptButton = ok;
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                    CenterVisibleLine = (int)line.Value - 1;
            }
        }
    }
}
