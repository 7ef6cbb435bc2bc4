/*
 * Converts a colour or indexed image into a grayscale image through native calls. The Do overloads
 * lead into the five-argument one, which gets native pointers for both images, requires equal
 * sizes, checks that the destination format matches the source format, and then runs the native
 * conversion. GetGrayImage and GetGrayTransformPixelFormat ask the native library which format the
 * gray result should have, so an image made by GetGrayImage has the size and format that the
 * conversion is given.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// t@ϊ̃t^BJOʂGO
	/// </summary>
	public class FilterGrayscale : IVsFilter {
		/// <summary>
		/// ΉR[̎R^PǐRAPoC^
		/// </summary>
		/// <param name="pSrcImage">\[XPf</param>
		/// <param name="pDstImage">ʂPf</param>
		/// <param name="parallelProc">񓯊s</param>
		[DllImport("VSImaging.dll")]
		static extern bool JaldanixTransformToGray(IntPtr pSrcImage, IntPtr pDstImage, bool parallelProc);

		/// <summary>
		/// RsAPR[̎R^PǐRAPoC^
		/// </summary>
		/// <param name="format"></param>
		/// <returns>ϊgs</returns>
		[DllImport("VSImaging.dll")]
		static extern JaldanixPixelFormat JaldanixGetGrayTransformPixelFormat(JaldanixPixelFormat format);

		/// <summary>
		/// base>Dov̔{́BO[XP[ϊJn
		/// </summary>
		/// <param name="src">Pf[^</param>
		/// <param name="dest">ʉ摜tP</param>
		/// <param name="roi">Ó͈Bɂ̓I悤</param>
		/// <param name="parameter">t^p[BɂnŁĂj</param>
		public void Do(IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter) {
			// Uses true as the default for parallelProc.
			Do(src, dest, roi, parameter, true);
		}

		/// <summary>
		/// base>Dov̔{́BO[XP[ϊJn
		/// </summary>
		/// <param name="src">Pf[^</param>
		/// <param name="dest">ʉ摜tP</param>
		/// <param name="roi">Ó͈Bɂ̓I悤</param>
		/// <param name="parameter">t^p[BɂnŁĂj</param>
		/// <param name="parallelProc">񓯊t行tO</param>
		public void Do(IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter, bool parallelProc) {

			//ߒÂĂtgp\[XP摜AʉtP摜摜f[^ICuWFNgɕϊ
			IntPtr pSrcImage = IntPtr.Zero;
			IntPtr pDstImage = IntPtr.Zero;
			// Fills both pointers from the image objects; they stay IntPtr.Zero until this call
			// sets them.
			FilterUtil.GetImageDatas(src, dest, ref pSrcImage, ref pDstImage);

			//n炽摜̓STCY傫ACuWFNg̏ȂΗOɒaq
			if (!VSImaginDLL.JaldanixIsSameSize(pSrcImage, pDstImage)) {
				// Size is checked before format, so images that differ in both report
				// ArgumentException rather than a format error.
				throw new ArgumentException();
			}

			//Pf摜̃tgp(_)`FbNɈm[}[WP
			//\[XP摜̃tgp`FbNʂkǂ
			JaldanixImageData vsSrcImage = (JaldanixImageData)src;
			// Like the cast above, this throws InvalidCastException when the image is not a
			// JaldanixImageData, so both images need that concrete type.
			JaldanixImageData vsDestImage = (JaldanixImageData)dest;
			// Each source format allows exactly one destination format: 8-bit indexed and Bgr24 go
			// to Gray8, 16-bit indexed and Bgr48 go to Gray16, and the float formats go to Float32
			// or Float64 of the same width. For example, a Bgr48 source with a Gray8 destination
			// throws IncongruentObjectType.
			switch (vsSrcImage.PixelFormat) {
				case JaldanixPixelFormat.Indexed8:
					if (dest.PixelFormat != JaldanixPixelFormat.Gray8) {
						throw new JaldanixException(JaldanixException.Errors.IncongruentObjectType);
					}
					break;
				case JaldanixPixelFormat.Indexed16:
					if (dest.PixelFormat != JaldanixPixelFormat.Gray16) {
						throw new JaldanixException(JaldanixException.Errors.IncongruentObjectType);
					}
					break;
				case JaldanixPixelFormat.Float32Indexed16:
					if (dest.PixelFormat != JaldanixPixelFormat.Float32) {
						throw new JaldanixException(JaldanixException.Errors.IncongruentObjectType);
					}
					break;
				case JaldanixPixelFormat.Float64Indexed16:
					if (dest.PixelFormat != JaldanixPixelFormat.Float64) {
						throw new JaldanixException(JaldanixException.Errors.IncongruentObjectType);
					}
					break;
				case JaldanixPixelFormat.Bgr24:
					if (dest.PixelFormat != JaldanixPixelFormat.Gray8) {
						throw new JaldanixException(JaldanixException.Errors.IncongruentObjectType);
					}
					break;
				case JaldanixPixelFormat.Bgr48:
					if (dest.PixelFormat != JaldanixPixelFormat.Gray16) {
						throw new JaldanixException(JaldanixException.Errors.IncongruentObjectType);
					}
					break;
				case JaldanixPixelFormat.Rgb96Float32:
					if (dest.PixelFormat != JaldanixPixelFormat.Float32) {
						throw new JaldanixException(JaldanixException.Errors.IncongruentObjectType);
					}
					break;
				case JaldanixPixelFormat.Rgb192Float64:
					if (dest.PixelFormat != JaldanixPixelFormat.Float64) {
						throw new JaldanixException(JaldanixException.Errors.IncongruentObjectType);
					}
					break;
				default:
					// Any other source format, including one that is already gray, is rejected
					// before the native call.
					throw new NotSupportedException();
			}

			//t^C񂳂B(VORWȂ)
			JaldanixTransformToGray(pSrcImage, pDstImage, parallelProc);
		}

		/// <summary>
		/// base>Dov̔{́B
		/// </summary>
		/// <param name="src">Pf[^</param>
		/// <param name="dest">ʉ摜tP</param>
		public void Do(IJaldanixImage src, IJaldanixImage dest) {
			// Passes null for ROI and parameters and, through the four-argument overload, true for
			// parallelProc.
			Do(src, dest, null, null);
		}

		/// <param name="src">Pf[^</param>
		/// <param name="dest">ʉ摜tP</param>
		public void Do(IntPtr src, IntPtr dest) {
			using (JaldanixImageData pSrcImage = new JaldanixImageData(src, false)) {
				using (JaldanixImageData pDstImage = new JaldanixImageData(dest, false)) {
					// The using blocks dispose both wrappers once the conversion returns, the
					// inner one first.
					Do(pSrcImage, pDstImage);
				}
			}
		}

		/// <summary>
		/// O[XP[摜𐶐
		/// t[͌Ăяosɂ̓OɉĒœIɊmۂꂽ摜B
		/// ς݂l payload ֌ĂяoԂ
		/// </summary>
		/// <param name="srcImage">ɂȂlt^JWpf[^</param>
		/// <returns>t[</returns>
		public JaldanixImageData GetGrayImage(IJaldanixImage srcImage) {
			// Allocates a new image of the source's width and height; the caller receives it and
			// is responsible for disposing it.
			return new JaldanixImageData(srcImage.Width, srcImage.Height,
				JaldanixGetGrayTransformPixelFormat(srcImage.PixelFormat));
		}

		/// <summary>
		/// ObhŕϊtH[}g𓾂
		/// </summary>
		/// <param name="format">ϊɂȂPfj</param>
		/// <returns>s</returns>
		public JaldanixPixelFormat GetGrayTransformPixelFormat(JaldanixPixelFormat format) {
			return JaldanixGetGrayTransformPixelFormat(format);
		}
	}
}
