/*
 * Context menu that, once its handle exists, swaps its font for the system menu font scaled by
 * ApplicationScale.FontScale, keeping the family and style; a new Font is built on every handle
 * creation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace eTiling.CustomControls
{
    public class CustomContextMenuStrip : ContextMenuStrip
    {
        public CustomContextMenuStrip()
        {

        }

        public CustomContextMenuStrip(System.ComponentModel.IContainer container)
           : base(container)
        {

        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            Font sysFont = SystemFonts.MenuFont;
            Font = new Font(sysFont.FontFamily, (float)(sysFont.Size * ApplicationScale.FontScale), sysFont.Style);
        }
    }
}
