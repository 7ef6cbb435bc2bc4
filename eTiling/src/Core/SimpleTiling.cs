/*
 * Composes a set of thumbnail images into one new DIB of a fixed size, placing each at its offset
 * relative to the smallest offset among all images. Tile allocates a white canvas and a scratch
 * mask buffer, blends the images one at a time in array order, raises Progress after each, and
 * returns the DIB handle, which the caller then owns. Cancel may be called from another thread;
 * the flag is checked before each image, and a cancelled run frees the DIB and returns
 * IntPtr.Zero.
 */
using System;
using MiraTo.Imaging;
using Vsic = MiraTo.Imaging.JaldanixCommon;
using Vsp = MiraTo.Imaging.JaldanixProcessing;
using System.Runtime.InteropServices;
using MiraTo;

namespace eTiling.Core
{
	/// <summary>
	/// 単純ティリングを管理するクラス
	/// </summary>
	internal class SimpleTiling
	{
		public event EventHandler<TilingProgressEventArgs> Progress;

		/// <summary>
		/// 単純ティリングを管理するクラスのコンストラクタ
		/// </summary>
		public SimpleTiling( ThumbDibImage[] _images, System.Drawing.Size _exportSize )
		{
			this.images = _images;
			this.exportSize = _exportSize;

			// 保存領域の左上点原点計算
			int minX = int.MaxValue;
			int minY = int.MaxValue;
			foreach ( ThumbDibImage image in this.images )
			{
				minX = Math.Min( minX, image.Offset.X );
				minY = Math.Min( minY, image.Offset.Y );
			}
			// topLeft maps the smallest offset to canvas position 0,0; with offsets (40, 10) and
			// (120, 30) it is (40, 10).
			this.topLeft = new System.Drawing.Point( minX, minY );
		}

		/// <summary>
		/// 単純ティリングの実行
		/// </summary>
		public IntPtr Tile()
		{
			this.canceled = false;

			// ティリング画像のハンドル
			IntPtr pImage;
			// ティリング画像のデータ
			IntPtr pBmpData;
			// マスク画像のデータ
			IntPtr pMaskData;

			// 画像作成
			pImage = Vsic.JaldanixAllocDIB( this.exportSize.Width, this.exportSize.Height, 100 );
			pBmpData = Vsic.JaldanixDibToImageData( pImage );

			try
			{
				ImageData imageData = Utility.MarshalPtrToImageData( pBmpData );

				Vsp.JaldanixFillColor( pBmpData, 255, 255, 255,
					new System.Drawing.Rectangle( 0, 0, this.exportSize.Width, this.exportSize.Height ) );
			}
			finally
			{
				// Only the image-data header is freed here; the DIB in pImage stays alive for
				// blending.
				Vsic.JaldanixFreeImageDataHeader( pBmpData );
			}

			// One byte per canvas pixel; the finally block releases it on every exit, including
			// cancellation and exceptions.
			pMaskData = Marshal.AllocHGlobal( this.exportSize.Width * this.exportSize.Height );

			try
			{
				for ( int i = 0; i < this.images.Length ; i++ )
				{
					if ( this.canceled )
					{
						Vsic.JaldanixFreeDIB( pImage );
						return IntPtr.Zero;
					}

					ThumbDibImage image = this.images[i];
					IntPtr imageData = IntPtr.Zero;

					try
					{
						imageData = image.GetImageData();
						ImageData data = Utility.MarshalPtrToImageData( imageData );

						Vsp.JaldanixSimpleBlendDistanceImage(
							Vsic.JaldanixFindDIBBits( pImage ),
							pImage,
							data.Scan0,
							image.DibHeader,
							pMaskData,
							image.Offset.X - this.topLeft.X,
							image.Offset.Y - this.topLeft.Y );
					}
					finally
					{
						image.ReleaseImageData( imageData );
					}

					// 進捗通知
					if ( this.Progress != null )
					{
						// Percentage uses the zero-based index of the image just blended, so four
						// images report 0, 25, 50 and 75.
						this.Progress.Invoke( this, new TilingProgressEventArgs( pImage, i * 100 / this.images.Length, i ) );
					}
				}
			}
			finally
			{
				Marshal.FreeHGlobal( pMaskData );
			}

			return pImage;
		}


		/// <summary>
		/// 単純ティリングのキャンセル
		/// </summary>
		public void Cancel()
		{
			this.canceled = true;
		}

		private readonly ThumbDibImage[] images;
		private readonly System.Drawing.Size exportSize;

		//画像の位置
		private readonly System.Drawing.Point topLeft;
		/// <summary>
		/// volatile so that a Cancel call from another thread is seen at the next loop check.
		/// </summary>
		private volatile bool canceled;
	}
}
