/*
 * Keeps a list of image sources placed on one canvas, all assumed to be the single size given to
 * the constructor, and tracks the bounding box that covers them. Add, ClearLastStapImage and Reset
 * change the list, attach or detach each source's LocationChange handler, and raise the add or
 * remove events. Each of them, and each move of a source, ends in UpdateStatus, which recomputes
 * TopLeft, BottomRight and Size. Save uses only the FileImageSource entries: it tiles their
 * thumbnails into one DIB sized to their own bounding box and writes it as a bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MiraTo.Imaging;
using System.Windows.Forms;
using System.Drawing.Imaging;
using MiraTo;
using MiraTo.Camera;
using eTiling.Core;

namespace eTiling.XD
{
	/// <summary>
	/// JALDANIX タイリング処理を行うクラスです。
	/// </summary>
	public class TiledImageMap
	{
		// 画像 1 枚の大きさ。
		private Size	imageSize	= Size.Empty;

		// 合成画像の大きさ。
		private Size	size;

		// IImageSource 全体の領域。
		private Point	topLeft		= Point.Empty;
		/// <summary>
		/// Exclusive corner: each source's Location plus imageSize.
		/// </summary>
		private Point	bottomright	= Point.Empty;

		// Addition {
		/// <summary>
		/// タイリングに使用する画像コレクションを取得します。
		/// </summary>
		/// <returns>IImageSource[]</returns>
		public IImageSource[] ImageSourceList
		{
			// Returns a copy, so callers cannot reorder or edit the internal list.
			get { return imageSourceList.ToArray(); }
		}
		List<IImageSource> imageSourceList = new List<IImageSource>();

		// Addition 20070529
		/// <summary>
		/// 最後にスナップした FileImageSource です。
		/// スナップしていない場合は null が返却されます。
		/// </summary>
		public FileImageSource LastSnapImage
		{
			get 
			{ 
				// Add keeps the first-added source at the end of the list, so the newest added
				// item sits at Count - 2.
				if( imageSourceList.Count >= 2 )
				{
					// The "as" cast yields null if that slot holds a source that is not a
					// FileImageSource.
					return imageSourceList[ imageSourceList.Count - 2 ]
						as FileImageSource;
				}
				return null;
			}
		}

		/// <summary>
		/// インスタンスが現在スナップしているか。
		/// </summary>
		public bool Snapped
		{
			get
			{
				// True as soon as any FileImageSource is found; this is the guard used by Save and
				// GetSnapImageMapSize.
				foreach( IImageSource image in imageSourceList )
				{
					if( image is FileImageSource )
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// 左上端を取得します。
		/// </summary>
		public Point TopLeft
		{
			get { return topLeft; }
		}

		/// <summary>
		/// 右下端を取得します。
		/// </summary>
		public Point BottomRight
		{
			get { return bottomright; }
		}

		/// <summary>
		/// 合成画像の大きさを取得します。
		/// </summary>
		public Size Size
		{
			get { return size; }
		}

		/// <summary>
		/// 画像をマップに追加します。
		/// </summary>
		/// <param name="image"></param>
		public void Add( IImageSource image )
		{
			// Inserting before the last element pins the first-added source at the end. For
			// example, [L] plus A gives [A, L], and then plus B gives [A, B, L].
			if( imageSourceList.Count > 0 )
			{
				imageSourceList.Insert( imageSourceList.Count - 1, image );
			}
			else
			{
				imageSourceList.Add( image );
			}
			// The handler keeps the bounding box current when this source moves.
			image.LocationChange
				+= new LocationChangeEnventHandler( image_LocationChange );
			if( ImageSourceAdded != null )
			{
				ImageSourceAdded( null, 
					new ImageSourceListEventArgs( image ) );
			}
			UpdateStatus();
		}


		/// <summary>
		/// いらない最後から二番目にスナップした画像を削除します。
		/// これでスナップを取り消した感じにしようと思いました。
		/// </summary>
		public void ClearLastStapImage()
		{
			// With fewer than two items there is nothing but the pinned last source, so nothing is
			// removed.
			if( imageSourceList.Count >= 2 )
			{
				// Count - 2 is the most recently added item, the same one LastSnapImage returns.
				IImageSource image = imageSourceList[ imageSourceList.Count - 2 ];
				image.Invalidate();
				imageSourceList.Remove( image );
				image.LocationChange
					-= new LocationChangeEnventHandler( image_LocationChange );
				if( ImageSourceRemove != null )
				{
					ImageSourceRemove( this, 
						new ImageSourceListEventArgs( image ) );
				}
				// Dispose comes after the remove event, so handlers still get a usable source.
				image.Dispose();
				UpdateStatus();
			}
		}
		// } Addition end

		/// <summary>
		/// すべての描画を削除し、やり直します。
		/// </summary>
		public void Reset()
		{
			// Each source is detached and announced before disposal, as in ClearLastStapImage.
			foreach( IImageSource image in imageSourceList )
			{
				image.LocationChange
					-= new LocationChangeEnventHandler( image_LocationChange );
				if( ImageSourceRemove != null )
				{
					// Addition {
					ImageSourceRemove( this, 
						new ImageSourceListEventArgs( image ) );
					// } Addition end
				}
				image.Dispose();
			}

			// After Clear, UpdateStatus takes its empty branch and zeroes TopLeft, BottomRight and
			// Size.
			imageSourceList.Clear();

			UpdateStatus();
		}

		// Addition {
		/// <summary>
		/// ライブイメージソースを返却します。
		/// </summary>
		/// <returns>LiveImageSource</returns>
		public LiveImageSource GetLiveImageSource()
		{
			// Returns the first LiveImageSource found, or null if none.
			foreach( IImageSource image in imageSourceList )
			{
				if( image is LiveImageSource )
				{
					return (LiveImageSource)image;
				} 
			}
			return null;
		}

		/// <summary>
		/// タイリングされた一枚の画像をとりあえず .bmp で保存します
		/// </summary>
		/// <param name="_fileName">保存の時のファイル名</param>
		public void Save( string _fileName )
		{
			// Without any FileImageSource there is nothing to tile, so no file is written.
			if( !Snapped )
			{
				return;
			}

			// 進捗ダイアログを表示します。
			using( FormProgress progressForm = new FormProgress() )
			{
				// 合成したい画像の大きさ。
				Size snapImageMapSize = GetSnapImageMapSize();
			
				// タイリングを開始します。
				SimpleTiling tiling = new SimpleTiling(
					GetSnapImages(),
					snapImageMapSize );
				tiling.Progress +=
					delegate( object _sender, TilingProgressEventArgs _progress )
					{
						// 進捗率を反映させます。
						progressForm.Percentage = _progress.Percentage;
						// DoEvents lets the progress form repaint and deliver the Cancel click
						// while Tile runs on this thread.
						Application.DoEvents();
					};
				// 中止ボタンを押したら、処理を終了します。
				progressForm.Canceled +=
					delegate( object _sender, EventArgs _e )
					{
						// Cancel is called from within the Tile loop, through the DoEvents calls
						// in the progress handler.
						tiling.Cancel();
					};
				progressForm.Show();
				Application.DoEvents();
			
				// タイリングを開始します。
				IntPtr tiledDIB = tiling.Tile();
				// 正常にタイリングできました。
				if( tiledDIB !=IntPtr.Zero )
				{
					// The DIB is converted to image data only after a non-zero result. On
					// IntPtr.Zero nothing is converted, saved or freed.
					IntPtr tiledImageData = JaldanixCommon.JaldanixDibToImageData( tiledDIB );

					try
					{
						// DIB を保存します。
						JaldanixCommon.JaldanixSaveImageDataToBmp( tiledImageData, _fileName );
						// The finally block still runs on this return, so both native buffers are
						// released.
						return;
					}
					finally
					{
						// The image data built from the DIB is freed before the DIB itself.
						JaldanixCommon.JaldanixFreeImageDataHeader( tiledImageData );
						JaldanixCommon.JaldanixFreeDIB( tiledDIB );
					}
				}
			}
		}
		// } Addition end
		
		/// <summary>
		/// 合成サイズやその他変数を更新します。
		/// </summary>
		private void UpdateStatus()
		{
			// 描画要素がひとつでもあるなら...
			if( imageSourceList.Count > 0 )
			{
				// 値を変更したいので。
				int minX	= int.MaxValue;
				// The seed values make the first item set both extremes.
				int minY	= int.MaxValue;
				int maxX	= int.MinValue;
				int maxY	= int.MinValue;

				foreach( IImageSource item in imageSourceList )
				{
					minX = Math.Min( minX, item.Location.X );
					minY = Math.Min( minY, item.Location.Y );
					// The right and bottom edges add the shared imageSize. For example, locations
					// (0,0) and (100,50) with size 640x480 give TopLeft (0,0), BottomRight
					// (740,530) and Size 740x530.
					maxX = Math.Max( maxX, item.Location.X + imageSize.Width );
					maxY = Math.Max( maxY, item.Location.Y + imageSize.Height );
				}

				topLeft = new Point( minX, minY );
				bottomright = new Point( maxX, maxY );
				size = new Size( maxX - minX, maxY - minY );
			}
			else
			{	// 無いならば、とりあえず全部0にしちゃう。
				topLeft = Point.Empty;
				bottomright = Point.Empty;
				size = Size.Empty;
			}
		}

		/// <summary>
		/// Attached in Add for each source, so any move recomputes the bounds.
		/// </summary>
		private void image_LocationChange(object sender, LocationChangeEventArgs e)
		{
			UpdateStatus();
		}

		// Addition {
		/// <summary>
		/// スナップした画像の一覧を返却します。
		/// </summary>
		/// <returns></returns>
		private ThumbDibImage[] GetSnapImages()
		{
			// Thumbnails keep list order, which is the order they are passed to SimpleTiling.
			List<ThumbDibImage> snapImageList = new List<ThumbDibImage>();
			foreach( IImageSource image in imageSourceList )
			{
				if( image is FileImageSource )
				{
					ThumbDibImage thumbImage = ( ( FileImageSource )image ).ThumbDibImage;
					snapImageList.Add( thumbImage );
				}
			}
			return snapImageList.ToArray();
		}

		/// <summary>
		/// タイリングされた画像の大きさを返却します。
		/// </summary>
		/// <returns></returns>
		private Size GetSnapImageMapSize()
		{
			// This guard ensures at least one FileImageSource, so the seed extremes are never
			// subtracted from each other.
			if( !Snapped )
			{
				return Size.Empty;
			}

			// 値を変更したいので。
			int imageSourceMinX	= int.MaxValue;
			int imageSourceMinY	= int.MaxValue;
			int imageSourceMaxX	= int.MinValue;
			int imageSourceMaxY	= int.MinValue;

			// This is the same bounding box as UpdateStatus, but only over FileImageSource
			// entries, so other sources do not enlarge the saved image.
			foreach( IImageSource location in imageSourceList )
			{
				if( location is FileImageSource )
				{
					imageSourceMinX = Math.Min( imageSourceMinX, location.Location.X );
					imageSourceMinY = Math.Min( imageSourceMinY, location.Location.Y );
					imageSourceMaxX = Math.Max( imageSourceMaxX, location.Location.X + imageSize.Width );
					imageSourceMaxY = Math.Max( imageSourceMaxY, location.Location.Y + imageSize.Height );
				}
			}

			return new Size( imageSourceMaxX - imageSourceMinX,
				imageSourceMaxY - imageSourceMinY );
		}
		// } Addition end

		/// <summary>
		/// タイリングする画像の大きさを指定して、
		/// TiledImageMap クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="_imageSize">タイリングする画像の大きさ</param>
		public TiledImageMap( Size _imageSize )
		{
			// Every bounding box computation uses this one size for every source.
			imageSize = _imageSize;
		}

		/// <summary>
		/// この ImageSource が追加された場合に発生するイベントです。
		/// </summary>
		public event ImageSourceListEventhandler ImageSourceAdded;

		/// <summary>
		/// この ImageSource が削除された場合に発生するイベントです。
		/// </summary>
		public event ImageSourceListEventhandler ImageSourceRemove;
	}
}
