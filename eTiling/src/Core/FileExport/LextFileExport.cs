/*
 * Writes a tiled set of images to one Lext file. The color layer (only when the providers supply
 * color), the light layer and the height layer come from the base class's tiling methods. The
 * thumbnail and 1-bit layers are tiled here from each source's Lext provider. The Lext found among
 * the additional providers supplies the type, the size and metadata for saving. TryAllocImage
 * estimates the file size and trial-allocates every buffer before any tiling is done. DoImpl frees
 * each native buffer it creates on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using eTiling.Imaging;
using MiraTo;
using MiraTo.Imaging;
using eTiling.Core.ImageProvider;

#pragma warning disable 612, 618

namespace eTiling.Core.FileExport
{
  /// <summary>
  /// Lext 画像ファイル出力クラス
  /// </summary>
  internal class LextFileExport : MultiImageExportBase
  {
    /// <summary>
    /// Target size of the stored thumbnail. It is also used in TryAllocImage's size estimate: 128 *
    /// 3 = 384 bytes per row is already a multiple of 4, so the thumbnail adds 384 * 128 = 49152
    /// bytes.
    /// </summary>
    private static readonly Size ThumbnailSize = new Size( 128, 128 );

    // Lext指定ファイルサイズ
    // このサイズ以上になる場合には、Lextとしてのファイルフォーマット出力は行わない
    private const long FileMaxSize = 2147483647;

    /// <summary>
    /// The first LextImageProvider met while enumerating the additional providers supplies this. It
    /// stays null if there is none, and GetSubImagesPerImage, TryAllocImage and TileThumbnailImage
    /// all dereference it.
    /// </summary>
    private readonly Lext baseLext;
    private readonly double xyCalib;
    private readonly string xyCalibUnit;

    /// <summary>
    /// Constractor
    /// </summary>
    /// <param name="_images">出力対象画像配列</param>
    /// <param name="_additionalProviders">追加画像プロバイダ</param>
    /// <param name="_xyCalib">ピクセルサイズ(μm)</param>
    /// <param name="_xyCalibUnit">ピクセルサイズの単位</param>
    /// <param name="_exportSize">Tiling対象画像サイズ</param>
    /// <param name="_backColor">背景色</param>
    /// <param name="_resizeScale">出力サイズ変更倍率</param>
    /// <param name="_bCorrectIntensity">補正するかどうか</param>
    /// <param name="_tableHi">TableHi</param>
    /// <param name="_doBlending">true: Blending処理を行う / false: 単純なTilingを行う</param>
    public LextFileExport(ThumbDibImage[] _images, Dictionary<string, IImageProvider> _additionalProviders, double _xyCalib, string _xyCalibUnit, Size _exportSize, Color _backColor, double _resizeScale, int _bCorrectIntensity, int _tableHi, bool _doBlending)
      : base( _images, _additionalProviders, _exportSize, _backColor, _resizeScale, _bCorrectIntensity, _tableHi, _doBlending )
    {
      // The pixel size and its unit are only stored here; they go unchanged to Lext.Save.
      xyCalib = _xyCalib;
      xyCalibUnit = _xyCalibUnit;
      // Stops at the first LextImageProvider found, so with several Lext sources only one of them
      // supplies the base Lext.
      foreach( var provider in this.additionalProviders.Values )
      {
        if( provider is LextImageProvider )
        {
          this.baseLext = ( provider as LextImageProvider ).SourceLext;
          break;
        }
      }
    }

    /// <summary>
    /// Save単独利用のためのConstractor
    /// </summary>
    /// <param name="_additionalProviders">追加画像プロバイダ</param>
    /// <param name="_exportSize">出力画像サイズ</param>
    /// <param name="_resizeScale">出力サイズ変更倍率</param>
    public LextFileExport( Dictionary<string, IImageProvider> _additionalProviders, Size _exportSize, double _resizeScale )
      : base( new ThumbDibImage[ 0 ], _additionalProviders, _exportSize, Color.Empty, _resizeScale, 0, 0, false )
    {
      // This constructor passes no source images, Color.Empty, zero correction and no blending to
      // the base. xyCalib and xyCalibUnit keep their default values of 0 and null.
      foreach( var provider in this.additionalProviders.Values )
      {
        if( provider is LextImageProvider )
        {
          this.baseLext = ( provider as LextImageProvider ).SourceLext;
          break;
        }
      }
    }

    /// <summary>
    /// Holds nothing native between calls, because DoImpl releases all of its buffers before it
    /// returns.
    /// </summary>
    public override void Dispose()
    {
      //Nothing
    }

    protected override void DoImpl( IBackgroundWorker bgw, string _fileName, Rectangle _clippingRect, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess )
    {
      // Every buffer starts as IntPtr.Zero so the outer finally frees only what was really
      // allocated, whichever step returned early or threw.
      IntPtr colorImage = IntPtr.Zero;
      IntPtr lightImage = IntPtr.Zero;
      IntPtr heightImage = IntPtr.Zero;
      IntPtr heightFloatImage = IntPtr.Zero;
      IntPtr thumb = IntPtr.Zero;
      IntPtr resizedThumb = IntPtr.Zero;
      IntPtr image1bit = IntPtr.Zero;

      try
      {
        // The color layer is optional. When it is skipped, colorImage stays IntPtr.Zero and
        // Lext.Save receives a zero color pointer.
        if( this.additionalProviders.IsColorImageProvides() )
        {
          colorImage = this.TileColorImage( bgw, tilingComplementation, blendDistanceImageCreatorMaxProcess );
          // A zero result from a tiling step ends the export silently, with no file written; the
          // finally still frees the earlier layers.
          if( colorImage == IntPtr.Zero ) return;
        }

        lightImage = this.TileLightImage( bgw, tilingComplementation, blendDistanceImageCreatorMaxProcess );
        if( lightImage == IntPtr.Zero ) return;

        heightImage = this.TileHeightImage16( bgw, tilingComplementation, blendDistanceImageCreatorMaxProcess );
        if( heightImage == IntPtr.Zero ) return;

        // 32bitに変換
        heightFloatImage = JaldanixCommon.JaldanixAllocImageData( this.exportSize.Width, this.exportSize.Height, JaldanixPixelFormat.PixelGrey32BitFloat );
        // A failed allocation throws instead of returning, so the caller sees the cause rather
        // than a silent skip.
        if( heightFloatImage == IntPtr.Zero )
          throw new OutOfMemoryException( string.Format( "高さ画像確保NG {0}x{1}", this.exportSize.Width, this.exportSize.Height ) );

        double bitDepth;
        double nonZeroPixels;
        double bitValue;
        // Fills the float buffer from the 16-bit height image. The bitValue it returns is passed
        // to Lext.Save along with the layers.
        JaldanixProcessing.JaldanixConvertImageDataFloatTo16bit2( heightImage, heightFloatImage, 0, out bitDepth, out nonZeroPixels, out bitValue );
        if( heightImage != IntPtr.Zero )
        {
          // The 16-bit height image is freed as soon as it is converted to lower peak memory.
          // Zeroing the pointer keeps the outer finally from freeing it a second time.
          JaldanixCommon.JaldanixFreeImageData( heightImage );
          heightImage = IntPtr.Zero;
        }

        thumb = this.TileThumbnailImage( bgw );
        if( thumb == IntPtr.Zero ) return;
        else
        {
          try
          {
            // The finally frees the full-size thumbnail whether or not the resize succeeds; only
            // the 128x128 copy is kept.
            resizedThumb = TilingUtility.ResizeImageData( thumb, ThumbnailSize );
          }
          finally
          {
            JaldanixCommon.JaldanixFreeImageData( thumb );
          }
        }

        if( resizedThumb == IntPtr.Zero ) return;

        // The result is not checked for zero here. A cancel during tiling makes it zero, and the
        // Canceled check below stops the save in that case.
        image1bit = this.Tile1bitImage( bgw );

        if( bgw.Canceled ) return;

        // An empty clipping rectangle means the whole tiled area is saved. The thumbnail is never
        // clipped in either branch.
        if( _clippingRect.IsEmpty )
        {
          Lext.Save( _fileName
            , colorImage
            , heightFloatImage
            , lightImage
            , resizedThumb
            , image1bit
            , this.baseLext
            , this.xyCalib
            , bitValue
            , this.resizeScale
            , this.xyCalibUnit
            );
        }
        else
        {
          // The clipped copies are separate buffers. The inner finally frees them, and the outer
          // finally frees the full-size originals.
          var clippedColorImage = IntPtr.Zero;
          var clippedLightImage = IntPtr.Zero;
          var clippedFloatHeightImage = IntPtr.Zero;
          var clipped1bitImage = IntPtr.Zero;

          try
          {
            if( colorImage != IntPtr.Zero )
              clippedColorImage = ClipImage( colorImage, _clippingRect, Origin.OriginBottomLeft );
            clippedLightImage = ClipImage( lightImage, _clippingRect, Origin.OriginBottomLeft );
            clippedFloatHeightImage = ClipImage( heightFloatImage, _clippingRect, Origin.OriginBottomLeft );
            clipped1bitImage = ClipImage( image1bit, _clippingRect, Origin.OriginBottomLeft );

            Lext.Save( _fileName
              , clippedColorImage
              , clippedFloatHeightImage
              , clippedLightImage
              , resizedThumb
              , clipped1bitImage
              , this.baseLext
              , this.xyCalib
              , bitValue
              , this.resizeScale
              , this.xyCalibUnit
              );
          }
          finally
          {
            // Only the color clip can be zero by design, since no color layer exists for non-color
            // exports; the other three are freed unconditionally.
            if( clippedColorImage != IntPtr.Zero )
              JaldanixCommon.JaldanixFreeImageData( clippedColorImage );
            JaldanixCommon.JaldanixFreeImageData( clippedLightImage );
            JaldanixCommon.JaldanixFreeImageData( clippedFloatHeightImage );
            JaldanixCommon.JaldanixFreeImageData( clipped1bitImage );
          }
        }
      }
      finally
      {
        if( image1bit != IntPtr.Zero ) JaldanixCommon.JaldanixFreeImageData( image1bit );
        if( resizedThumb != IntPtr.Zero ) JaldanixCommon.JaldanixFreeImageData( resizedThumb );
        if( heightFloatImage != IntPtr.Zero ) JaldanixCommon.JaldanixFreeImageData( heightFloatImage );
        if( heightImage != IntPtr.Zero ) JaldanixCommon.JaldanixFreeImageData( heightImage );
        if( lightImage != IntPtr.Zero ) JaldanixCommon.JaldanixFreeImageData( lightImage );
        if( colorImage != IntPtr.Zero ) JaldanixCommon.JaldanixFreeImageData( colorImage );
      }
    }

    /// <summary>
    /// Color Lext files have one extra sub image, the color layer, so the count is 5 instead of 4.
    /// </summary>
    protected override int GetSubImagesPerImage()
    {
      return this.baseLext.Type == LextType.Color ? 5 : 4;
    }

    protected override bool TryAllocImage()
    {
      // Estimates the output size in bytes. Each row is padded up to a multiple of 4. For example,
      // width 1001 in 24-bit color gives 3003 bytes, 3003 % 4 = 3, so the row is 3003 + 4 - 3 =
      // 3004 bytes.
      var totalSize = 0.0;

      if( this.baseLext.Type == LextType.Color )
      {
        var colorBytesPerLine = ( ( Int64 )exportSize.Width * 3 ) % 4 == 0 ?
           ( ( Int64 )exportSize.Width * 3 ) :
           ( ( Int64 )exportSize.Width * 3 ) + 4 - ( ( Int64 )exportSize.Width * 3 ) % 4;
        // The products are Int64 so that large widths times heights don't overflow int before
        // being added to the double total.
        totalSize += colorBytesPerLine * exportSize.Height;
      }

      var thumbBytesPerLine = ( ( Int64 )ThumbnailSize.Width * 3 ) % 4 == 0 ?
           ( ( Int64 )ThumbnailSize.Width * 3 ) :
           ( ( Int64 )ThumbnailSize.Width * 3 ) + 4 - ( ( Int64 )ThumbnailSize.Width * 3 ) % 4;

      totalSize += thumbBytesPerLine * ThumbnailSize.Height;

      var floatPerLine = ( ( Int64 )exportSize.Width * 2 ) % 4 == 0 ?
           ( ( Int64 )exportSize.Width * 2 ) :
           ( ( Int64 )exportSize.Width * 2 ) + 4 - ( ( Int64 )exportSize.Width * 2 ) % 4;
      // For a 1000x1000 color export the terms are 3,000,000 + 49,152 + 2,000,000 + 2,000,000 +
      // 1,000,000 + 100,000 = 8,149,152 bytes, well below FileMaxSize.
      totalSize += floatPerLine * exportSize.Height;


      var bit1bytesPerLine = ( ( Int64 )exportSize.Width * 2 ) % 4 == 0 ?
           ( ( Int64 )exportSize.Width * 2 ) :
           ( ( Int64 )exportSize.Width * 2 ) + 4 - ( ( Int64 )exportSize.Width * 2 ) % 4;

      totalSize += bit1bytesPerLine * exportSize.Height;


      var bit1bytesPerLine2 = ( ( Int64 )exportSize.Width ) % 4 == 0 ?
           ( ( Int64 )exportSize.Width ) :
           ( ( Int64 )exportSize.Width ) + 4 - ( ( Int64 )exportSize.Width ) % 4;

      totalSize += bit1bytesPerLine2 * exportSize.Height;


      // A fixed 100000 bytes is added on top of the pixel data before comparing with the limit.
      totalSize += 100000;

      if( totalSize > FileMaxSize )
      {
        // The total is logged in units of 1000 bytes, which is what the KB in the message means
        // here.
        Logging.TraceLog.WriteLine( "Lext サイズオーバー {0}KB", ( totalSize / 1000.0 ) );
        return false;
      }

      // Trial allocation: every buffer that DoImpl and its helpers will need is allocated once,
      // only to check that memory is there. The finally frees them all whether the method
      // succeeds, fails or throws, so none is ever kept.
      var images = new List<IntPtr>();
      try
      {
        if( this.baseLext.Type == LextType.Color )
        {
          var i = JaldanixCommon.JaldanixAllocImageData( exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelColor24Bit );
          if( i == IntPtr.Zero ) { Logging.TraceLog.WriteLine( "メモリ確保NG LEXT Color" ); return false; }
          images.Add( i );
        }

        var scaleX = ( double )ThumbnailSize.Width / baseLext.Size.Width;
        var scaleY = ( double )ThumbnailSize.Height / baseLext.Size.Height;
        var dibAnalyze = new ThumbDibAnalyze( this.images );
        // This uses the same thumbnail-space size as TileThumbnailImage, so the trial buffer
        // matches the one created there.
        var sizeOfSrcImageOnThumb = new Size( ( int )( dibAnalyze.Size.Width * scaleX ), ( int )( dibAnalyze.Size.Height * scaleY ) );

        var tempThumb = JaldanixCommon.JaldanixAllocImageData( sizeOfSrcImageOnThumb.Width, sizeOfSrcImageOnThumb.Height, JaldanixPixelFormat.PixelColor24Bit );
        if( tempThumb == IntPtr.Zero ) { Logging.TraceLog.WriteLine( "メモリ確保NG LEXT Thumbnail" ); return false; }
        images.Add( tempThumb );

        {
          var i = JaldanixCommon.JaldanixAllocImageData( exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelGrey32BitFloat );
          if( i == IntPtr.Zero ) { Logging.TraceLog.WriteLine( "メモリ確保NG LEXT Light" ); return false; }
          images.Add( i );
        }

        {
          var i = JaldanixCommon.JaldanixAllocImageData( exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelGrey32BitFloat );
          if( i == IntPtr.Zero ) { Logging.TraceLog.WriteLine( "メモリ確保NG LEXT Height" ); return false; }
          images.Add( i );
        }

        {
          var i = JaldanixCommon.JaldanixAllocImageData( exportSize.Width, exportSize.Height, JaldanixPixelFormat.Pixel1Bit );
          if( i == IntPtr.Zero ) { Logging.TraceLog.WriteLine( "メモリ確保NG 1bit" ); return false; }
          images.Add( i );
        }

        {
          var i = JaldanixCommon.JaldanixAllocImageData( exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelGrey8Bit );
          if( i == IntPtr.Zero ) { Logging.TraceLog.WriteLine( "メモリ確保NG LEXT work Height" ); return false; }
          images.Add( i );
        }

        {
          var i = JaldanixCommon.JaldanixAllocImageData( exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelColor32Bit );
          if( i == IntPtr.Zero ) { Logging.TraceLog.WriteLine( "メモリ確保NG LEXT work 1bit" ); return false; }
          images.Add( i );
        }

        {
          var i = JaldanixCommon.JaldanixAllocImageData( exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelColor32Bit );
          if( i == IntPtr.Zero ) { Logging.TraceLog.WriteLine( "メモリ確保NG LEXT Mask" ); return false; }
          images.Add( i );
        }
        // True only when every allocation above succeeded; the first failure logs which buffer
        // failed and returns false.
        return true;
      }
      finally
      {
        foreach( var i in images )
        {
          JaldanixCommon.JaldanixFreeImageData( i );
        }
      }
    }

    /// <summary>
    /// Thumbnail画像作成
    /// </summary>
    /// <param name="bgw"></param>
    /// <returns>失敗したらIntPtr.Zero</returns>
    private IntPtr TileThumbnailImage( IBackgroundWorker bgw )
    {
      // Maps source pixels to thumbnail pixels through the base Lext's size. For example, a base
      // width of 1024 gives scaleX = 0.125, so a tiled area 4000 pixels wide becomes 500 pixels on
      // the thumbnail.
      var scaleX = ( double )ThumbnailSize.Width / baseLext.Size.Width;
      var scaleY = ( double )ThumbnailSize.Height / baseLext.Size.Height;
      var dibAnalyze = new ThumbDibAnalyze( this.images );
      var sizeOfSrcImageOnThumb = new Size( ( int )( dibAnalyze.Size.Width * scaleX ), ( int )( dibAnalyze.Size.Height * scaleY ) );
      // tempThumb is only a work buffer for the blend calls, and the outer finally frees it; the
      // caller owns the returned image.
      var tempThumb = JaldanixCommon.JaldanixAllocImageData( sizeOfSrcImageOnThumb.Width, sizeOfSrcImageOnThumb.Height, JaldanixPixelFormat.PixelColor32Bit );

      try
      {
        var image = JaldanixCommon.JaldanixAllocImageData( sizeOfSrcImageOnThumb.Width, sizeOfSrcImageOnThumb.Height, JaldanixPixelFormat.PixelColor24Bit );
        // Areas that no source thumbnail covers keep the background color.
        JaldanixProcessing.JaldanixFillColor( image, backColor.R, backColor.G, backColor.B, new Rectangle( 0, 0, sizeOfSrcImageOnThumb.Width, sizeOfSrcImageOnThumb.Height ) );

        for( int i = 0; i < images.Length; i++ )
        {
          // On cancel the partial result is freed and IntPtr.Zero is returned, which DoImpl treats
          // as end without saving.
          if( bgw.Canceled )
          {
            JaldanixCommon.JaldanixFreeImageData( image );
            return IntPtr.Zero;
          }

          var src = images[ i ];
          // Each source must have a provider under its file path, since the Dictionary indexer
          // throws on a missing key. Providers that are not thumbnail providers are skipped.
          var thumbProvider = this.additionalProviders[ src.SourceFilePath ] as IThumbnailImageProvider;
          if( thumbProvider != null )
          {
            var thumbOfSrc = thumbProvider.GetThumbnailImage();
            try
            {
              var imageData = JaldanixCommon.JaldanixDibToImageData( thumbOfSrc );

              // The position is relative to topleft and scaled into thumbnail space. For example,
              // offset X 3000, topleft X 1000 and scaleX 0.125 give X = 250.
              Point topLeftOfSrcImage = new Point( ( int )( ( src.Offset.X - topleft.X ) * scaleX ), ( int )( ( src.Offset.Y - topleft.Y ) * scaleY ) );
              JaldanixProcessing.JaldanixBlendDistanceImage( image, tempThumb, imageData, topLeftOfSrcImage, 0, bCorrectIntensity, tableHi, doBlending );
              // Only the header built from the DIB is released here; the DIB itself goes back
              // through FreeThumbnailImage in the finally.
              JaldanixCommon.JaldanixFreeImageDataHeader( imageData );
              this.ProgressTiling( bgw );
            }
            finally
            {
              thumbProvider.FreeThumbnailImage( thumbOfSrc );
            }
          }
        }

        return image;
      }
      finally
      {
        JaldanixCommon.JaldanixFreeImageData( tempThumb );
      }
    }

    /// <summary>
    /// 1bit画像作成
    /// </summary>
    /// <param name="bgw"></param>
    /// <returns>失敗したらIntPtr.Zero</returns>
    private IntPtr Tile1bitImage( IBackgroundWorker bgw )
    {
      // source is a work buffer for the blend and is freed in the finally; the caller owns the
      // returned image. Both are 32-bit color buffers the size of the export, and neither is
      // checked for zero.
      var source = JaldanixCommon.JaldanixAllocImageData( exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelColor32Bit );
      try
      {
        var image = JaldanixCommon.JaldanixAllocImageData( exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelColor32Bit );

        for( int i = 0; i < images.Length; i++ )
        {
          if( bgw.Canceled )
          {
            JaldanixCommon.JaldanixFreeImageData( image );
            return IntPtr.Zero;
          }

          var src = images[ i ];
          // Only sources whose provider is a LextImageProvider add a 1-bit image; the others leave
          // their area as allocated.
          var lextProvider = this.additionalProviders[ src.SourceFilePath ] as LextImageProvider;
          if( lextProvider != null )
          {
            var bImageOfSrc = lextProvider.SourceLext.Read1bitImage();

            var bImageOfSrcResized = TilingUtility.ResizeImageData( bImageOfSrc, resizeScale );
            // If the resize returns zero, the unresized image is blended instead.
            var bImageOfSrcResizedRecent = bImageOfSrcResized != IntPtr.Zero ? bImageOfSrcResized : bImageOfSrc;

            try
            {
              // The position is scaled by resizeScale, not by the thumbnail scale. For example,
              // offset X 1500, topleft X 500 and a scale of 0.5 give X = 500.
              Point topLeftOfSrcImage = new Point( ( int )( ( src.Offset.X - topleft.X ) * resizeScale ), ( int )( ( src.Offset.Y - topleft.Y ) * resizeScale ) );
              // Blending is always off for this layer, whatever doBlending is set to, so
              // overlapping sources are not mixed.
              JaldanixProcessing.JaldanixBlendDistanceImage( image, source, bImageOfSrcResizedRecent, topLeftOfSrcImage, 0, bCorrectIntensity, tableHi, false );
              this.ProgressTiling( bgw );
            }
            finally
            {
              // The image read from the Lext and its resized copy are both freed after each
              // source, so only the output and the work buffer stay alive across the loop.
              JaldanixCommon.JaldanixFreeImageData( bImageOfSrc );
              if( bImageOfSrcResized != IntPtr.Zero )
                JaldanixCommon.JaldanixFreeImageData( bImageOfSrcResized );
            }


          }
        }

        return image;
      }
      finally
      {
        JaldanixCommon.JaldanixFreeImageData( source );
      }
    }
  }
}
