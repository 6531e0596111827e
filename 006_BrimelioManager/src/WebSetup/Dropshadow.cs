using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Manager.WebSetup
{
    /// <summary>
    /// A borderless window of the shadow colour kept behind a form: offset by ShadowH/ShadowV
    /// and grown on each side by ShadowBlur + ShadowSpread.
    /// </summary>
    public class Dropshadow : Form
    {
        private readonly Form owner;

        public int ShadowV { get; set; }
        public int ShadowH { get; set; }
        public int ShadowBlur { get; set; }
        public int ShadowSpread { get; set; }
        public Color ShadowColor { get; set; } = Color.Black;

        public Dropshadow(Form owner)
        {
            this.owner = owner;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Opacity = 0.5;
            owner.LocationChanged += (s, e) => RefreshShadow(false);
            owner.SizeChanged += (s, e) => RefreshShadow(false);
            owner.VisibleChanged += (s, e) => RefreshShadow(false);
            owner.FormClosed += (s, e) => Close();
        }

        protected override bool ShowWithoutActivation => true;

        /// <summary>
        /// Puts the shadow behind the form again; with redraw it is repainted too.
        /// </summary>
        public void RefreshShadow(bool redraw)
        {
            var grow = ShadowBlur + ShadowSpread;
            var bounds = owner.Bounds;
            bounds.Offset(ShadowH, ShadowV);
            bounds.Inflate(grow, grow);
            Bounds = bounds;
            BackColor = ShadowColor;

            if (owner.Visible && !Visible)
            {
                Show();
                owner.BringToFront();
            }
            else if (!owner.Visible && Visible)
                Hide();

            if (redraw)
                Invalidate();
        }
    }
}
