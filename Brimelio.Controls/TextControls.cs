using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    /// <summary>A text box that takes digits only (and spaces when AllowSpace is set).</summary>
    public class NumericTextBox : TextBox
    {
        [DefaultValue(false)]
        public bool AllowSpace { get; set; }

        /// <summary>The digits as a number; 0 when empty or out of range.</summary>
        [Browsable(false)]
        public int IntValue
        {
            get { int v; return int.TryParse(new string(Text.Where(char.IsDigit).ToArray()), out v) ? v : 0; }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && !(AllowSpace && e.KeyChar == ' '))
                e.Handled = true;
        }
    }

    /// <summary>
    /// Four boxes for the parts of an IPv4 address; Text reads and writes "a.b.c.d" (an empty
    /// address reads as "").
    /// </summary>
    public class IPAddressControl : UserControl
    {
        private readonly TextBox[] fields = new TextBox[4];
        private bool settingText;

        public IPAddressControl()
        {
            BackColor = SystemColors.Window;
            FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty, BackColor = Color.Transparent };
            for (int i = 0; i < 4; i++)
            {
                TextBox f = new TextBox { BorderStyle = BorderStyle.None, MaxLength = 3, Width = 28, TextAlign = HorizontalAlignment.Center, Margin = new Padding(1, 2, 0, 0) };
                int index = i;
                f.KeyPress += (s, e) => FieldKeyPress(index, e);
                f.TextChanged += (s, e) => { if (f.Text.Length == 3 && index < 3 && f.Focused) fields[index + 1].Focus(); if (!settingText) OnTextChanged(EventArgs.Empty); };
                f.KeyDown += (s, e) => OnKeyDown(e);
                fields[i] = f;
                flow.Controls.Add(f);
                if (i < 3)
                    flow.Controls.Add(new Label { Text = ".", AutoSize = true, Margin = new Padding(0, 2, 0, 0) });
            }
            Controls.Add(flow);
            BorderStyle = BorderStyle.Fixed3D;
            Size = new Size(130, 20);
        }

        [DefaultValue(false)]
        public bool AllowInternalTab { get; set; }

        /// <summary>Keeps the control the height of one text line.</summary>
        [DefaultValue(false)]
        public bool AutoHeight
        {
            get { return autoHeight; }
            set { autoHeight = value; if (value) Height = fields[0].PreferredHeight + 6; }
        }
        private bool autoHeight;

        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return fields[0].ReadOnly; }
            set { foreach (TextBox f in fields) { f.ReadOnly = value; f.BackColor = BackColor; } }
        }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return fields.All(f => f.Text.Length == 0) ? "" : string.Join(".", fields.Select(f => f.Text.Length == 0 ? "0" : f.Text)); }
            set
            {
                string[] parts = (value ?? "").Trim().Split('.');
                settingText = true;
                for (int i = 0; i < 4; i++)
                    fields[i].Text = i < parts.Length ? parts[i].Trim() : "";
                settingText = false;
                OnTextChanged(EventArgs.Empty);
            }
        }

        public void Clear()
        {
            Text = "";
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            foreach (TextBox f in fields) if (f != null) f.BackColor = BackColor;
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            foreach (TextBox f in fields) if (f != null) f.ForeColor = ForeColor;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // With AllowInternalTab, Tab walks the four parts before leaving the control.
            if (AllowInternalTab && (keyData & Keys.KeyCode) == Keys.Tab)
            {
                int i = Array.FindIndex(fields, f => f.Focused);
                int next = (keyData & Keys.Shift) != 0 ? i - 1 : i + 1;
                if (i >= 0 && next >= 0 && next < 4) { fields[next].Focus(); fields[next].SelectAll(); return true; }
            }
            return base.ProcessDialogKey(keyData);
        }

        private void FieldKeyPress(int index, KeyPressEventArgs e)
        {
            if (e.KeyChar == '.')
            {
                e.Handled = true;
                if (index < 3 && fields[index].Text.Length > 0) { fields[index + 1].Focus(); fields[index + 1].SelectAll(); }
            }
            else if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
                e.Handled = true;
            else if (char.IsDigit(e.KeyChar))
            {
                TextBox f = fields[index];
                string next = f.Text.Remove(f.SelectionStart, f.SelectionLength).Insert(f.SelectionStart, e.KeyChar.ToString());
                if (int.Parse(next) > 255) e.Handled = true;
            }
            else if (e.KeyChar == '\b' && index > 0 && fields[index].SelectionStart == 0 && fields[index].SelectionLength == 0)
                fields[index - 1].Focus();
        }
    }
}
