/*
 * Combo box whose items are drawn as the ImageList image of the same index, scaled to the row
 * height, followed by the item text. List rows are drawn through OnDrawItem.
 * DrawSelectedItemContents serves CustomComboBoxNativeWindow, which calls it when painting the
 * closed box of this type.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace eTiling.CustomControls
{
    public class CustomImageComboBox : CustomComboBox
    {
        public CustomImageComboBox()
            : base()
        {
            // Forces list style and fixed owner-draw, so every row goes through OnDrawItem.
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        public ImageList ImageList { get; set; }

        public void DrawSelectedItemContents(Graphics g, Rectangle bounds, Color foreColor)
        {
            // Nothing is drawn while no item is selected.
            if (SelectedIndex >= 0)
            {
                DrawItemContents(g, bounds, foreColor, SelectedIndex);
            }
        }

        private void DrawItemContents(Graphics g,Rectangle bounds, Color foreColor, int index)
        {
            if (ImageList != null)
            {
                // An index past the end of the image list, or a null entry, draws text only.
                Image image = index < ImageList.Images.Count ? ImageList.Images[index] : null; // 透過画像が設定されていない箇所は null
                if (image != null)
                {
                    Size srcImageSize = image.Size;
                    // The width scales with the height to keep the aspect ratio; a 16×16 image in
                    // a 24-pixel row becomes 24×24.
                    double heightMagnification = (double)bounds.Height / srcImageSize.Height;
                    Size resizedImageSize = new Size((int)Math.Round(srcImageSize.Width * heightMagnification), bounds.Height);
                    Rectangle resizedImageBounds = new Rectangle(bounds.Left, bounds.Top, resizedImageSize.Width, resizedImageSize.Height);
                    // Interpolation and pixel offset are restored in finally because the Graphics
                    // belongs to the caller.
                    InterpolationMode oldIM = g.InterpolationMode;
                    PixelOffsetMode oldPOM = g.PixelOffsetMode;
                    try
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        g.DrawImage(image, resizedImageBounds, new Rectangle(0, 0, srcImageSize.Width, srcImageSize.Height), GraphicsUnit.Pixel);
                    }
                    finally
                    {
                        g.InterpolationMode = oldIM;
                        g.PixelOffsetMode = oldPOM;
                    }

                    // The text goes after the image: bounds moves right by
                    // resizedImageBounds.Right.
                    bounds.Offset(resizedImageBounds.Right, 0);
                }
            }

            string value = Convert.ToString(Items[index]);

            // Go ahead and draw the text.
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            using (Brush brush = new SolidBrush(foreColor))
            {
                g.DrawString(value, Font, brush, bounds.Location, StringFormat.GenericTypographic);
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);

            Graphics graphics = e.Graphics;
            Rectangle bounds = e.Bounds;

            // Draw the background
            e.DrawBackground();
            // Draw focus
            e.DrawFocusRectangle();

            // Index is -1 when there is no item to draw, so only the background and focus
            // rectangle are painted.
            if (e.Index >= 0)
            {
                DrawItemContents(graphics, bounds, e.ForeColor, e.Index);
            }
        }
    }
}
