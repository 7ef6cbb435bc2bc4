using System;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.Imaging;

namespace eTiling
{
    /// <summary>
    /// Asks whether the texture of 3D data files is their colour image or their light image,
    /// showing the colour image of the first file.
    /// </summary>
    public class TextureImageSelectingForm : Form
    {
        private readonly PictureBox pictureColor = new PictureBox { Location = new Point(8, 8), Size = new Size(320, 240), BorderStyle = BorderStyle.FixedSingle, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly RadioButton radioColor = new RadioButton { Text = "Color image", Location = new Point(8, 256), Size = new Size(150, 20), Checked = true };
        private readonly RadioButton radioLight = new RadioButton { Text = "Light image", Location = new Point(8, 280), Size = new Size(150, 20) };

        public TextureImageSelectingForm()
        {
            Text = "Texture image";
            ClientSize = new Size(336, 340);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Button ok = new Button { Text = "OK", Location = new Point(172, 306), Size = new Size(75, 26), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(253, 306), Size = new Size(75, 26), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { pictureColor, radioColor, radioLight, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public bool UseColorImage
        {
            get { return radioColor.Checked; }
        }

        /// <summary>Shows the colour image of the data file.</summary>
        public void SetDataFile(string path)
        {
            pictureColor.Image = LoadTexture(path);
        }

        /// <summary>The colour image of a VK1 file.</summary>
        public static Bitmap LoadVk1ColorImage(string path)
        {
            return LoadTexture(path);
        }

        private static Bitmap LoadTexture(string path)
        {
            IntPtr image = ImageFileLoader.LoadTextureImage(path);
            try
            {
                return TilingUtility.ImageDataToBitmap(image);
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(image);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && pictureColor.Image != null)
            {
                pictureColor.Image.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
