/*
 * Holds one image placed in a tiled layout: a file-mapped DIB plus its offset, its selection,
 * visibility and frame settings, its source file data and optional EXIF-based measurement data.
 * Width, height, pixel format, palette and stride are copied from the DIB by ReplaceFMDib and are
 * what Size and Bounds report. ImageChanged is raised whenever the DIB is swapped or extracted.
 * Dispose releases the DIB and EXIF objects this instance holds, while ExtractFileMapDIB hands the
 * DIB to the caller so that Dispose no longer touches it.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;

namespace MiraTo.Imaging
{
	public class ThumbDibImage
	{
		/// <summary>
		/// Static event hub for offset and target changes; it is marked Obsolete, so using it
		/// produces compiler warnings.
		/// </summary>
		[Obsolete]
		public static class OffsetWatcher
		{
			public static event EventHandler OffsetChanged;
			public static event EventHandler TargetChanged;
			public static ThumbDibImage target = null;
			public static ThumbDibImage Target
			{
				get { return target; }
				set
				{
					// Setting Target raises TargetChanged with a null sender and empty arguments,
					// even when the value has not changed.
					target = value;
					if( TargetChanged != null )
					{
						TargetChanged( null, EventArgs.Empty );
					}
				}
			}

			public static string Operation = "";

			/// <summary>
			/// Because of the DEBUG condition, calls to OffsetChange are removed from release
			/// builds, so OffsetChanged fires only in debug builds.
			/// </summary>
			[System.Diagnostics.Conditional("DEBUG")]
			public static void OffsetChange(ThumbDibImage _img)
			{
				if( OffsetChanged != null )
				{
					OffsetChanged( _img, EventArgs.Empty );
				}
			}

			[System.Diagnostics.Conditional("DEBUG")]
			public static void ShowStackTrace()
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				int count = Math.Min( 4, stackTrace.FrameCount );
				for( int i = 1; i < count; ++i )
				{
					System.Diagnostics.StackFrame frame = stackTrace.GetFrame(i);
					System.Reflection.MethodBase method = frame.GetMethod();
				}
			}
		}


		private Point		_offset;
		private IFileMapDIB	_fmDib;
		private bool		_selected;
		private bool		_isBase;
		private bool		_visible;
		//
		private ImageFileData	_imageFileData;
		//
		private int			width;
		private int			height;
		private JaldanixPixelFormat		pixelFormat;
		private ETColorPalette		colorPalette;
		private int			stride;
		//
		private ExifDependentData	exif;
		//
		private bool		visibleFixedFrame;
		private Color		fixedFrameColor;
		private bool		visibleFlotingFrame;
		private Color		floatingFrameColor;
		//
		private bool		imageChanaged;

		/// <summary>
		/// Overload for images without EXIF data; it passes null for the measurement data.
		/// </summary>
		public ThumbDibImage(IFileMapDIB fmDib, Point offset, int number, ImageFileData srcImageFileData ) : this(fmDib, offset, number, srcImageFileData, (ExifDependentData)null)
		{
		}

		private bool visibleImage = true;
		public ThumbDibImage(IFileMapDIB fmDib, Point offset, int number, ImageFileData srcImageFileData, ExifDependentData edd)
		{
			// Goes through ReplaceFMDib so the cached size and format are filled and the new
			// instance starts with ImageChanged set.
			ReplaceFMDib(fmDib);
			_offset = offset;
			_visible = true;
			_isBase = false;
			_imageFileData = srcImageFileData;
			exif = edd;
		}

		/// <summary>
		/// Releases the DIB and the EXIF data and nulls both fields, so a second call does nothing.
		/// After this, DibHeader and GetImageData cannot be used.
		/// </summary>
		public virtual void Dispose()
		{
			if (_fmDib != null)
			{
				_fmDib.Dispose();
				_fmDib = null;
			}
			if (exif != null)
			{
				exif.Dispose();
				exif = null;
			}
		}

		public bool IsBase
		{
			get {return _isBase;}
			set {_isBase = value;}
		}
		public bool Visible
		{
			get {return _visible;}
			set {_visible = value;}
		}

		public Point Offset
		{
			get {return _offset;}
			set
			{
				// The offset is stored only when it differs from the current one.
				if (value != _offset)
				{
					_offset = value;
					if( this.Size.Width > 320 )
					{
						StringBuilder sb = new StringBuilder();
						// ファイル名、命令、オフセット、サイズ、呼出し元
						sb.Append( string.Format("\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}",
							Path.GetFileName(this.ImageFileData.SrcFilePath),
							OffsetWatcher.Operation,
							this._offset.X,
							this._offset.Y,
							this.Size.Width,
							this.Size.Height) );
						System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
						int count = Math.Min( stackTrace.FrameCount, 3 );
						for( int i = 1; i < count; ++i )
						{
							System.Diagnostics.StackFrame frame = stackTrace.GetFrame(i);
							System.Reflection.MethodBase method = frame.GetMethod();
							sb.Append( string.Format("\t{0}.{1}", method.ReflectedType, method.Name ) );
						}
					}
				}
			}
		}

		public Size Size { get { return new Size( width, height ); } }
		public int Width { get { return width; } }
		public int Height { get { return height; } }
		public int Stride { get { return stride; } }
		public JaldanixPixelFormat PixelFormat { get { return pixelFormat; } }
		public ETColorPalette ColorPalette { get { return colorPalette; } }
		/// <summary>
		/// Placement in layout coordinates: the offset plus the cached DIB size.
		/// </summary>
		public Rectangle Bounds { get { return new Rectangle( Offset, Size ); } }
		public ImageFileData ImageFileData { get { return _imageFileData; } }
		public string SourceFilePath { get { return this.ImageFileData.SrcFilePath; } }

		public bool Selected
		{
			get { return _selected; }
			set
			{
				// The flag changes only when the value differs from the current one.
				if( _selected != value )
				{
					_selected = value;
					StringBuilder sb = new StringBuilder();
					sb.Append( string.Format("\tSelected\t{0}\t{1}\t{2}",
						Path.GetFileName(this.ImageFileData.SrcFilePath),
						_selected,
						this.Size ) );
					System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
					int count = Math.Min( stackTrace.FrameCount, 3 );
					for( int i = 1; i < count; ++i )
					{
						System.Diagnostics.StackFrame frame = stackTrace.GetFrame(i);
						System.Reflection.MethodBase method = frame.GetMethod();
						sb.Append( string.Format("\t{0}.{1}", method.ReflectedType, method.Name ) );
					}
				}
			}
		}

		public bool VisibleFloatingFrame
		{
			get { return visibleFlotingFrame; }
			set { visibleFlotingFrame = value; }
		}
		public Color FloatingFrameColor
		{
			get { return floatingFrameColor; }
			set { floatingFrameColor = value; }
		}
		public bool VisibleFixedFrame
		{
			get { return visibleFixedFrame; }
			set { visibleFixedFrame = value; }
		}
		public Color FixedFrameColor
		{
			get { return fixedFrameColor; }
			set { fixedFrameColor = value; }
		}
		public bool VisibleImage
		{
			get { return visibleImage; }
			set { visibleImage = value; }
		}

		// 寸法計算データ取得
		public ExifDependentData Exif { get { return exif; } }
		// FileMapDIB取得
		public IFileMapDIB FileMapDIB { get { return _fmDib; } }
		// DIBのアドレス（ヘッダアドレス）取得
		public IntPtr DibHeader { get { return _fmDib.DibHeader; } }
		// 画像変更フラグ
		public bool ImageChanged { get { return imageChanaged; } set { imageChanaged = value; } }
		// File Mapping の操作
		public void ReplaceFMDib(IFileMapDIB fmDib)
		{
			// old
			if (_fmDib != null)
			{
				// The previously held DIB is disposed, because this instance owns it.
				_fmDib.Dispose();
			}
			// new
			_fmDib = fmDib;
			// If null is passed, the cached width, height, format, palette and stride keep their
			// previous values.
			if (_fmDib != null)
			{
				width = _fmDib.ImageWidth;
				height = _fmDib.ImageHeight;
				pixelFormat = _fmDib.ImagePixelFormat;
				colorPalette = _fmDib.ImageColorPalette;
				stride = _fmDib.ImageStride;
			}
			imageChanaged = true;
		}
		// srcファイル名の変更
		public void ReplaceImageFileData(ImageFileData newImageFileData)
		{
			_imageFileData = newImageFileData;
		}

		// 画像データ取得
		public IntPtr GetImageData()
		{
			// Needs a DIB to be held; pair each call with ReleaseImageData on the same pointer.
			return _fmDib.GetImageData();
		}

		// 画像データの解放
		public void ReleaseImageData(IntPtr pImageData)
		{
			_fmDib.ReleaseImageData(pImageData);
		}

		// FileMapDIBの分離
		public IFileMapDIB ExtractFileMapDIB()
		{
			//
			if ( _fmDib != null )
			{
				// Extracting counts as a change only when a DIB was actually held.
				imageChanaged = true;
			}
			//
			IFileMapDIB temp = _fmDib;	// extract fmdib
			// Clearing the field transfers ownership, so Dispose and ReplaceFMDib will not dispose
			// the returned DIB.
			_fmDib = null;
			return temp;
		}

		public override string ToString()
		{
			// Shows only the file name of the source path, for display in lists.
			return string.Format("{0}", Path.GetFileName(this.ImageFileData.SrcFilePath) );
		}

	}
}
