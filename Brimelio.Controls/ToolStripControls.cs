using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    /// <summary>
    /// A tool strip separator drawn as a plain vertical bar in its ForeColor, sized by the designer.
    /// </summary>
    public class TzToolBarSeparator : ToolStripSeparator
    {
        public TzToolBarSeparator() { }

        public TzToolBarSeparator(IContainer container) : this()
        {
            container?.Add(this);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int x = Width / 2;
            using (Pen pen = new Pen(ForeColor))
                e.Graphics.DrawLine(pen, x, Padding.Top, x, Height - Padding.Bottom);
        }
    }

    /// <summary>
    /// The company's flat tool strip look: square edges and no border line under the strip.
    /// </summary>
    public class TzToolStripRenderer : ToolStripProfessionalRenderer
    {
        public TzToolStripRenderer()
        {
            RoundedEdges = false;
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            if (!(e.ToolStrip is ToolStripDropDown))
                return;
            base.OnRenderToolStripBorder(e);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            if (e.Item is TzToolBarSeparator)
                return; // draws itself
            base.OnRenderSeparator(e);
        }
    }

    /// <summary>
    /// Draws the tab headers of a TabControl itself, leaving extra padding around each caption.
    /// </summary>
    public class TabPadding
    {
        private readonly TabControl tabControl;

        public TabPadding(TabControl tabControl)
        {
            this.tabControl = tabControl;
            tabControl.Padding = new Point(tabControl.Padding.X + 6, tabControl.Padding.Y + 2);
            tabControl.DrawMode = TabDrawMode.OwnerDrawFixed;
            tabControl.DrawItem += DrawItem;
        }

        private void DrawItem(object sender, DrawItemEventArgs e)
        {
            TabPage page = tabControl.TabPages[e.Index];
            Rectangle r = e.Bounds;
            bool selected = (e.State & DrawItemState.Selected) != 0;
            using (Brush back = new SolidBrush(selected ? SystemColors.Window : SystemColors.Control))
                e.Graphics.FillRectangle(back, r);
            int x = r.X + 4;
            if (tabControl.ImageList != null && page.ImageIndex >= 0 && page.ImageIndex < tabControl.ImageList.Images.Count)
            {
                tabControl.ImageList.Draw(e.Graphics, x, r.Y + (r.Height - tabControl.ImageList.ImageSize.Height) / 2, page.ImageIndex);
                x += tabControl.ImageList.ImageSize.Width + 2;
            }
            TextRenderer.DrawText(e.Graphics, page.Text, e.Font ?? tabControl.Font, new Rectangle(x, r.Y, r.Right - x, r.Height),
                page.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
