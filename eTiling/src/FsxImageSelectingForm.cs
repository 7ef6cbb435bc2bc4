/*
 * Lists one entry per image of an Fsx100 and shows the selected image in the picture box. The
 * caller passes the file with SetFsx, shows the dialog and reads SelectedIndex after OK. Each
 * selection change loads the image again from the file and disposes the one it replaces.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using eTiling.Imaging;

namespace eTiling
{
    /// <summary>
    /// Picks which page of an FSX file is loaded, showing the chosen page.
    /// </summary>
    internal partial class FsxImageSelectingForm : Form
    {
        private Fsx100 fsx;

        public FsxImageSelectingForm()
        {
            InitializeComponent();
        }

        public int SelectedIndex
        {
            get { return this.listPages.SelectedIndex; }
        }

        public void SetFsx(Fsx100 fsx)
        {
            // Stored before the list changes, because selecting index 0 below raises
            // SelectedIndexChanged, whose handler reads this field to load the first image.
            this.fsx = fsx;
            this.listPages.Items.Clear();
            for (int i = 0; i < fsx.ImageCount; i++)
            {
                this.listPages.Items.Add(string.Format("Image {0}", i + 1));
            }
            this.listPages.SelectedIndex = 0;
        }

        private void listPages_SelectedIndexChanged(object sender, EventArgs e)
        {
            Image old = this.picturePage.Image;
            this.picturePage.Image = this.fsx.GetImage(this.listPages.SelectedIndex);
            if (old != null)
            {
                old.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The image still shown is disposed with the form; earlier ones were disposed by the
            // handler as each was replaced.
            if (disposing && this.picturePage.Image != null)
            {
                this.picturePage.Image.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
