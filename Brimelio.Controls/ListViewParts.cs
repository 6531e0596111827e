using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    /// <summary>
    /// Sorts a FastObjectListView by its primary sort column and, within equal values, by its
    /// secondary sort column (the default source sorts by the primary column only).
    /// </summary>
    public class CustomSortingDataSource : FastObjectListDataSource
    {
        public CustomSortingDataSource(FastObjectListView listView) : base(listView) { }

        public override void Sort(List<object> models, OLVColumn column, SortOrder order)
        {
            if (column == null || order == SortOrder.None) return;
            StableSort(models, new ModelObjectComparer(column, order, listView.SecondarySortColumn, listView.SecondarySortOrder));
        }
    }

    /// <summary>The tree column renderer for the dark-themed tree lists: light glyphs, no lines.</summary>
    public class DarkTreeRenderer : TreeRenderer
    {
        protected override Color GlyphColor => Color.Silver;
    }

    /// <summary>
    /// Draws a recovery status cell: a status holding a percentage ("Restoring 45%") is drawn as
    /// a progress bar with the text over it; any other status as plain text.
    /// </summary>
    public class RcvProgressBarRenderer : BaseRenderer
    {
        private static readonly Regex Percent = new Regex(@"(\d{1,3})\s*%");

        public override void Render(Graphics g, Rectangle r)
        {
            string text = Column.GetStringValue(RowObject);
            Match m = Percent.Match(text);
            if (!m.Success)
            {
                base.Render(g, r);
                return;
            }
            DrawBackground(g, r);
            int pct = System.Math.Min(100, int.Parse(m.Groups[1].Value));
            Rectangle bar = Rectangle.Inflate(r, -2, -2);
            if (ProgressBarRenderer.IsSupported)
            {
                ProgressBarRenderer.DrawHorizontalBar(g, bar);
                ProgressBarRenderer.DrawHorizontalChunks(g, new Rectangle(bar.X + 1, bar.Y + 1, (bar.Width - 2) * pct / 100, bar.Height - 2));
            }
            else
            {
                g.DrawRectangle(SystemPens.ControlDark, bar);
                g.FillRectangle(Brushes.LimeGreen, bar.X + 1, bar.Y + 1, (bar.Width - 1) * pct / 100, bar.Height - 1);
            }
            TextRenderer.DrawText(g, text, Font, bar, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
