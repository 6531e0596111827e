/*
 * Draws a check box in a property grid cell for a ThinClient. The box is ticked when the client's
 * WLAN flag is true. GetPaintValueSupported returns true, which is what makes the grid call
 * PaintValue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Brimelio.Manager.Common
{
    [Serializable()]
    public class WirelessPropertyGridCheckBox : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context) { return true; }

        public override void PaintValue(PaintValueEventArgs e)
        {
            // The cast throws if the grid's selected object is not a ThinClient.
            ThinClient tc = (ThinClient)e.Context.Instance;
            if (tc.WLAN == true)
            {
                ControlPaint.DrawCheckBox(e.Graphics, e.Bounds, ButtonState.Checked);
            }
            else
            {
                ControlPaint.DrawCheckBox(e.Graphics, e.Bounds, ButtonState.Normal);
            }
        }
    }
}
