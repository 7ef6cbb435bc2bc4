/*
 * Holds one thumbnail bitmap with its source ImageFileData, a selection flag, a dummy flag and an
 * optional ExifDependentData object. Dispose releases the bitmap, unless the thumbnail is a dummy,
 * and also releases the ExifDependentData that is still held.
 */
using System;
using System.Drawing;
using System.IO;
using MiraTo.Imaging;

namespace eTiling.FileSelector
{
	public class ThumbImage : IDisposable
	{
		private Bitmap _image;
		private bool _selected;
		private bool _isDummy;
		private ExifDependentData exif;
		private ImageFileData _srcImageFileData;

		public ThumbImage( Bitmap image , ImageFileData srcImageFileData )
			: this( image , null, srcImageFileData )
		{
		}

		public ThumbImage(Bitmap image, ExifDependentData edd, ImageFileData srcImageFileData )
		{
			_image = image;
			_selected = false;
			_isDummy = false;
			exif = edd;
			_srcImageFileData = srcImageFileData;
		}

		/// <summary>
		/// Loads the bitmap directly from disk and builds the ImageFileData from the path and the
		/// loaded size; exif stays null.
		/// </summary>
		public ThumbImage( string filePath )
		{
			FileInfo fi = new FileInfo( filePath );
			_image = (Bitmap)System.Drawing.Image.FromFile( filePath );
			_selected = false;
			_isDummy = false;
			_srcImageFileData = new ImageFileData( filePath, _image.Size );
		}

		public void Dispose()
		{
			// A dummy keeps its bitmap undisposed and the field set.
			if( !_isDummy && _image != null )
			{
				_image.Dispose();
				_image = null;
			}

			// The using block disposes exif only when it is not null, so one already taken by
			// ExtractExif is left to its new holder.
			using ( this.exif )
			{
			}
		}

		public Bitmap Image
		{
			get
			{
				return _image;
			}
			set
			{
				_image = (Bitmap)value;
			}
		}

		public string Caption
		{
			get
			{
				return _srcImageFileData.Name;
			}
		}

		public bool Selected
		{
			get
			{
				return _selected;
			}
			set
			{
				_selected = value;
			}
		}

		public bool IsDummy
		{
			get
			{
				return _isDummy;
			}
			set
			{
				_isDummy = value;
			}
		}

        public ImageFileData SrcImageFileData
        {
			get
			{
				return _srcImageFileData;
			}
        }

		public ExifDependentData Exif
		{
			set
			{
				this.exif = value;
			}
		}

		/// <summary>
		/// Hands the ExifDependentData to the caller and clears the field, so this object's Dispose
		/// no longer releases it; a second call returns null.
		/// </summary>
		public ExifDependentData ExtractExif()
		{
			ExifDependentData edd = this.exif;
			this.exif = null;

			return edd;
		}
	}
}
