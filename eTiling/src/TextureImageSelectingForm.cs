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
    public partial class TextureImageSelectingForm : Form
    {
        public TextureImageSelectingForm()
        {
            InitializeComponent();
        }

        public bool UseColorImage
        {
            get { return this.radioColor.Checked; }
        }

        /// <summary>Shows the colour image of the data file.</summary>
        public void SetDataFile(string path)
        {
            this.pictureColor.Image = LoadTexture(path);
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
            if (disposing && this.pictureColor.Image != null)
            {
                this.pictureColor.Image.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
