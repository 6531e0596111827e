// Stand-in for the ObjectListView cell renderers (outside code): a renderer draws one cell of
// an owner-drawn ObjectListView from the row object and column it is given.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Brimelio.Controls
{
    /// <summary>Draws a cell: background, then the column's image and text.</summary>
    public class BaseRenderer
    {
        public ObjectListView ListView { get; internal set; }
        public OLVListItem ListItem { get; internal set; }
        public OLVColumn Column { get; internal set; }
        public object RowObject => ListItem?.RowObject;
        public object Aspect => Column?.GetValue(RowObject);
        public bool IsItemSelected => ListItem != null && ListItem.Selected;
        public Font Font => ListItem?.Font ?? ListView?.Font;

        public Color GetForegroundColor()
        {
            if (ListItem != null && !ListItem.Enabled) return SystemColors.GrayText;
            if (IsItemSelected) return ListView.Focused || ListView.UnfocusedSelectedForeColor.IsEmpty ? (ListView.SelectedForeColor.IsEmpty ? SystemColors.HighlightText : ListView.SelectedForeColor) : ListView.UnfocusedSelectedForeColor;
            return ListItem?.ForeColor ?? SystemColors.WindowText;
        }

        public Color GetBackgroundColor()
        {
            if (IsItemSelected) return ListView.Focused || ListView.UnfocusedSelectedBackColor.IsEmpty ? (ListView.SelectedBackColor.IsEmpty ? SystemColors.Highlight : ListView.SelectedBackColor) : ListView.UnfocusedSelectedBackColor;
            return ListItem?.BackColor ?? SystemColors.Window;
        }

        /// <summary>Draws the cell in r.</summary>
        public virtual void Render(Graphics g, Rectangle r)
        {
            DrawBackground(g, r);
            if (ListView.CheckBoxes && Column.Index == 0)
            {
                // The row's own check box, which the list would have drawn in this cell.
                System.Windows.Forms.CheckBoxRenderer.DrawCheckBox(g, new Point(r.X + 2, r.Y + (r.Height - 13) / 2), ListItem.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
                r = Rectangle.FromLTRB(r.X + 18, r.Y, r.Right, r.Bottom);
            }
            DrawImageAndText(g, r, Column.GetImage(RowObject), Column.GetStringValue(RowObject));
        }

        protected void DrawBackground(Graphics g, Rectangle r)
        {
            using (Brush b = new SolidBrush(GetBackgroundColor()))
                g.FillRectangle(b, r);
        }

        /// <summary>Draws an image (an Image, or an index or key into SmallImageList); returns the width used.</summary>
        protected int DrawImage(Graphics g, Rectangle r, object imageSelector)
        {
            Image img = ListView?.ResolveImage(imageSelector);
            if (img == null) return 0;
            g.DrawImage(img, r.X + 1, r.Y + (r.Height - img.Height) / 2, img.Width, img.Height);
            return img.Width + 3;
        }

        protected void DrawImageAndText(Graphics g, Rectangle r, object imageSelector, string text)
        {
            int used = DrawImage(g, r, imageSelector);
            Rectangle tr = new Rectangle(r.X + used + 2, r.Y, Math.Max(0, r.Width - used - 4), r.Height);
            TextFormatFlags align = Column.TextAlign == HorizontalAlignment.Right ? TextFormatFlags.Right
                : Column.TextAlign == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
            TextRenderer.DrawText(g, text ?? "", Font, tr, GetForegroundColor(), align | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        /// <summary>Handles a click in the cell; true when the renderer used it.</summary>
        internal virtual bool HandleClick(Rectangle r, Point p) { return false; }
    }

    /// <summary>Draws a boolean aspect as a check box; a click toggles the value.</summary>
    internal class OlvCheckBoxRenderer : BaseRenderer
    {
        public override void Render(Graphics g, Rectangle r)
        {
            DrawBackground(g, r);
            bool on = Aspect is bool b && b;
            Point p = new Point(r.X + (r.Width - 13) / 2, r.Y + (r.Height - 13) / 2);
            System.Windows.Forms.CheckBoxRenderer.DrawCheckBox(g, p, on ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
        }

        internal override bool HandleClick(Rectangle r, Point p)
        {
            if (ListItem == null || !ListItem.Enabled || !Column.IsEditable) return false;
            Column.PutValue(RowObject, !(Aspect is bool b && b));
            ListView.RefreshObject(RowObject);
            return true;
        }
    }

    /// <summary>Draws up to MaxNumberImages copies of an image, as many as the aspect's share of MinimumValue..MaximumValue.</summary>
    public class MultiImageRenderer : BaseRenderer
    {
        public MultiImageRenderer() { }

        public MultiImageRenderer(object imageSelector, int maxImages, int minValue, int maxValue)
        {
            ImageSelector = imageSelector;
            MaxNumberImages = maxImages;
            MinimumValue = minValue;
            MaximumValue = maxValue;
        }

        public object ImageSelector { get; set; }
        public int MaxNumberImages { get; set; } = 10;
        public int MinimumValue { get; set; }
        public int MaximumValue { get; set; } = 100;

        public override void Render(Graphics g, Rectangle r)
        {
            DrawBackground(g, r);
            Image img = ListView?.ResolveImage(ImageSelector);
            if (img == null || MaximumValue <= MinimumValue) return;
            double v;
            try { v = Convert.ToDouble(Aspect); } catch { return; }
            int n = (int)Math.Round(MaxNumberImages * Math.Max(0, Math.Min(1, (v - MinimumValue) / (MaximumValue - MinimumValue))));
            for (int i = 0; i < n && r.X + 1 + i * img.Width < r.Right; i++)
                g.DrawImage(img, r.X + 1 + i * img.Width, r.Y + (r.Height - img.Height) / 2, img.Width, img.Height);
        }
    }

    /// <summary>Draws the tree column of a TreeListView: indent, expand glyph, lines, image, text.</summary>
    public class TreeRenderer : BaseRenderer
    {
        public const int PIXELS_PER_LEVEL = 16;

        public bool IsShowLines { get; set; } = true;
        public bool IsShowGlyphs { get; set; } = true;
        public Pen LinePen { get; set; } = new Pen(Color.Gray) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
        protected virtual Color GlyphColor => SystemColors.ControlDarkDark;

        internal Rectangle GlyphBounds(Rectangle r)
        {
            int level = ListItem?.IndentLevel ?? 0;
            return new Rectangle(r.X + level * PIXELS_PER_LEVEL + 2, r.Y + (r.Height - 12) / 2, 12, 12);
        }

        public override void Render(Graphics g, Rectangle r)
        {
            DrawBackground(g, r);
            TreeListView tree = ListView as TreeListView;
            Rectangle glyph = GlyphBounds(r);
            if (IsShowLines && ListItem.IndentLevel > 0)
                g.DrawLine(LinePen, glyph.X - PIXELS_PER_LEVEL / 2, r.Y + r.Height / 2, glyph.X + 2, r.Y + r.Height / 2);
            if (IsShowGlyphs && tree != null && tree.CanExpand(RowObject))
            {
                bool open = tree.IsExpanded(RowObject);
                Point c = new Point(glyph.X + 6, glyph.Y + 6);
                Point[] tri = open
                    ? new[] { new Point(c.X - 4, c.Y - 2), new Point(c.X + 4, c.Y - 2), new Point(c.X, c.Y + 3) }
                    : new[] { new Point(c.X - 2, c.Y - 4), new Point(c.X + 3, c.Y), new Point(c.X - 2, c.Y + 4) };
                using (Brush b = new SolidBrush(IsItemSelected ? GetForegroundColor() : GlyphColor))
                    g.FillPolygon(b, tri);
            }
            Rectangle rest = Rectangle.FromLTRB(glyph.Right + 2, r.Y, r.Right, r.Bottom);
            if (ListView.CheckBoxes)
            {
                System.Windows.Forms.CheckBoxRenderer.DrawCheckBox(g, new Point(rest.X, r.Y + (r.Height - 13) / 2), ListItem.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
                rest = Rectangle.FromLTRB(rest.X + 16, r.Y, r.Right, r.Bottom);
            }
            DrawImageAndText(g, rest, Column.GetImage(RowObject), Column.GetStringValue(RowObject));
        }

        internal override bool HandleClick(Rectangle r, Point p)
        {
            TreeListView tree = ListView as TreeListView;
            Rectangle glyph = Rectangle.Inflate(GlyphBounds(r), 2, 2);
            if (tree == null || !glyph.Contains(p) || !tree.CanExpand(RowObject)) return false;
            tree.ToggleExpansion(RowObject);
            return true;
        }
    }
}
