/*
 * A user control that shows a grid of thumbnails by hosting one ThumbnailViewer and framing it
 * with a solid border in a settable color, SteelBlue by default. Selection mode, thumbnail size,
 * item access, adding, inserting, deleting, clearing and cancelling all pass straight through to
 * the viewer. The viewer's selection event is relayed out through the panel's own OnSelectImage
 * event. Resizing invalidates the control so the border is redrawn along the new edges.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;


namespace FileSelector
{
    public class ThumbnailPanel : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.Container components;

        private ThumbnailViewer thumbnailViewer;
        /// <summary>
        /// Read by OnPaint for the border. It is set after InitializeComponent, so it holds
        /// SteelBlue from construction on.
        /// </summary>
        private System.Drawing.Color _borderColor;

        public ThumbnailPanel()
        {
            InitializeComponent();
            _borderColor = System.Drawing.Color.SteelBlue;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// The viewer sits at (1,1) and is 254x254 inside a 256x256 panel, leaving a one-pixel
        /// strip on each side for the border. Anchoring it on all four sides keeps that inset when
        /// the panel is resized.
        /// </summary>
        private void InitializeComponent()
        {
            thumbnailViewer = new FileSelector.ThumbnailViewer();
            this.SuspendLayout();
            // 
            // thumbnailViewer
            // 
            this.thumbnailViewer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.thumbnailViewer.AutoScroll = true;
            this.thumbnailViewer.AutoScrollMinSize = new System.Drawing.Size(64, 0);
            this.thumbnailViewer.BackColor = System.Drawing.SystemColors.Window;
            this.thumbnailViewer.Location = new System.Drawing.Point(1, 1);
            this.thumbnailViewer.MultiSelect = true;
            this.thumbnailViewer.Name = "thumbnailViewer";
            this.thumbnailViewer.Size = new System.Drawing.Size(254, 254);
            this.thumbnailViewer.TabIndex = 0;
            this.thumbnailViewer.ThumbnailSize = 64;
            this.thumbnailViewer.OnSelectImage += new System.EventHandler(this.thumbViewer_OnSelectImage);
            // 
            // ThumbnailPanel
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.thumbnailViewer });
            this.Name = "ThumbnailPanel";
            this.Size = new System.Drawing.Size(256, 256);
            this.ResumeLayout(false);

        }

        #region PUBLIC PROPERTIES

        public bool MultiSelect
        {
            get
            {
                return thumbnailViewer.MultiSelect;
            }
            set
            {
                thumbnailViewer.MultiSelect = value;
            }
        }

        /// <summary>
        /// The setter only stores the color and does not invalidate, so a new color shows at the
        /// next repaint, for example after a resize.
        /// </summary>
        public System.Drawing.Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                _borderColor = value;
            }
        }

        /// <summary>
        /// Read-only. Index checking is left to the viewer's own indexer.
        /// </summary>
        public ThumbImage this[int index]
        {
            get
            {
                return thumbnailViewer[index];
            }
        }

        public int ThumbImageCount
        {
            get
            {
                return thumbnailViewer.ThumbImageCount;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return thumbnailViewer.SelectedIndex;
            }
        }

        public int ThumbnailSize
        {
            get
            {
                return thumbnailViewer.ThumbnailSize;
            }
            set
            {
                thumbnailViewer.ThumbnailSize = value;
            }
        }

        #endregion

        /// <summary>
        /// The viewer selects first. Then the panel raises OnSelectImage itself with a null sender
        /// and null args, so handlers must cope with both being null.
        /// </summary>
        public void SelectImage(int index)
        {
            thumbnailViewer.SelectImage(index);
            if (ef != null)
            {
                ef(null, null);
            }
        }

        public void Add(System.Drawing.Image img, string filePath, string fileName)
        {
            thumbnailViewer.Add(img, filePath, fileName);
        }

        public void AddFileList(string[] fileList)
        {
            thumbnailViewer.AddFileList(fileList);
        }

        public void Insert(int index, System.Drawing.Image img, string filePath, string fileName)
        {
            this.thumbnailViewer.Insert(index, img, filePath, fileName);
        }

        public void AddThumbImage(ThumbImage thumb)
        {
            thumbnailViewer.AddThumbImage(thumb);
        }

        public void DeleteThumbImage(int index)
        {
            thumbnailViewer.DeleteThumbImage(index);
        }

        public void Clear()
        {
            thumbnailViewer.Clear();
        }

        public void CancelAsync()
        {
            thumbnailViewer.CancelAsync();
        }

        #region EVENT

        /// <summary>
        /// Backing delegate for OnSelectImage. It is null while no handler is attached, which is
        /// why each raise checks it first.
        /// </summary>
        private System.EventHandler ef;

        /// <summary>
        /// The Synchronized attribute locks the panel instance during add and remove, so concurrent
        /// subscriptions do not lose a handler while the delegate is being combined.
        /// </summary>
        public event System.EventHandler OnSelectImage
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ef += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ef -= value;
            }
        }


        #endregion


        #region INTERNAL METHODS


        /// <summary>
        /// Passes on the viewer's own sender and args, so here the sender is the ThumbnailViewer,
        /// not this panel.
        /// </summary>
        private void thumbViewer_OnSelectImage(object sender, System.EventArgs e)
        {
            // 登録されているイベントハンドラを実行する
            if (ef != null)
            {
                ef(sender, e);
            }
        }
        #endregion

        protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
        }

        protected override void OnDragEnter(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragDrop(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
        }

        /// <summary>
        /// DrawBorder traces a one-pixel solid line along the edge of ClientRectangle. That edge is
        /// exactly the strip left free around the viewer.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, _borderColor, ButtonBorderStyle.Solid);
            base.OnPaint(e);
        }
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            // Without a full invalidate, only newly exposed areas would repaint, and the border
            // from the old size could stay behind.
            this.Invalidate();
        }

    }
}
