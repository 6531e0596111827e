using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    /// <summary>The sides of a panel that get a border line.</summary>
    [Flags]
    public enum BorderSide
    {
        None = 0,
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8
    }

    internal static class BorderPainter
    {
        public static void Paint(Graphics g, Rectangle r, BorderSide sides)
        {
            Pen pen = SystemPens.ControlDark;
            if ((sides & BorderSide.Left) != 0) g.DrawLine(pen, 0, 0, 0, r.Height - 1);
            if ((sides & BorderSide.Top) != 0) g.DrawLine(pen, 0, 0, r.Width - 1, 0);
            if ((sides & BorderSide.Right) != 0) g.DrawLine(pen, r.Width - 1, 0, r.Width - 1, r.Height - 1);
            if ((sides & BorderSide.Bottom) != 0) g.DrawLine(pen, 0, r.Height - 1, r.Width - 1, r.Height - 1);
        }
    }

    /// <summary>A panel with a border line on the chosen side(s).</summary>
    public class DividerPanel : Panel
    {
        private Border3DSide borderSide = Border3DSide.Bottom;

        [DefaultValue(Border3DSide.Bottom)]
        public Border3DSide BorderSide
        {
            get { return borderSide; }
            set { borderSide = value; Invalidate(); }
        }

        public DividerPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            BorderPainter.Paint(e.Graphics, ClientRectangle, (BorderSide)((int)borderSide & 15));
        }
    }

    /// <summary>A dialog banner showing a bold title over a description line.</summary>
    public class HeaderPanel : Panel
    {
        private string title = "", description = "";

        public string Title { get { return title; } set { title = value ?? ""; Invalidate(); } }
        public string Description { get { return description; } set { description = value ?? ""; Invalidate(); } }

        public HeaderPanel()
        {
            BackColor = SystemColors.Window;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, title, bold, new Point(12, 8), ForeColor);
                int y = 10 + TextRenderer.MeasureText(title.Length > 0 ? title : "X", bold).Height;
                TextRenderer.DrawText(e.Graphics, description, Font, new Rectangle(24, y, Width - 36, Height - y), ForeColor, TextFormatFlags.WordBreak);
            }
            BorderPainter.Paint(e.Graphics, ClientRectangle, BorderSide.Bottom);
        }
    }

    /// <summary>One page of a PanelManager; its Text names it.</summary>
    public class ManagedPanel : Panel
    {
        public ManagedPanel()
        {
            Dock = DockStyle.Fill;
        }
    }

    /// <summary>The ManagedPanels of a PanelManager, in the order they were added.</summary>
    public class ManagedPanelCollection : IEnumerable<ManagedPanel>
    {
        private readonly PanelManager owner;
        internal ManagedPanelCollection(PanelManager owner) { this.owner = owner; }

        private List<ManagedPanel> List => owner.Controls.OfType<ManagedPanel>().ToList();

        public int Count => List.Count;
        public ManagedPanel this[int index] => List[index];
        public ManagedPanel this[string name] => List.FirstOrDefault(p => p.Name == name);
        public bool Contains(ManagedPanel panel) => List.Contains(panel);
        public int IndexOf(ManagedPanel panel) => List.IndexOf(panel);
        public IEnumerator<ManagedPanel> GetEnumerator() => List.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Holds ManagedPanels like the pages of a wizard and shows only the selected one.
    /// </summary>
    public class PanelManager : Control
    {
        private ManagedPanel selectedPanel;
        private BorderSide borderSides = BorderSide.None;

        public event EventHandler SelectedIndexChanged;

        public PanelManager()
        {
            Panels = new ManagedPanelCollection(this);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        [Browsable(false)]
        public ManagedPanelCollection Panels { get; }

        [DefaultValue(BorderSide.None)]
        public BorderSide BorderSides
        {
            get { return borderSides; }
            set { borderSides = value; Padding = new Padding((value & BorderSide.Left) != 0 ? 1 : 0, (value & BorderSide.Top) != 0 ? 1 : 0, (value & BorderSide.Right) != 0 ? 1 : 0, (value & BorderSide.Bottom) != 0 ? 1 : 0); Invalidate(); }
        }

        public int LastIndex => Panels.Count - 1;

        public ManagedPanel SelectedPanel
        {
            get { return selectedPanel; }
            set
            {
                if (value == selectedPanel) return;
                selectedPanel = value;
                foreach (ManagedPanel p in Panels)
                    p.Visible = p == value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SelectedIndex
        {
            get { return selectedPanel == null ? -1 : Panels.IndexOf(selectedPanel); }
            set { SelectedPanel = (value >= 0 && value < Panels.Count) ? Panels[value] : null; }
        }

        public void InsertPanel(int index, ManagedPanel panel)
        {
            panel.Visible = false;
            Controls.Add(panel);
            Controls.SetChildIndex(panel, index);
        }

        public void RemovePanel(ManagedPanel panel)
        {
            if (panel == selectedPanel) SelectedPanel = null;
            Controls.Remove(panel);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is ManagedPanel)
                e.Control.Visible = e.Control == selectedPanel;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            BorderPainter.Paint(e.Graphics, ClientRectangle, borderSides);
        }
    }
}
