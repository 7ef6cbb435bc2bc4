/*
 * Converts an image from one pixel format to another with the native JaldanixTransformBits. Do
 * checks the parameter type, gets native pointers for both images, requires equal sizes, then
 * checks the source and destination formats against a table. The table groups the formats into
 * three families: Bit1/Indexed2/Indexed4/Indexed16, Bit8/Indexed8/Indexed24/Bit16, and
 * Bit24/Float32/Complex/Bit_32. A conversion is accepted only to a different member of the same
 * family, so a pair with the same format is rejected as well.
 */
using System;
using System.Runtime.InteropServices;

using MiraTo.Imaging;

namespace MiraTo.Imaging.Filter
{
	/// <summary>
	/// フォーマット変換を行います。
	/// </summary>
	public class FilterBits: IVsFilter
	{
		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		private static extern bool JaldanixTransformBits( IntPtr pSrcImage, IntPtr pDstImage, ref FilterBitsParameters.JaldanixTransformBitsParameter parameter, bool parallelProc );

		#region IVsFilter メンバ
		/// <summary>
		/// Defaults parallelProc to true.
		/// </summary>
		public void Do( IJaldanixImage src, IJaldanixImage dest, Imaging.IRoi roi, Imaging.Filter.IVsFilterParameters parameter )
		{
			Do( src, dest, roi, parameter, true );
		}
		public void Do( IJaldanixImage src, IJaldanixImage dest, Imaging.IRoi roi, Imaging.Filter.IVsFilterParameters parameter, bool parallelProc )
		{
			// A null parameter and a parameter of the wrong type both raise a plain
			// ArgumentException.
			if( parameter == null || ( parameter is FilterBitsParameters ) == false ) {
				throw new ArgumentException();
			}

			IntPtr pSrc = IntPtr.Zero;
			IntPtr pDest = IntPtr.Zero;
			// Fills pSrc and pDest with the native image pointers used by the size check and the
			// transform call.
			FilterUtil.GetImageDatas( src, dest, ref pSrc, ref pDest );
			// The message carries both images' dimensions to help diagnose a mismatch.
			if( VSImaginDLL.JaldanixIsSameSize( pSrc, pDest ) == false ) {
				string message = string.Format( "src width = {0}, src height = {1}, dest width = {2}, dest height = {3}", src.Width, src.Height, dest.Width, dest.Height );
				throw new JaldanixException( JaldanixException.Errors.NotEqualImageSize, message );
			}

			// Set true when the destination format is outside the source format's family. Example:
			// Bit8 to Indexed24 is accepted, while Bit8 to Bit24 or Bit8 to Bit8 sets this flag.
			bool bNotSupported = false;
			switch( src.PixelFormat ) {
				case JaldanixPixelFormat.Bit1:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Indexed2 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed4 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed16 ) );
					break;
				case JaldanixPixelFormat.Indexed2:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Bit1 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed4 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed16 ) );
					break;
				case JaldanixPixelFormat.Indexed4:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Bit1 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed2 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed16 ) );
					break;
				case JaldanixPixelFormat.Indexed16:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Bit1 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed2 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed4 ) );
					break;
				case JaldanixPixelFormat.Bit8:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Indexed8 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed24 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Bit16 ) );
					break;
				case JaldanixPixelFormat.Indexed8:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Bit8 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed24 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Bit16 ) );
					break;
				case JaldanixPixelFormat.Indexed24:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Bit8 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed8 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Bit16 ) );
					break;
				case JaldanixPixelFormat.Bit16:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Bit8 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed8 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Indexed24 ) );
					break;
				// The 24-bit, float, complex and 32-bit formats convert only among themselves;
				// Bit24 to Bit8, for instance, is rejected.
				case JaldanixPixelFormat.Bit24:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Float32 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Complex )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Bit_32 ) );
					break;
				case JaldanixPixelFormat.Float32:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Bit24 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Complex )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Bit_32 ) );
					break;
				case JaldanixPixelFormat.Complex:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Bit24 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Float32 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Bit_32 ) );
					break;
				case JaldanixPixelFormat.Bit_32:
					bNotSupported = (
						( dest.PixelFormat != JaldanixPixelFormat.Bit24 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Float32 )
						&& ( dest.PixelFormat != JaldanixPixelFormat.Complex ) );
					break;
				// Source formats not listed here raise NotSupportedException instead of a
				// JaldanixException.
				default:
					throw new NotSupportedException();
			}
			if( bNotSupported ) {
				string message = string.Format( "src format = {0}, dest format = {1}", src.PixelFormat, dest.PixelFormat );
				throw new JaldanixException( JaldanixException.Errors.DifferentFromExpectedImageFormat, message );
			}
			// Passes the parameter object's internal struct by reference; a false result from
			// native code becomes InternalFailed.
			if( JaldanixTransformBits( pSrc, pDest, ref ( (FilterBitsParameters)parameter ).parameter, parallelProc ) == false ) {
				throw new JaldanixException( JaldanixException.Errors.InternalFailed );
			}
		}
		#endregion

		/// <summary>
		/// ビットフォーマットの変換を行います。
		/// </summary>
		/// <param name="src">入力画像。</param>
		/// <param name="dest">出力画像。</param>
		/// <param name="parameter">フィルタのパラメータ。</param>
		public void Do( IJaldanixImage src, IJaldanixImage dest, FilterBitsParameters parameter )
		{
			// Runs with no ROI and the default parallelProc of true.
			Do( src, dest, null, parameter );
		}
	}
}
