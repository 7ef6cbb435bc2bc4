/*
 * Holds one thumbnail bitmap with its file path, display name, selection and dummy flags, and
 * optionally EXIF data. Dispose releases the bitmap unless the instance is marked dummy, and
 * releases the EXIF data unless ExtractExif has already taken it.
 */
using System;

using System.IO;
using System.Drawing;

namespace FileSelector
{
	/// <summary>
	/// Class of Thumbnail image data.
	/// </summary>
	public class ThumbImage : IDisposable
	{
		private Bitmap _image;
		private bool _selected;
		private string _filePath;
		private string _fileName;
		private bool _isDummy;
		private MiraTo.Imaging.ExifDependentData exif;

		public ThumbImage(Bitmap image, string filePath, string fileName)
			: this(image, filePath, fileName, null)
		{
		}

		public ThumbImage(Bitmap image, string filePath, string fileName, MiraTo.Imaging.ExifDependentData edd)
		{
			_image = image;
			_filePath = filePath;
			_fileName = fileName;
			_selected = false;
			_isDummy = false;

			exif = edd;
		}

		/// <summary>
		/// Loads the bitmap from disk, keeps the file name without its directory, and attaches no
		/// EXIF data.
		/// </summary>
		public ThumbImage(string fileName)
		{
			System.IO.FileInfo fileinfo = new System.IO.FileInfo(fileName);

			_image = (Bitmap)Bitmap.FromFile(fileName);
			_filePath = fileName;
			_fileName = fileinfo.Name;
			_selected = false;
			_isDummy = false;
		}

		public void Dispose()
		{
			if(!_isDummy)
				_image.Dispose();

			// A using block on null does nothing, so only EXIF data still held here is disposed.
			using(exif) { }
				
		}

		public Bitmap Image
		{
			get { return _image; }
			set { _image = value; }
		}

		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		public string FilePath
		{
			get { return _filePath; }
			set { _filePath = value; }
		}

		public bool Selected
		{
			get { return _selected; }
			set { _selected = value; }
		}

		public bool IsDummy
		{
			get { return _isDummy; }
			set { _isDummy = value; }
		}

		// 当該インスタンスが保持する、EXIFデータを返す。
		public MiraTo.Imaging.ExifDependentData ExtractExif()
		{
			// Hands ownership to the caller by clearing the field, so Dispose skips it and a later
			// call returns null.
			MiraTo.Imaging.ExifDependentData e = exif;

			exif = null;

			return e;
		}
	}
}
