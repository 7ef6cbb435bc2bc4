/*
 * A user control that hosts a single ThumbnailViewer and passes its list, selection and loading
 * members straight through to it. Selection events raised by the viewer are re-raised as this
 * control's own OnSelectImage. The viewer sits one pixel in from each edge, and OnPaint draws a
 * solid border in BorderColor in that margin. The constructor must call InitializeComponent before
 * any member that touches thumbnailViewer.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MiraTo.Imaging;

namespace eTiling.FileSelector
{
	public class ThumbnailPanel : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		private eTiling.FileSelector.ThumbnailViewer thumbnailViewer;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// The 254x254 viewer at (1,1) inside the 256x256 panel leaves a one-pixel margin for the
		/// border, and anchoring on all four sides keeps that margin when the panel is resized.
		/// </summary>
		private void InitializeComponent()
		{
			this.thumbnailViewer = new eTiling.FileSelector.ThumbnailViewer();
			this.SuspendLayout();
			// 
			// thumbnailViewer
			// 
			this .thumbnailViewer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles .Top | System.Windows.Forms.AnchorStyles .Bottom)
				| System.Windows.Forms.AnchorStyles .Left)
				| System.Windows.Forms.AnchorStyles .Right)));
			this.thumbnailViewer.AutoScroll = true;
			this.thumbnailViewer.AutoScrollMinSize = new System.Drawing.Size(64, 0);
			this.thumbnailViewer.BackColor = System.Drawing.SystemColors.Window;
			this.thumbnailViewer.Location = new System.Drawing.Point(1, 1);
			this.thumbnailViewer.MultiSelect = true;
			this.thumbnailViewer.Name = "thumbnailViewer";
			this.thumbnailViewer.Size = new System.Drawing.Size(254, 254);
			this.thumbnailViewer.TabIndex = 0;
			this.thumbnailViewer.ThumbnailSize = 64;
			this.thumbnailViewer .OnSelectImage += new EventHandler<MouseEventArgs>( thumbViewer_OnSelectImage );
			// 
			// ThumbnailPanel
			// 
			this.Controls.Add(this.thumbnailViewer);
			this.Name = "ThumbnailPanel";
			this.Size = new System.Drawing.Size(256, 256);
			this.ResumeLayout(false);
		}
		#endregion
		#region ContorolPorocess
		public ThumbnailPanel()
		{
			InitializeComponent();
			// Set after InitializeComponent, so this default replaces whatever the designer code
			// set.
			this._borderColor = Color.SteelBlue;
		}

		public event EventHandler<MouseEventArgs> OnSelectImage;

		public bool MultiSelect
		{
			set
			{
				this.thumbnailViewer.MultiSelect = value;
			}
			get
			{
				return this.thumbnailViewer.MultiSelect;
			}
		}

		private Color _borderColor;
		public Color BorderColor
		{
			get
			{
				return this._borderColor; ;
			}
			set
			{
				this._borderColor = value;
			}
		}
		#endregion
		public ThumbImage this[ int index ]
		{
			get
			{
				return thumbnailViewer[ index ];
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

		/// <summary>
		/// A programmatic selection notifies subscribers just as a mouse selection does, but with a
		/// null sender and null MouseEventArgs, so handlers must not rely on either.
		/// </summary>
		public void SelectImage( int index )
		{
			thumbnailViewer.SelectImage( index );
			if( OnSelectImage != null )
			{
				OnSelectImage( null, null );
			}
		}



		public void AddList( Image[] imgList, ImageFileData[] srcImageFileDataList )
		{
			this.thumbnailViewer.AddList( imgList, srcImageFileDataList );
		}
		public void AddFileList( ImageFileData[] fileList )
		{
			this.thumbnailViewer.AddFileList( fileList );
		}

		public void AddList( object[] items )
		{
			this.thumbnailViewer.AddList( items );
		}
	
		public void Insert( int index, Image img, ImageFileData srcImageFileData )
		{
			this.thumbnailViewer.Insert( index , img , srcImageFileData );
		}

		public void DeleteThumbImage( int index )
		{
			thumbnailViewer.DeleteThumbImage( index );
		}

		public ThumbImage[] ExtractThumbImages()
		{
			return thumbnailViewer.ExtractThumbImages();
		}

		public void Clear()
		{
			thumbnailViewer.Clear();
		}

		public void StopImageLoading()
		{
			thumbnailViewer.StopImageLoading();
		}

		public void RestartImageLoading()
		{
			thumbnailViewer.RestartImageLoading();
		}

		/// <summary>
		/// Passes on the viewer's own sender and mouse arguments unchanged.
		/// </summary>
		private void thumbViewer_OnSelectImage( object sender, MouseEventArgs e )
		{
			if( OnSelectImage != null )
			{
				OnSelectImage( sender, e );
			}
		}
	
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver ( drgevent );
		}
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter ( drgevent );
		}
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop ( drgevent );
		}
		protected override void OnPaint( PaintEventArgs e )
		{
			// The border is drawn before base painting, along the edges of the current client
			// rectangle.
			ControlPaint.DrawBorder( e.Graphics, this.ClientRectangle, _borderColor, ButtonBorderStyle.Solid );
			base.OnPaint ( e );
		}

		protected override void OnResize( EventArgs e )
		{
			base.OnResize ( e );
			// Invalidates the whole control so the border is redrawn along the new edges rather
			// than only in newly exposed areas.
			Invalidate();
		}

	}
}
