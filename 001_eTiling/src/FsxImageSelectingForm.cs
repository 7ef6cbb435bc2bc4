using System.Drawing;
using System.Windows.Forms;
using eTiling.Imaging;

namespace eTiling
{
    /// <summary>
    /// Picks which page of an FSX file is loaded, showing the chosen page.
    /// </summary>
    internal class FsxImageSelectingForm : Form
    {
        private readonly ListBox listPages = new ListBox { Location = new Point(8, 8), Size = new Size(100, 240) };
        private readonly PictureBox picturePage = new PictureBox { Location = new Point(116, 8), Size = new Size(320, 240), BorderStyle = BorderStyle.FixedSingle, SizeMode = PictureBoxSizeMode.Zoom };
        private Fsx100 fsx;

        public FsxImageSelectingForm()
        {
            Text = "Select the image";
            ClientSize = new Size(444, 290);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Button ok = new Button { Text = "OK", Location = new Point(280, 256), Size = new Size(75, 26), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(361, 256), Size = new Size(75, 26), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { listPages, picturePage, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            listPages.SelectedIndexChanged += delegate
            {
                Image old = picturePage.Image;
                picturePage.Image = fsx.GetImage(listPages.SelectedIndex);
                if (old != null)
                {
                    old.Dispose();
                }
            };
        }

        public int SelectedIndex
        {
            get { return listPages.SelectedIndex; }
        }

        public void SetFsx(Fsx100 fsx)
        {
            this.fsx = fsx;
            listPages.Items.Clear();
            for (int i = 0; i < fsx.ImageCount; i++)
            {
                listPages.Items.Add(string.Format("Image {0}", i + 1));
            }
            listPages.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && picturePage.Image != null)
            {
                picturePage.Image.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
