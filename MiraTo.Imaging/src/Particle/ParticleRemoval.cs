/*
 * Removes particles from an image through native code. Do validates the parameters, builds the
 * native parameter struct from the extraction settings and, when IsRemoveParticle has a handler,
 * adds a callback. Native code then calls IsRemoveParticleProc for each particle it judges, and
 * that method forwards to the event. With no ROI or a RectangleRoi, Do clamps the rectangle to the
 * image and calls JaldanixFilterParticleRemoval. Any other ROI supplies its mask to
 * JaldanixFilterParticleRemovalOnRoi.
 */
using System;
using System.Runtime.InteropServices;

using MiraTo.D2Figure;
using MiraTo.Imaging;
using MiraTo.Imaging.Filter;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// 粒子の除去を行います。
	/// </summary>
	/// <remarks>デフォルト地は粒子抽出の抽出条件により除去。
	/// 除去条件を判断するためのイベントハンドラが用意されています。
	/// 除去条件を定義するには、イベントハンドラによる処理を追加します。
	/// コールバックのデリゲートである IsRemoveParticleProc は 有効な、
	/// 判定基準に満たない場合 false を返し、有効な場合は true を返します。
	/// </remarks>
	public class ParticleRemoval: IVsFilter
	{
		/// <summary>
		/// イベントハンドラ
		/// </summary>
		public delegate bool RemoveParticleJudging( ParticleRemoval sender, Particle particle, JaldanixImageData imageData );

		/// <summary>
		/// ネイティブの粒子除去パラメータ構造体です。
		/// </summary>
		[ StructLayout( LayoutKind.Sequential, Pack = 1)]
		internal unsafe struct JaldanixParticleRemovalParameter
		{
			/// <summary>
			/// Field order must match the native struct.
			/// </summary>
			public ExtractParticleParameters.JaldanixExtractParticleParameters ExtractParameter;
			/// <summary>
			/// Left null when no handler is subscribed.
			/// </summary>
			public JaldanixIsRemoveParticleProc IsRemoveParticleProc;
			public IntPtr Args;
		}

		/// <summary>
		/// ネイティブの VsIsRemoveParticleProc
		/// </summary>
		internal unsafe delegate bool JaldanixIsRemoveParticleProc (
			ref Particle.JaldanixParticle region,
			IntPtr pSrcImage,
			IntPtr pArgs
		);

		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		unsafe private static extern bool JaldanixFilterParticleRemoval( IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, ref JaldanixParticleRemovalParameter parameter );

		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		unsafe private static extern bool JaldanixFilterParticleRemovalOnRoi( IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, IntPtr pRoiImage, ref JaldanixParticleRemovalParameter parameter );

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		public ParticleRemoval() { }

		/// <summary>
		/// 粒子除去を行います。
		/// マルチスレッド動作しません。
		/// </summary>
		/// <param name="src">入力画像。</param>
		/// <param name="dest">出力画像。</param>
		/// <param name="roi">処理領域。</param>
		/// <param name="parameter">フィルタパラメータ。</param>
		public void Do( IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter )
		{
			// Passes parallelProc as true.
			Do( src, dest, roi, parameter, true );
		}
		public unsafe void Do( IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter, bool parallelProc )
		{
			if( parameter == null ) {
				throw new ArgumentNullException();
			}
			if( parameter is ParticleRemovalParameters == false ) {
				throw new ArgumentException();
			}
			// Validation runs against the source image.
			if( parameter.Validate( src ) == false ) {
				throw new ArgumentException();
			}
			IntPtr pSrc = IntPtr.Zero;
			IntPtr pDest = IntPtr.Zero;
			FilterUtil.GetImageDatas( src, dest, ref pSrc, ref pDest );
			// Zero pointers are rejected before any native call.
			if( pSrc == IntPtr.Zero || pDest == IntPtr.Zero ) {
				throw new ArgumentException();
			}
			ParticleRemovalParameters removalParams = (ParticleRemovalParameters)parameter;
			JaldanixParticleRemovalParameter param = new JaldanixParticleRemovalParameter();
			param.ExtractParameter = removalParams.ExtractParticleParameter.parameter;
			// The callback is set only if IsRemoveParticle has a subscriber when Do runs.
			param.IsRemoveParticleProc = ( IsRemoveParticle != null ) ? new JaldanixIsRemoveParticleProc( IsRemoveParticleProc ) : null;
			// No extra context goes to native code; IsRemoveParticleProc does not read pArgs.
			param.Args = IntPtr.Zero;

			VsRect* pRoi = null;
			VsRect roiRect = new VsRect();
			if( roi != null ) {
				roiRect = roi.GetOuterRectangle( src.Width, src.Height ).VsRect;
				pRoi = &roiRect;
			}
			// Clamps the rectangle into the image. Example with a 100x80 source and X=-5, Y=10,
			// W=20, H=100: W becomes 15, X becomes 0 and Y stays 10; Bottom passes 80, so H
			// becomes 80-10=70.
			if( ( roi == null ) || ( roi is RectangleRoi ) ) {
				if( pRoi != null ) {
					pRoi->Width += Math.Min( pRoi->X, 0 );
					pRoi->Height += Math.Min( pRoi->Y, 0 );
					pRoi->X = Math.Max( pRoi->X, 0 );
					pRoi->Y = Math.Max( pRoi->Y, 0 );
					// A start beyond the image is pulled back to the last column or row.
					pRoi->X = Math.Min( pRoi->X, src.Width - 1 );
					pRoi->Y = Math.Min( pRoi->Y, src.Height - 1 );
					if( pRoi->Right >= src.Width ) {
						pRoi->Width = src.Width - pRoi->X;
					}
					if( pRoi->Bottom >= src.Height ) {
						pRoi->Height = src.Height - pRoi->Y;
					}
				}
				bool bRt = JaldanixFilterParticleRemoval( pSrc, pDest, pRoi, ref param );
				if( bRt == false ) {
					throw new JaldanixException( JaldanixException.Errors.InternalFailed );
				}
			} else {
				// The mask covers the full image size, and the outer rectangle is passed unclamped
				// on this path.
				MaskImage mask = roi.GetMask( src.Width, src.Height );
				IntPtr pMask = ImageDataUtil.GetJaldanixImageData( mask );
				bool bRt = JaldanixFilterParticleRemovalOnRoi( pSrc, pDest, pRoi, pMask, ref param );
				if( bRt == false ) {
					throw new JaldanixException( JaldanixException.Errors.InternalFailed );
				}
			}
		}

		/// <summary>
		/// 粒子除去の判定をカスタマイズするためのイベントです。
		/// </summary>
		public event RemoveParticleJudging IsRemoveParticle;
		/// <summary>
		/// Called by native code for each particle, and only when a callback was installed in Do.
		/// </summary>
		private bool IsRemoveParticleProc( ref Particle.JaldanixParticle region, IntPtr pSrcImage, IntPtr pArgs )
		{
			Particle p = new Particle( region );
			JaldanixImageData image = new JaldanixImageData( pSrcImage, false );
			// The handler's return value goes straight back to native code as the removal
			// decision.
			return IsRemoveParticle( this, p, image );
		}
	}
}
