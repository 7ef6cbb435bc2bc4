using System;
using System.Drawing;
using System.Drawing.Imaging;

using MiraTo.D2Figure;

namespace MiraTo.Imaging
{
	/// <summary>
	/// IRoi インターフェースを実装したクラスに対する基底クラスを提供します。
	/// </summary>
	public abstract class RoiBase: IRoi, ICloneable, IDisposable
	{
		/// <summary>
		/// ROI のコピーを作成します。
		/// </summary>
		/// <returns>作成された ROI のコピー。</returns>
		public abstract object Clone();

		/// <summary>
		/// 指定された高さと幅で長方形領域を初期化します。
		/// </summary>
		/// <param name="w">画像の横幅</param>
		/// <param name="h">画像の高さ</param>
		/// <returns>指定された高さと幅で初期化された長方形</returns>
		public abstract D2Rectangle GetOuterRectangle( int w, int h );

		/// <summary>
		/// マスク画像を作成します。
		/// </summary>
		/// <param name="g">マスク描画に使用する Graphics オブジェクト。</param>
		/// <param name="foreColor">描画色。</param>
		protected abstract void CreateMaskImage( Graphics g, Color foreColor );

		/// <summary>
		/// ROI が変更された場合に発生するイベントです。
		/// </summary>
		public event EventHandler ChangedRoi;

		/// <summary>
		/// ROI が反転しているか判定する
		/// </summary>
		private bool bReverse;

		/// <summary>
		/// マスク画像
		/// </summary>
		private MaskImage mask;

		/// <summary>
		/// ROI の反転状態を参照、設定します。
		/// </summary>
		public bool IsReverse
		{
			get{ return ( bReverse ); }
			set{ bReverse = value; }
		}

		/// <summary>
		/// 以前に取得したマスクが反転しているか
		/// </summary>
		private bool bMaskReverse;

		/// <summary>
		/// RoiBase のインスタンスを初期化します。
		/// </summary>
		public RoiBase()
		{
		}

		/// <summary>
		/// 指定された RoiBase の反転状態を引き継いで RoiBase のインスタンスを初期化します。
		/// </summary>
		/// <param name="value">クローンの初期化に使用される元となる ROI。</param>
		public RoiBase( RoiBase value )
		{
			// Only the reverse flag is copied; the cached mask is rebuilt for the clone on demand.
			bReverse = value.bReverse;
		}

		/// <summary>
		/// mask イメージを作成します。
		/// </summary>
		/// <param name="w">マスクを作成する横幅。</param>
		/// <param name="h">マスクを作成する高さ。</param>
		/// <returns>mask 画像。</returns>
		public unsafe MaskImage GetMask( int w, int h )
		{
			// The mask is rebuilt when none is cached, the reverse flag has changed since it was
			// built, or the requested size differs.
			bool mkMask = false;
			if( mask == null ) {
				mkMask = true;
			} else if ( bReverse != bMaskReverse ) {
				mkMask = true;
			} else {
				if( ( mask.Width != w ) || ( mask.Height != h ) ) {
					mkMask = true;
				}
			}
			if( mkMask ) {
				DisposeMask();
				// The previous mask is disposed first, so callers must not hold on to a mask
				// across changes.
				mask = new MaskImage( w, h, Color.FromArgb( 255, 255, 255 ) );
				bMaskReverse = bReverse;
				Color backColor = Color.FromArgb( 0, 0, 0 );
				Color foreColor = Color.FromArgb( 255, 255, 255 );
				// A reversed ROI swaps colours: the background becomes white and the shape is
				// drawn black.
				if( bReverse ) {
					backColor = Color.FromArgb( 255, 255, 255 );
					foreColor = Color.FromArgb( 0, 0, 0 );
				}
				// The shape is drawn with GDI+ into a 24bpp bitmap, then copied into the mask.
				Bitmap tmpBitmap = new Bitmap( w, h, PixelFormat.Format24bppRgb );
				try {
					Graphics g = Graphics.FromImage( tmpBitmap );
					try {
						using( Brush backBrush = new SolidBrush( backColor ) ) {
							g.FillRectangle( backBrush, 0, 0, tmpBitmap.Width, tmpBitmap.Height );
						}
						CreateMaskImage( g, foreColor );
					} finally {
						g.Dispose();
					}
					BitmapData bmpData = null;
					try {
						bmpData = tmpBitmap.LockBits( new Rectangle( 0, 0, w, h ), ImageLockMode.ReadOnly, tmpBitmap.PixelFormat );

						ImageData maskImgData = ImageDataUtil.PtrToStruct( mask.ImageDataPointer );
						for( int i = 0; i < bmpData.Height; i++ ) {
							byte *p = (byte *)bmpData.Scan0 + bmpData.Stride * i;
							byte *q = null;
							// A bottom-left origin stores rows upside down, so bitmap row i goes
							// to mask row Height - i - 1.
							if( maskImgData.Origin == JaldanixOrigin.BottomLeft ) {
								q = (byte *)maskImgData.Scan0 + ( maskImgData.Height - i - 1 ) * maskImgData.Stride;
							} else {
								q = (byte *)maskImgData.Scan0 + i * maskImgData.Stride;
							}
							for( int j = 0; j < bmpData.Width; j++ ) {
								*( q + j ) = *( p + ( j * 3 ) );
							}
						}
					} finally {
						if( bmpData != null )
							tmpBitmap.UnlockBits( bmpData );
						bmpData = null;
					}
				} finally {
					tmpBitmap.Dispose();
				}
			}
			return ( mask );
		}

		/// <summary>
		/// マスク画像を破棄し、ChangedRoi イベントを発生させます。
		/// </summary>
		protected void FireChagnedRoi()
		{
			// The cached mask is discarded before notifying, so handlers calling GetMask get a
			// rebuilt one.
			this.DisposeMask();
			if ( ChangedRoi != null ) {
				ChangedRoi( this, EventArgs.Empty );
			}
		}

		#region IDisposable

		public void Dispose()
		{
			this.DisposeMask();
		}

		#endregion
		/// <summary>
		/// マスク画像を破棄します。
		/// </summary>
		private void DisposeMask()
		{
			if( mask != null ) {
				mask.Dispose();
				mask = null;
			}
		}
	}
}
